// Stand-in for PurrNet's predicted state machine: the PredictedStateNode components under the machine (its own object first,
// then its children in order) are its states; Next() exits the active one and enters the following one (wrapping round).
using System.Collections.Generic;
using System.Linq;

namespace PurrNet.Prediction.StateMachine
{
    public interface IPredictedStateNodeBase
    {
        void Enter();
        void Exit();
        void ViewEnter(bool isVerified);
        void ViewExit(bool isVerified);
    }

    public class PredictedStateMachine : PredictedIdentity<PredictedStateMachine.SMState>
    {
        public struct SMState : IPredictedData<SMState>
        {
            public int stateIndex;
            public void Dispose() { }
        }

        List<IPredictedStateNodeBase> _nodes;
        readonly List<(int from, int to)> viewChanges = new();
        bool entered;

        List<IPredictedStateNodeBase> nodes => _nodes ??= GetComponentsInChildren<IPredictedStateNodeBase>(true).ToList();
        public IPredictedStateNodeBase currentStateNode => entered ? nodes[currentState.stateIndex] : null;

        protected override void SimulationStart() { if (!entered && nodes.Count > 0) Go(0); }

        public void Next() { if (nodes.Count > 0) Go(entered ? (currentState.stateIndex + 1) % nodes.Count : 0); }

        void Go(int to)
        {
            int from = entered ? currentState.stateIndex : -1;
            if (from >= 0) nodes[from].Exit();
            entered = true;
            currentState.stateIndex = to;
            viewChanges.Add((from, to));
            nodes[to].Enter();
        }

        // Every change since the last frame is shown in order, so a state left within the same tick still gets its ViewEnter.
        protected override void UpdateView(SMState viewState, SMState? verified)
        {
            var changes = viewChanges.ToArray();
            viewChanges.Clear();
            foreach (var (from, to) in changes)
            {
                if (from >= 0) nodes[from].ViewExit(true);
                nodes[to].ViewEnter(true);
            }
        }
    }

    public abstract class PredictedStateNode<T> : PredictedIdentity<T>, IPredictedStateNodeBase where T : struct, IPredictedData<T>
    {
        PredictedStateMachine _machine;
        public PredictedStateMachine machine => _machine ? _machine : _machine = GetComponentInParent<PredictedStateMachine>(true);

        public virtual void Enter() { }
        public virtual void Exit() { }
        public virtual void ViewEnter(bool isVerified) { }
        public virtual void ViewExit(bool isVerified) { }
        protected virtual void StateSimulate(ref T state, float delta) { }

        protected override void Simulate(ref T state, float delta)
        {
            if (machine && ReferenceEquals(machine.currentStateNode, this)) StateSimulate(ref state, delta);
        }
    }
}
