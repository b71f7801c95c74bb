/*
 * Drives a networked player's movement through PurrNet prediction, where each tick's Input is run
 * by Simulate against a replayable State. Simulate chains speed ramp-up, camera-facing rotation,
 * fall damage, a product of speed multipliers, custom gravity, ground and slope handling, jumping
 * and queued external forces. AddKnockBack and AddForce only write into the current state, and
 * ApplyExternalForces consumes those values at the end of the same or next tick. UpdateView runs
 * apart from the simulation and only drives effects: splashes, landing shake, the speed-mushroom
 * icon and the freeze overlay. Stamina comes from the sibling PlayerStamina component, whose
 * ReduceStamina also delays regeneration.
 */
using System;
using PurrNet;
using UnityEngine;
using PurrNet.Prediction;
using PurrNet.Packing;
using PurrNet.Utils;

/// <summary>
/// The Input struct carries one tick of player intent and the State struct carries everything that
/// must be rolled back and replayed. Fields read from components (rigidbody, grounded check,
/// timers) are consulted live during Simulate.
/// </summary>
public class PlayerRigidbodyMovement : PredictedIdentity<PlayerRigidbodyMovement.Input, PlayerRigidbodyMovement.State>
{
    [SerializeField] private float movementSpeed = 8f;
    [SerializeField] private float jumpSpeed = 5f;
    [SerializeField] private float jumpStamina = 10f;
    [SerializeField] private float acceleration = 20f;
    [SerializeField] private float jumpCooldown = 0.2f;
    [SerializeField] private float sprintSpeedMultiplier = 1.5f;
    [SerializeField] private float crouchSpeedMultiplier = 0.6f;

    //Chasing player
    [SerializeField] private float chasingSpeedMultiplier = 1.5f;
    /// <summary>
    /// Compared against the dot product of the move direction and the flattened direction to
    /// another player, so 0.7 means moving within roughly 45 degrees of them.
    /// </summary>
    [SerializeField] private float chasingDotProductThreshold = 0.7f;
    [SerializeField] private float chasingDistanceThreshold = 50f;

    [Space]
    [SerializeField] private float sprintingStaminaRequirement = 4f;
    [Space]
    [SerializeField] private float minFallDamageHeight = 2f;
    [SerializeField] private float fallDamageMultiplier = 2f;
    [Space]

    //Gravity
    [SerializeField] private float midairUpGravity = 1.0f;
    [SerializeField] private float midairDownGravity = 2f;
    [SerializeField] private float fallSpeed;
    [SerializeField] private float midAirDrag;
    /// <summary>
    /// Vertical velocity below this switches the gravity target from midairUpGravity to
    /// midairDownGravity, so descent can be made heavier than ascent.
    /// </summary>
    [SerializeField] private float fallingThresholdVelocity;
    [SerializeField] private float midairGravityLerp;
    [Space]
    [SerializeField] private float slopeGravityMultiplier;

    //Particles
    [SerializeField] private ParticleSystem jumpParticles;
    [SerializeField] private ParticleSystem splashParticles;

    //Speed mushroom
    [SerializeField] private GameObject speedMushroomDisplay;

    //Freeze
    [SerializeField] private GameObject freezeParticles;
    [SerializeField] private CanvasGroup freezeVolume;

    //Public
    [HideInInspector] public PredictedRigidbody playerRigidbody;
    [HideInInspector] public TimerModule mushroomTimer;
    [HideInInspector] public TimerModule breakSwordBoost;

    [HideInInspector] public TimerModule slimeTimer;
    [HideInInspector] public TimerModule freezeTimer;

    //Private
    private PlayerInputManager inputManager;
    private PlayerCameraMovement cameraMovement;
    private PlayerCameraData cameraData;
    private PlayerGroundedCheck groundedCheck;
    private PlayerHealth playerHealth;
    private CapsuleCollider capsuleCollider;
    private PlayerStamina stamina;
    private TimerModule stunTimer;

    private float timeSinceLastStep = 0;
    /// <summary>
    /// View-side edge detectors, kept outside State because they only drive the landing shake and
    /// splash in UpdateView. State.wasGrounded is the simulated counterpart used for fall damage.
    /// </summary>
    private bool wasGrounded;
    private bool wasInWater;

    protected override void LateAwake()
    {
        playerRigidbody = GetComponent<PredictedRigidbody>();
        inputManager = GetComponent<PlayerInputManager>();
        cameraMovement = GetComponent<PlayerCameraMovement>();
        cameraData = GetComponent<PlayerCameraData>();
        groundedCheck = GetComponent<PlayerGroundedCheck>();
        playerHealth = GetComponent<PlayerHealth>();
        capsuleCollider = GetComponent<CapsuleCollider>();
        stamina = GetComponent<PlayerStamina>();

        // Initialize timers
        mushroomTimer = new TimerModule(this, false);
        stunTimer = new TimerModule(this, false);
        breakSwordBoost = new TimerModule(this, false);
        slimeTimer = new TimerModule(this, false);
        freezeTimer = new TimerModule(this, false);
    }

    public void GiveBreakSowrdBoost()
    {
        breakSwordBoost.StartTimer(5);
    }

    public override void OnViewOwnerChanged(PlayerID? oldOwner, PlayerID? newOwner)
    {
        if (newOwner == null)
        {
            return;
        }

        // Camera and input setup runs only on the owning client, because the other clients never
        // read local devices for this player.
        if (isOwner)
        {
            cameraMovement.Initialize();
            inputManager.Initialize();
        }
    }

    public void StartMushroomSpeedTimer()
    {
        // Start the timer with the mushroom duration
        mushroomTimer.StartTimer(InteractableSpeedMushroom.Duration);
    }

    protected override void UpdateView(State viewState, State? verified)
    {
        if (!wasInWater && groundedCheck.InWater())
        {
            // The splash is placed at the water surface height minus one unit under the player and
            // removed after 2 seconds. It is triggered only on the frame the player goes from
            // outside to inside water.
            var splashP = Instantiate(splashParticles, new Vector3(playerRigidbody.position.x, PlayerGroundedCheck.WaterHeight - 1f, playerRigidbody.position.z), Quaternion.identity);
            Destroy(splashP.gameObject, 2f);
            AudioManager.instance.Play("Splash", splashP.transform);
        }
        wasInWater = groundedCheck.InWater();

        if (!isOwner)
        {
            // Clients that neither own nor spectate this player return here, so the icon, the
            // freeze overlay, the landing shake and the freeze particles below are never updated
            // for them.
            if (!owner.HasValue || !SpectatingManager.IsSpectating(owner.Value.id.value))
            {
                return;
            }
        }

        bool isOwnerOrBeingSpectated = isOwner || (owner.HasValue && SpectatingManager.IsSpectating(owner.Value.id.value));
        if (isOwnerOrBeingSpectated && speedMushroomDisplay)
        {
            Vector3 targetScale = mushroomTimer.isTimerRunning ? Vector3.one : Vector3.zero;
            speedMushroomDisplay.transform.localScale = Vector3.Lerp(speedMushroomDisplay.transform.localScale, targetScale, 8f * Time.deltaTime);
            // Vector3.one has a magnitude of about 1.73, so the icon stays active while it grows
            // and is hidden only once its shrinking scale falls to 0.1.
            speedMushroomDisplay.SetActive(speedMushroomDisplay.transform.localScale.magnitude > 0.1f);
        }

        if (isOwnerOrBeingSpectated)
        {
            var freezeTarget = freezeTimer.isTimerRunning ? 1f : 0f;
            freezeVolume.alpha = Mathf.Clamp01(Mathf.Lerp(freezeVolume.alpha, freezeTarget, 6f * Time.deltaTime));
        }


        //Landing effect
        if (!wasGrounded && groundedCheck.IsGrounded())
        {
            //Camera shake
            cameraMovement.ShakeCamera(0.4f);
        }

        wasGrounded = groundedCheck.IsGrounded();

        freezeParticles.SetActive(freezeTimer.isTimerRunning);
    }

    public void StartFreeze()
    {
        // Stopping first makes a repeated freeze restart from its full duration rather than keep
        // the old remaining time.
        if (freezeTimer.isTimerRunning)
        {
            freezeTimer.StopTimer();
        }

        freezeTimer.StartTimer(SwordEnchantments.FreezeDuration);
    }

    public void AddKnockBack(Vector3 source, float amount)
    {
        // Resetting the fall origin means damage after a knockback is counted from the point of
        // the hit, not from an earlier peak.
        currentState.heighestFallingPoint = playerRigidbody.position.y;
        var dir = (playerRigidbody.position - source).normalized;
        // The vertical part is damped and a fixed lift is added. For a source level with the
        // player, the direction (1,0,0) becomes (1,0.35,0), and an amount of 10 gives an impulse
        // of (12,4.2,0).
        dir.y *= 0.25f;
        dir += Vector3.up * 0.35f;
        currentState.knockBack = dir * amount * 1.2f;
    }

    private void UpdateSpeed(ref State state, Vector2 movementInput, float delta)
    {
        if (movementInput != Vector2.zero)
        {
            // Speed climbs linearly and is capped. With acceleration 20 at a 0.02 tick it gains
            // 0.4 per tick and reaches a movementSpeed of 8 after 20 ticks. With no input it drops
            // to zero at once.
            state.currentSpeed += acceleration * delta;
            if (state.currentSpeed > movementSpeed)
            {
                state.currentSpeed = movementSpeed;
            }
        }
        else
        {
            state.currentSpeed = 0;
        }
    }

    protected override void SimulationStart()
    {
        currentState.SpawnPoint = playerRigidbody.position;
    }

    private void HandleCrouch(in Input currentInput)
    {
        // Sprint takes priority, so holding both keys never crouches.
        currentState.crouching = currentInput.crouch && !currentInput.sprint;
    }

    private bool IsChasingPlayer(Vector3 moveDirection)
    {
        foreach (var player in PlayerManager.players.Values)
        {
            if (player.owner == owner)
                continue;

            var directionToOtherPlayer = (player.RigidbodyMovement.transform.position - transform.position).normalized;
            // The y component is zeroed after normalizing, so for targets above or below the
            // player the vector is shorter than one and the dot product is smaller. A zero move
            // direction yields a dot of 0, so standing still never counts as chasing.
            directionToOtherPlayer.y = 0;

            var dot = Vector3.Dot(directionToOtherPlayer, moveDirection);

            if (dot > chasingDotProductThreshold && Vector3.Distance(player.RigidbodyMovement.transform.position, transform.position) < chasingDistanceThreshold)
            {
                return true;
            }
        }

        return false;
    }

    protected override void Simulate(Input input, ref State state, float delta)
    {
        UpdateSpeed(ref state, input.direction, delta);

        //Rotate toward the camera rotation
        var forwardVec = cameraData.currentState.CameraForward;
        forwardVec.y = 0;
        // The check keeps LookRotation from receiving a near-zero vector when the camera looks
        // almost straight up or down.
        if (forwardVec.sqrMagnitude > 0.0001f)
        {
            playerRigidbody.rotation = Quaternion.LookRotation(forwardVec);
        }

        //Fall damage
        if (groundedCheck.IsGrounded() || groundedCheck.IsOnSteepSlope())
        {
            //just landed
            if (!state.wasGrounded)
            {
                //Apply fall damage
                var fallDistance = state.heighestFallingPoint - playerRigidbody.position.y;
                // The fall is measured from the highest y seen while airborne. With a minimum of 2
                // and a multiplier of 2, a drop of 7 deals (7-2)*2 = 10 damage, truncated to an
                // int.
                if (fallDistance > minFallDamageHeight)
                {
                    playerHealth.TakeDamage((int)((fallDistance - minFallDamageHeight) * fallDamageMultiplier), out var died);
                }
            }

            //update heighest falling point
            state.heighestFallingPoint = playerRigidbody.position.y;

        }
        else if (!groundedCheck.IsGrounded() && (playerRigidbody.position.y > state.heighestFallingPoint))
        {
            //update heighest falling point
            state.heighestFallingPoint = playerRigidbody.position.y;
        }

        // A missing owner or player entry is treated like a stun. This guard also lets every later
        // PlayerManager.players lookup in this method index by owner without a key check.
        if (owner == null || !PlayerManager.players.ContainsKey(owner.Value.id.value) || PlayerManager.players[owner.Value.id.value].IsStunned() || stunTimer.isTimerRunning)
        {
            ApplyExternalForces(ref state);
            return;
        }

        Quaternion rot = playerRigidbody.rotation;
        Vector3 right = rot * Vector3.right;
        Vector3 forward = rot * Vector3.forward;
        //Sprinting
        var requirement = delta * sprintingStaminaRequirement;
        // Sprint costs stamina per tick, for example 4 * 0.02 = 0.08. Passing false skips the
        // no-stamina shake and sound, and sprinting needs a move direction.
        var sprinting = input.sprint && stamina.HasStamina(requirement, false) && input.direction != Vector2.zero;
        if (sprinting)
        {
            stamina.ReduceStamina(requirement);
        }

        HandleCrouch(input);

        currentState.isChasing = IsChasingPlayer(Vector3.Normalize(right * input.direction.x + forward * input.direction.y));

        // The chase bonus applies only while chasing and holding a sword item whose handle state
        // reports HasHandle. Otherwise the factor is 1.
        var chaseMultplyer = currentState.isChasing && PlayerManager.players[owner.Value.id.value].InteractManager.currentState.heldItem.HasValue && PlayerManager.players[owner.Value.id.value].InteractManager.currentState.heldItem.Value.GetIdentity<InteractableItem>(predictionManager).TryGetComponent<InteractableSword>(out var swordItem) && swordItem.swordHandle.currentState.HasHandle ? chasingSpeedMultiplier : 1f;

        var sprintMultiplayer = sprinting ? sprintSpeedMultiplier : 1f;

        var waterMultiplyer = groundedCheck.InWater() ? 0.5f : 1;

        var mushroomMultiplayer = mushroomTimer.isTimerRunning ? InteractableSpeedMushroom.SpeedBoost : 1f;

        var crouchMultiplayer = state.crouching ? crouchSpeedMultiplier : 1f;

        var doubleSpeedCheat = DebugTools.instance.DoubleMoveSpeed ? 2f : 1f;

        var breakMultiplayer = breakSwordBoost.isTimerRunning ? 1.35f : 1f;

        //Slime ball
        float slimeProgress = 0f;
        if (slimeTimer.isTimerRunning)
        {
            // remaining decreases over time; convert to 0-1 progress
            slimeProgress = slimeTimer.remaining / interactableSlimeBall.Duration;
        }
        var slimeMultiplier = slimeTimer.isTimerRunning ? Mathf.Lerp(1f, interactableSlimeBall.SpeedMultiplier, slimeProgress) : 1f;

        //Enchantment
        float freezeProgress = 0f;
        if (freezeTimer.isTimerRunning)
        {
            freezeProgress = freezeTimer.remaining / SwordEnchantments.FreezeDuration;
        }
        var freezeMultiplier = freezeTimer.isTimerRunning ? Mathf.Lerp(1f, SwordEnchantments.FreezeMultiplier, freezeProgress) : 1f;

        //Attack multiplier
        float attackMultiplier = 1f;
        if (PlayerManager.players[owner.Value.id.value].InteractManager.currentState.heldItem.HasValue)
        {
            if (PlayerManager.players[owner.Value.id.value].InteractManager.currentState.heldItem.Value.GetIdentity<InteractableItem>(predictionManager).TryGetComponent<InteractableSword>(out var _swordItem))
            {
                if (_swordItem.IsAttacking())
                {
                    attackMultiplier = 0.2f;
                }
            }
        }

        // The attack slow-down is eased into and out of at five times delta per tick, so swinging
        // a sword ramps toward 0.2 speed rather than cutting speed at once.
        state.attackMoveSpeedMultiplier = Mathf.Lerp(state.attackMoveSpeedMultiplier, attackMultiplier, delta * 5f);

        //Attack speed penalty
        float attackSpeedPenalty = 1f;
        if (PlayerManager.players[owner.Value.id.value].InteractManager.currentState.heldItem.HasValue)
        {
            if (PlayerManager.players[owner.Value.id.value].InteractManager.currentState.heldItem.Value.GetIdentity<InteractableItem>(predictionManager).TryGetComponent<SwordStats>(out var _swordStats))
            {
                // This reads as (1/attackSpeed)*1.5 clamped to 0..1 and then inverted. An
                // attackSpeed of 3 gives a factor of 0.5, and 6 gives 0.75.
                attackSpeedPenalty = 1 - Mathf.Clamp01(1f / _swordStats.currentState.attackSpeed * 1.5f);
            }
        }

        // Every factor multiplies together, so effects stack. For example, a sprint of 1.5 and a
        // crouch of 0.6 would give 0.9. Sprint and crouch cannot coexist, though, because
        // HandleCrouch rejects crouch while sprint is held.
        var moveVelocity = Vector3.Normalize(right * input.direction.x + forward * input.direction.y) * (state.currentSpeed * doubleSpeedCheat * sprintMultiplayer * mushroomMultiplayer * chaseMultplyer * crouchMultiplayer * breakMultiplayer * slimeMultiplier * freezeMultiplier * waterMultiplyer * state.attackMoveSpeedMultiplier * attackSpeedPenalty);

        int timeBonus = 1;
        //if there's no move input, set timeBonus to 0
        if (input.direction == Vector2.zero)
        {
            // While grounded, a moving player gets one extra unit of downward velocity and a
            // standing player gets none.
            timeBonus = 0;
        }

        //player is not on the ground (flying or feel fall), apply more gravity
        var gravity = midairUpGravity;
        if (playerRigidbody.linearVelocity.y < fallingThresholdVelocity)
        {
            gravity = midairDownGravity;
        }

        //determine if grounded and on slope
        var grounded = groundedCheck.IsGrounded();
        var onSlope = groundedCheck.IsOnSlope(grounded);
        var isOnSteepSlope = groundedCheck.IsOnSteepSlope();

        //if on the ground, set midaiGravity back to 0
        if (grounded)
        {
            // Clearing the accumulated gravity on the ground makes every jump or fall start again
            // from zero extra gravity.
            state.nonGroundedGravity = 0;
        }
        else
        {
            var gravLerpSpeed = midairGravityLerp * delta;
            //lerping midair gravity gives a smoother transition from jump to fall, avoids stutter stop at the peak of the jump
            if (isOnSteepSlope)
            {
                gravity = slopeGravityMultiplier;
                // The tenfold lerp rate makes the slope gravity take effect almost at once after
                // the player leaves a steep slope.
                gravLerpSpeed = midairGravityLerp * 10 * delta; //start applying more gravity immediately when getting off a steep slope to prevent sliding down
            }
            state.nonGroundedGravity = Mathf.Lerp(state.nonGroundedGravity, gravity, gravLerpSpeed);
        }

        //move rigid body

        var currentVelocity = playerRigidbody.linearVelocity;

        // The airborne velocity is the default. Horizontal movement is divided by midAirDrag, so a
        // value of 2 halves air control. Vertical speed keeps the current value minus the eased
        // gravity and a constant fallSpeed, both scaled by delta.
        var velocity = new Vector3(moveVelocity.x * (1f / midAirDrag), currentVelocity.y - state.nonGroundedGravity * delta, moveVelocity.z * (1f / midAirDrag)) - new Vector3(0, fallSpeed * delta, 0);

        if (grounded)
        {
            //if not on a slope, move in move direction and apply time bonus
            if (!onSlope)
            {
                // Grounded movement replaces the airborne velocity entirely and discards the
                // current vertical speed.
                velocity = new Vector3(moveVelocity.x, moveVelocity.y - timeBonus, moveVelocity.z);
            }
            else
            //if on slope, project the velocity onto a plane parallel to the slope
            {
                // Projecting onto the slope plane makes the move vector follow the surface instead
                // of pushing into or off it.
                var slopeVelocity = Vector3.ProjectOnPlane(moveVelocity, groundedCheck.slopeNormal);
                velocity = new Vector3(slopeVelocity.x, slopeVelocity.y - timeBonus, slopeVelocity.z);
            }
        }

        // The velocity is written before the jump impulse, so a jump on this tick adds its impulse
        // on top of the new ground velocity.
        playerRigidbody.velocity = velocity;

        //Jump cooldown
        if (state.jumpCooldown >= 0)
        {
            // The cooldown counts down to just below zero and then stops decreasing, which
            // satisfies the <= 0 check below.
            state.jumpCooldown -= delta;
        }

        //jump
        if (input.jump && grounded && state.jumpCooldown <= 0 && stamina.HasStamina(jumpStamina, true))
        {
            //Cooldown to prevent rebound securing player from breaking jump physics
            state.jumpCooldown = jumpCooldown;

            //Stamina
            stamina.ReduceStamina(jumpStamina);

            // Checking HasStamina with effects enabled gives feedback on a failed jump press,
            // which plays a camera shake and the "No Stamina" sound in PlayerStamina.
            float jumpMultiplier = mushroomTimer.isTimerRunning ? InteractableSpeedMushroom.JumpBoost : 1f;
            var jumpForce = new Vector3(0, jumpSpeed * jumpMultiplier, 0);

            playerRigidbody.AddForce(jumpForce, ForceMode.Impulse);

            //Sound
            if (this.CanAnimate())
            {
                if (AudioManager.instance)
                {
                    AudioManager.instance.Play("Jump", this.transform);
                }
                if (isOwner)
                {
                    cameraMovement.ShakeCamera(0.6f);
                }
                if (!isOwner)
                {
                    // Only non-owners spawn jump particles, at the ground point raised by 0.1,
                    // while the owner gets a camera shake instead.
                    var jumpP = Instantiate(jumpParticles, groundedCheck.groundPoint + (Vector3.up * 0.1f), Quaternion.identity);
                    Destroy(jumpP.gameObject, 2);
                }
            }
        }

        ApplyExternalForces(ref state);
    }

    private void ApplyExternalForces(ref State state)
    {
        if (state.knockBack != null)
        {
            // A knockback cancels all current velocity and gravity build-up before its impulse and
            // then starts a 0.2 second stun. That stun makes the next Simulate ticks skip player
            // control and apply only external forces.
            state.nonGroundedGravity = 0f;
            state.heighestFallingPoint = playerRigidbody.position.y;
            playerRigidbody.linearVelocity = Vector3.zero;
            playerRigidbody.AddForce(state.knockBack.Value, ForceMode.Impulse);
            state.knockBack = null;
            stunTimer.StartTimer(0.2f);
        }

        if (state.forceToAdd != null)
        {
            state.nonGroundedGravity = 0f;
            state.heighestFallingPoint = playerRigidbody.position.y;
            // A generic force keeps horizontal motion and clears only vertical speed, so the
            // impulse sets the rise independently of any fall already in progress.
            playerRigidbody.linearVelocity = new Vector3(playerRigidbody.linearVelocity.x, 0f, playerRigidbody.linearVelocity.z);
            playerRigidbody.AddForce(state.forceToAdd.Value, ForceMode.Impulse);
            state.forceToAdd = null;
        }

        // Saved last so that the next tick's landing check compares against grounding after all
        // forces were applied.
        state.wasGrounded = groundedCheck.IsGrounded() || groundedCheck.IsOnSteepSlope();
    }

    public void AddForce(Vector3 targetForce)
    {
        currentState.heighestFallingPoint = playerRigidbody.position.y;
        currentState.forceToAdd = targetForce;
    }

    protected override void UpdateInput(ref Input input)
    {
        // Jump is OR-accumulated across frames so a press between ticks is not lost before the
        // tick consumes it.
        input.jump |= inputManager.jump;
    }

    protected override void GetFinalInput(ref Input input)
    {
        input.direction = new Vector2(inputManager.horizontal, inputManager.vertical).normalized;
        input.sprint = inputManager.sprint;
        input.crouch = inputManager.crouch;
    }

    protected override void SanitizeInput(ref Input input)
    {
        if (input.direction.magnitude > 1)
        {
            input.direction.Normalize();
        }
    }

    protected override void ModifyExtrapolatedInput(ref Input input)
    {
        // Predicted ticks without real input never repeat a jump.
        input.jump = false;
    }

    protected override State GetInitialState()
    {
        // The attack factor starts at 1 so the first ticks move at full speed instead of easing up
        // from zero.
        return new State
        {
            currentSpeed = 0f,
            jumpCooldown = 0f,
            attackMoveSpeedMultiplier = 1f,
        };
    }

    public struct Input : IPredictedData
    {
        public Vector2 direction;
        public bool jump;
        public bool sprint;
        public bool crouch;

        public void Dispose() { }
    }

    public struct State : IPredictedData<State>
    {
        public float currentSpeed;
        public float jumpCooldown;
        public float heighestFallingPoint;
        public float nonGroundedGravity;
        public float attackMoveSpeedMultiplier;

        public bool crouching;
        public bool wasGrounded;
        public bool isChasing;

        /// <summary>
        /// Nullable fields act as one-shot queues: a value is set by AddKnockBack or AddForce and
        /// cleared once applied.
        /// </summary>
        public Vector3? knockBack;
        public Vector3? forceToAdd;
        public Vector3 SpawnPoint;

        public void Dispose() { }

    }
}
