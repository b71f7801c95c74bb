/*
 * A predicted state that waits a short delay and then has the server load the target scene once.
 * On verified entry, the view shows a loading screen reading "Back to lobby".
 */
using PurrNet;
using PurrNet.Packing;
using PurrNet.Prediction;
using PurrNet.Prediction.StateMachine;
using PurrNet.Transports;
using UnityEngine;

public class MoveToSceneState : PredictedStateNode<MoveToSceneState.State>
{
    [SerializeField] private float _loadingScreenDelay = 0.25f;
    [SerializeField, PurrScene] private string _targetScene;

    public override void ViewEnter(bool isVerified)
    {
        if (isVerified)
        {
            LoadingScreen.StartLoading("Back to lobby");
        }
    }

    protected override void StateSimulate(ref State state, float delta)
    {
        state.timer += delta;

        // triggeredLoading makes this run once. With the default 0.25 s, it fires on the first
        // tick where the timer reaches 0.25. Only the server starts the scene load.
        if (!state.triggeredLoading && state.timer >= _loadingScreenDelay)
        {
            state.triggeredLoading = true;

            if (isServer)
            {
                predictionManager.networkManager.sceneModule.LoadSceneAsync(_targetScene);
            }
        }
    }

    public struct State : IPredictedData<State>
    {
        public float timer;
        public bool triggeredLoading;

        public void Dispose() { }
        /// <summary>
        /// Only the timer is blended. triggeredLoading keeps the first argument's value.
        /// </summary>
        public State Add(State a, State b)
        {
            a.timer += b.timer;
            return a;
        }
        public State Negate(State a)
        {
            a.timer = -a.timer;
            return a;
        }
        public State Scale(State a, float b)
        {
            a.timer *= b;
            return a;
        }

        public bool PurrEquals(State other) => other.timer == timer && other.triggeredLoading == triggeredLoading;
    }
}
