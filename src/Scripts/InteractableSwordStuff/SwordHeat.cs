using PurrNet.Prediction;
using UnityEngine;

public class SwordHeat : PredictedIdentity<SwordHeat.State>
{
    [SerializeField] private float coolDownTime = 60f; // Seconds a fully heated blade takes to cool down

    private static readonly float MinQuenchHeat = 0.1f;

    // The heat itself is the cooling timer: full when heated, empty when cold
    private TimerModule coolDownTimer;

    public struct State : IPredictedData<State>
    {
        public bool IsQuenched;

        public void Dispose() { }
    }

    protected override void LateAwake()
    {
        coolDownTimer = new TimerModule(this, false);
    }

    public void Heat()
    {
        if (coolDownTimer.isTimerRunning)
            coolDownTimer.StopTimer();

        coolDownTimer.StartTimer(coolDownTime);
    }

    public float GetHeat()
    {
        if (!coolDownTimer.isTimerRunning)
            return 0f;

        return Mathf.Clamp01(coolDownTimer.remaining / coolDownTime);
    }

    // 0 = cold, 1 = hot, at the moment of quenching
    public float GetQuenchHeatPercentage()
    {
        return GetHeat();
    }

    public bool CanQuench()
    {
        return !currentState.IsQuenched && GetHeat() > MinQuenchHeat;
    }

    public void Quench()
    {
        currentState.IsQuenched = true;

        if (coolDownTimer.isTimerRunning)
            coolDownTimer.StopTimer();
    }
}
