/*
 * Keeps a networked map from player ID to display name. Each instance stores itself in the static
 * _db field in Awake, and the static accessors read the most recently awoken one, giving null or
 * false before any exists. On early spawn each client sends its name to the server, which stores
 * it in the SyncDictionary under the RPC sender.
 */
using System.Collections.Generic;
using PurrNet;
using PurrNet.Utils;
using UnityEngine.Scripting;

/// <summary>
/// This script gets players steam names
/// </summary>
[Preserve]
public class PlayerNamesDatabase : NetworkIdentity
{
    private static PlayerNamesDatabase _db;
    public static IDictionary<PlayerID, string> playerNames => _db ? _db._playerNames : null;
    public static bool TryGetPlayerName(PlayerID playerID, out string playerName)
    {
        if (!_db)
        {
            playerName = null;
            return false;
        }
        
        return _db._playerNames.TryGetValue(playerID, out playerName);
    }

    private readonly SyncDictionary<PlayerID, string> _playerNames = new();

    private void Awake()
    {
        _db = this;
    }
    
    /// <summary>
    /// Returns a fixed placeholder when Steam is not initialized, and otherwise the Steam persona
    /// name, with " (Clone)" added when running as a clone.
    /// </summary>
    private static string GetName()
    {
        if (!SteamManager.Initialized)
            return ClonesContext.isClone ? "Steamless Clone" : "Steamless Player";
        
        return ApplicationContext.isClone
            ? Steamworks.SteamFriends.GetPersonaName() + " (Clone)"
            : Steamworks.SteamFriends.GetPersonaName();
    }
    
    protected override void OnEarlySpawn()
    {
        CommunicateName(GetName());
    }
    
    /// <summary>
    /// Any client may call this, but the key is the sender's own ID, so each client only sets its
    /// own entry; a repeated call overwrites it.
    /// </summary>
    [ServerRpc(requireOwnership:false)]
    private void CommunicateName(string name, RPCInfo info = default)
    {
        _playerNames[info.sender] = name;
    }
}
