/*
 * Runs a networked, client-predicted melee weapon (sword, axe or spear) on PurrNet's prediction
 * loop. Simulate reads merged mouse input each tick, spends the owner's stamina and starts a
 * cooldown plus a damage timer. When the damage timer ends, TryDealDamage sweeps a sphere in front
 * of the owner's camera and sends each hit to DealDamage, DamageTrainingDummy or DamageEnemy.
 * Blocking lives in State and the parry window in parryTimer, and the attacker's DealDamage reads
 * both on the target's sword. A fast-moving thrown weapon also deals damage through
 * PredictedCollision. UpdateView moves two detached world-space labels, and DestroyStats removes
 * them when the weapon goes away.
 */
using UnityEngine;
using PurrNet;
using PurrNet.Prediction;
using Steamworks;
using TMPro;
using UnityEngine.UI;

public class InteractableSword : PredictedIdentity<InteractableSword.Input, InteractableSword.State>
{
    /// <summary>
    /// Base timings: Simulate turns parryTime into parryTime * 5 / attackSpeed and attackTime into
    /// attackTime * 7 / attackSpeed, while blockTime and blockCooldown are used as plain seconds.
    /// </summary>
    [SerializeField] private float attackTime;
    [SerializeField] private float parryTime;
    [SerializeField] private float blockTime;
    [SerializeField] private float blockCooldown;
    [SerializeField] private float parryStunTime;
    /// <summary>
    /// Scaled in Simulate as staminaRequirement / attackSpeed * 85, so with 0.1 and attackSpeed 2
    /// each swing costs 4.25 stamina.
    /// </summary>
    [SerializeField] private float staminaRequirement;
    /// <summary>
    /// Feeds GetKnockback for hits, and is multiplied by 7 as a velocity change that bounces a
    /// thrown weapon off what it struck.
    /// </summary>
    [SerializeField] private float knockback;
    /// <summary>
    /// blockStamina is drained per second while a block is held, and blockStaminaStart is paid once
    /// when the block begins.
    /// </summary>
    [SerializeField] private float blockStamina;
    [SerializeField] private float blockStaminaStart;
    [SerializeField] public float weaponThrowMultiplier = 1f;

    /// <summary>
    /// Both displays are unparented in LateAwake, so they don't spin with the weapon; UpdateView
    /// eases them toward points above the mesh instead.
    /// </summary>
    [SerializeField] private GameObject swordStatsDisplay;
    [SerializeField] private GameObject swordHeatDisplay;

    [SerializeField] private GameObject damagePopUpPrefab;
    [SerializeField] private ParticleSystem damageParticles;
    [SerializeField] private ParticleSystem blockParticles;
    [SerializeField] private ParticleSystem parryParticles;

    /// <summary>
    /// cooldownTimer gates new swings, damageTimer delays the hit until mid-swing, parryTimer is
    /// the parry window opened by a block, and blockCooldownTimer stops an instant re-block.
    /// </summary>
    private TimerModule cooldownTimer;
    private TimerModule damageTimer;
    private TimerModule parryTimer;
    private TimerModule blockCooldownTimer;

    private TMP_Text statsName;
    private TMP_Text statsDamage;
    private TMP_Text statsAttackSpeed;
    private TMP_Text statsRange;
    private TMP_Text statsDurability;
    private TMP_Text statsEdgeRetention;

    private TMP_Text heatLabel;
    private Slider statsDurabilitySlider;
    private Image statsDurabilitySliderFill;

    [HideInInspector] public InteractableItem interactableItem;
    [HideInInspector] public SwordHeat swordHeat;
    [HideInInspector] public SwordStats swordStats;
    [HideInInspector] public SwordMesh swordMesh;
    [HideInInspector] public SwordHandleHandler swordHandle;
    [HideInInspector] public SwordEnchantments swordEnchantments;
    [HideInInspector] public MeshCollider meshCollider;
    [HideInInspector] public FlashMaterials flashMaterials;
    [HideInInspector] public PredictedRigidbody predictedRigidbody;
    
    /// <summary>
    /// Animator trigger hashes are computed once for all instances instead of hashing strings on
    /// each swing.
    /// </summary>
    static readonly int SwordAttack1 = Animator.StringToHash("Sword Attack 1");
    static readonly int SwordAttack2 = Animator.StringToHash("Sword Attack 2");
    static readonly int SpearAttack = Animator.StringToHash("Spear Attack");
    static readonly int StartBlock = Animator.StringToHash("Start Block");
    static readonly int StopBlock = Animator.StringToHash("Stop Block");

    /// <summary>
    /// Order matters here: the timers must exist before damageTimer.onTimerEnded is wired to
    /// TryDealDamage. The display children are looked up by fixed paths, so a renamed child makes
    /// Find return null and the GetComponent call that follows throw.
    /// </summary>
    protected override void LateAwake()
    {
        cooldownTimer = new TimerModule(this, false);
        damageTimer = new TimerModule(this, false);
        parryTimer = new TimerModule(this, false);
        blockCooldownTimer = new TimerModule(this, false);

        interactableItem = GetComponent<InteractableItem>();
        swordHeat = GetComponent<SwordHeat>();
        swordStats = GetComponent<SwordStats>();
        swordMesh = GetComponent<SwordMesh>();
        swordHandle = GetComponent<SwordHandleHandler>();
        swordEnchantments = GetComponent<SwordEnchantments>();
        meshCollider = GetComponent<MeshCollider>();
        flashMaterials = GetComponent<FlashMaterials>();

        statsName = swordStatsDisplay.transform.Find("Backdrop/Name").GetComponent<TMP_Text>();
        statsDamage = swordStatsDisplay.transform.Find("Backdrop/Damage/Text").GetComponent<TMP_Text>();
        statsAttackSpeed = swordStatsDisplay.transform.Find("Backdrop/Attack Speed/Text").GetComponent<TMP_Text>();
        statsRange = swordStatsDisplay.transform.Find("Backdrop/Range/Text").GetComponent<TMP_Text>();
        statsDurability = swordStatsDisplay.transform.Find("Backdrop/Durability/Text").GetComponent<TMP_Text>();
        statsEdgeRetention = swordStatsDisplay.transform.Find("Backdrop/Edge Retention/Text").GetComponent<TMP_Text>();

        statsDurabilitySlider = swordStatsDisplay.transform.Find("Backdrop/Durability Bar").GetComponent<Slider>();
        statsDurabilitySliderFill = swordStatsDisplay.transform.Find("Backdrop/Durability Bar/Fill").GetComponent<Image>();

        heatLabel = swordHeatDisplay.transform.Find("Backdrop/Name").GetComponent<TMP_Text>();
        
        predictedRigidbody = GetComponent<PredictedRigidbody>();
        // Thrown-weapon damage comes only from this physics callback, not from the swing timer.
        predictedRigidbody.onCollisionEnter += PredictedCollision;
        
        
        damageTimer.onTimerEnded += TryDealDamage;

        // Passing false for worldPositionStays detaches the labels into the scene root. They then
        // start at 0.5 and 1 unit above the mesh centre.
        swordStatsDisplay.transform.SetParent(null, false);
        swordHeatDisplay.transform.SetParent(null, false);
        swordHeatDisplay.transform.position = meshCollider.bounds.center + Vector3.up * 0.5f;
        swordStatsDisplay.transform.position = meshCollider.bounds.center + Vector3.up;
    }
    
    /// <summary>
    /// Handles impacts while the weapon is a free rigidbody. Players, training dummies and enemies
    /// are checked by three separate ifs, so an object carrying more than one of these components
    /// gets each handled.
    /// </summary>
    private void PredictedCollision(GameObject other, PhysicsCollision physicsEvent)
    {
        if (other == null)
            return;
        
        if (other.TryGetComponent(out PlayerManager hitPlayer) && hitPlayer.owner.HasValue)
        {
            // latestOwner holds the last player who wielded the weapon, so a thrown blade never
            // hurts its own thrower.
            if (currentState.latestOwner.HasValue && currentState.latestOwner == hitPlayer.owner.Value.id.value)
            {
                return;
            }
            // Only contact above 3 units per second counts, so a weapon lying on or sliding
            // against someone deals no damage.
            if (predictedRigidbody.linearVelocity.magnitude > 3f)
            {
                // When owner has no value, DealDamage measures block and parry facing from the
                // weapon's own position.
                DealDamage(hitPlayer, owner, out var killedPlayer);
                
                // Steam achievements are set only on the machine of the player who threw the
                // weapon. A kill is counted if DealDamage reports one or the target's health is
                // already at or below zero.
                if (currentState.latestOwner.HasValue && predictionManager.localPlayer.HasValue && currentState.latestOwner.Value == predictionManager.localPlayer.Value.id.value)
                {
                    if (killedPlayer || hitPlayer.PlayerHealth.currentState.currentHealth <= 0f)
                    {
                        SteamUserStats.SetAchievement("THROW_KILL");
                        SteamUserStats.StoreStats();
                    }

                    SteamUserStats.SetAchievement("THROW_ON_PLAYER");
                    SteamUserStats.StoreStats();
                }
                
                // Pushes the weapon itself away from the struck object at knockback * 7, so it
                // rebounds instead of resting in the target.
                predictedRigidbody.AddForce((transform.position - other.transform.position).normalized * knockback * 7f, ForceMode.VelocityChange);
            }
        }
        if (other.TryGetComponent(out TrainingDummy dummy))
        {
            if (predictedRigidbody.linearVelocity.magnitude > 3f)
            {
                DamageTrainingDummy(dummy);
                predictedRigidbody.AddForce((transform.position - other.transform.position).normalized * knockback * 7f, ForceMode.VelocityChange);
            }
        }
        // The enemy lookup uses the collider's root, so hitting any child collider of an enemy
        // still finds its EnemyHealth.
        if (other.transform.root.TryGetComponent(out EnemyHealth enemy))
        {
            if (predictedRigidbody.linearVelocity.magnitude > 3f)
            {
                DamageEnemy(enemy);
                predictedRigidbody.AddForce((transform.position - other.transform.position).normalized * knockback * 7f, ForceMode.VelocityChange);
            }
        }
    }
    
    /// <summary>
    /// Needed because the labels were unparented and would outlive the weapon. Unity's null check
    /// makes a second call from either OnDestroy or Destroyed harmless.
    /// </summary>
    public void DestroyStats()
    {
        if (swordStatsDisplay)
            UnityProxy.Destroy(swordStatsDisplay);
        if (swordHeatDisplay)
            UnityProxy.Destroy(swordHeatDisplay);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        DestroyStats();
    }

    protected override void Destroyed()
    {
        DestroyStats();
    }
    
    /// <summary>
    /// Blocking is rolled-back predicted state, while the parry window is read from a running
    /// timer.
    /// </summary>
    bool IsBlocking() => currentState.blocking;
    public bool IsParrying() => parryTimer.isTimerRunning;
    
    /// <summary>
    /// A dot product above 0.45 means the target lies within about 63 degrees of the camera's
    /// forward direction. A target straight ahead gives 1, and one directly to the side gives 0 and
    /// is not faced.
    /// </summary>
    public bool IsFacingTarget(Vector3 targetPosition, Vector3 cameraPosition, Vector3 cameraDirection)
    {
        Vector3 directionToTarget = (targetPosition - cameraPosition).normalized;
        return Vector3.Dot(directionToTarget, cameraDirection) > 0.45f;
    }

    /// <summary>
    /// Called on both weapons after a parry and on the attacker after a block.
    /// </summary>
    public void StopAttacking()
    {
        damageTimer.StopTimer(true);
        
    }
    /// <summary>
    /// Knockback grows as the weapon gets slower: knockback 2 at attackSpeed 1.5 gives 2 / 1.5 * 9
    /// = 12.
    /// </summary>
    public float GetKnockback()
    {
        float timeMultiplier = swordStats.currentState.attackSpeed;
        return knockback * (1f / timeMultiplier) * 9f;
    }

    /// <summary>
    /// Decides parry, then block, then a clean hit, in that order, so a parry wins whenever both
    /// apply. Each path wears durability. All three then reach the break-boost check and edge
    /// dulling at the end.
    /// </summary>
    void DealDamage(PlayerManager target, PlayerID? attackingPlayer, out bool killedPlayer)
    {
        var targetHeldItem = target.InteractManager.currentState.heldItem;
        InteractableSword targetSword = null;
        
        bool blocking = false;
        bool parried = false;
        killedPlayer = false;

        if (targetHeldItem.HasValue)
        {
            // Only a held item that has an InteractableSword can block or parry; any other item
            // leaves both flags false.
            if (targetHeldItem.Value.GetIdentity<InteractableItem>(predictionManager).TryGetComponent(out targetSword))
            {
                Vector3 origin = transform.position;
                // Facing is measured from the attacker's camera if there is an attacker, otherwise
                // from the weapon's position, for example while it is thrown.
                if (attackingPlayer.HasValue)
                {
                    origin = PlayerManager.players[attackingPlayer.Value.id.value].CameraData.currentState.CameraPosition;
                }
                
                blocking = targetSword.IsBlocking() && targetSword.IsFacingTarget(origin, target.CameraData.currentState.CameraPosition, target.CameraData.currentState.CameraForward);
                parried = targetSword.IsParrying() && targetSword.IsFacingTarget(origin, target.CameraData.currentState.CameraPosition, target.CameraData.currentState.CameraForward);
            }
        }

        // Camera shake runs only on the live pass, not on prediction replays, so a resimulated
        // tick doesn't shake again.
        if (!predictionManager.isReplaying)
        {
            if (attackingPlayer.HasValue && attackingPlayer == predictionManager.localPlayer)
                PlayerManager.players[attackingPlayer.Value.id.value].CameraMovement.ShakeCamera(0.6f);
            else if (target.isOwner)
                target.CameraMovement.ShakeCamera(0.6f);
        }
        

        if (parried)
        {
            // A parry pushes the attacker away from the defender's camera, stuns them for
            // parryStunTime and gives the defender 25 stamina.
            if (attackingPlayer.HasValue && target.owner.HasValue)
            {
                var attackOrigin = PlayerManager.players[target.owner.Value.id.value].CameraData.currentState.CameraPosition;
                
                PlayerManager.players[attackingPlayer.Value.id.value].RigidbodyMovement.AddKnockBack(attackOrigin, GetKnockback());
                if (PlayerManager.players.ContainsKey(attackingPlayer.Value.id.value))
                    PlayerManager.players[attackingPlayer.Value.id.value].Stun(parryStunTime);

                target.Stamina.IncreaseStamina(25);
            }
            
            StopAttacking();
            if (targetSword != null)
                targetSword.StopAttacking();
            
            if (targetSword != null)
            {
                // The attacker's weapon loses 1.5 * clamp((defender - attacker durability) * 0.2,
                // 0.1, 3). With defender 20 and attacker 10, the result is 1.5 * 2 = 3; if the
                // attacker's durability is higher, the clamp floors the loss at 0.15.
                float targetDurabilityDif = targetSword.swordStats.currentState.durability - swordStats.currentState.durability;
                swordStats.currentState.durability -= 1.5f * Mathf.Clamp(targetDurabilityDif * 0.2f, 0.1f, 3f);
            }
                
            else
                swordStats.currentState.durability -= 1.5f;

            if (this.CanAnimate())
            {
                Vector3 effectPosition = Vector3.Lerp(transform.position, target.transform.position, 0.5f);
                var partObj = UnityProxy.Instantiate(parryParticles, effectPosition, Quaternion.identity);
                UnityProxy.Destroy(partObj.gameObject, 2f);
                
                AudioManager.instance.Play("Parry", partObj.transform);
                AudioManager.instance.Play("Block", partObj.transform);

                // Flashes the attacker's materials only on machines that don't own that attacker.
                if (attackingPlayer.HasValue)
                {
                    if (PlayerManager.players.ContainsKey(attackingPlayer.Value.id.value))
                    {
                        if (!PlayerManager.players[attackingPlayer.Value.id.value].isOwner)
                        {
                            PlayerManager.players[attackingPlayer.Value.id.value].GetComponent<FlashMaterials>().StartFlash(false);
                        }
                    }
                }
            }
        }
        else if (blocking)
        {
            // A block pushes the attacker back but applies no stun and gives no stamina, unlike a
            // parry.
            if (attackingPlayer.HasValue && target.owner.HasValue)
            {
                var attackOrigin = PlayerManager.players[target.owner.Value.id.value].CameraData.currentState.CameraPosition;
                
                PlayerManager.players[attackingPlayer.Value.id.value].RigidbodyMovement.AddKnockBack(attackOrigin, GetKnockback());
            }
            
            StopAttacking();
            if (targetSword != null)
            {
                // The defending weapon is worn first, based on the attacker's advantage, and then
                // the attacker's loss is computed from the already reduced defender value. With 10
                // against 10, the defender drops to 9.9, which makes the attacker's difference
                // -0.1; it clamps to 0.1, so the attacker also ends at 9.9.
                float targetDurabilityDif  =  swordStats.currentState.durability - targetSword.swordStats.currentState.durability;
                targetSword.swordStats.currentState.durability -= 1f * Mathf.Clamp(targetDurabilityDif * 0.2f, 0.1f, 3f);
                
                float durabilityDif = targetSword.swordStats.currentState.durability - swordStats.currentState.durability;
                swordStats.currentState.durability -= 1f * Mathf.Clamp(durabilityDif * 0.2f, 0.1f, 3f);
            }
                
            else
                swordStats.currentState.durability -= 1f;
            
            // Block particles and sound appear only on the live pass, so replays don't duplicate
            // them.
            if (!predictionManager.isReplaying)
            {
                var partObj = UnityProxy.Instantiate(blockParticles, Vector3.Lerp(transform.position, target.transform.position, 0.5f), Quaternion.identity);
                UnityProxy.Destroy(partObj.gameObject, 2f);
                AudioManager.instance.Play("Block", partObj.transform);
            }
        }
        else if (!blocking)
        {
            // A clean hit hurts only if the weapon is quenched and TakeDamage accepts the damage.
            // Without an owner, ulong.MaxValue is passed as the attacker id.
            bool damaged = false;
            
            if (owner.HasValue)
            {
                damaged = swordHeat.currentState.IsQuenched && target.PlayerHealth.TakeDamage((int)swordStats.currentState.damage, out killedPlayer, owner.Value.id.value, false);
            }
            else
            {
                damaged =  swordHeat.currentState.IsQuenched && target.PlayerHealth.TakeDamage((int)swordStats.currentState.damage, out killedPlayer, ulong.MaxValue, false);
            }
            
            // Drains half the truncated damage from the target's stamina even when no health
            // damage landed. With damage 7.8 the drain is 7 * 0.5 = 3.5.
            target.Stamina.ReduceStamina(((int)swordStats.currentState.damage) * 0.5f);
            // Enchantments, knockback, effects and the 0.5 durability cost all require damage to
            // have landed.
            if (!damaged) return;
            
            if (swordEnchantments.currentState.isEnchanted)
            {
                if (swordEnchantments.currentState.enchantmentType == SwordEnchantments.EnchantmentType.Flames)
                {
                    target.PlayerHealth.StartBurn();
                }
                else if (swordEnchantments.currentState.enchantmentType == SwordEnchantments.EnchantmentType.Poison)
                {
                    target.PlayerHealth.StartPoison();
                }
                else if (swordEnchantments.currentState.enchantmentType == SwordEnchantments.EnchantmentType.Frost)
                {
                    target.RigidbodyMovement.StartFreeze();
                }
            }
            
            
            Vector3 attackOrigin = attackingPlayer.HasValue ? PlayerManager.players[attackingPlayer.Value.id.value].CameraData.currentState.CameraPosition : meshCollider.bounds.center;
            
            // A knockback enchantment multiplies the normal GetKnockback value by
            // SwordEnchantments.knockBackMultiplier instead of adding to it.
            if (swordEnchantments.currentState.isEnchanted && swordEnchantments.currentState.enchantmentType == SwordEnchantments.EnchantmentType.Knockback)
            {
                target.RigidbodyMovement.AddKnockBack(attackOrigin, GetKnockback() * SwordEnchantments.knockBackMultiplier);
            }
            else
            {
                target.RigidbodyMovement.AddKnockBack(attackOrigin, GetKnockback());
            }
            
            if (!predictionManager.isReplaying)
            {
                // The damage sound is skipped when the hit left the target at zero health or
                // below.
                if (target.PlayerHealth.currentState.currentHealth > 0f)
                {
                    AudioManager.instance.Play("Damage", target.transform);
                }
                // The flash, damage pop-up and blood particles appear only on machines that don't
                // own the target, so the victim doesn't see their own pop-up.
                if (!target.isOwner)
                {
                    target.GetComponent<FlashMaterials>().StartFlash(false);
                    
                    var damagePopUp = UnityProxy.Instantiate(damagePopUpPrefab, target.transform.position, Quaternion.identity);
                    damagePopUp.GetComponent<DamagePopUp>().SetDamageText((int)swordStats.currentState.damage);
                    
                    if (swordStats.currentState.damage >= 0.5f)
                    {
                        var partObj = UnityProxy.Instantiate(damageParticles, target.transform.position, Quaternion.identity);
                        partObj.transform.parent = target.transform;
                        UnityProxy.Destroy(partObj.gameObject, 2);
                    }
                }
            }
            
            swordStats.currentState.durability -= 0.5f;
        }

        // Whatever path ran, a weapon worn to zero durability or below gives its wielder a boost
        // through GiveBreakSowrdBoost.
        if (swordStats.currentState.durability <= 0f && attackingPlayer.HasValue)
        {
            PlayerManager.players[attackingPlayer.Value.id.value].RigidbodyMovement.GiveBreakSowrdBoost();
        }
        
        // Every contact dulls the edge by 1 / edgeRetention, so edgeRetention 4 adds 0.25 per hit.
        float bend = 1/swordStats.currentState.edgeRetention;
        swordMesh.RegisterDulledSharpness(bend);
    }

    /// <summary>
    /// Applies only enchantment effects, owner recoil and visuals. No damage number is passed to
    /// the dummy, and durability and sharpness stay unchanged.
    /// </summary>
    public void DamageTrainingDummy(TrainingDummy target)
    {
        if (swordEnchantments.currentState.isEnchanted)
        {
            if (swordEnchantments.currentState.enchantmentType == SwordEnchantments.EnchantmentType.Flames)
            {
                target.StartBurn();
            }
            else if (swordEnchantments.currentState.enchantmentType == SwordEnchantments.EnchantmentType.Poison)
            {
                target.StartPoison();
            }
            else if (swordEnchantments.currentState.enchantmentType == SwordEnchantments.EnchantmentType.Frost)
            {
                target.StartFreeze();
            }
        }

        if (owner.HasValue)
        {
            // The wielder recoils from a point 1.5 units above the dummy and their camera shakes.
            Vector3 origin = target.transform.position + Vector3.up * 1.5f;
            PlayerManager.players[owner.Value.id.value].RigidbodyMovement.AddKnockBack(origin, GetKnockback());
            PlayerManager.players[owner.Value.id.value].CameraMovement.ShakeCamera(0.6f);
        }
        
        if (this.CanAnimate())
        {
            AudioManager.instance.Play("Damage", target.transform);
            target.GetComponent<FlashMaterials>().StartFlash(false);
            var damagePopUp = UnityProxy.Instantiate(damagePopUpPrefab, target.transform.position + (Vector3.up * 1.5f), Quaternion.identity);
            damagePopUp.GetComponent<DamagePopUp>().SetDamageText((int)swordStats.currentState.damage);
        }
        
        if (swordStats.currentState.damage >= 0.5f)
        {
            var partObj = UnityProxy.Instantiate(damageParticles, target.transform.position + Vector3.up * 1.5f, Quaternion.identity);
            partObj.transform.parent = target.transform;
            UnityProxy.Destroy(partObj.gameObject, 2);
        }
    }
    
    /// <summary>
    /// The enemy receives the truncated damage, the current knockback and the weapon's position. It
    /// is credited to latestOwner, or to ulong.MaxValue if no one has held the weapon.
    /// </summary>
    public void DamageEnemy(EnemyHealth target)
    {
        if (swordEnchantments.currentState.isEnchanted)
        {
            if (swordEnchantments.currentState.enchantmentType == SwordEnchantments.EnchantmentType.Flames)
            {
                target.StartBurn();
            }
            else if (swordEnchantments.currentState.enchantmentType == SwordEnchantments.EnchantmentType.Poison)
            {
                target.StartPoison();
            }
            else if (swordEnchantments.currentState.enchantmentType == SwordEnchantments.EnchantmentType.Frost)
            {
                target.StartFreeze();
            }
        }

        target.TakeDamage((int)swordStats.currentState.damage, GetKnockback(), transform.position, currentState.latestOwner ?? ulong.MaxValue);

        if (this.CanAnimate())
        {
            var damagePopUp = UnityProxy.Instantiate(damagePopUpPrefab, target.transform.position + Vector3.up * 1.5f, Quaternion.identity);
            damagePopUp.GetComponent<DamagePopUp>().SetDamageText((int)swordStats.currentState.damage);
        }
        
        if (swordStats.currentState.damage >= 0.5f && this.CanAnimate())
        {
            var partObj = UnityProxy.Instantiate(damageParticles, target.transform.position + Vector3.up * 1.5f, Quaternion.identity);
            partObj.transform.parent = target.transform;
            UnityProxy.Destroy(partObj.gameObject, 2);
        }
        
        // Enemy hits wear the weapon the same way a clean player hit does: 0.5 durability and 1 /
        // edgeRetention of dulling.
        swordStats.currentState.durability -= 0.5f;
        
        float bend = 1/swordStats.currentState.edgeRetention;
        swordMesh.RegisterDulledSharpness(bend);
    }

    /// <summary>
    /// Runs when damageTimer ends. Reach is range * 1.25, plus another 25 percent while the owner
    /// is chasing, so range 1.5 reaches 1.875, or about 2.34 while chasing. The sphere sits 0.8
    /// units ahead of the camera and only tests layers 7 and 26.
    /// </summary>
    void TryDealDamage()
    {
        if (owner.HasValue)
        {
            if (PlayerManager.players.ContainsKey(owner.Value.id.value))
            {
                var camera = PlayerManager.players[owner.Value.id.value].CameraData;
                
                float chaseMultiplier = 1f + (0.25f * (PlayerManager.players[owner.Value.id.value].RigidbodyMovement.currentState.isChasing ? 1f : 0f));
                float range = (swordStats.currentState.range) * 1.25f * chaseMultiplier;
                var collisions =
                    Physics.OverlapSphere(camera.currentState.CameraPosition + camera.currentState.CameraForward * 0.8f,
                        range,
                        (1 << 7) | (1 << 26));
                
                if (collisions.Length > 0)
                {
                    foreach (var col in collisions)
                    {
                        var trans = col.transform;
                        // Colliders that belong to the wielder's own player are skipped.
                        if (trans.transform.TryGetComponent(out PlayerManager hitPlayer) && hitPlayer.owner.Value != owner.Value)
                        {
                            DealDamage(hitPlayer, owner, out var killedPlayer);
                        }
                        if (trans.transform.TryGetComponent(out TrainingDummy dummy))
                        {
                            DamageTrainingDummy(dummy);
                        }
                        if (trans.transform.root.TryGetComponent(out EnemyHealth enemy))
                        {
                            DamageEnemy(enemy);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts as attacking for the whole cooldown, not only until the hit lands.
    /// </summary>
    public bool IsAttacking() => cooldownTimer.isTimerRunning || damageTimer.isTimerRunning;

    /// <summary>
    /// Runs on the render side only. shouldDisplayStats is true while the item is held or on a
    /// station, and in that case the stats panel is hidden.
    /// </summary>
    protected override void UpdateView(State viewState, State? verified)
    {
        bool shouldDisplayStats = interactableItem.owner.HasValue || interactableItem.currentState.stationID.HasValue;
        if (swordStatsDisplay == null)
            return;

        if (swordHeat == null)
            return;

        // The panel stays active until its shrinking scale drops below a small threshold, so it
        // fades out by scaling down instead of vanishing at once.
        swordStatsDisplay.SetActive(!shouldDisplayStats && swordHeat.currentState.IsQuenched && swordHandle.currentState.HasHandle && swordStatsDisplay.transform.localScale.magnitude > 0.00025f);
        swordStatsDisplay.transform.position = Vector3.Lerp(
            swordStatsDisplay.transform.position, 
            meshCollider.bounds.center + Vector3.up, 
            Time.deltaTime * 8f);
        
        // Text is rebuilt only once metal data and a handle exist.
        if (!shouldDisplayStats && swordStats.currentState.packedMetalData != null && swordHandle.currentState.HasHandle)
        {
            // Check order decides the title. Any id containing "Sword" wins first, and "Double" is
            // tested before "Axe", so a double-headed axe isn't labelled a plain axe. Swords
            // longer than 1.7 range get "Long", and those under 1.2 get "Short".
            if (interactableItem.itemID.Contains("Sword"))
            {
                string suffix = "";
                if (swordStats.currentState.range > 1.7f)
                {
                    suffix = " Long";
                }
                if (swordStats.currentState.range < 1.2f)
                {
                    suffix = " Short";
                }
                
                statsName.text = "- " + swordStats.currentState.packedMetalData.Value.metalName + suffix + " Sword -";
            }
            else if (interactableItem.itemID.Contains("Double"))
            {
                statsName.text = "- " + swordStats.currentState.packedMetalData.Value.metalName + " Double-Headed Axe -";
            }
            else if (interactableItem.itemID.Contains("Axe"))
            {
                statsName.text = "- " + swordStats.currentState.packedMetalData.Value.metalName + " Axe -";
            }
            else if (interactableItem.itemID.Contains("Spear"))
            {
                statsName.text = "- " + swordStats.currentState.packedMetalData.Value.metalName + " Spear -";
            }
            statsDamage.text = swordStats.GetDamageString();
            statsAttackSpeed.text = swordStats.GetAttackSpeedString();
            statsRange.text = swordStats.GetRangeString();
            statsDurability.text = swordStats.GetDuralityString();
            statsEdgeRetention.text = swordStats.GetEdgeRetentionString();

            statsDurabilitySlider.value = swordStats.GetDurabilitySliderAmount();
            statsDurabilitySliderFill.color = swordStats.GetDurabilitySliderColor();
        }
        
        // Both labels shrink to zero scale when the main camera is more than 10 units away.
        bool shouldDisplay =  Vector3.Distance(Camera.main.transform.position, transform.position) <= 10f;
        Vector3 scale = shouldDisplay && !shouldDisplayStats && swordHeat.currentState.IsQuenched && swordHandle.currentState.HasHandle ? Vector3.one * 0.0025f : Vector3.zero;
        
        // Lerping at 5 * deltaTime each frame eases the scale toward its target instead of
        // snapping.
        swordStatsDisplay.transform.localScale = Vector3.Lerp(
            swordStatsDisplay.transform.localScale,
            scale,
        5f * Time.deltaTime);
        
        // The heat label is hidden while the item is held, or while it sits on a station whose
        // processor has an InteractableQuenchBarrel.
        bool shouldDisplayHeat = interactableItem.owner.HasValue ||
        (interactableItem.currentState.stationID.HasValue && interactableItem.currentState.stationID.Value.TryGetIdentity(predictionManager, out InteractableProcessor processor) && processor.TryGetComponent<InteractableQuenchBarrel>(out _));

        swordHeatDisplay.transform.position = Vector3.Lerp(
            swordHeatDisplay.transform.position, 
            meshCollider.bounds.center + Vector3.up * 0.3f, 
            Time.deltaTime * 8f);
        swordHeatDisplay.SetActive(!shouldDisplayHeat && !swordHeat.currentState.IsQuenched && swordHeatDisplay.transform.localScale.magnitude > 0.00015f);

        if (!shouldDisplayHeat && !swordHeat.currentState.IsQuenched)
        {
            // Shows heat times 1200 as a whole number of degrees, so a GetHeat of 0.5 reads 600°C.
            heatLabel.text = ((int)(swordHeat.GetHeat() * 1200f)) + "°C";
        }
        scale = shouldDisplay && !shouldDisplayHeat && !swordHeat.currentState.IsQuenched ? Vector3.one * 0.0015f : Vector3.zero;
        
        swordHeatDisplay.transform.localScale = Vector3.Lerp(
            swordHeatDisplay.transform.localScale,
            scale,
            5f * Time.deltaTime);
    }
    
    /// <summary>
    /// Per-tick predicted logic. An unowned weapon, or one whose owner is stunned, stops its timers
    /// and drops any block, so a dropped or stunned weapon can't keep a pending hit.
    /// </summary>
    protected override void Simulate(Input input, ref State state, float delta)
    {
        if (!owner.HasValue || (owner.HasValue && PlayerManager.players.ContainsKey(owner.Value.id.value) && PlayerManager.players[owner.Value.id.value].IsStunned()))
        {
            if (cooldownTimer.isTimerRunning) cooldownTimer.StopTimer(false);
            if (damageTimer.isTimerRunning) damageTimer.StopTimer(false);
            if (state.blocking) state.blocking = false;
            return;
        }

        if (owner.HasValue)
        {
            if (!PlayerManager.players.ContainsKey(owner.Value.id.value)) return;
            
            // No swinging or blocking while a throw is being charged.
            if (interactableItem.currentState.ChargingThrow)
                return;
            
            PlayerStamina playerStamina = PlayerManager.players[owner.Value.id.value].Stamina;

            // Holding a quenched weapon that has a handle ends the owner's invulnerability timer.
            if (swordHeat.currentState.IsQuenched && swordHandle.currentState.HasHandle)
            {
                if (PlayerManager.players[owner.Value.id.value].PlayerHealth.invulnerabilityTimer.isTimerRunning)
                {
                    PlayerManager.players[owner.Value.id.value].PlayerHealth.invulnerabilityTimer.StopTimer(false);
                }
            }
                
            // latestOwner is kept after the weapon is dropped, which is how thrown hits find the
            // thrower.
            if (state.latestOwner != owner.Value.id.value)
            {
                state.latestOwner = owner.Value.id.value;
            }
            
            // A click during cooldown sets queueAttack, and the swing then fires on the first tick
            // after the cooldown ends. A swing can't start while blocking or without a handle.
            if (input.LeftClick || state.queueAttack)
            {
                if (!state.blocking && swordHandle.currentState.HasHandle)
                {
                    state.queueAttack = false;
                    if (!cooldownTimer.isTimerRunning)
                    {
                        float stamReqCalc = staminaRequirement * (1f / swordStats.currentState.attackSpeed) * 85f;
                        // With too little stamina the whole tick returns, so block input on that
                        // tick is ignored too.
                        if (!playerStamina.HasStamina(stamReqCalc, true))
                            return;
                        
                        playerStamina.ReduceStamina(stamReqCalc);
                        // Cooldown is 5 / attackSpeed seconds, so attackSpeed 2 gives 2.5. The hit
                        // lands after attackTime * 7 / attackSpeed.
                        float timeMultiplier = (1f/swordStats.currentState.attackSpeed) * 5f;
                        cooldownTimer.StartTimer(timeMultiplier);
                        
                        if (this.CanAnimate())
                        {
                            if (interactableItem.itemID.Contains("Spear"))
                            {
                                PlayerManager.players[owner.Value.id.value].Visuals.SetSpeed(swordStats.currentState.attackSpeed);
                                PlayerManager.players[owner.Value.id.value].Visuals.SetTrigger(SpearAttack);

                                AudioManager.instance.Play("Swing", transform);
                            }
                            else
                            {
                                PlayerManager.players[owner.Value.id.value].Visuals.SetSpeed(swordStats.currentState.attackSpeed);
                                PlayerManager.players[owner.Value.id.value].Visuals.SetTrigger(state.attackDirection ? SwordAttack1 : SwordAttack2);
                                AudioManager.instance.Play("Swing", transform);

                                PlayerManager.players[owner.Value.id.value].Visuals.PlaySlash(currentState.attackDirection, swordStats.currentState.range);
                            }
                        }
                        
                        // Flipping attackDirection alternates the two sword swing animations on
                        // successive attacks.
                        state.attackDirection = !state.attackDirection;
                        damageTimer.StartTimer(attackTime * (1f / swordStats.currentState.attackSpeed) * 7f);
                    }
                    else
                    {
                        state.queueAttack = true;
                    }
                }
            }
            
            // Starting a block costs blockStaminaStart, resets blockTime and opens a parry window
            // of parryTime * 5 / attackSpeed. It also stops any pending hit, so you can't swing
            // and block at once.
            if (input.RightClickStart && swordHandle.currentState.HasHandle && !blockCooldownTimer.isTimerRunning)
            {
                if (!playerStamina.HasStamina(blockStaminaStart, true))
                    return;
                
                playerStamina.ReduceStamina(blockStaminaStart);
                
                state.blocking = true;
                state.blockTime = 0f;
                parryTimer.StartTimer(parryTime * (1f / swordStats.currentState.attackSpeed) * 5f);
                if (damageTimer.isTimerRunning) damageTimer.StopTimer(true);

                if (this.CanAnimate())
                {
                    PlayerManager.players[owner.Value.id.value].Visuals.SetTrigger(StartBlock);
                    PlayerManager.players[owner.Value.id.value].Visuals.StopSlashes();
                }
            }
            if (state.blocking)
            {
                state.blockTime += delta;
                // The block ends when stamina can't pay this tick's drain, when the button is
                // released, or when blockTime is reached; each of these starts the block cooldown.
                if (!playerStamina.HasStamina(blockStamina * delta, false) || input.RightClickStop || state.blockTime >= blockTime)
                {
                    state.blocking = false;
                    blockCooldownTimer.StartTimer(blockCooldown);
                    
                    if (this.CanAnimate())
                        PlayerManager.players[owner.Value.id.value].Visuals.SetTrigger(StopBlock);
                }
                else
                {
                    playerStamina.ReduceStamina(blockStamina * delta);
                }
            }
        }
    }

    /// <summary>
    /// The flags are ORed, so presses from several frames before the next tick are kept instead of
    /// overwritten.
    /// </summary>
    protected override void UpdateInput(ref Input input)
    {
        if (owner.HasValue)
        {
            if (PlayerManager.players.ContainsKey(owner.Value.id.value))
            {
                input.LeftClick |= PlayerManager.players[owner.Value.id.value].InputManager.leftClickStart;
                input.RightClickStart |= PlayerManager.players[owner.Value.id.value].InputManager.rightClickStart;
                input.RightClickStop |= PlayerManager.players[owner.Value.id.value].InputManager.rightClickStop;
            }
        }
    }

    public struct Input : IPredictedData
    {
        public bool LeftClick, RightClickStart, RightClickStop;
        
        public void Dispose() { }
    }

    /// <summary>
    /// Add, Negate and Scale combine only blockTime; every other field is copied from the first
    /// argument unchanged.
    /// </summary>
    public struct State : IPredictedData<State>
    {
        public bool attackDirection;

        public bool blocking;
        public float blockTime;

        public bool queueAttack;

        public ulong? latestOwner;
        public ulong? creatorID;

        public void Dispose() { }

        public State Add(State a, State b)
        {
            var result = a;
            result.blockTime = a.blockTime + b.blockTime;
            return result;
        }

        public State Negate(State a)
        {
            var result = a;
            result.blockTime = -a.blockTime;
            return result;
        }

        public State Scale(State a, float b)
        {
            var result = a;
            result.blockTime = a.blockTime * b;
            return result;
        }
    }
}
