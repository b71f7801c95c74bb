/*
 * Counts down _secondsToWait of simulated time and advances the state machine when it runs out.
 * Enter resets timeLeft, StateSimulate subtracts each tick's delta, and State's Add, Negate and
 * Scale act on timeLeft so the framework can combine and scale states.
 */
using PurrNet.Packing;
using PurrNet.Prediction;
using PurrNet.Prediction.StateMachine;
using UnityEngine;

public class WaitForXSecondsState : PredictedStateNode<WaitForXSecondsState.State>
{
    [SerializeField] private float _secondsToWait = 2;

    public override void Enter()
    {
        currentState.timeLeft = _secondsToWait;
    }

    protected override void StateSimulate(ref State state, float delta)
    {
        state.timeLeft -= delta;
        // Using <= lets an overshoot still fire; 2 seconds at a 0.02 delta takes about 100 ticks.
        if (state.timeLeft <= 0)
        {
            machine.Next();
        }
    }

    public struct State : IPredictedData<State>
    {
        public float timeLeft;
        
        public void Dispose()
        {
        }

        public State Add(State a, State b)
        {
            State final = a;
            final.timeLeft = a.timeLeft + b.timeLeft;
            return final;
        }

        public State Negate(State a)
        {
            State final = a;
            final.timeLeft = -a.timeLeft;
            return final;
        }

        public State Scale(State a, float b)
        {
            State final = a;
            final.timeLeft = a.timeLeft * b;
            return final;
        }
        
        /// <summary>
        /// Exact float comparison, so any difference in timeLeft counts as a change.
        /// </summary>
        public bool PurrEquals(State other) => other.timeLeft == timeLeft;
    }
}
