/*
 * A predicted hammer tool. Each tick, Simulate reads the click edges gathered by UpdateInput: a
 * press pays stamina and starts charging, holding adds charge time and drains stamina, and a
 * release arms a timer that calls Hammer after `delay`. Hammer casts a ray from the owner's
 * camera. A hit on an unquenched sword dents its mesh with strength and radius scaled by charge.
 * When nothing counts as a hit, a sphere cast knocks back other players instead. LateUpdateView
 * picks the first-person or observer hand visuals from the viewed state.
 */
using System;
using PurrNet.Prediction;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

[HasLocalInput(true)]
public class InteractableHammer : PredictedIdentity<InteractableHammer.Input, InteractableHammer.State>
{
    /// <summary>
    /// Animator trigger names are hashed once so per-tick SetTrigger calls skip string hashing.
    /// </summary>
    private static readonly int StartChargingHammer = Animator.StringToHash("Charge Hammer");
    private static readonly int StartHammer = Animator.StringToHash("Hammer");
    private static readonly int StopChargingHammer = Animator.StringToHash("Stop Charging Hammer");
    
    [Header("Hammer Settings")]
    [SerializeField] private float range;
    [SerializeField] private float minRadius;
    [SerializeField] private float maxRadius;
    [SerializeField] private float minStrength;
    [SerializeField] private float maxStrength;
    [SerializeField] private float smoothing;
    [SerializeField] private float staminaRequirement;
    [SerializeField] private float minKnockback;
    [SerializeField] private float maxKnockback;
    [SerializeField] private float delay;
    [SerializeField] private GameObject damagePopUpPrefab;
    [SerializeField] private ParticleSystem hitParticles;
    [SerializeField] private ParticleSystem parryParticles;
    
    [Header("Finger Tips")]
    [SerializeField] private FingerTargets observerFingerTargets;
    [SerializeField] private FingerTargets ownerFingerTargets;
    
    [Header("References")]
    [SerializeField] private GameObject observerVisuals;
    [SerializeField] private GameObject ownerVisuals;
    [SerializeField] private GameObject quickTimeEvent;
    [SerializeField] private GameObject quickTimeNeedle;
    [SerializeField] private float normalOffset;
    
    private TimerModule hammerTimer;

    protected override void LateAwake()
    {
        // The timer's end event drives the actual strike, so the impact lands `delay` seconds
        // after release rather than on the release tick.
        hammerTimer = new TimerModule(this, false);
        hammerTimer.onTimerEnded += Hammer;
    }

    private void Hammer()
    {
        // Camera data comes from the owner's PlayerManager entry, so without an owner or a
        // registered player there is no ray origin and the strike is skipped.
        if (!owner.HasValue) return;

        if (!PlayerManager.players.ContainsKey(owner.Value.id.value)) return;
        
        PlayerCameraData ownerCameraData = PlayerManager.players[owner.Value.id.value].CameraData;
        
        bool hasHit = false;
        
        // The ray starts at the owner's camera, follows its forward direction, is limited to
        // `range`, and only tests the "Mounted Interactable" layer.
        if (Physics.Raycast(ownerCameraData.currentState.CameraPosition, ownerCameraData.currentState.CameraForward, out RaycastHit hit,
                range, LayerMask.GetMask("Mounted Interactable")))
        {
            //hit mesh
            if (hit.transform.gameObject.TryGetComponent(out InteractableSword sword)) // Hit sword
            {
                // A quenched sword leaves hasHit false, so the strike falls through to the player
                // knockback below.
                if (!sword.swordHeat.currentState.IsQuenched) // Dont allow hit if quenched
                {
                    // Below 0.1 heat the sword is not deformed, but the blow still counts, plays
                    // effects and blocks knockback.
                    if (sword.swordHeat.GetHeat() > 0.1f)
                    {
                        // Both values are interpolated by charge. For example, a charge of 0.5
                        // with minStrength 1 and maxStrength 3 gives strength 2.
                        var strength = Mathf.Lerp(minStrength, maxStrength, GetChargeAmount());
                        var radius = Mathf.Lerp(minRadius, maxRadius, GetChargeAmount());
                        // The normal's horizontal parts are stretched by 1.65 and its vertical
                        // part is kept, then scaled by normalOffset to push the dent point off the
                        // surface.
                        Vector3 normalOffsetVector = new Vector3(hit.normal.x * 1.65f, hit.normal.y * 1f, hit.normal.z * 1.65f);
                        Vector3 position = hit.point + normalOffsetVector * normalOffset;
                        
                        sword.swordMesh.RegisterHit(position, radius, strength, smoothing);
                    }

                    
                    // Incremented on currentState for every counted blow, including ones too cold
                    // to deform.
                    currentState.HammerCount++;

                    hasHit = true;
                    // Only play animation and sound on visual tick, and enache if its hot or not

                    if (this.CanAnimate())
                    {
                        AudioManager.instance.Play("Hammer", transform);
                        
                        // Above 0.3 heat the blow gets the hot flash and particles, which are
                        // destroyed after 2 seconds. Between 0.1 and 0.3 the mesh still deforms,
                        // but the owner sees "Too Cold!".
                        if (sword.swordHeat.GetHeat() > 0.3f)
                        {
                            sword.flashMaterials.StartFlash(false);
                            Destroy(Instantiate(hitParticles, hit.point, Quaternion.identity).gameObject, 2);

                        }
                        else // Too cold
                        {
                            sword.flashMaterials.StartFlash(true);

                            if (isOwner)
                            {
                                PlayerManager.players[owner.Value.id.value].hudPopUpManager.StartPopUp("Too Cold!", true);
                            }
                            
                        }

                        if (isOwner)
                        {
                            PlayerManager.players[owner.Value.id.value].CameraMovement.ShakeCamera(0.35f);
                        }
                    }
                }
            }
        }

        // Reached on a miss, on a hit object without InteractableSword, or on a quenched sword.
        if (!hasHit)
        {
            TryToKnockbackPlayers();
        }
    }


    /// <summary>
    /// Charge reaches full after 2 seconds. For example, 1 second of charge time gives 1 * 0.5 =
    /// 0.5, and 3 seconds clamps to 1.
    /// </summary>
    public float GetChargeAmount()
    {
        return Mathf.Clamp01(currentState.HammerChargeTime* 0.5f);
    }
    
    protected override void Simulate(Input input, ref State state, float delta)
    {
        
        PlayerManager player = null;
        // This looks up the player dictionary once so later steps can use `player` directly. Later
        // blocks still recheck the dictionary themselves.
        bool playerIsActive = owner != null && PlayerManager.players.ContainsKey((ulong)owner.Value.id);
        
        if (playerIsActive)
        {
            player = PlayerManager.players[owner.Value.id.value];
        }
        
        // If we don't have an owner or if we are stunned
        if (owner == null || playerIsActive && player.IsStunned() || !currentState.IsHeld)
        {
            // Without an owner, while stunned, or when currentState is not held, any pending
            // strike is cancelled and the charge is cleared before any input is read.
            hammerTimer.StopTimer(true);
            state.ChargingHammer = false;
            state.HammerChargeTime = 0;
            return;
        }
        
        // Flags this tick for hand animation whenever the hammer is held by an active player.
        if(playerIsActive) player.Visuals.MarkTickAsNeedsHandAnimation();

        // A press only begins a charge when none is running. It also cancels a strike still
        // pending from the previous release.
        if (!state.ChargingHammer && input.LeftClickStart && playerIsActive)
        {
            if (hammerTimer.isTimerRunning)
            {
                hammerTimer.StopTimer(true);
            }

            
            var playerStamina = player.Stamina;

            // Charging costs staminaRequirement up front. Without enough stamina the press is
            // ignored.
            if (playerStamina.HasStamina(staminaRequirement, true))
            {
                playerStamina.ReduceStamina(staminaRequirement);
                state.ChargingHammer = true;
                state.HammerChargeTime = 0;

                // Reseeds Unity's global Random from the prediction manager's random seed.
                Random.InitState((int)predictionManager.random.seed);
                if (this.CanAnimate())
                {
                    player.Visuals.SetTrigger(StartChargingHammer);
                }
            }
        }

        // On release the charge stops, the swing animation and sound play on animating ticks, and
        // the strike timer is restarted.
        if (state.ChargingHammer && input.LeftClickStop && owner != null)
        {
            state.ChargingHammer = false;
            
            if (this.CanAnimate())
            {
                if (PlayerManager.players.ContainsKey((ulong)owner.Value.id))
                {
                    PlayerManager.players[owner.Value.id.value].Visuals.SetTrigger(StartHammer);
                    AudioManager.instance.Play("Swing", transform);
                }
            }
            
            if (hammerTimer.isTimerRunning)
            {
                hammerTimer.StopTimer(true);
            }
            
            // HammerChargeTime is not reset here, so GetChargeAmount at impact still reflects how
            // long the button was held.
            hammerTimer.StartTimer(delay);
        }

        if (state.ChargingHammer && owner != null)
        {
            if (PlayerManager.players.ContainsKey((ulong)owner.Value.id))
            {
                // Charge time grows only while charging. Stamina drains at staminaRequirement per
                // second, so a requirement of 10 with a delta of 0.02 costs 0.2 per tick.
                state.HammerChargeTime += delta;

                // Drain stamina
                PlayerStamina stamina = PlayerManager.players[owner.Value.id.value].Stamina;
                
                if (stamina.HasStamina(delta * staminaRequirement, false))
                {
                    stamina.ReduceStamina(delta * staminaRequirement);
                }
                else // If we run out of stamina stop hammer charge
                {
                    // Running dry ends the charge without starting the timer, so no strike
                    // happens. The accumulated charge time stays until the next press resets it.
                    state.ChargingHammer = false;
                    // Start animation
                    if (this.CanAnimate())
                    {
                        PlayerManager.players[owner.Value.id.value].Visuals.SetTrigger(StopChargingHammer);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Knocks back every other player caught by the owner's sphere cast, scaled by the current
    /// charge.
    /// </summary>
    private void TryToKnockbackPlayers()
    {
        if (owner.HasValue)
        {
            
            PlayerCameraData ownerCameraData = PlayerManager.players[owner.Value.id.value].CameraData;

            // The sphere has radius range / 2 and sweeps `range` along the camera forward
            // direction, using layer mask 128.
            RaycastHit[] hits = Physics.SphereCastAll(
                ownerCameraData.currentState.CameraPosition,
                range / 2,
                ownerCameraData.currentState.CameraForward,
                range,
                128
            );
            
            if (hits.Length != 0) foreach (RaycastHit hit in hits)
            {
                if (hit.transform.TryGetComponent(out PlayerRigidbodyMovement playerMovement))
                {
                   
                    // The swinger's own body is skipped.
                    if (playerMovement.owner.Value != owner.Value)
                    {
                        // Knockback is applied away from the swinger's rigidbody position. For
                        // example, a charge of 0.25 with minKnockback 4 and maxKnockback 8 gives
                        // 5.
                        var knockback = Mathf.Lerp(minKnockback, maxKnockback, GetChargeAmount());
                        playerMovement.AddKnockBack(
                            PlayerManager.players[owner.Value.id.value].RigidbodyMovement.playerRigidbody.position, knockback);
                        
                        // These are debug toggles. When both are set, the victim takes 100 and
                        // then 20 damage.
                        if(DebugTools.instance.HammerKill) PlayerManager.players[playerMovement.owner.Value.id.value].PlayerHealth.TakeDamage(100, out _, owner.Value.id.value, false);
                        if(DebugTools.instance.HammerDamage) PlayerManager.players[playerMovement.owner.Value.id.value].PlayerHealth.TakeDamage(20, out _, owner.Value.id.value, false);
                        
                        
                        // Sound, shake and pop-ups are skipped while the prediction manager
                        // replays, so resimulated ticks do not repeat them.
                        if (!predictionManager.isReplaying)
                        {
                            AudioManager.instance.Play("Damage", playerMovement.transform);

                            // The swinger's camera shakes by 0.35. If the local player is the
                            // victim instead, its camera shakes harder, by 0.5.
                            if (isOwner)
                            {
                                PlayerManager.players[owner.Value.id.value].CameraMovement.ShakeCamera(0.35f);
                            }
                            else if (playerMovement.isOwner)
                            {
                                var camMovement = PlayerManager.players[playerMovement.owner.Value.id.value].CameraMovement;
                                camMovement.ShakeCamera(0.5f);
                            }
                            
                            // Viewers other than the victim see the flash and a damage pop-up
                            // showing 0.
                            if (!playerMovement.isOwner)
                            {
                                playerMovement.GetComponent<FlashMaterials>().StartFlash(false);
                                var damagePopUpGo = Instantiate(damagePopUpPrefab, playerMovement.transform.position,
                                    Quaternion.identity);
                                var damagePopUp = damagePopUpGo.GetComponent<DamagePopUp>();
                                damagePopUp.SetDamageText(0);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Click flags are OR-ed in, so a press or release seen between ticks stays set until the input
    /// is consumed.
    /// </summary>
    protected override void UpdateInput(ref Input input)
    {
        if (!owner.HasValue) return;

        if (PlayerManager.players.ContainsKey((ulong)owner.Value.id))
        {
            input.LeftClickStart |= PlayerManager.players[owner.Value.id.value].GetComponent<PlayerInputManager>()
                .leftClickStart;
            input.LeftClickStop |= PlayerManager.players[owner.Value.id.value].GetComponent<PlayerInputManager>()
                .leftClickStop;
        }
    }

    public struct Input : IPredictedData
    {
        public bool LeftClickStart;
        public bool LeftClickStop;

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The predicted hammer state. Add, Negate and Scale only combine HammerChargeTime, and the
    /// flags and count are carried over from the first operand.
    /// </summary>
    public struct State : IPredictedData<State>
    {
        public bool ChargingHammer;
        public float HammerChargeTime;
        public bool IsHeld;
        public int HammerCount;

        public void Dispose()
        {
        }

        public State Add(State a, State b)
        {
            State result = a;
            result.HammerChargeTime = a.HammerChargeTime + b.HammerChargeTime;
            return result;
        }

        public State Negate(State a)
        {
            a.HammerChargeTime = -a.HammerChargeTime;
            return a;
        }

        public State Scale(State a, float b)
        {
            a.HammerChargeTime *= b;
            return a;
        }
    }

    /// <summary>
    /// Runs on the viewed state, not the simulated one, so visuals follow what is displayed.
    /// </summary>
    protected override void LateUpdateView(State viewState, State? verified)
    {
        bool isSpectating = false;
        if (SpectatingManager.Instance != null)
        {
            if(owner.HasValue) isSpectating = SpectatingManager.IsSpectating((ulong)owner.Value.id);
        }
        
        // A spectator of the owner gets the first-person hands, the same as the owner does.
        // Neither set of visuals is shown while the hammer is not held.
        bool showOwnerHands = isOwner || isSpectating;
        ownerVisuals.SetActive(showOwnerHands && viewState.IsHeld);
        observerVisuals.SetActive(!showOwnerHands && viewState.IsHeld);

        if (viewState.IsHeld)
        {
            // Finger targets are pushed only while the hammer is held, matching whichever hand
            // model is active.
            FingerTargets fingerTargets = showOwnerHands ? ownerFingerTargets : observerFingerTargets;
            GetComponent<PlayerFingerTips>().UpdateFingerTargets(fingerTargets, showOwnerHands);
        }
    }
}
