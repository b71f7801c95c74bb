/*
 * Builds a volume row for every player except the local one and carries out the host's kick and
 * ban actions. Player updates only mark the list dirty, and Update rebuilds it at most once per
 * frame while the component is enabled. Kick and ban send an RPC whose handler queues a menu
 * message, shows a loading screen, leaves the Steam lobby and stops the client. They then despawn
 * the target's player object, and a ban also records the target's Steam ID with the authenticator.
 */
using PurrLobby;
using PurrNet;
using Steamworks;
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

public class PlayerVolumeSliders : MonoBehaviour
{
    [SerializeField] private PlayerVolumeSlider volumeSliderPrefab;
    [SerializeField] private Transform volumeSliderParent;

    private bool _dirty;

    private void OnEnable()
    {
        PlayerManager.onPlayersUpdated += SetDirty;
        RenderPlayerList();
    }

    private void RenderPlayerList()
    {
        // Removes the old rows first; going from the last child down keeps every index valid.
        for (int i = volumeSliderParent.transform.childCount - 1; i >= 0; --i)
            Destroy(volumeSliderParent.transform.GetChild(i).gameObject);

        PlayerManager[] players = PlayerManager.players.Values.ToArray();
        bool isServer = NetworkManager.main && NetworkManager.main.isServer;

        for (int i = 0; i < players.Length; ++i)
        {
            // The local player gets no row.
            if (!players[i].isOwner)
            {
                // isServer is passed so that kick and ban buttons appear only on the server.
                Instantiate(volumeSliderPrefab, volumeSliderParent).Setup(isServer, players[i], OnKick, OnBan);
            }
        }
    }

    private void Update()
    {
        if (_dirty)
        {
            RenderPlayerList();
            _dirty = false;
        }
    }

    private void OnDisable()
    {
        PlayerManager.onPlayersUpdated -= SetDirty;
    }

    private void SetDirty() => _dirty = true;

    [ObserversRpc(runLocally = true, requireServer = true), BroadcastExcept]
    private static async void PleaseLeave(PlayerID target, RPCInfo info = default)
    {
        // Errors are logged here because an async void method has no task a caller could observe.
        try
        {
            // Switches to the main thread before touching Unity UI and scene objects.
            await Awaitable.MainThreadAsync();
            QueueMenuMessage.Set(MenuMessageType.Kicked);
            LoadingScreen.StartLoading("Quitting to main menu...");
            await Task.Delay(250);     // Give LoadingScreen time to fade in.
            LeaveLobby();
            info.manager.StopClient();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static void LeaveLobby()
    {
        // Returns quietly if there is no lobby holder, no lobby ID, or an ID that is not a number;
        // for example, "1234" becomes CSteamID 1234.
        LobbyDataHolder lobbyDataHolder = FindFirstObjectByType<LobbyDataHolder>();
        if (!lobbyDataHolder)
            return;
        if (lobbyDataHolder.CurrentLobby.LobbyId == null)
            return;
        if (!ulong.TryParse(lobbyDataHolder.CurrentLobby.LobbyId, out ulong result))
            return;
        SteamMatchmaking.LeaveLobby(new CSteamID(result));
    }

    [ObserversRpc(runLocally = true, requireServer = true), BroadcastExcept]
    private static async void IBanishYou(PlayerID target, RPCInfo info = default)
    {
        try
        {
            await Awaitable.MainThreadAsync();
            QueueMenuMessage.Set(MenuMessageType.Banned);
            LoadingScreen.StartLoading("Quitting to main menu...");
            await Task.Delay(250);     // Give LoadingScreen time to fade in.
            LeaveLobby();
            info.manager.StopClient();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    static void OnKick(PlayerManager target)
    {
        // Players without an owner are ignored.
        if (target.owner.HasValue)
        {
            PleaseLeave(target.owner.Value);
            target.DespawnMe();
        }
    }

    static void OnBan(PlayerManager target)
    {
        if (target.owner.HasValue)
        {
            // The ban is recorded only when the authenticator exists and knows the Steam ID; the
            // leave RPC and the despawn run either way.
            if (NetworkManager.main.TryGetComponent<GameAuthenticator>(out var gameAuthenticator))
            {
                if (gameAuthenticator.TryGetPlayerSteamID(target.owner.Value, out ulong steamID))
                {
                    Debug.Log($"Banned {steamID} from this match");
                    gameAuthenticator.bannedUserIDs.Add(steamID);
                }
            }
            IBanishYou(target.owner.Value);
            target.DespawnMe();
        }
    }
}
