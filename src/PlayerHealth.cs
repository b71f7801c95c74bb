/*
 * Tracks one player's health as client-predicted state, so that health changes are simulated each
 * tick and reconciled by the prediction framework. Unity trigger and collision callbacks, plus
 * outside callers such as EnemyDamage, StartBurn, StartPoison and IncreaseHealth, start timers or
 * change health directly. Simulate then applies regeneration, poison, flame and lava damage from
 * those timers and handles death. UpdateView reads the same timers and the interpolated state to
 * drive the health bars, screen overlays, particles and looping audio. The TimerModules are
 * created in LateAwake, so every other member depends on it having run first.
 */
using PurrNet.Prediction;
using UnityEngine;
using PurrNet;
using UnityEngine.UI;
using TMPro;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using PurrNet.Modules;

/// <summary>
/// State carries only currentHealth. Input carries a kill flag gathered from the keyboard.
/// </summary>
public class PlayerHealth : PredictedIdentity<PlayerHealth.Input, PlayerHealth.State>
{
    [SerializeField] float maxHealth;
    [SerializeField] private float invinsibilityPeriod = 60f;
    [SerializeField] private Slider ownerHealthBar;
    [SerializeField] private Slider observerHealthBar;
    [SerializeField] private TMP_Text ownerHealthBarText;

    [SerializeField] CanvasGroup damageVolume, flameVolume, poisonVolume, slimeVolume;
    [SerializeField] GameObject flameParticles, poisonParticles, slimeParticles;
    [SerializeField] GameObject healthMushroomDisplay;
    
    [SerializeField] AudioSource poisonLoop, flameLoop, frostLoop;

    [SerializeField] ParticleSystem deathParticles;

    /// <summary>
    /// Blocks health loss from TakeDamage and from poison and flame in Simulate, but not lava
    /// damage. Public so that other components can read or restart it.
    /// </summary>
    [HideInInspector] public TimerModule invulnerabilityTimer;
    /// <summary>
    /// A 0.1 s window started by each applied hit, during which further TakeDamage calls return
    /// false unless they ignore invulnerability.
    /// </summary>
    TimerModule damageCooldown;
    /// <summary>
    /// Restarted for 12 s by every accepted TakeDamage call. Passive regeneration waits until it
    /// stops.
    /// </summary>
    TimerModule healthRegenCooldown;
    [HideInInspector] public TimerModule mushroomRegenTimer;
    TimerModule flameTimer, lavaTimer, poisionTimer;

    private PlayerInteractManager interactManager;
    private PlayerRigidbodyMovement rigidbodyMovement;
    private PlayerGroundedCheck groundedCheck;

    /// <summary>
    /// Overlay strength the damage volume eases toward. It keeps its last value on frames with no
    /// verified state.
    /// </summary>
    private float targetWeight;
    private const float HealthRegen = 0.5f;
    private const float HealthRegenCooldown = 12f;

    protected override void LateAwake()
    {
        invulnerabilityTimer = new TimerModule(this);
        damageCooldown = new TimerModule(this);
        healthRegenCooldown = new TimerModule(this);
        mushroomRegenTimer = new TimerModule(this);
        flameTimer = new TimerModule(this);
        lavaTimer = new TimerModule(this);
        poisionTimer = new TimerModule(this);

        interactManager = GetComponent<PlayerInteractManager>();
        groundedCheck = GetComponent<PlayerGroundedCheck>();
        rigidbodyMovement = GetComponent<PlayerRigidbodyMovement>();
        
        // Players start with a spawn-protection period outside scenes whose name contains "Lobby".
        if (!SceneManager.GetActiveScene().name.Contains("Lobby"))
        {
            invulnerabilityTimer.StartTimer(invinsibilityPeriod);
        }
    }

    /// <summary>
    /// Looks up the movement component again after ownership changes, because UpdateView reads its
    /// slime and freeze timers every frame.
    /// </summary>
    public override void OnViewOwnerChanged(PlayerID? oldOwner, PlayerID? newOwner)
    {
        rigidbodyMovement = GetComponent<PlayerRigidbodyMovement>();
    }

    void OnTriggerEnter(Collider other)
    {
        // Only the server reacts to triggers, so hazards are applied once and not by every
        // predicting client.
        if (predictionManager.isServer && other != null)
        {
            if (other.gameObject.layer.Equals(LayerMask.NameToLayer("DeathTrigger")))
            {
                // Passing maxHealth with ignoreInvulnerability bypasses the spawn protection and
                // the 0.1 s damage cooldown, so entering a death trigger always kills.
                TakeDamage((int)maxHealth, out _, ulong.MaxValue, true);
                return;
            }
        }

        if (predictionManager.isServer && other != null)
        {
            if (other.gameObject.layer.Equals(LayerMask.NameToLayer("Flame Trigger")))
            {
                // Touching lava ends any remaining spawn protection.
                invulnerabilityTimer.StopTimer();
                
                if (lavaTimer.isTimerRunning)
                {
                    lavaTimer.StopTimer();
                }
                
                // A 20 s timer covers the time spent standing in lava. On exit it is replaced by a
                // 2 s timer, so burning lingers briefly after leaving: 2 s at 25 per second is 50
                // extra damage unless water stops it.
                lavaTimer.StartTimer(20f);
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (predictionManager.isServer && other != null)
        {
            if (other.gameObject.layer.Equals(LayerMask.NameToLayer("Flame Trigger")))
            {
                if (lavaTimer.isTimerRunning)
                {
                    lavaTimer.StopTimer();
                }
                
                lavaTimer.StartTimer(2f);
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (predictionManager.isServer && collision != null)
        {
            if (collision.gameObject.layer.Equals(LayerMask.NameToLayer("Minor Damage Collision")))
            {
                // Knockback is applied before the damage check, so the player is pushed even
                // during the damage cooldown or spawn protection.
                GetComponent<PlayerRigidbodyMovement>().AddKnockBack(collision.transform.position, 5f);
                TakeDamage(5, out _, ulong.MaxValue);
            }
        }
    }

    public void EnemyDamage(int amount, Vector3 source)
    {
        GetComponent<PlayerRigidbodyMovement>().AddKnockBack(source, 10f);
        TakeDamage(amount, out _, ulong.MaxValue);
    }

    protected override void UpdateInput(ref Input input)
    {
        // OR-assignment keeps a press seen in any frame until the framework consumes the input, so
        // presses between ticks are not lost.
        input.killButton |= Keyboard.current?.kKey.wasPressedThisFrame == true;
    }

    public void StartBurn()
    {
        // Stopping before starting restarts the full duration instead of stacking it. The same
        // applies to StartPoison.
        if (flameTimer.isTimerRunning)
        {
            flameTimer.StopTimer();
        }
        
        flameTimer.StartTimer(SwordEnchantments.flameDuration);
    }
    
    public void StartPoison()
    {
        if (poisionTimer.isTimerRunning)
        {
            poisionTimer.StopTimer();
        }
        
        poisionTimer.StartTimer(SwordEnchantments.poisonDuration);
    }

    public void StartMushroomRegenTimer()
    {
        mushroomRegenTimer.StartTimer(InteractableHealthMushroom.Duration);
    }

    protected override State GetInitialState()
    {
        return new State
        {
            currentHealth = maxHealth,
        };
    }

    protected override void UpdateView(State viewState, State? verified)
    {
        // The owner, or someone spectating this player's owner, sees first-person UI. Everyone
        // else sees the floating observer bar.
        bool canSeeUI = isOwner || (owner != null && SpectatingManager.IsSpectating(owner.Value.id.value));

        flameParticles.SetActive(flameTimer.isTimerRunning || lavaTimer.isTimerRunning);
        poisonParticles.SetActive(poisionTimer.isTimerRunning);
        slimeParticles.SetActive(rigidbodyMovement.slimeTimer.isTimerRunning);

        if (canSeeUI)
        {
            if (verified.HasValue)
            {
                // InverseLerp(1, 0, f) inverts the health fraction. At 25% health the overlay
                // target is 0.75, and at full health it is 0.
                targetWeight = Mathf.InverseLerp(1, 0f, Mathf.Clamp01(verified.Value.currentHealth / maxHealth));
            }

            targetWeight = Mathf.Clamp01(targetWeight);
            // Frame-rate-scaled lerps ease each overlay and loop volume toward its target, so they
            // fade in and out instead of snapping.
            damageVolume.alpha = Mathf.Clamp01(Mathf.Lerp(damageVolume.alpha, targetWeight, 8f * Time.deltaTime));

            //Using viewState so its smooth
            ownerHealthBar.value = viewState.currentHealth / maxHealth;
            ownerHealthBarText.text = ((int)viewState.currentHealth).ToString() + "/" + maxHealth.ToString();

            float flameWeight = flameTimer.isTimerRunning || lavaTimer.isTimerRunning ? 1 : 0;
            float poisonWeight = poisionTimer.isTimerRunning ? 1 : 0;
            float slimeWeight = rigidbodyMovement.slimeTimer.isTimerRunning ? 1 : 0;

            flameVolume.alpha = Mathf.Clamp01(Mathf.Lerp(flameVolume.alpha, flameWeight, 6f * Time.deltaTime));
            poisonVolume.alpha = Mathf.Clamp01(Mathf.Lerp(poisonVolume.alpha, poisonWeight, 6f * Time.deltaTime));
            slimeVolume.alpha = Mathf.Clamp01(Mathf.Lerp(slimeVolume.alpha, slimeWeight, 4f * Time.deltaTime));

            flameLoop.volume = Mathf.Clamp01(Mathf.Lerp(flameLoop.volume, flameWeight, 6f * Time.deltaTime)) * 0.5f;

            // Poison and slime share one audio loop.
            float poisonLoopWeight = (poisionTimer.isTimerRunning || rigidbodyMovement.slimeTimer.isTimerRunning) ? 1 : 0;
            poisonLoop.volume = Mathf.Clamp01(Mathf.Lerp(poisonLoop.volume, poisonLoopWeight, 6f * Time.deltaTime)) * 0.5f;
            
            bool isFrozen = rigidbodyMovement.freezeTimer.isTimerRunning;
            float frostWeight = isFrozen ? 1 : 0;
            frostLoop.volume = Mathf.Clamp01(Mathf.Lerp(frostLoop.volume, frostWeight, 6f * Time.deltaTime)) * 0.5f;
            
            
            
            Vector3 desiredMushroomScale = mushroomRegenTimer.isTimerRunning ? Vector3.one : Vector3.zero;
            healthMushroomDisplay.transform.localScale =
                Vector3.Lerp(healthMushroomDisplay.transform.localScale, desiredMushroomScale, 8f * Time.deltaTime);
            // The mushroom icon is hidden once its shrinking scale falls below 0.1 in magnitude,
            // so it vanishes only after the shrink animation.
            healthMushroomDisplay.SetActive(healthMushroomDisplay.transform.localScale.magnitude > 0.1f);
        }
        else
        {
            // The observer bar grows to 1.75 scale when the main camera is within 35 units and
            // shrinks to zero beyond that.
            Vector3 desiredScale = Vector3.Distance(Camera.main.transform.position, observerHealthBar.transform.position) <= 35 ? Vector3.one * 1.75f : Vector3.zero;
            observerHealthBar.transform.parent.localScale =
                Vector3.Lerp(observerHealthBar.transform.parent.localScale, desiredScale, 5f * Time.deltaTime);
            
            observerHealthBar.value = viewState.currentHealth / maxHealth;
            // Overlays are zeroed for non-owners so that another player's status effects never
            // tint the local screen.
            damageVolume.alpha = 0;
            flameVolume.alpha = 0;
            poisonVolume.alpha = 0;
            slimeVolume.alpha = 0;
        }
    }

    protected override void Simulate(Input input, ref State state, float delta)
    {
        // Regeneration happens only below max health. A mushroom heal takes priority, and passive
        // regen at 0.5 per second resumes only once the 12 s post-hit cooldown ends. At a delta of
        // 0.02, passive regen adds 0.01 per tick.
        if (state.currentHealth < maxHealth)
        {
            if (mushroomRegenTimer.isTimerRunning)
            {
                state.currentHealth += delta * InteractableHealthMushroom.RegenRate;
            }
            else if (!healthRegenCooldown.isTimerRunning)
            {
                state.currentHealth += delta * HealthRegen;
            }
        }

        if (!invulnerabilityTimer.isTimerRunning)
        {
            if (poisionTimer.isTimerRunning)
            {
                state.currentHealth -= delta * SwordEnchantments.poisonDamage;
            }

            if (flameTimer.isTimerRunning)
            {
                state.currentHealth -= delta * SwordEnchantments.flameDamage;
                
                if (groundedCheck.InWater())
                {
                    flameTimer.StopTimer();
                }
            }
        }
        
        // Lava damage of 25 per second is outside the invulnerability check, so it applies even
        // while invulnerabilityTimer runs. Water ends it early.
        if (lavaTimer.isTimerRunning)
        {
            state.currentHealth -= delta * 25f;
            
            if (groundedCheck.InWater())
            {
                lavaTimer.StopTimer();
            }
        }
        
        // The int cast truncates, so any health below 1, such as 0.7, counts as dead.
        if ((int)state.currentHealth <= 0)
        {
            if (SceneManager.GetActiveScene().name.Contains("Training"))
            {
                state.currentHealth = maxHealth;
                return;
            }
            
            // Effects and sound are skipped during replays, so resimulating past ticks does not
            // spawn duplicate death particles.
            if (!predictionManager.isReplaying)
            {
                ParticleSystem deathParts = Instantiate(deathParticles, transform.position, Quaternion.identity);
                Destroy(deathParts.gameObject, 2f);
                
                AudioManager.instance.Play("Death", deathParts.transform);
            }
            

            // The held item is released and dropped before the player object is deleted, so it
            // stays in the world.
            if (interactManager.currentState.heldItem.HasValue)
            {
                interactManager.currentState.heldItem.Value.GetIdentity<InteractableItem>(predictionManager).owner = null;
                interactManager.currentState.heldItem.Value.GetIdentity<InteractableItem>(predictionManager).Drop();
            }

            predictionManager.hierarchy.Delete(gameObject);

            if (InstanceHandler.TryGetInstance(out RoundRunningState roundState))
            {
                roundState.PlayerDied(owner);
            }
        }

        // The final clamp keeps health within 0 and maxHealth after regen and damage overshoot.
        state.currentHealth = Mathf.Clamp(state.currentHealth, 0, maxHealth);
    }

    /// <summary>
    /// Writes straight to currentState. Stopping the regen cooldown lets passive regeneration
    /// resume right away.
    /// </summary>
    public void IncreaseHealth(float amount)
    {
        currentState.currentHealth += amount;
        currentState.currentHealth = Mathf.Clamp(currentState.currentHealth, 0, maxHealth);
        
        if (healthRegenCooldown.isTimerRunning)
        {
            healthRegenCooldown.StopTimer();
        }
    }

    /// <summary>
    /// Returns false only when the 0.1 s damage cooldown blocks the hit. During spawn protection it
    /// still returns true and restarts the regen cooldown, but leaves health unchanged.
    /// killedPlayer is true only when a known attacker holding a sword brings health to zero, and
    /// that sword's kill count is incremented.
    /// </summary>
    public bool TakeDamage(int amount, out bool killedPlayer, ulong attackingPlayer = ulong.MaxValue, bool ignoreInvulnerability = false)
    {
        killedPlayer = false;

        if (damageCooldown.isTimerRunning && !ignoreInvulnerability)
        {
            return false;
        }

        // Hit feedback is skipped during replays and for damage of 1 or less. Protected hits flash
        // the overlay at half strength.
        if (!predictionManager.isReplaying && amount > 1)
        {
            if (isOwner || (owner != null && SpectatingManager.IsSpectating(owner.Value.id.value)))
            {
                if (!invulnerabilityTimer.isTimerRunning || ignoreInvulnerability)
                {
                    damageVolume.alpha = 1f;
                }
                else
                {
                    damageVolume.alpha = .5f;
                }
            }

            // The damage sound plays here only for hits without an attacking player, such as
            // hazards and enemies.
            if (attackingPlayer == ulong.MaxValue)
            {
                AudioManager.instance.Play("Damage", transform);
            }
        }

        if (!invulnerabilityTimer.isTimerRunning || ignoreInvulnerability)
        {
            currentState.currentHealth -= amount;
            damageCooldown.StartTimer(.1f);
            
            if (attackingPlayer != ulong.MaxValue && currentState.currentHealth <= 0 &&
                PlayerManager.players.ContainsKey(attackingPlayer) && 
                PlayerManager.players[attackingPlayer].InteractManager.currentState.heldItem.HasValue &&
                PlayerManager.players[attackingPlayer].InteractManager.currentState.heldItem.GetIdentity<InteractableItem>(predictionManager).TryGetComponent(out InteractableSword sword))
            {
                sword.swordStats.currentState.swordKills++;
                killedPlayer = true;
            }
        }
        
        if (healthRegenCooldown.isTimerRunning)
        {
            healthRegenCooldown.StopTimer(true);
        }
        
        healthRegenCooldown.StartTimer(HealthRegenCooldown);

        return true;
    }

    public struct Input : IPredictedData
    {
        public bool killButton;

        public void Dispose() { }
    }

    /// <summary>
    /// Health arithmetic for the IPredictedData&lt;State&gt; contract. Each operation copies the
    /// input state and changes only currentHealth.
    /// </summary>
    public struct State : IPredictedData<State>
    {
        public float currentHealth;

        public void Dispose() { }

        public State Add(State a, State b)
        {
            State c = a;

            c.currentHealth = a.currentHealth + b.currentHealth;

            return c;
        }

        public State Negate(State a)
        {
            State b = a;

            b.currentHealth = -a.currentHealth;

            return b;
        }

        public State Scale(State a, float b)
        {
            State c = a;

            c.currentHealth = a.currentHealth * b;

            return c;
        }
    }
}
