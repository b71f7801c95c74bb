using PurrNet.Prediction;
using UnityEngine;

/// <summary>
/// The timers only drive the status particle effects.
/// </summary>
public class TrainingDummy : StatelessPredictedIdentity {
    [SerializeField] private GameObject flameParticles;
    [SerializeField] private GameObject poisonParticles;
    [SerializeField] private GameObject slimeParticles;
    [SerializeField] private GameObject freezeParticles;
    private TimerModule flameTimer;
    private TimerModule freezeTimer;
    private TimerModule poisionTimer;
    private TimerModule slimeTimer;

    protected override void LateAwake() {
        flameTimer = new TimerModule(this, false);
        poisionTimer = new TimerModule(this, false);
        slimeTimer = new TimerModule(this, false);
        freezeTimer = new TimerModule(this, false);
    }

    public void StartSlime() {
        // A running timer is stopped first, so a repeated hit restarts the full duration.
        if (slimeTimer.isTimerRunning)
            slimeTimer.StopTimer(false);
        
        slimeTimer.StartTimer(interactableSlimeBall.Duration);
    }

    public void StartBurn() {
        if (flameTimer.isTimerRunning)
            flameTimer.StopTimer(false);

        flameTimer.StartTimer(SwordEnchantments.flameDuration);
    }

    public void StartFreeze() {
        if (freezeTimer.isTimerRunning)
            freezeTimer.StopTimer(false);

        freezeTimer.StartTimer(SwordEnchantments.FreezeDuration);
    }

    public void StartPoison() {
        if (poisionTimer.isTimerRunning)
            poisionTimer.StopTimer(false);
        
        poisionTimer.StartTimer(SwordEnchantments.poisonDuration);
    }

    protected override void UpdateView() {
        // Each effect is visible only while its timer runs.
        flameParticles.SetActive(flameTimer.isTimerRunning);
        poisonParticles.SetActive(poisionTimer.isTimerRunning);
        slimeParticles.SetActive(slimeTimer.isTimerRunning);
        freezeParticles.SetActive(freezeTimer.isTimerRunning);
    }
}
