/*
 * Drives how a player looks from a predicted state. The owner, or a spectator watching them, sees
 * first-person arms and slash effects; everyone else sees a third-person body, head and spine
 * pitch, and animator. GetFinalInput samples camera pitch, move direction and sprint each tick,
 * and Simulate folds them into State. UpdateView and LateUpdateView read that state every frame to
 * set animator values and bone rotations. UpdateView also sets every player's wall-visibility
 * layers from the local or spectated player's vision timer, and shows the vision and
 * invulnerability HUD pieces.
 */
using PurrNet;
using PurrNet.Prediction;
using PurrNet.Utils;
using UnityEngine.VFX;
using UnityEngine;
using UnityEngine.Rendering;

public class PlayerVisuals : PredictedIdentity<PlayerVisuals.Input, PlayerVisuals.State>
{
    [SerializeField]
    private Animator ownerAnimator;
    [SerializeField]
    private Animator observerAnimator;
    [SerializeField]
    private Transform headPitchTarget;
    [SerializeField]
    private Transform spinePitchTarget;
    [SerializeField]
    private GameObject visuals;
    [SerializeField]
    private GameObject ownerArms;
    [SerializeField]
    private VisualEffect ownerSlash1;
    [SerializeField]
    private VisualEffect ownerSlash2;
    [SerializeField]
    private VisualEffect observerSlash1;
    [SerializeField]
    private VisualEffect observerSlash2;
    [SerializeField]
    private float armRotateSpeed;
    [SerializeField]
    private float armRotateAngle;
    [SerializeField]
    private string[] animatorTriggers;
    /// <summary>
    /// SetSpeed divides this and slashLifeTimeMultiplier by attack speed to get the slash "delay"
    /// and "slash life time" values.
    /// </summary>
    [SerializeField]
    private float delayMultiplier = 2.5f;
    [SerializeField]
    private float slashLifeTimeMultiplier = 6.5f;
    [SerializeField]
    private GameObject[] observerMeshRenderers;
    [SerializeField]
    private GameObject visionMushroomDisplay;
    [SerializeField]
    private GameObject[] invincibleHealthBarObjects;
    
    private PlayerRigidbodyMovement rigidbodyMovement;
    private PlayerGroundedCheck groundedCheck;
    private PlayerInteractManager interactManager;
    private PlayerInputManager inputManager;
    private PlayerHealth playerHealth;
    private PlayerManager playerManager;
    private PlayerStamina playerStamina;
    private PlayerCameraMovement playerCameraMovement;

    [HideInInspector]
    public TimerModule occlusionVisibilityTimer;
    private static readonly int StartChargingThrowProp = Animator.StringToHash("Start Charging Throw");
    private static readonly int GrabProp = Animator.StringToHash("Grab");
    private static readonly int CrouchingProp = Animator.StringToHash("Crouching");
    private static readonly int MidairProp = Animator.StringToHash("Midair");
    private static readonly int XMovementProp = Animator.StringToHash("X_Movement");
    private static readonly int YMovementProp = Animator.StringToHash("Y_Movement");
    
    /// <summary>
    /// Per-tick input. A null field means no new value was sampled, and Simulate then keeps the
    /// previous value in State.
    /// </summary>
    public struct Input : IPredictedData
    {
        public Vector2? directionInput;
        public bool? sprintInput;

        /// <summary>
        /// 0 at PlayerCameraMovement.MaxPitch and 1 at MinPitch, as computed in GetFinalInput.
        /// </summary>
        public float? normalizedPitch;

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Only pitch takes part in Add, Negate and Scale. The other fields are copied unchanged from
    /// the first operand, so they never blend.
    /// </summary>
    public struct State : IPredictedData<State>
    {
        public Vector2? lastValidDirectionInput;
        public bool? lastSprintInput;

        public float pitch;
        /// <summary>
        /// Set by MarkTickAsNeedsHandAnimation and cleared at the start of each Simulate. While
        /// set, it pulls animator layer 1 toward full weight.
        /// </summary>
        public bool needsHandsLayer;
        
        public void Dispose()
        {
        }

        public State Add(State a, State b)
        {
            State c = a;
            c.pitch = a.pitch + b.pitch;
            return c;
        }

        public State Negate(State a)
        {
            State c = a;
            c.pitch = -a.pitch;
            return c;
        }

        public State Scale(State a, float b)
        {
            State c = a;
            c.pitch = a.pitch * b;
            return c;
        }
    }

    protected override void LateAwake()
    {
        rigidbodyMovement = GetComponent<PlayerRigidbodyMovement>();
        interactManager = GetComponent<PlayerInteractManager>();
        groundedCheck = GetComponent<PlayerGroundedCheck>();
        inputManager = GetComponent<PlayerInputManager>();
        playerHealth = GetComponent<PlayerHealth>();
        playerStamina = GetComponent<PlayerStamina>();
        playerCameraMovement = GetComponent<PlayerCameraMovement>();
        playerManager = GetComponent<PlayerManager>();

        targetHeadPitchRotation = Quaternion.identity;
        targetSpinePitchRotation = Quaternion.identity;

        // The owner sees only the first-person arms; the third-person body is hidden for them here
        // and again each frame in UpdateView.
        if (isOwner)
        {
            ownerArms.gameObject.SetActive(true);
        }
        visuals.SetActive(!isOwner);

        occlusionVisibilityTimer = new TimerModule(this, default);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Unity's overloaded bool test skips this when the arms object is already destroyed.
        if (ownerArms)
        {
            PurrNet.UnityProxy.Destroy(ownerArms.transform.gameObject);
        }
    }

    public void StopSlashes()
    {
        // A spectator watching this player sees the same first-person effects as the owner, so
        // both use the owner slash pair.
        if (isOwner || (owner != null && SpectatingManager.IsSpectating(owner.Value.id.value)))
        {
            ownerSlash1.Stop();
            ownerSlash2.Stop();
            return;
        }
        
        observerSlash1.Stop();
        observerSlash2.Stop();
    }

    public void PlaySlash(bool slash1, float range)
    {
        if (isOwner || (owner != null  && SpectatingManager.IsSpectating(owner.Value.id.value)))
        {
            ownerSlash1.gameObject.SetActive(true);
            ownerSlash2.gameObject.SetActive(true);
            if (!slash1)
            {
                // Scale grows linearly with range: range 10 gives local scale 1.2.
                ownerSlash1.transform.localScale = Vector3.one * (range * 0.12f);
                ownerSlash1.Play();
            }
            else
            {
                ownerSlash2.transform.localScale = Vector3.one * (range * 0.12f);
                ownerSlash2.Play();
            }
            return;
        }

        observerSlash1.gameObject.SetActive(true);
        observerSlash2.gameObject.SetActive(true);
        if (slash1)
        {
            observerSlash1.transform.localScale = Vector3.one * (range * 0.12f);
            observerSlash1.Play();
        }
        else
        {
            observerSlash2.transform.localScale = Vector3.one * (range * 0.12f);
            observerSlash2.Play();
        }
    }

    protected override void UpdateView(State viewState, State? verified)
    {
        // Toggle visuals for observers
        visuals.SetActive(!(isOwner || (owner != null && SpectatingManager.IsSpectating(owner.Value.id.value))));

        // Update camera pitch
        State stateToCheck = isOwner ? viewState : (verified ?? viewState);
        // The owner uses its predicted view state for immediate response; others use the verified
        // state when present and fall back to the view state.
        UpdatePitch(stateToCheck);

        // Update animation based on movement
        var verifiedState = verified ?? viewState;
        
        // The animator reads the verified state whenever there is one, including for the owner.
        UpdateAnimator(verifiedState);
        
        // Toggle whether players show through walls or not.
        bool shouldShowHighlight =
            predictionManager.localPlayer.HasValue &&
            PlayerManager.players.ContainsKey(predictionManager.localPlayer.Value.id.value) &&
            PlayerManager.players[predictionManager.localPlayer.Value.id.value].Visuals.occlusionVisibilityTimer.isTimerRunning ||
            
            SpectatingManager.Instance != null &&
            PlayerManager.players.ContainsKey(SpectatingManager.Instance.spectatingPlayer) &&
            PlayerManager.players[SpectatingManager.Instance.spectatingPlayer].Visuals.occlusionVisibilityTimer.isTimerRunning;
        
        // && binds tighter than ||, so the flag is true when the local player's vision timer runs
        // or the spectated player's does. Every instance runs this loop each frame, setting all
        // players' layers from the same flag.
        foreach (PlayerManager manager in PlayerManager.players.Values)
        {
            if (manager != null) manager.Visuals.ToggleVisibilityThroughWalls(shouldShowHighlight);
        }
        
        
        
        //Vision Mushroom UI stuff
        
        if (isOwner || (owner != null && SpectatingManager.IsSpectating(owner.Value.id.value)))
        {
            // Scale eases toward 1 or 0 at 8 × deltaTime; at 60 fps each frame closes about 13% of
            // the remaining gap.
            Vector3 mushroomDisplayTargetScale = occlusionVisibilityTimer.isTimerRunning ? Vector3.one : Vector3.zero;
            
            visionMushroomDisplay.transform.localScale = Vector3.Lerp(visionMushroomDisplay.transform.localScale,
                mushroomDisplayTargetScale, 8 * Time.deltaTime);
            
            // Full scale has magnitude about 1.73, so the piece hides only near the end of the
            // shrink, while the scale keeps updating underneath.
            visionMushroomDisplay.SetActive(visionMushroomDisplay.transform.localScale.magnitude > 0.1f);
            //We need to force the rebuild of the UI for the vision mushroom HUD piece because the UI system doesn't check if active anymore
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(visionMushroomDisplay.transform.parent.GetComponent<RectTransform>());
        }
        
        
        //Invincible Health Bar stuff
        foreach(GameObject gameObject in invincibleHealthBarObjects)
        {
            // Shown exactly while this player's invulnerability timer runs.
            gameObject.SetActive(playerHealth.invulnerabilityTimer.isTimerRunning);
        }
        
    }

    public void StartOcclusionVisibilityTimer()
    {
        // Restarts the vision timer for InteractableVisionMushroom.Duration; only the owner's or
        // the spectated player's running timer changes what this client sees.
        occlusionVisibilityTimer.StartTimer(InteractableVisionMushroom.Duration);
    }

    protected override void LateUpdateView(State viewState, State? verified)
    {
        // Animate camera (arm) pitch
        UpdateOwnerArmRotation();
    }
    
    private Quaternion targetHeadPitchRotation;
    private Quaternion targetSpinePitchRotation;
    private Quaternion ownerArmRotation;
    private bool wasChargingThrow;
    private bool wasGrabbing;
    
    /// <summary>
    /// Owner only: the arms trail the camera rotation, lag by at most armRotateAngle degrees, then
    /// follow that lagged rotation closely.
    /// </summary>
    private void UpdateOwnerArmRotation()
    {
        if (isOwner)
        {
            ownerArmRotation = Quaternion.Lerp(ownerArmRotation,
                Camera.main.transform.rotation, 
                armRotateSpeed * Time.deltaTime);
            
            float angleDiff = Quaternion.Angle(ownerArmRotation, Camera.main.transform.rotation);
            float rotationMax = armRotateAngle;
            // Pulls the rotation back toward the camera. With a 30° lag and armRotateAngle 10, t =
            // 10/30 puts it about 10° from the camera.
            if (angleDiff > rotationMax)
            {
                ownerArmRotation = Quaternion.Lerp(Camera.main.transform.rotation, ownerArmRotation, 
                    rotationMax / angleDiff);
            }
            
            // At 60 fps, t = 45/60 = 0.75, so the arms cover three quarters of the gap per frame;
            // below about 45 fps t clamps to 1 and they snap.
            ownerArms.transform.rotation = Quaternion.Lerp(ownerArms.transform.rotation, ownerArmRotation, 45 * Time.deltaTime); //Makes the arm movement much more tight and responsive
        }
    }

    private void UpdatePitch(in State viewState)
    {
        // Maps normalized pitch onto -40 to 35 degrees; the initial 0.5 gives -2.5.
        var pitch = Mathf.Lerp(-40, 35, viewState.pitch);

        // Crouching shifts the head by +25 and the spine by -25: at pitch -2.5 the head becomes
        // 22.5 and the spine -27.5.
        float headPitch = rigidbodyMovement.currentState.crouching ? pitch + 25 : pitch;
        float spinePitch = rigidbodyMovement.currentState.crouching ? pitch - 25 : pitch;
        
        targetHeadPitchRotation = Quaternion.Euler(headPitch, 0, 0);
        targetSpinePitchRotation = Quaternion.Euler(spinePitch, 0, 0);
        
        // The head follows at 10 × deltaTime and the spine at 6 × deltaTime, so the head settles
        // faster.
        headPitchTarget.localRotation = Quaternion.Lerp(headPitchTarget.localRotation, targetHeadPitchRotation, Time.deltaTime * 10);
        spinePitchTarget.localRotation = Quaternion.Lerp(spinePitchTarget.localRotation, targetSpinePitchRotation, Time.deltaTime * 6);
    }

    public void MarkTickAsNeedsHandAnimation()
    {
        // Writes currentState, so it affects only the tick being simulated; the next Simulate
        // clears it.
        currentState.needsHandsLayer = true;
    }
    
    private void UpdateAnimator(in State verifiedState)
    {
        // Temp trigger checks
        var chargingThrow = interactManager.viewState.heldItem.HasValue && interactManager.viewState.heldItem.Value.GetIdentity<InteractableItem>(predictionManager).viewState.ChargingThrow;
        // Grabbing counts both a held item and a temporary interactable.
        var grabbing = interactManager.viewState.heldItem.HasValue || interactManager.viewState.tempInteractable.HasValue;
        
        // Play triggers
        if (chargingThrow && !wasChargingThrow)
        {
            // Fires only on a rising edge, compared with the previous frame's values saved at the
            // end of this method.
            SetTrigger(StartChargingThrowProp);
        }

        if (grabbing && !wasGrabbing)
        {
            SetTrigger(GrabProp);
        }

        // Only the third-person animator receives locomotion and layer values; the owner's
        // animator gets triggers alone.
        if (observerAnimator.isActiveAndEnabled)
        {
            observerAnimator.SetBool(MidairProp, !groundedCheck.IsGrounded());
            observerAnimator.SetBool(CrouchingProp, rigidbodyMovement.viewState.crouching);

            if (verifiedState.lastValidDirectionInput != null && verifiedState.lastSprintInput != null)
            {
                // Sprint doubles the blend target only while HasStamina(0.5f, false) holds:
                // direction (0,1) while sprinting targets Y_Movement 2.
                var multiplier = (verifiedState.lastSprintInput.Value && playerStamina.HasStamina(0.5f, false) ? 2 : 1);
                // Each axis eases toward its target at 4 × deltaTime instead of snapping.
                var X_Movement = Mathf.Lerp(observerAnimator.GetFloat(XMovementProp), verifiedState.lastValidDirectionInput.Value.x * multiplier, Time.deltaTime * 4f);
                observerAnimator.SetFloat(XMovementProp, X_Movement);
                var Y_Movement = Mathf.Lerp(observerAnimator.GetFloat(YMovementProp), verifiedState.lastValidDirectionInput.Value.y * multiplier , Time.deltaTime * 4f);
                observerAnimator.SetFloat(YMovementProp, Y_Movement);
            }

            // Layer 1 eases toward 1 while charging, grabbing or marked for hands, otherwise
            // toward 0. At 60 fps it moves about 1.7% of the gap per frame.
            var layerWeight = chargingThrow || grabbing || verifiedState.needsHandsLayer ? 1f : 0f;
            var lerpWeight = Mathf.Lerp(observerAnimator.GetLayerWeight(1), layerWeight, Time.deltaTime * 1f);
        
            observerAnimator.SetLayerWeight(1, lerpWeight);
        }

        // Saved after the trigger checks so the next frame detects only new transitions.
        wasChargingThrow = chargingThrow;
        wasGrabbing = grabbing;
    }

    public void ToggleVisibilityThroughWalls(bool targetState)
    {
        foreach(var renderer in observerMeshRenderers)
        {
            // Within 55 units of the main camera, an invulnerable player's mesh goes to Player
            // Invincible. Otherwise targetState picks OccludedPlayer or Player.
            bool withinShowDistance = Vector3.Distance(Camera.main.transform.position, renderer.transform.position) <= 55f;
            
            if (playerHealth.invulnerabilityTimer.isTimerRunning && withinShowDistance) //Makes it so only their currently visible meshes are shown. 
            {
                renderer.layer = LayerMask.NameToLayer("Player Invincible");
            }
            else
            {
                renderer.layer = targetState
                    ? LayerMask.NameToLayer("OccludedPlayer")
                    : LayerMask.NameToLayer("Player");
            }
            
        }

        // The first child under the hat parent follows the same layer rule as the meshes; with no
        // child, this step is skipped.
        if(playerManager.PlayerCosmetics.observerHatParent.childCount > 0)
        {
            bool withinShowDistance = Vector3.Distance(Camera.main.transform.position, playerManager.PlayerCosmetics.observerHatParent.GetChild(0).gameObject.transform.position) <= 55f;

            if (playerHealth.invulnerabilityTimer.isTimerRunning && withinShowDistance)
            {
                playerManager.PlayerCosmetics.observerHatParent.GetChild(0).gameObject.layer = LayerMask.NameToLayer("Player Invincible");
            }
            else
            {
                playerManager.PlayerCosmetics.observerHatParent.GetChild(0).gameObject.layer = targetState
                    ? LayerMask.NameToLayer("OccludedPlayer")
                    : LayerMask.NameToLayer("Player");
            }
        }
            
    }
    
    

    public void SetSpeed(float attackSpeed)
    {
        if (ownerAnimator.isActiveAndEnabled)
        {
            Debug.Log("Owner Speed");
            // With the default multipliers, attack speed 10 gives animator multiplier 1, slash
            // life time 0.65 and delay 0.25. The observer branch runs only when the owner animator
            // is inactive.
            ownerAnimator.SetFloat("AttackSpeedMultiplier", attackSpeed * 0.1f);

           
            ownerSlash1.SetFloat("slash life time", slashLifeTimeMultiplier * (1 / attackSpeed));
            ownerSlash2.SetFloat("slash life time", slashLifeTimeMultiplier * (1 / attackSpeed));

            ownerSlash1.SetFloat("delay", delayMultiplier * (1 / attackSpeed));
            ownerSlash2.SetFloat("delay", delayMultiplier * (1 / attackSpeed));

            return;
        }

        if (observerAnimator.isActiveAndEnabled)
        {
            Debug.Log("Observer Speed");
            observerAnimator.SetFloat("AttackSpeedMultiplier", attackSpeed * 0.1f);
            
            observerSlash1.SetFloat("slash life time", slashLifeTimeMultiplier * (1 / attackSpeed));
            observerSlash2.SetFloat("slash life time", slashLifeTimeMultiplier * (1 /attackSpeed));

            observerSlash1.SetFloat("delay", delayMultiplier * (1 / attackSpeed));
            observerSlash2.SetFloat("delay", delayMultiplier * (1 / attackSpeed));
        }
    }

    /// <summary>
    /// Resets every trigger listed in animatorTriggers before setting the new one, so an unconsumed
    /// earlier trigger cannot fire after it. The owner animator wins when both are active.
    /// </summary>
    public void SetTrigger(int trigger)
    {
        if (ownerAnimator.isActiveAndEnabled)
        {
            foreach (var activeTrigger in animatorTriggers)
            {
                ownerAnimator.ResetTrigger(activeTrigger);
            }
            ownerAnimator.SetTrigger(trigger);
            return;
        }
        
        if (observerAnimator.isActiveAndEnabled)
        {
            foreach (var activeTrigger in animatorTriggers)
            {
                observerAnimator.ResetTrigger(activeTrigger);
            }
            observerAnimator.SetTrigger(trigger);
        }
    }

    protected override void Simulate(Input input, ref State state, float delta)
    {
        // Cleared first so that a hand-layer mark lasts a single tick.
        state.needsHandsLayer = false;
        
        // Null inputs keep the last value, so the animation holds the most recent direction and
        // sprint.
        if (input.directionInput != null) state.lastValidDirectionInput = input.directionInput;
        if (input.sprintInput != null) state.lastSprintInput = input.sprintInput;

        // Clamped to 0..1 so UpdatePitch stays within -40 to 35 degrees.
        if (input.normalizedPitch != null) state.pitch = Mathf.Clamp01(input.normalizedPitch.Value);
    }

    protected override void GetFinalInput(ref Input input)
    {
        // InverseLerp clamps to 0..1, giving 0 at MaxPitch and 1 at MinPitch.
        input.normalizedPitch = Mathf.InverseLerp(PlayerCameraMovement.MaxPitch, PlayerCameraMovement.MinPitch, playerCameraMovement.pitchDegrees);
        // Normalized, so diagonal input has the same length as straight input; zero input stays
        // zero.
        input.directionInput = new Vector2(inputManager.horizontal, inputManager.vertical).normalized;
        input.sprintInput = inputManager.sprint;
    }

    protected override State GetInitialState()
    {
        // Starts at mid pitch. Both nullable fields stay null until a tick supplies input, so the
        // movement blend is left alone until then.
        return new State
        {
            pitch = 0.5f,
        };
    }
}
