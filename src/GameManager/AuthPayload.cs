/*
 * Auto-packed PurrNet messages: a login payload with the game version and Steam ID, plus three
 * empty reply types.
 */
using PurrNet;
using PurrNet.Packing;

public struct AuthPayload : IPackedAuto
{
   public string userGameVersion;
   public ulong userSteamID;
}


public struct YouAreBannedReply : IPackedAuto { }
public struct VersionMismatchReply : IPackedAuto { }
public struct YouCanDenyMe : IPackedAuto { }
