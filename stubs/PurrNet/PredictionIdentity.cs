// Stand-in for PurrNet's predicted identities: per-component predicted state and input, the callbacks the PredictionManager drives, timers.
using System;
using System.Collections.Generic;
using PurrNet.Packing;
using UnityEngine;

namespace PurrNet.Prediction
{
    public interface IPredictedData : IDisposable, IPackedAuto { }
    public interface IPredictedData<T> : IPredictedData, IMath<T> { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class HasLocalInputAttribute : Attribute { public HasLocalInputAttribute(bool value = true) { } }

    public struct StatelessState : IPredictedData<StatelessState> { public void Dispose() { } }

    public abstract partial class PredictedIdentity : MonoBehaviour
    {
        PredictionManager _manager;
        PredictedComponentID _id;
        PlayerID? _owner;
        internal bool registered, simStarted, gone;
        internal readonly List<TimerModule> timers = new();

        public PredictionManager predictionManager { get => _manager; set => _manager = value; }
        public PredictedComponentID id => _id;
        public PlayerID? localPlayer => _manager ? _manager.localPlayer : null;
        public bool isOwner => _owner.HasValue && _owner == localPlayer;
        public bool isServer => _manager && _manager.isServer;
        public NetworkManager networkManager => _manager ? _manager.networkManager : null;
        public bool IsSimulating() => registered && !gone;

        public PlayerID? owner
        {
            get => _owner;
            set
            {
                var old = _owner;
                if (old == value) return;
                _owner = value;
                NetworkManager.As(NetworkManager.InstanceOf(value), () => OnViewOwnerChanged(old, value));
            }
        }

        protected virtual void LateAwake() { }
        protected virtual void SimulationStart() { }
        protected virtual void Destroyed() { }
        public virtual void OnViewOwnerChanged(PlayerID? oldOwner, PlayerID? newOwner) { }
        protected virtual void OnDestroy() => _manager?.Unregister(this, true);

        void OnEnable()
        {
            var m = PredictionManager.current;
            if (!registered && m && m.creating == 0) m.Register(this, gameObject);
        }

        internal void Setup(PredictionManager m, PredictedComponentID cid, PlayerID? owner)
        {
            _manager = m;
            _id = cid;
            _owner = owner;
            registered = true;
        }

        internal void DoLateAwake()
        {
            LateAwake();
            Init();
            if (_owner.HasValue) NetworkManager.As(NetworkManager.InstanceOf(_owner), () => OnViewOwnerChanged(null, _owner));
        }

        internal void DoStart() { simStarted = true; SimulationStart(); }
        internal void DoDestroyed() => Destroyed();
        internal abstract void Init();
        internal virtual void GatherInput() { }
        internal virtual void SendInput() { }
        internal virtual void PrepareInput(bool local) { }
        internal abstract void Tick(float delta);
        internal abstract void CaptureUnity();
        internal abstract void View(bool late);
    }

    public abstract class PredictedIdentity<STATE> : PredictedIdentity where STATE : struct, IPredictedData<STATE>
    {
        STATE _state;
        public ref STATE currentState => ref _state;
        /// <summary>
        /// In this stub, viewState and verifiedState both return the one simulated state, so
        /// verifiedState is never null. In PurrNet, the view state is smoothed for display and the
        /// verified state is the one the server confirmed.
        /// </summary>
        public STATE viewState => _state;
        public STATE? verifiedState => _state;
        public PredictedHierarchy hierarchy => predictionManager ? predictionManager.hierarchy : null;

        protected virtual STATE GetInitialState() => default;
        protected virtual void Simulate(ref STATE state, float delta) { }
        protected virtual void UpdateView(STATE viewState, STATE? verified) { }
        protected virtual void LateUpdateView(STATE viewState, STATE? verified) { }
        protected virtual void GetUnityState(ref STATE state) { }
        protected virtual void SetUnityState(STATE state) { }

        internal override void Init() => _state = GetInitialState();
        internal override void Tick(float delta) => Simulate(ref _state, delta);
        internal override void CaptureUnity() => GetUnityState(ref _state);

        internal override void View(bool late)
        {
            if (late) LateUpdateView(_state, _state);
            else UpdateView(_state, _state);
        }
    }

    // Input: the local owner's is gathered by UpdateInput each frame, then GetFinalInput and SanitizeInput at the tick.
    // A joined instance's owner finishes it on its side (SendInput) for the next tick; without one, the last repeats through ModifyExtrapolatedInput.
    public abstract class PredictedIdentity<INPUT, STATE> : PredictedIdentity<STATE>
        where INPUT : struct, IPredictedData where STATE : struct, IPredictedData<STATE>
    {
        INPUT _input, _pending, _last;
        bool _sent;
        public ref INPUT currentInput => ref _input;

        protected virtual void Simulate(INPUT input, ref STATE state, float delta) { }
        protected virtual void UpdateInput(ref INPUT input) { }
        protected virtual void GetFinalInput(ref INPUT input) { }
        protected virtual void SanitizeInput(ref INPUT input) { }
        protected virtual void ModifyExtrapolatedInput(ref INPUT input) { }
        protected override void Simulate(ref STATE state, float delta) => Simulate(_input, ref state, delta);

        internal override void GatherInput() => UpdateInput(ref _pending);

        internal override void SendInput()
        {
            GetFinalInput(ref _pending);
            SanitizeInput(ref _pending);
            _sent = true;
        }

        internal override void PrepareInput(bool local)
        {
            if (local)
            {
                GetFinalInput(ref _pending);
                SanitizeInput(ref _pending);
            }
            if (local || _sent)
            {
                _input = _pending;
                _pending = default;
                _sent = false;
            }
            else if (owner.HasValue)
            {
                _input = _last;
                ModifyExtrapolatedInput(ref _input);
            }
            else _input = default;
            _last = _input;
        }
    }

    public abstract class StatelessPredictedIdentity : PredictedIdentity<StatelessState>
    {
        protected virtual void Simulate(float delta) { }
        protected virtual void UpdateView() { }
        protected override void Simulate(ref StatelessState state, float delta) => Simulate(delta);
        protected override void UpdateView(StatelessState viewState, StatelessState? verified) => UpdateView();
    }

    // Counts down in simulated time after its identity's Simulate each tick; StopTimer never raises onTimerEnded.
    public class TimerModule
    {
        public TimerModule(PredictedIdentity identity, bool flag = false) => identity.timers.Add(this);
        public float remaining { get; private set; }
        public bool isTimerRunning { get; private set; }
        public event Action onTimerEnded;
        public event Action<float> onPredictedTimerUpdated_View;

        public void StartTimer(float seconds)
        {
            remaining = seconds;
            isTimerRunning = true;
        }

        public void StopTimer(bool flag = false)
        {
            remaining = 0;
            isTimerRunning = false;
        }

        internal void Tick(float delta)
        {
            if (!isTimerRunning) return;
            remaining -= delta;
            if (remaining > 0) return;
            remaining = 0;
            isTimerRunning = false;
            onTimerEnded?.Invoke();
        }

        internal void View() => onPredictedTimerUpdated_View?.Invoke(remaining);
    }
}
