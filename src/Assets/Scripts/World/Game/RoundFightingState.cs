/*
 * A predicted state for the running round. PlayerDied takes a life from a player in the spawning
 * state's list and queues a timed respawn. StateSimulate counts those timers down and spawns the
 * players whose timers have run out. It then starts or stops a 3-second timer, and when that timer
 * ends the machine moves to the next state. On the view side, the lives HUD is shown while this
 * state is active and updated when the local player's lives change. The instance registers itself
 * with InstanceHandler.
 */
using PurrNet;
using PurrNet.Logging;
using PurrNet.Packing;
using PurrNet.Pooling;
using PurrNet.Prediction;
using PurrNet.Prediction.StateMachine;
using UnityEngine;

public class RoundRunningState : PredictedStateNode<RoundRunningState.RunningState>
{
    [SerializeField] private SpawningStructuresAndPlayersState _playersInfo;
    [SerializeField] private float _respawnTimer = 3f;

    private TimerModule waitTimer;
    private bool _wasActive;
    private int _lastLivesCount;

    private void Awake()
    {
        InstanceHandler.RegisterInstance(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        InstanceHandler.UnregisterInstance<RoundRunningState>();
    }

    /// <summary>
    /// True only while this very node is the machine's current state.
    /// </summary>
    public bool isTheActiveState
    {
        get
        {
            return machine.currentStateNode is RoundRunningState rs && rs == this;
        }
    }

    protected override void UpdateView(RunningState vs, RunningState? verified)
    {
        bool activeState = isTheActiveState;
        int currentLives = _playersInfo.GetLocalPlayerLivesCount();
        // When the state turns active or inactive, the HUD is toggled and given the last known
        // lives count. The check below then updates it if the lives have changed.
        if (_wasActive != activeState)
        {
            _wasActive = activeState;
            if (InstanceHandler.TryGetInstance(out LivesHud hud))
            {
                hud.ToggleHud(activeState);
                hud.SetLives(_lastLivesCount);
            }
        }
        if (currentLives != _lastLivesCount)
        {
            _lastLivesCount = currentLives;
            if (InstanceHandler.TryGetInstance(out LivesHud hud))
                hud.SetLives(_lastLivesCount);
        }
    }

    /// <summary>
    /// Creates the timer module and hooks its end to EndGame, so the round advances when the timer
    /// runs out.
    /// </summary>
    protected override void LateAwake()
    {
        waitTimer = new TimerModule(this);
        waitTimer.onTimerEnded += EndGame;
    }

    /// <summary>
    /// Finds the entry for playerID, takes one life, bumps the list version and writes the changed
    /// struct copy back. A player left with zero or fewer lives gets no respawn. Otherwise a
    /// respawn at their stored spawn position is queued for _respawnTimer seconds later. An id not
    /// in the list changes nothing.
    /// </summary>
    public void PlayerDied(PlayerID? playerID)
    {
        var players = _playersInfo.currentState.spawnedPlayers;
        for (int i = 0; i < players.Count; i++)
        {
            var playerInfo = players[i];
            if (playerInfo.player == playerID)
            {
                playerInfo.lives--;
                _playersInfo.currentState.IncrementVersion();
                players[i] = playerInfo;
                if (playerInfo.lives <= 0)
                    return;

                PendingSpawns pendingSpawn = new PendingSpawns
                {
                    player = playerInfo.player,
                    spawnPos = playerInfo.spawnPosition,
                    timer = _respawnTimer
                };
                currentState.pendingSpawns.Add(pendingSpawn);
                return;
            }
        }
        return;
    }

    protected override void StateSimulate(ref RunningState state, float delta)
    {
        // Each pending timer drops by delta, and the struct copy is written back. RemoveAt(i--)
        // keeps the loop from skipping the element that shifts into slot i. For example, a 3 s
        // timer with delta 0.02 expires after 150 ticks.
        for (int i = 0; i < currentState.pendingSpawns.Count; i++)
        {
            PendingSpawns spawn = currentState.pendingSpawns[i];
            spawn.timer -= delta;

            if (spawn.timer <= 0f)
            {
                currentState.pendingSpawns.RemoveAt(i--);
                _playersInfo.SpawnPlayer(spawn.player, spawn.spawnPos);
            }
            else
            {
                currentState.pendingSpawns[i] = spawn;
            }
        }

        // This debug flag keeps the round running by skipping the end check.
        if (DebugTools.instance.DontEndGame)
            return;

        // The end timer starts once when only one player is left. It is cancelled if that stops
        // being true, for example when a respawn is queued.
        if (IsOnlyOnePlayerLeft())
        {
            if (!waitTimer.isTimerRunning)
                waitTimer.StartTimer(3f);
        }
        else
        {
            if (waitTimer.isTimerRunning)
                waitTimer.StopTimer();
        }
    }

    /// <summary>
    /// Any queued respawn means the round goes on. Otherwise it checks whether
    /// PlayerManager.players holds at most one entry.
    /// </summary>
    public bool IsOnlyOnePlayerLeft()
    {
        if (currentState.pendingSpawns.Count > 0) return false;

        return PlayerManager.players.Count <= 1;
    }

    void EndGame()
    {
        machine.Next();
    }

    /// <summary>
    /// Each new state starts with its own freshly created list.
    /// </summary>
    protected override RunningState GetInitialState()
    {
        return new RunningState
        {
            pendingSpawns = DisposableList<PendingSpawns>.Create()
        };
    }

    public struct PendingSpawns : IPurrEquatable<PendingSpawns>
    {
        public PlayerID player;
        public Vector3 spawnPos;
        public float timer;

        public bool PurrEquals(PendingSpawns other)
        {
            return
                other.player == player &&
                other.spawnPos == spawnPos &&
                other.timer == timer;
        }
    }

    public struct RunningState : IPredictedData<RunningState>, IDuplicate<RunningState>
    {
        public DisposableList<PendingSpawns> pendingSpawns;

        public void Dispose()
        {
            pendingSpawns.Dispose();
        }
        /// <summary>
        /// Pending spawns are not blended, so these return the first state.
        /// </summary>
        public RunningState Add(RunningState a, RunningState b) => a;
        public RunningState Negate(RunningState a) => a;
        public RunningState Scale(RunningState a, float b) => a;
        public bool PurrEquals(RunningState other)
        {
            return PurrEquality<DisposableList<PendingSpawns>>.Equals(other.pendingSpawns, pendingSpawns);
        }

        /// <summary>
        /// Copies the list itself, so the clone doesn't share the original's list, which Dispose
        /// releases.
        /// </summary>
        public RunningState Duplicate()
        {
            var clone = this;
            clone.pendingSpawns = PurrCopy.Duplicate(ref pendingSpawns);
            return clone;
        }
    }
}
