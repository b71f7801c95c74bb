/*
 * Holds the state machine until enough players have joined, then waits two more seconds and
 * advances. The expected count comes from NetworkManager's current player count when
 * MapPool.hasLastMap is true, and from the serialized _expectedPlayers otherwise. StateSimulate
 * starts a 2-second TimerModule once enough players are listed, or at once when DontWaitForPlayers
 * is set. The timer's end calls machine.Next, and waitingUI is shown while this state is viewed.
 */
using PurrNet.Packing;
using PurrNet.Prediction;
using PurrNet.Prediction.StateMachine;
using UnityEngine;

public class WaitForPlayerState : PredictedStateNode<WaitForPlayerState.WaitState>
{
    [SerializeField] private int _expectedPlayers;
    [SerializeField] private GameObject waitingUI;

    private TimerModule waitTimer;

    protected override void LateAwake()
    {
        waitTimer = new TimerModule(this);
        waitTimer.onTimerEnded += SpawnPlayers;
    }

    protected override WaitState GetInitialState()
    {
        return new WaitState
        {
            expectedPlayers = MapPool.hasLastMap ? PurrNet.NetworkManager.main.playerCount : _expectedPlayers
        };
    }

    public override void ViewEnter(bool verified)
    {
        waitingUI.SetActive(true);
    }

    public override void ViewExit(bool verified)
    {
        waitingUI.SetActive(false);
    }

    public override void Exit()
    {
        waitingUI.SetActive(false);
    }

    protected override void StateSimulate(ref WaitState state, float delta)
    {
        // The isTimerRunning checks keep the timer from restarting every tick; with 2 expected and
        // 2 present, it starts once.
        if ((predictionManager.players.currentState.players.Count >= state.expectedPlayers && !waitTimer.isTimerRunning) || (DebugTools.instance.DontWaitForPlayers && !waitTimer.isTimerRunning))
        {
            waitTimer.StartTimer(2f);
        }
    }

    /// <summary>
    /// Only advances the machine.
    /// </summary>
    private void SpawnPlayers()
    {
        machine.Next();
    }

    public struct WaitState : IPredictedData<WaitState>
    {
        public int expectedPlayers;

        public void Dispose()
        {
        }

        public WaitState Add(WaitState a, WaitState b)
        {
            return a;
        }

        public WaitState Negate(WaitState a)
        {
            return a;
        }

        public WaitState Scale(WaitState a, float b)
        {
            return a;
        }
        
        public bool PurrEquals(WaitState other) => other.expectedPlayers == expectedPlayers;
    }
}
