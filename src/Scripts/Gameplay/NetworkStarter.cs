/*
 * Starts networking when the scene begins, unless NetworkManager.main is already a client or
 * server. When a LobbyDataHolder holds a lobby whose ID parses as a number, it switches to the
 * Steam transport, aimed at the lobby owner's Steam ID; the owner starts both server and client
 * and the other members start only a client. It then registers itself with InstanceHandler and
 * exposes the lobby through lobbyData. Without a usable lobby, a clone instance starts a client
 * and any other instance starts a host.
 */
using PurrLobby;
using PurrNet;
using PurrNet.Steam;
using PurrNet.Utils;
using Steamworks;
using UnityEngine;

public class NetworkStarter : MonoBehaviour
{
    [SerializeField] private NetworkManager _networkManager;
    [SerializeField] private SteamTransport _steamTransport;
    
    private LobbyDataHolder _lobbyDataHolder;
    public Lobby? lobbyData { get; private set; }

    private void OnDisable()
    {
        // Unregisters only when the registered NetworkStarter is this one, so a newer registration
        // is left in place.
        if (InstanceHandler.TryGetInstance(out NetworkStarter starter) && starter == this)
            InstanceHandler.UnregisterInstance<NetworkStarter>();
    }

    private void Start()
    {
        if (!_networkManager)
            return;
        
        if (NetworkManager.main.isClient || NetworkManager.main.isServer)
            return;

        if (TryToJoinLobby())
            return;

        if (ApplicationContext.isClone)
            _networkManager.StartClient();
        else
            _networkManager.StartHost();
    }

    private bool TryToJoinLobby()
    {
        _lobbyDataHolder = FindFirstObjectByType<LobbyDataHolder>();
        if (!_lobbyDataHolder)
            return false;

        var lobby = _lobbyDataHolder.CurrentLobby;

        // A non-numeric lobby ID falls back to the local host/client start in Start.
        if (!ulong.TryParse(lobby.LobbyId, out var parsedLobbyId))
            return false;
        
        InstanceHandler.RegisterInstance(this);
        
        var ownerId = SteamMatchmaking.GetLobbyOwner(new CSteamID(parsedLobbyId));

        _networkManager.transport = _steamTransport;
        _steamTransport.address = ownerId.m_SteamID.ToString();

        // The owner starts the server first, then falls through to also start a client, so it both
        // hosts and plays.
        if (lobby.IsOwner)
            _networkManager.StartServer();

        _networkManager.StartClient();
        
        lobbyData = lobby;

        return true;
    }
}
