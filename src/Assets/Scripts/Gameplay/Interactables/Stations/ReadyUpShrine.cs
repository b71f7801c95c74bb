/*
 * A lobby shrine where players toggle their ready state by interacting; the readied IDs live in
 * predicted state. The view lights one candle per readied player and shows a count or the ready
 * text. It also shows a checkmark when the local player is ready. Once the ready count reaches the
 * target, a timer counts up. After the grace period the loading screen starts once. After the
 * extra delay the shrine locks, and the server loads the next map from MapPool. If the count drops
 * below the target, the timer resets to zero.
 */
using PurrNet;
using PurrNet.Modules;
using PurrNet.Pooling;
using PurrNet.Prediction;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[RequireComponent(typeof(Interactable))]
public class ReadyUpShrine : PredictedIdentity<ReadyUpShrine.State>
{
    [SerializeField] GameObject[] playerCandles;
    [SerializeField] GameObject allCandles;
    [SerializeField] GameObject checkmark;
    [SerializeField] TMP_Text readyPlayersText;
    [SerializeField] string _readyText = "Starting...";

    [SerializeField] float _allReadyGracePeriod = 2;
    [SerializeField] float _loadingScreenDelay = 0.25f;

    [HideInInspector] public Interactable interactable;

    protected override void LateAwake()
    {
        interactable = GetComponent<Interactable>();
        interactable.Interaction += Interact;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (interactable)
            interactable.Interaction -= Interact;
    }

    public int GetTargetPlayerCount()
    {
        // The target follows the connected player count, kept within 2 to 4; for example, 1 player
        // still needs 2 readied, and 6 need only 4.
        return Mathf.Clamp(predictionManager.players.players.Count, 2, 4);
    }

    protected override void UpdateView(State viewState, State? verified)
    {
        // Candles light in array order; for example, 3 readied players light candles 0 to 2.
        for (int i = 0; i < playerCandles.Length; i++)
        {
            playerCandles[i].SetActive(i < viewState.readiedPlayers.Count);
        }

        allCandles.SetActive(viewState.readiedPlayers.Count >= GetTargetPlayerCount());

        bool readyToStart = viewState.readiedPlayers.Count >= GetTargetPlayerCount();

        readyPlayersText.text = readyToStart
            ? _readyText
            : viewState.readiedPlayers.Count + "/" + GetTargetPlayerCount();

        if (localPlayer.HasValue)
        {
            checkmark.SetActive(viewState.readiedPlayers.Contains(localPlayer.Value.id.value));
        }

        // The layout is rebuilt only when the checkmark's visibility changes, because a toggled
        // child changes the parent's size.
        checkmarkState = checkmark.activeInHierarchy;

        if (checkmarkState != oldCheckmarkState)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(
                checkmark.transform.parent.GetComponent<RectTransform>());
        }

        oldCheckmarkState = checkmarkState;
    }

    bool checkmarkState;
    bool oldCheckmarkState;

    protected override void Simulate(ref State state, float delta)
    {
        interactable.IsInteractable = true;

        // Any drop below the target resets the timer, so the grace period restarts from zero when
        // the count is reached again.
        if (state.readiedPlayers.Count < GetTargetPlayerCount())
        {
            state.allReadyTimer = 0;
            return;
        }

        state.allReadyTimer += delta;

        if (state.allReadyTimer >= _allReadyGracePeriod && !state.triggeredLoading)
        {
            // The loading screen starts only on verified ticks, so a prediction that is later
            // rolled back does not show it. triggeredLoading is still set in every pass so the
            // state stays consistent.
            if (predictionManager.isVerified)
                LoadingScreen.StartLoading("Preparing game");

            state.triggeredLoading = true;
        }

        // With the defaults of 2 and 0.25, the loading screen starts at 2 s and the scene load at
        // 2.25 s after everyone is ready.
        if (state.allReadyTimer >= _allReadyGracePeriod + _loadingScreenDelay && !state.isReady)
        {
            state.isReady = true;
            interactable.IsInteractable = false;

            // Only the server loads the scene; LoadSceneMode.Single replaces the lobby scene.
            if (isServer)
            {
                networkManager.sceneModule.LoadSceneAsync(MapPool.GetNextMap(), LoadSceneMode.Single);
            }
        }
    }
    
    public void Interact(ulong interactingPlayer)
    {
        // The same interaction toggles readiness, so a second interaction by the same player
        // removes their ID.
        if (!currentState.readiedPlayers.Contains(interactingPlayer))
        {
            currentState.readiedPlayers.Add(interactingPlayer);

            if (predictionManager.isVerified)
                AudioManager.instance.Play("Candle On", transform);
        }
        else
        {
            currentState.readiedPlayers.Remove(interactingPlayer);

            if (predictionManager.isVerified)
                AudioManager.instance.Play("Candle Off", transform);
        }
    }

    /// <summary>
    /// The list comes from PurrNet's pool and is released by State.Dispose.
    /// </summary>
    protected override State GetInitialState() => new State { readiedPlayers = PurrNet.Pooling.DisposableList<ulong>.Create() };

    public struct State : IPredictedData<State>
    {
        public PurrNet.Pooling.DisposableList<ulong> readiedPlayers;
        public float allReadyTimer;
        public bool isReady;
        public bool triggeredLoading;

        public void Dispose()
        {
            readiedPlayers.Dispose();
        }

        /// <summary>
        /// Only allReadyTimer is combined in Add, Negate and Scale; the list and flags are taken
        /// unchanged from the first argument.
        /// </summary>
        public State Add(State a, State b)
        {
            return a with
            {
                allReadyTimer = a.allReadyTimer + b.allReadyTimer
            };
        }

        public State Negate(State a)
        {
            return a with
            {
                allReadyTimer = -a.allReadyTimer
            };
        }

        public State Scale(State a, float b)
        {
            return a with
            {
                allReadyTimer = a.allReadyTimer * b
            };
        }
    }
}
