/// <summary>
/// Five reasons a menu message can carry: kick, ban, shutdown, offline and version mismatch.
/// </summary>
public enum MenuMessageType
{
    Kicked,
    Banned,
    Shutdown,
    Offline,
    VersionMismatch
}
