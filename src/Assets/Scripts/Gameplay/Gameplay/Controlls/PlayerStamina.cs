using PurrNet;
using PurrNet.Logging;
using PurrNet.Prediction;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Predicted stamina. Spending blocks normal regeneration for 1.5 s, and the value is clamped to
/// 0..maxStamina each tick.
/// </summary>
public class PlayerStamina : PredictedIdentity<PlayerStamina.State>
{
    [SerializeField] private int maxStamina;
    [SerializeField] private float regenerationRate;
    
    //Display
    [SerializeField] private Slider staminaBar;
    [SerializeField] private TMP_Text staminaText;

    //Stamina Mushroom
    [SerializeField] private GameObject staminaMushroomDisplay;

    private TimerModule staminaRegenCooldown;
    [HideInInspector]
    public TimerModule mushroomRegenTimer;

    protected override void LateAwake()
    {
        staminaRegenCooldown = new TimerModule(this, false);
        mushroomRegenTimer = new TimerModule(this, false);
    }

    protected override void UpdateView(State viewState, State? verified)
    {
        if (isOwner || (owner.HasValue && SpectatingManager.IsSpectating(owner.Value.id.value)))
        {
            // stamina is a float, so this division is not integer division.
            staminaBar.value = viewState.stamina / maxStamina;
            staminaText.text = ((int)viewState.stamina).ToString() + "/" + maxStamina.ToString();

            // Animate the stamina mushroom indicator: show while mushroom regen timer is running
            Vector3 targetScale = mushroomRegenTimer.isTimerRunning ? Vector3.one : Vector3.zero;
            staminaMushroomDisplay.transform.localScale = Vector3.Lerp(staminaMushroomDisplay.transform.localScale, targetScale, 8f * Time.deltaTime);
            staminaMushroomDisplay.SetActive(staminaMushroomDisplay.transform.localScale.magnitude > 0.1f);
        }
    }

    /// <summary>
    /// Start the mushroom regeneration timer for the configured duration
    /// </summary>
    public void StartMushroomRegenTimer()
    {
        mushroomRegenTimer.StartTimer(InteractableStaminaMushroom.Duration);
    }

    /// <summary>
    /// Playing effects is opt-in. They play only when stamina is short and an owner exists, since
    /// the owner id is needed for the player lookup.
    /// </summary>
    public bool HasStamina(float amount, bool playEffects)
    {
        ref State state = ref currentState;

        var hasStamina = state.stamina >= amount;

        if (playEffects && !hasStamina && owner != null)
        {
            PlayerManager.players[owner.Value.id.value].CameraMovement.ShakeCamera(0.5f);
            AudioManager.instance.Play("No Stamina", base.transform);
        }

        return state.stamina >= amount;
    }

    /// <summary>
    /// Increase the player's stamina by the specified amount
    /// </summary>
    /// <param name="amount">Amount of stamina to restore</param>
    public void IncreaseStamina(float amount)
    {
        ref State state = ref currentState;

        // Increase stamina but clamp it to the maximum
        state.stamina += amount;
        state.stamina = Mathf.Clamp(state.stamina, 0, maxStamina);

        // Reset regeneration cooldown if it's running
        if (staminaRegenCooldown.isTimerRunning)
        {
            // Stopping the cooldown lets regeneration resume on the next tick.
            staminaRegenCooldown.StopTimer();
        }
    }

    /// <summary>
    /// Not clamped here, so stamina can dip below 0 until Simulate clamps it. Every call restarts
    /// the 1.5 s cooldown, so continuous sprinting delays regen until the last spend.
    /// </summary>
    public void ReduceStamina(float amount)
    {
        currentState.stamina -= amount;
        if (staminaRegenCooldown.isTimerRunning)
        {
            staminaRegenCooldown.StopTimer();
        }
        staminaRegenCooldown.StartTimer(1.5f);
    }

    protected override void Simulate(ref State state, float delta)
    {
        //regenerate
        if (state.stamina < maxStamina)
        {
            // Check if mushroom regen timer is active
            if (mushroomRegenTimer.isTimerRunning)
            {
                // Use enhanced regeneration rate from the mushroom
                state.stamina += delta * InteractableStaminaMushroom.RegenRate;
            }
            else if (!staminaRegenCooldown.isTimerRunning)
            {
                // Use normal regeneration rate
                state.stamina += delta * regenerationRate;
            }
        }

        // Catches regen overshoot and negative values left by ReduceStamina.
        state.stamina = Mathf.Clamp(state.stamina, 0, maxStamina);
    }

    protected override State GetInitialState()
    {
        // Players start at full stamina.
        return new State
        {
            stamina = maxStamina
        };
    }

    public struct State : IPredictedData<State>
    {
        public float stamina;
        public void Dispose() { }
    }
}
