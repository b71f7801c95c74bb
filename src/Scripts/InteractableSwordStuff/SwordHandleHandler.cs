/*
 * Predicted state holding only a flag for whether the sword has a handle.
 */
using PurrNet.Prediction;

public class SwordHandleHandler : PredictedIdentity<SwordHandleHandler.State>
{
    public struct State : IPredictedData<State>
    {
        public bool HasHandle;

        public void Dispose() { }
    }
}
