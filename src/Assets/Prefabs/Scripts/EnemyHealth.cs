/*
 * Predicted enemy health. Health lives in a State struct that the prediction system rolls back and
 * runs again, and the burn, poison, slime and freeze timers are modules created in LateAwake.
 * Simulate drains health while the burn or poison timer runs; once whole health reaches zero it
 * plays death effects, spawns one loot item and deletes the object. TakeDamage applies knockback
 * and takes health straight from currentState, and UpdateView turns the timers into particle
 * objects and shows a health bar that fades with distance. On the server, entering a death or
 * flame trigger deals full health as damage.
 */
using PurrNet;
using PurrNet.Prediction;
using PurrNet.Voice;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class PredictionAnimationExtensions
{
    /// <summary>
    /// Owners show effects only outside replays; other peers show them only when
    /// predictionManager.isVerified is true.
    /// </summary>
    public static bool CanAnimate(this PredictedIdentity identity)
    {
        if (identity.isOwner)
            return !identity.predictionManager.isReplaying;

        return identity.predictionManager.isVerified;
    }
}

public class EnemyHealth : PredictedIdentity<EnemyHealth.State>
{
   [SerializeField] private float maxHealth;
   [SerializeField] private PredictedRigidbody predictedRigidbody;
   [SerializeField] private FlashMaterials flashMaterials;
   [SerializeField] private ParticleSystem deathParticles;
   [SerializeField] private ParticleSystem damageParticles;
   [SerializeField] private GameObject[] loot;
   [SerializeField] private GameObject flameParticles;
   [SerializeField] private GameObject poisonParticles;
   [SerializeField] private GameObject slimeParticles;
   [SerializeField] private GameObject freezeParticles;


   [SerializeField] private Slider healthBar;
   
   /// <summary>
   /// Add, Negate and Scale work only on currentHealth, for example Scale(80, 0.5) gives 40;
   /// PurrEquals compares health exactly.
   /// </summary>
   public struct State : IPredictedData<State>
   {
      public float currentHealth;
      public void Dispose() { }
      public State Add(State a, State b)
      {
         var ret = a;
         ret.currentHealth = a.currentHealth + b.currentHealth;
         return ret;
      }
      public State Negate(State a)
      {
         var ret = a;
         ret.currentHealth = -a.currentHealth;
         return ret;
      }
      public State Scale(State a, float b)
      {
         var ret = a;
         ret.currentHealth = a.currentHealth * b;
         return ret;
      }
      public bool PurrEquals(State other)
      {
         if (other.currentHealth != currentHealth)
            return false;

         return true;
      }
   }

   /// <summary>
   /// Poison and flame run only through StartPoison and StartBurn; the slime and freeze timers are
   /// public. All four exist only after LateAwake.
   /// </summary>
   private TimerModule poisionTimer;
   private TimerModule flameTimer;
   [HideInInspector] public TimerModule slimeTimer;
   [HideInInspector] public TimerModule freezeTimer;
   protected override void LateAwake()
   {
      flameTimer = new TimerModule(this, false);
      poisionTimer = new TimerModule(this, false);
      slimeTimer = new TimerModule(this, false);
      freezeTimer = new TimerModule(this, false);
   }

   private void OnTriggerEnter(Collider other)
   {
      // Only the server applies trigger kills; the lethal hit carries no knockback and no attacker
      // id (ulong.MaxValue).
      if (predictionManager.isServer && other != null)
      {
         if (other.gameObject.layer.Equals(LayerMask.NameToLayer("DeathTrigger")))
         {
            // The int cast drops fractions: a maxHealth of 10.7 deals 10 and leaves 0.7, which
            // Simulate still counts as dead because (int)0.7 is 0.
            TakeDamage((int)maxHealth, 0, predictedRigidbody.position, ulong.MaxValue);
            return;
         }
      }
      
      if (predictionManager.isServer && other != null)
      {
         if (other.gameObject.layer.Equals(LayerMask.NameToLayer("Flame Trigger")))
         {
            TakeDamage((int)maxHealth, 0, predictedRigidbody.position, ulong.MaxValue);
         }
      }
   }

   public void StartBurn()
   {
      // A new hit restarts the timer for its full duration instead of adding to the time left.
      if (flameTimer.isTimerRunning) flameTimer.StopTimer();
      flameTimer.StartTimer(SwordEnchantments.flameDuration);
   }

   public void StartPoison()
   {
      if (poisionTimer.isTimerRunning) poisionTimer.StopTimer();
      poisionTimer.StartTimer(SwordEnchantments.poisonDuration);
   }
   public void StartFreeze()
   {
      if (freezeTimer.isTimerRunning) freezeTimer.StopTimer();
      freezeTimer.StartTimer(SwordEnchantments.FreezeDuration);
   }

   public void StartSlime()
   {
      // The flash shows only outside replays, but the timer restarts either way.
      if (!predictionManager.isReplaying) flashMaterials.StartFlash();        
      
      if (slimeTimer.isTimerRunning) slimeTimer.StopTimer();
      
      slimeTimer.StartTimer(interactableSlimeBall.Duration);

   }
   
   protected override void UpdateView(State viewState, State? verified)
   {
      flameParticles.SetActive(flameTimer.isTimerRunning);
      poisonParticles.SetActive(poisionTimer.isTimerRunning);
      slimeParticles.SetActive(slimeTimer.isTimerRunning);
      freezeParticles.SetActive(freezeTimer.isTimerRunning);
      
      // The bar grows to 1.75 when the main camera is within 35 units and shrinks toward zero
      // beyond that; a lerp factor of 5·deltaTime at 60 fps closes about 8% of the gap each frame.
      var scale = Vector3.Distance(Camera.main.transform.position, healthBar.transform.position) <= 35 ? Vector3.one * 1.75f : Vector3.zero;
      healthBar.transform.parent.localScale = Vector3.Lerp(healthBar.transform.parent.localScale, scale, 5 * Time.deltaTime);
      // The bar shows health as a fraction of maxHealth: 25 of 100 gives 0.25.
      healthBar.value = viewState.currentHealth / maxHealth;
   }

   protected override void Simulate(ref State state, float delta)
   {
      if (poisionTimer.isTimerRunning)
      {
         // Damage is per second, scaled by tick delta: a poisonDamage of 5 with delta 0.02 takes
         // off 0.1; poison and flame add together.
         state.currentHealth -= delta * SwordEnchantments.poisonDamage;
      }
      
      if (flameTimer.isTimerRunning)
      {
         state.currentHealth -= delta * SwordEnchantments.flameDamage;
      }

      // The cast truncates, so any health below 1, such as 0.9, counts as dead.
      if ((int)state.currentHealth <= 0)
      {
         // Only the effects depend on replay; loot creation and deletion go through
         // predictionManager.hierarchy on every run.
         if (!predictionManager.isReplaying)
         {
            var particles = UnityProxy.Instantiate(deathParticles, transform.position, Quaternion.identity);
            UnityProxy.Destroy(particles.gameObject, 2);
            AudioManager.instance.Play("Death", particles.transform);
         }
         
         SpawnLoot();
         
         predictionManager.hierarchy.Delete(gameObject);
      }
      
      // Clamping after the death check keeps stored health within 0 and maxHealth.
      state.currentHealth = Mathf.Clamp(state.currentHealth, 0, maxHealth);
   }

   
   public void SpawnLoot()
   {
      // Seeding from the prediction manager's seed means the same seed always gives the same loot
      // pick and rotation.
      Random.InitState((int)predictionManager.random.seed);
      // loot must hold at least one prefab; with an empty array, Range(0, 0) returns 0 and the
      // index fails.
      var randomLoot = loot[Random.Range(0, loot.Length)];
      // The integer Range gives whole degrees from 0 to 359.
      var randomRotation = Quaternion.Euler(0, Random.Range(0, 360), 0);
      predictionManager.hierarchy.Create(randomLoot, predictedRigidbody.position, randomRotation);
   }
   
   public bool TakeDamage(int amount, float knockBack, Vector3 knockbackSource, ulong attackingPlayer = ulong.MaxValue)
   {
      // Hits of 1 or less still change health and knockback but show no particles, flash or sound.
      if (this.CanAnimate() && amount > 1)
      {
         var particles = UnityProxy.Instantiate(damageParticles, transform.position, Quaternion.identity);
         UnityProxy.Destroy(particles.gameObject, 2);
         
         flashMaterials.StartFlash();
         
         AudioManager.instance.Play("Damage", transform);
      }
      
      // If the source sits at the enemy's own position, this normalizes to zero and the push below
      // goes straight up.
      Vector3 forceDirection = (predictedRigidbody.position - knockbackSource).normalized;

      // For a horizontal direction (1,0,0), adding (0,0.5,0) and normalizing gives about
      // (0.894,0.447,0), which is then multiplied by knockBack·3.
      predictedRigidbody.AddForce((forceDirection + Vector3.up * 0.5f).normalized * knockBack * 3, ForceMode.VelocityChange);
      
      // Health is changed in currentState outside Simulate, so death is caught on the next
      // Simulate tick; the method always returns true.
      currentState.currentHealth -= amount;
      return true;
   }
   
   /// <summary>
   /// Each enemy starts at full health.
   /// </summary>
   protected override State GetInitialState()
   {
      return new State
      {
         currentHealth = maxHealth
      };
   }
}
