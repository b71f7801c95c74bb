/*
 * A slime's idle node for the predicted state machine, with an empty per-node state. Entering the
 * node and simulating it change nothing.
 */
using PurrNet.Prediction;
using PurrNet.Prediction.StateMachine;
using UnityEngine;

public class SlimeIdleState : PredictedStateNode<SlimeIdleState.IdleState>
{
    [SerializeField] private PredictedRigidbody predictedRigidbody;
    [SerializeField] private float playerDetectRadius;

    /// <summary>
    /// Carries no data, so Add, Negate and Scale just return a.
    /// </summary>
    public struct IdleState : IPredictedData<IdleState>
    {
        public void Dispose() {}

        public IdleState Add(IdleState a, IdleState b)
        {
            return a;
        }

        public IdleState Negate(IdleState a)
        {
            return a;
        }

        public IdleState Scale(IdleState a, float b)
        {
            return a;
        }
    }

    public override void Enter()
    {

    }

    protected override void StateSimulate(ref IdleState s, float delta)
    {

    }
}
