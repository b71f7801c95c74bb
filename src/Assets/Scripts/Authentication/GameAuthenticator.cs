/*
 * Gates server entry on a client's Steam ID and game version through PurrNet authentication. The
 * client sends its ID, or a fallback when Steam fails, plus Application.version. The server
 * records the ID per connection and rejects banned IDs or mismatched versions. Before rejecting,
 * the server registers a pending completion source, sends a ban or version reply, and waits for
 * the client's YouCanDenyMe acknowledgement or two seconds, so the client has time to queue its
 * menu message. The server subscribes to the acknowledgement, the client to the two replies.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PurrNet;
using PurrNet.Authentication;
using PurrNet.Modules;
using PurrNet.Transports;
using Steamworks;
using UnityEngine;

public class GameAuthenticator : AuthenticationBehaviour<AuthPayload>, IPurrEvents
{
    private const int DisconnectTimeoutMs = 2000;

    [SerializeField] private NetworkManager _manager;

    public readonly HashSet<ulong> bannedUserIDs = new();
    /// <summary>
    /// Filled in ValidateClientPayload for every connection, including ones later rejected, and
    /// cleared only in UnAuthenticateClient.
    /// </summary>
    public readonly Dictionary<Connection, ulong> connToSteamID = new();

    /// <summary>
    /// One completion source per connection being rejected; it is completed true by the client's
    /// acknowledgement, or false when the connection is unauthenticated.
    /// </summary>
    private readonly Dictionary<Connection, TaskCompletionSource<bool>> _pendingDisconnects =
        new();

    /// <summary>
    /// Resolves a player to its connection, then to the Steam ID recorded at validation; outputs 0
    /// and returns false when either lookup fails.
    /// </summary>
    public bool TryGetPlayerSteamID(PlayerID player, out ulong playerSteamID)
    {
        if (NetworkManager.main.playerModule.TryGetConnection(player, out var conn) &&
            connToSteamID.TryGetValue(conn, out var id))
        {
            playerSteamID = id;
            return true;
        }

        playerSteamID = 0;
        return false;
    }

    private void Start()
    {
        _manager.RegisterEvents(this);
    }

    public void Subscribe(NetworkManager manager, bool asServer)
    {
        if (manager.TryGetModule<BroadcastModule>(asServer, out var broadcastModule))
        {
            if (broadcastModule == null) return;

            // The server side needs only the acknowledgement; the return keeps it from also
            // subscribing to the replies meant for clients.
            if (asServer)
            {
                broadcastModule.Subscribe<YouCanDenyMe>(OnYouCanDenyMe);
                return;
            }

            broadcastModule.Subscribe<YouAreBannedReply>(OnBannedResponse);
            broadcastModule.Subscribe<VersionMismatchReply>(OnVersionMismatch);
        }
    }

    public void Unsubscribe(NetworkManager manager, bool asServer)
    {
        if (manager.TryGetModule<BroadcastModule>(asServer, out var broadcastModule))
        {
            if (broadcastModule == null) return;

            if (asServer)
            {
                broadcastModule.Unsubscribe<YouCanDenyMe>(OnYouCanDenyMe);
                return;
            }

            broadcastModule.Unsubscribe<YouAreBannedReply>(OnBannedResponse);
            broadcastModule.Unsubscribe<VersionMismatchReply>(OnVersionMismatch);
        }
    }

    /// <summary>
    /// On the server, this ends the wait in WaitForClientOrTimeout for this connection if a
    /// rejection is pending; otherwise the message is ignored.
    /// </summary>
    private void OnYouCanDenyMe(Connection conn, YouCanDenyMe data, bool asServer)
    {
        if (_pendingDisconnects.TryGetValue(conn, out var tcs))
            tcs.SetResult(true);
    }

    private void OnVersionMismatch(Connection conn, VersionMismatchReply data, bool asServer)
    {
        LoadingScreen.StartLoading("Quitting to main menu...");
        PlayerVolumeSliders.LeaveLobby();
        QueueMenuMessage.Set(MenuMessageType.VersionMismatch);

        // Acknowledges only after the menu message is queued, which lets the server stop waiting
        // and deny the connection.
        if (_manager.TryGetModule<BroadcastModule>(asServer, out var broadcastModule))
            broadcastModule.Send(conn, new YouCanDenyMe(), Channel.ReliableOrdered);
    }

    private void OnBannedResponse(Connection conn, YouAreBannedReply data, bool asServer)
    {
        LoadingScreen.StartLoading("Quitting to main menu...");
        PlayerVolumeSliders.LeaveLobby();
        QueueMenuMessage.Set(MenuMessageType.Banned);

        if (_manager.TryGetModule<BroadcastModule>(asServer, out var broadcastModule))
            broadcastModule.Send(conn, new YouCanDenyMe(), Channel.ReliableOrdered);
    }

    /// <summary>
    /// Drops the Steam ID mapping and releases any pending wait with false, so a rejection in
    /// progress does not hold for the full timeout.
    /// </summary>
    protected override void UnAuthenticateClient(Connection conn)
    {
        connToSteamID.Remove(conn);

        if (_pendingDisconnects.TryGetValue(conn, out var tcs))
        {
            tcs.TrySetResult(false);
            _pendingDisconnects.Remove(conn);
        }
    }

    private ulong GetSteamIDOrFallback()
    {
        try
        {
            return SteamUser.GetSteamID().m_SteamID;
        }
        catch
        {
            // When the Steam call throws, this returns a fixed ID that differs between a clone
            // instance and the main one.
            return PurrNet.Utils.ApplicationContext.isClone ? 2UL : 1UL;
        }
    }

    protected override Task<AuthenticationRequest<AuthPayload>> GetClientPayload()
    {
        var data = new AuthPayload { userSteamID = GetSteamIDOrFallback(), userGameVersion = Application.version };

        var payload = new AuthenticationRequest<AuthPayload> { payload = data };
        return Task.FromResult(payload);
    }

    protected override async Task<AuthenticationResponse> ValidateClientPayload(Connection conn, AuthPayload payload)
    {
        connToSteamID[conn] = payload.userSteamID;

        if (bannedUserIDs.Contains(payload.userSteamID))
        {
            // The pending entry must exist before the reply is sent, or an early acknowledgement
            // would find nothing to complete.
            BeginPendingDisconnect(conn);

            if (_manager.TryGetModule<BroadcastModule>(true, out var mod))
                mod.Send(conn, new YouAreBannedReply(), Channel.ReliableOrdered);

            await WaitForClientOrTimeout(conn);

            return new AuthenticationResponse { success = false };
        }

        if (Application.version != payload.userGameVersion)
        {
            BeginPendingDisconnect(conn);

            if (_manager.TryGetModule<BroadcastModule>(true, out var mod))
                mod.Send(conn, new VersionMismatchReply(), Channel.ReliableOrdered);

            await WaitForClientOrTimeout(conn);

            return new AuthenticationResponse { success = false };
        }

        return new AuthenticationResponse { success = true };
    }

    private void BeginPendingDisconnect(Connection conn)
    {
        _pendingDisconnects[conn] = new TaskCompletionSource<bool>();
    }

    private async Task WaitForClientOrTimeout(Connection conn)
    {
        if (!_pendingDisconnects.TryGetValue(conn, out var tcs)) return;

        // Resumes on whichever comes first (acknowledgement, unauthentication or 2000 ms
        // elapsing), and the entry is removed either way.
        await Task.WhenAny(tcs.Task, Task.Delay(DisconnectTimeoutMs));
        _pendingDisconnects.Remove(conn);
    }
}
