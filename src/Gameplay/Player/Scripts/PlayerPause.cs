/*
 * Runs the pause menu and quitting for a player. Start attaches the pause canvas to the main
 * camera and moves it to the scene root, so OnDestroy must destroy it separately. TogglePause
 * shows the menu, turns player input off and resets to the main page. QuitGame loads the menu
 * scene directly when there is no network manager or in a local session. Otherwise a host tells
 * observers to unload and stops the server while a client stops its client, and a thrown exception
 * destroys the network manager and loads the menu scene.
 */
using System.Threading.Tasks;
using PurrNet;
using PurrNet.Transports;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Scripting;

[Preserve]
public class PlayerPause : NetworkIdentity
{
    [SerializeField, PurrScene] private string _targetScene;
    
    [SerializeField] private Canvas pauseMenu;

    [SerializeField] private GameObject pauseMain;
    [SerializeField] private GameObject pauseSettings;
    [SerializeField] private GameObject pauseInvite;
    
    private PlayerInputManager playerInputManager;

    [HideInInspector] public bool Paused;
    
    private void Start()
    {
        playerInputManager = GetComponent<PlayerInputManager>();

        Paused = false;
        
        if(MainCamera.instance != null)
        {
            pauseMenu.worldCamera = MainCamera.instance.mainCamera;
            pauseMenu.planeDistance = .25f;
        }
            
        // Once detached, the canvas no longer goes away with the player.
        pauseMenu.gameObject.transform.SetParent(null, false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        if(pauseMenu)
            pauseMenu.gameObject.Destroy();
    }

    public void Quit()
    {
        QuitGame();
    }

    private bool IsLocalSession()
    {
        return networkManager && networkManager.isServer && networkManager.transport is LocalTransport;
    }
    
    /// <summary>
    /// async void, so the catch below handles its errors.
    /// </summary>
    private async void QuitGame()
    {
        try
        {
            if (!networkManager || IsLocalSession())
            {
                LoadingScreen.StartLoading("Quitting to main menu...");
                await Task.Delay(250);
                SceneManager.LoadSceneAsync(_targetScene);
                return;
            }
            
            LoadingScreen.StartLoading("Quitting to main menu...");
            
            if(networkManager.isServer)
                StartUnloading();
            
            await Task.Delay(250);

            if(networkManager.isServer)
                networkManager.StopServer();
            else 
                networkManager.StopClient();
        }
        catch
        {
            if(networkManager)
                networkManager.gameObject.Destroy();
            SceneManager.LoadSceneAsync(_targetScene);
        }
    }
    
    /// <summary>
    /// runLocally makes the host run it too, and bufferLast sends the last call to players who join
    /// afterwards.
    /// </summary>
    [ObserversRpc(bufferLast:true, runLocally: true)]
    private void StartUnloading()
    {
        QueueMenuMessage.Set(MenuMessageType.Shutdown);
        LoadingScreen.StartLoading("Quitting to main menu...");
    }
    
    public void TogglePause(bool targetState)
    {
        Paused = targetState;
        pauseMenu.gameObject.SetActive(Paused);
        playerInputManager.ToggleInput(!Paused);
        
        if (Paused)
        {
            pauseMain.gameObject.SetActive(true);
            pauseSettings.gameObject.SetActive(false);
            // The invite page is hidden in scenes whose name contains "Training Area".
            pauseInvite.SetActive(!SceneManager.GetActiveScene().name.Contains("Training Area"));
        }
    }
    
    public void OpenInviteFriendMenu()
    {
        if (InstanceHandler.TryGetInstance(out NetworkStarter networkStarter))
        {
            if (networkStarter.lobbyData != null)
            {
                // The lobby ID string must parse as a ulong; otherwise no invite dialog opens.
                if (ulong.TryParse(networkStarter.lobbyData.Value.LobbyId, out ulong lobbyID))
                {
                    SteamFriends.ActivateGameOverlayInviteDialog(new CSteamID(lobbyID));
                }
            }
        }
    }
    
    public void PauseInput()
    {
        TogglePause(!Paused);
    }
}
