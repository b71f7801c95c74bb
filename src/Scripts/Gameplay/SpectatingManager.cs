/*
 * Drives spectating for a local player who is not in PlayerManager.players while the state machine
 * is at state index 2. Simulate keeps a target: it picks a random alive player whenever the
 * current target is gone, and it clears the target outside that condition. UpdateView shows the
 * death HUD under the same condition and shows the spectate controls when more than one player is
 * alive and the local player has no lives left. ulong.MaxValue in spectatingPlayer means no
 * target.
 */
using PurrNet;
using PurrNet.Logging;
using PurrNet.Prediction;
using PurrNet.Prediction.StateMachine;
using TMPro;
using UnityEngine;

public class SpectatingManager : StatelessPredictedIdentity
{
    public static SpectatingManager Instance;
    [HideInInspector] public ulong spectatingPlayer = ulong.MaxValue;

    [SerializeField] GameObject spectateButtons;
    [SerializeField] GameObject spectateSettings;
    [SerializeField] GameObject spectateQuit;
    [SerializeField] PredictedStateMachine machine;
    [SerializeField] TMP_Text spectateText;

    GameObject deathHUD;

    protected override void LateAwake()
    {
        // The newest instance wins: an older one's GameObject is destroyed.
        if (Instance != null)
            UnityProxy.Destroy(Instance.gameObject);
        Instance = this;

        deathHUD = transform.Find("HUD").gameObject;
        if (MainCamera.instance)
        {
            transform.Find("HUD").GetComponent<Canvas>().worldCamera = MainCamera.instance.mainCamera;
            // Puts the HUD canvas 0.15 units in front of the main camera, when one exists.
            transform.Find("HUD").GetComponent<Canvas>().planeDistance = 0.15f;
        }
    }

    public static bool IsSpectating(ulong playerID)
    {
        if (!Instance)
            return false;

        return playerID == Instance.spectatingPlayer;
    }

    protected override void UpdateView(StatelessState viewState, StatelessState? verified)
    {
        var enable = predictionManager.localPlayer.HasValue && !PlayerManager.players.ContainsKey(predictionManager.localPlayer.Value.id.value) && machine.currentState.stateIndex == 2;

        deathHUD.SetActive(enable);

        // The buttons, settings and quit panels share one condition: more than one alive player
        // and a local lives count that is not above 0.
        spectateButtons.SetActive(GameManager.Instance.AlivePlayers().Length > 1 && !(machine.GetComponent<GameManager>().GetSpawningState().GetLocalPlayerLivesCount() > 0));
        spectateSettings.SetActive(GameManager.Instance.AlivePlayers().Length > 1 && !(machine.GetComponent<GameManager>().GetSpawningState().GetLocalPlayerLivesCount() > 0));
        spectateQuit.SetActive(GameManager.Instance.AlivePlayers().Length > 1 && !(machine.GetComponent<GameManager>().GetSpawningState().GetLocalPlayerLivesCount() > 0));

        if (enable)
        {
            // Unlock cursor for UI interaction
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;

            // The label changes only when the target is in PlayerManager.players, so a sentinel
            // target keeps the old text.
            if (PlayerManager.players.TryGetValue(spectatingPlayer, out var spectatingPlayerData))
                spectateText.text = "Spectating " + spectatingPlayerData.currentState.username + "...";
        }
    }

    protected override void Simulate(ref StatelessState state, float delta)
    {
        var enable = predictionManager.localPlayer.HasValue && !PlayerManager.players.ContainsKey(predictionManager.localPlayer.Value.id.value) && machine.currentState.stateIndex == 2;

        if (enable)
        {
            // A target that has left the players dictionary, or the sentinel, triggers a new
            // random pick. It returns at once and waits for the next tick to check again.
            if (!PlayerManager.players.ContainsKey(spectatingPlayer))
            {
                FindNewPlayer();
                return;
            }
        }
        else
        {
            StopSpectatingTarget();
        }
    }

    public void FindNewPlayer()
    {
        StopSpectatingTarget();

        var alivePlayers = GameManager.Instance.AlivePlayers();

        // With no alive players the target stays at the sentinel that StopSpectatingTarget set.
        if (alivePlayers.Length < 1)
            return;

        var randomPlayer = alivePlayers[Random.Range(0, alivePlayers.Length)];
        StartSpectatingPlayer(randomPlayer);
    }

    public void StartSpectatingPlayer(ulong playerID)
    {
        spectatingPlayer = playerID;
    }

    public void StopSpectatingTarget()
    {
        spectatingPlayer = ulong.MaxValue;
    }

    /// <summary>
    /// Steps back with wraparound. With alive [5, 9, 12] and target 5, the index goes from 0 to -1
    /// and then to 2, which selects 12. A negative index from the lookup leaves the target
    /// unchanged.
    /// </summary>
    public void PreviousPlayer()
    {
        var alivePlayers = GameManager.Instance.AlivePlayers();
        var index = GameManager.Instance.GetIndexForPlayer(spectatingPlayer, alivePlayers);

        if (index < 0) return;
        index -= 1;
        if (index < 0)
            index = alivePlayers.Length - 1;

        StartSpectatingPlayer(alivePlayers[index]);
    }

    /// <summary>
    /// Steps forward with wraparound. With alive [5, 9, 12] and target 12, the index goes from 2 to
    /// 3 and then to 0, which selects 5.
    /// </summary>
    public void NextPlayer()
    {
        var alivePlayers = GameManager.Instance.AlivePlayers();
        var index = GameManager.Instance.GetIndexForPlayer(spectatingPlayer, alivePlayers);

        if (index < 0) return;
        index += 1;
        if (index >= alivePlayers.Length)
            index = 0;

        StartSpectatingPlayer(alivePlayers[index]);
    }
}
