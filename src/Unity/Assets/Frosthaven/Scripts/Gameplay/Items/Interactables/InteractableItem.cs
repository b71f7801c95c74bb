/*
 * Runs a physics item that players can pick up, carry, charge and throw, or that can sit in a
 * station, with its state kept in PurrNet client-side prediction. A pickup arrives through the
 * Interactable's Interaction event, gives ownership to the player and records the item as that
 * player's held item. Each Simulate tick then reads the throw input, pins the rigidbody to the
 * owner's hand slot or a station slot, grows the throw charge and drains stamina. Releasing a
 * throw clears the player's held item and starts a short timer whose end calls Drop, which turns
 * charge and camera direction into an impulse and releases ownership. LateUpdateView draws the
 * mesh between the smoothed physics pose and the hand or station slot, and switches its layer and
 * shadows for the first-person view.
 */
using System.Linq;
using PurrNet;
using PurrNet.Packing;
using PurrNet.Prediction;
using PurrNet.Utils;
using Steamworks;
using UnityEngine;

/// <summary>
/// Held or free is never stored: the item counts as held whenever it has an owner or a station ID
/// (see IsHeld).
/// </summary>
[RequireComponent(typeof(PredictedRigidbody))]
[RequireComponent(typeof(Interactable))]
public class InteractableItem : PredictedIdentity<InteractableItem.Input, InteractableItem.State>
{
    [SerializeField] public string itemID;

    [SerializeField] public Sprite itemSprite;

    /// <summary>
    /// When set, the rigidbody stays kinematic until the first pickup sets HasBeenPickedUp, and
    /// that first pickup plays the thud and particles.
    /// </summary>
    [SerializeField] public bool initiallyFrozen;
    
    /// <summary>
    /// The rendered mesh; LateAwake reads its MeshRenderer, so it must have one. Each frame its
    /// pose is blended from smoothedVisuals toward the hand or station slot.
    /// </summary>
    [SerializeField] public GameObject actualVisuals;
    [SerializeField] public GameObject smoothedVisuals;
    
    [SerializeField] private FingerTargets fingerTargets;
    /// <summary>
    /// Used instead of fingerTargets when a SwordHandleHandler is present and reports a handle.
    /// </summary>
    [SerializeField] private FingerTargets handleFingerTargets;
    
    [SerializeField] private LayerMask collisionMask;
    
    [SerializeField] private ParticleSystem collisionParticles;

    /// <summary>
    /// These flags pick which Steam achievement, if any, is set when the local player picks this
    /// item up.
    /// </summary>
    [SerializeField] private bool steelAchievement = false;
    [SerializeField] private bool bronzeAchievement = false;
    
    private static readonly string SteelAchievement = "EVERY_ORE";
    private static readonly string BronzeAchievement = "EVERY_WEAPON";
    
    private PredictedRigidbody predictedRigidbody;
    private Interactable interactable;
    /// <summary>
    /// Delay between releasing a charged throw and the call to Drop; while it runs, another release
    /// is ignored.
    /// </summary>
    private TimerModule dropTimer;

    private Collider meshCollider;
    private MeshRenderer meshRenderer;
    
    /// <summary>
    /// Seconds used twice: the time after pickup before a throw can start (canUseItem), and the
    /// delay before a released throw calls Drop.
    /// </summary>
    private const float COOLDOWN_PICKUP = 0.25f;

    /// <summary>
    /// Drop lerps between these two by charge, and the impulse applied is the force times 0.04, so
    /// a full charge gives 2800 * 0.04 = 112 along camera forward before weapon modifiers.
    /// </summary>
    private float MinDropForce = 650.0f;
    private float MaxDropForce = 2800.0f;
    
    /// <summary>
    /// Stamina cost per second of charging; a tick with delta 0.02 costs 0.04.
    /// </summary>
    private float staminaReductionRate = 2.0f;
    
    private bool isSword = false;
    private SwordHandleHandler swordHandleHandler;

    /// <summary>
    /// Per-tick input from the owning client; the held pose is nullable, and on ticks without it
    /// the rigidbody pose is left alone.
    /// </summary>
    public struct Input : IPredictedData
    {
        public bool ThrowStart;
        public bool ThrowStop;
        public Vector3? HeldItemPosition;
        public Quaternion? HeldItemRotation;
        public Vector3 cameraForward;
        public Vector3 cameraLeft;

        public void Dispose() { }
    }

    /// <summary>
    /// Predicted state that is rolled back and replayed. Add, Negate and Scale change only the two
    /// float timers; stationID and the bools are copied from the first argument.
    /// </summary>
    public struct State : IPredictedData<State>
    {
        public PredictedComponentID? stationID;
        
        public bool ChargingThrow;
        public float ThrowChargeTime;
        
        public float PickupTime;
        public bool HasBeenPickedUp;
        
        public void Dispose() { }

        public State Add(State a, State b)
        {
            State state = a;
            state.ThrowChargeTime = a.ThrowChargeTime + b.ThrowChargeTime;
            state.PickupTime = a.PickupTime + b.PickupTime;
            
            return state;
        }

        public State Negate(State a)
        {
            State state = a;
            state.ThrowChargeTime = -a.ThrowChargeTime;
            state.PickupTime = -a.PickupTime;
            
            return state;
        }

        public State Scale(State a, float b)
        {
            State state = a;
            state.ThrowChargeTime = a.ThrowChargeTime * b;
            state.PickupTime = a.PickupTime * b;
            
            return state;
        }
    }

    public Vector3 position => predictedRigidbody.position;
    public Quaternion rotation => predictedRigidbody.rotation;

    protected override void LateAwake()
    {
        predictedRigidbody = GetComponent<PredictedRigidbody>();
        interactable = GetComponent<Interactable>();

        meshCollider = GetComponent<Collider>();

        isSword = TryGetComponent<SwordHandleHandler>(out swordHandleHandler);

        meshRenderer = actualVisuals.GetComponent<MeshRenderer>();

        // Rigidbody interpolation is off; the shown pose comes from the blending in LateUpdateView
        // instead.
        predictedRigidbody.rigidbody.interpolation = RigidbodyInterpolation.None;

        // When the timer ends it calls Drop; Destroyed removes this handler and the Interaction
        // one.
        dropTimer = new TimerModule(this, false);
        dropTimer.onTimerEnded += Drop;

        // Interaction passes the interacting player's ID to PickUp.
        interactable.Interaction += PickUp;
    }

    /// <summary>
    /// Plays feedback only for live ticks. It is skipped before setup and during replays, so
    /// replayed collisions do not repeat it. Above 2 units/s a thud plays; above 4 particles also
    /// spawn at the collider's bounds center and are removed after 2 seconds.
    /// </summary>
    private void OnCollisionEnter()
    {
        if (predictionManager == null) return;

        if (!predictionManager.isSetup) return;

        if (predictionManager.isReplaying) return;
        
        if (predictedRigidbody.linearVelocity.magnitude > 2.0f)
        {
            AudioManager.instance.Play("Item Thud", transform);

            if (predictedRigidbody.linearVelocity.magnitude > 4.0f)
            {
                GameObject particleInstance = GameObject.Instantiate(collisionParticles, meshCollider.bounds.center, Quaternion.identity).gameObject; 
                Destroy(particleInstance, 2.0f);
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (actualVisuals != null)
        {
            Destroy(actualVisuals);
        }
        
        if (smoothedVisuals != null)
        {
            Destroy(smoothedVisuals);
        }
    }
    
    /// <summary>
    /// Unhooks both events, destroys both visual objects, and unparents any remaining children so
    /// they are not destroyed with the item.
    /// </summary>
    protected override void Destroyed()
    {
        if (interactable)
        {
            interactable.Interaction -= PickUp;
        }
        
        if (dropTimer != null)
        {
            dropTimer.onTimerEnded -= Drop;
        }
        
        if (actualVisuals)
        {
            Destroy(actualVisuals);
        }
        
        if (smoothedVisuals)
        {
            Destroy(smoothedVisuals);
        }
        
        if (transform.childCount > 0)
        {
            // Needs to loop backwards because the object is being removed from its parent, which is the currenct item
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                transform.GetChild(i).parent = null;
            }
        }
    }

    /// <summary>
    /// Does nothing when the item is already held. A mushroom item is refused if the player already
    /// holds an item, a whetstone or a hammer; any other item first makes the player drop a held
    /// item. After that it takes ownership, records itself as the player's held item and clears
    /// stationID.
    /// </summary>
    public void PickUp(ulong ownerID)
    {
        if (IsHeld(currentState)) return;

        PlayerManager player = PlayerManager.players[ownerID];
        PlayerInteractManager playerInteractManager = player.InteractManager;
        
        // PickupTime starts the COOLDOWN_PICKUP window that canUseItem checks.
        currentState.PickupTime = predictionManager.time.time;

        // Drop item if player is already holding one (with some exceptions)
        InteractableMushroom invalidItemToPickUp;
        bool isInvalidItemToBePickedUp = TryGetComponent<InteractableMushroom>(out invalidItemToPickUp);
        
        if (playerInteractManager.currentState.heldItem.HasValue)
        {
            if (isInvalidItemToBePickedUp)
            {
                return;
            }
            
            // Resolves the held item's identity and drops it, which also clears that player's
            // heldItem.
            playerInteractManager.currentState.heldItem.Value.GetIdentity<InteractableItem>(predictionManager).Drop();
        }

        PlayerInventory playerInventory = player.PlayerInventory;
        if (playerInventory.currentState.holdingWhetstone || playerInventory.currentState.holdingHammer)
        {
            if (isInvalidItemToBePickedUp)
            {
                return;
            }
        }

        playerInventory.PickUpItem();
        
        // The first pickup of a frozen item gets the same thud and particles as a hard collision,
        // except during replays.
        if (!predictionManager.isReplaying && initiallyFrozen && !currentState.HasBeenPickedUp)
        {
            AudioManager.instance.Play("Item Thud", transform);
            GameObject particleInstance = GameObject.Instantiate(collisionParticles, meshCollider.bounds.center, Quaternion.identity).gameObject; 
            Destroy(particleInstance, 2.0f);
        }

        // Achievements are written only on the client whose local player made the pickup.
        if (predictionManager.localPlayer != null)
        {
            if (predictionManager.localPlayer.Value.id.value == ownerID)
            {
                if (steelAchievement)
                {
                    SteamUserStats.SetAchievement(SteelAchievement);
                }
                
                if (bronzeAchievement)
                {
                    SteamUserStats.SetAchievement(BronzeAchievement);
                }
                
                SteamUserStats.StoreStats();

            }
        }
        
        if (PredictionAnimationExtensions.CanAnimate(this))
        {
            // Local visuals play instantly
            player.Visuals.SetTrigger(HoldTrigger);
        }

        // Ownership is set in the prediction manager and on this identity; the owner value is what
        // makes IsHeld true.
        predictionManager.SetOwnership(id.objectId, playerInteractManager.owner);
        owner = playerInteractManager.owner;
        playerInteractManager.currentState.heldItem = id;

        currentState.stationID = null;
        currentState.HasBeenPickedUp = true;

    }

    /// <summary>
    /// Charge time grows while charging and drops to zero otherwise, so every throw starts from
    /// zero charge.
    /// </summary>
    private static void UpdateThrowTime(ref State currentState, float delta)
    {
        if (currentState.ChargingThrow)
        {
            currentState.ThrowChargeTime += delta;
        }
        else
        {
            currentState.ThrowChargeTime = 0f;
        }
    }
    
    /// <summary>
    /// True once more than 0.25 s of prediction time have passed since PickupTime.
    /// </summary>
    public bool canUseItem => timeSincePickedUp > COOLDOWN_PICKUP;

    private static readonly int ThrowProp = Animator.StringToHash("Throw");
    private static readonly int HoldTrigger = Animator.StringToHash("Trigger Hold");

    /// <summary>
    /// View-only blend weight from 0 (follow the physics pose) to 1 (follow the slot), moved at
    /// TRANSITION_SPEED_RATE per second, so a full change takes 0.1 s.
    /// </summary>
    private float _isBeingHeld = 0;
    /// <summary>
    /// This field keeps its value after release, so the mesh can ease back from the last slot
    /// toward the physics pose.
    /// </summary>
    private Transform _lastHeldTransform = null;
    private const float TRANSITION_SPEED_IN_SECONDS = 0.1f;
    private const float TRANSITION_SPEED_RATE = 10.0f;
    
    /// <summary>
    /// Chooses each frame where and how the mesh is drawn, from the view state and not from
    /// physics.
    /// </summary>
    protected override void LateUpdateView(State viewState, State? verified)
    {
        bool isHeld = IsHeld(viewState);
        bool applyTransform = false;

        _isBeingHeld = Mathf.MoveTowards(_isBeingHeld, isHeld ? 1 : 0, Time.deltaTime * TRANSITION_SPEED_RATE);

        bool shouldSpectatePlayer = false;
        if (SpectatingManager.Instance != null)
        {
            shouldSpectatePlayer = owner != null && SpectatingManager.IsSpectating(owner.Value.id.value);
        }

        // The owner, or someone spectating the owner, sees the first-person slot; everyone else
        // sees the observer slot.
        bool isActualOwner = isOwner || shouldSpectatePlayer;
        if (isHeld)
        {
            if (owner.HasValue && PlayerItemSlot.playerItemSlots.TryGetValue(owner.Value.id.value, out PlayerItemSlot itemSlot))
            {
                _lastHeldTransform = isActualOwner ? itemSlot.ownerItemSlot : itemSlot.observerItemSlot;
                applyTransform = true;

                // The first-person copy goes on the Overlay layer without shadows; every other
                // case uses Default with shadows.
                actualVisuals.layer = isActualOwner ? LayerMask.NameToLayer("Overlay") : LayerMask.NameToLayer("Default");
                meshRenderer.shadowCastingMode = isActualOwner ? UnityEngine.Rendering.ShadowCastingMode.Off : UnityEngine.Rendering.ShadowCastingMode.On;
            }
            else if (viewState.stationID.HasValue)
            {
                InteractableStationReferences stationReferences = viewState.stationID.Value.GetIdentity(predictionManager).gameObject.GetComponent<InteractableStationReferences>();
                _lastHeldTransform = stationReferences.ItemSlot;

                actualVisuals.layer = LayerMask.NameToLayer("Default");
                meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
            }
        
        }
        else
        {
            actualVisuals.layer = LayerMask.NameToLayer("Default");
            meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
        }

        if (predictionManager.localPlayer != null)
        {
            // The outline shows only when the item sits in a station that says the local player
            // may interact with it.
            interactable.ToggleOutline(viewState.stationID.HasValue && viewState.stationID.Value.GetIdentity(predictionManager).gameObject.TryGetComponent<InteractableStation>(out InteractableStation station) && station.LocalPlayerCanInteract(predictionManager.localPlayer.Value.id.value));
        }
        
        if (_lastHeldTransform)
        {
            // With _isBeingHeld at 0.5 the mesh sits halfway between the smoothed physics pose and
            // the slot.
            actualVisuals.transform.position = Vector3.Lerp(smoothedVisuals.transform.position, _lastHeldTransform.position, _isBeingHeld);
            actualVisuals.transform.rotation = Quaternion.Slerp(smoothedVisuals.transform.rotation, _lastHeldTransform.rotation, _isBeingHeld);
        }
        else
        {
            actualVisuals.transform.position = smoothedVisuals.transform.position;
            actualVisuals.transform.rotation = smoothedVisuals.transform.rotation;
        }


        // Finger targets are updated only for an item in a player's slot; a sword with a handle
        // uses the handle targets and returns early.
        if (applyTransform)
        {
            if (PlayerManager.players.TryGetValue(owner.Value.id.value, out PlayerManager localPlayerManager))
            {
                if (isSword && swordHandleHandler.currentState.HasHandle)
                {
                    localPlayerManager.FingerTips.UpdateFingerTargets(handleFingerTargets, isActualOwner);
                    return;
                }
                
                localPlayerManager.FingerTips.UpdateFingerTargets(fingerTargets, isActualOwner);
            }
        }

    }

    /// <summary>
    /// True only when the item is interactable (Simulate sets this to not held) and the given
    /// player holds nothing; an unknown player ID gives false.
    /// </summary>
    public bool LocalPlayerCanInteract(ulong localPlayer)
    {
        if (PlayerManager.players.TryGetValue(localPlayer, out PlayerManager player))
        {
            PlayerInteractManager interactManager = player.InteractManager;
            return interactable.IsInteractable && !interactManager.currentState.heldItem.HasValue;
        }

        return false;
    }
    
    /// <summary>
    /// Starting PickupTime at the simulation start makes canUseItem false for the first 0.25 s.
    /// </summary>
    protected override void SimulationStart()
    {
        currentState.PickupTime = predictionManager.time.time;
    }

    public float timeSincePickedUp => predictionManager.time.time - currentState.PickupTime;
    
    /// <summary>
    /// Order matters: a charge started by input grows in the same tick, and stamina is taken for
    /// it. IsInteractable is worked out last because UpdateStamina can drop the item.
    /// </summary>
    protected override void Simulate(Input input, ref State state, float delta)
    {
        bool isHeld = IsHeld(state);

        UpdateInput(isHeld, ref state, input);
        UpdatePredictedRigidbody(isHeld, ref state, input);
        UpdateThrowTime(ref state, delta);
        UpdateStamina(ref state, delta);
        
        interactable.IsInteractable = !IsHeld(state);

    }

    /// <summary>
    /// Each charging tick costs the owner delta * 2 stamina; once stamina can't cover that cost,
    /// the item is dropped.
    /// </summary>
    private void UpdateStamina(ref State currentState, float delta)
    {
        if (currentState.ChargingThrow && owner.HasValue)
        {
            PlayerStamina stamina = PlayerManager.players[owner.Value.id.value].Stamina;
            if (stamina.HasStamina(delta * staminaReductionRate, false))
            {
                stamina.ReduceStamina(delta * staminaReductionRate);
            }
            else
            {
                Drop();
            }
        }
    }

    /// <summary>
    /// Kinematic while held, and while a frozen item has never been picked up. The collider is a
    /// trigger only in a player's hand, not on a station. The held pose comes first from the
    /// owner's input, otherwise from the station's item slot.
    /// </summary>
    private void UpdatePredictedRigidbody(bool isHeld, ref State currentState, in Input currentInput)
    {
        predictedRigidbody.isKinematic = isHeld || (initiallyFrozen && !currentState.HasBeenPickedUp);
        meshCollider.isTrigger = isHeld && owner.HasValue;
        
        if (isHeld)
        {
            // Owner controls the item position
            if (currentInput.HeldItemPosition != null && currentInput.HeldItemRotation != null)
            {
                predictedRigidbody.position = currentInput.HeldItemPosition.Value;
                predictedRigidbody.rotation = currentInput.HeldItemRotation.Value;
            }
            
            // Station controls the item position
            else if (currentState.stationID != null)
            {
                InteractableStationReferences stationReferences = currentState.stationID.Value.GetIdentity(predictionManager).gameObject.GetComponent<InteractableStationReferences>();
                predictedRigidbody.position = stationReferences.ItemSlot.position;
                predictedRigidbody.rotation = stationReferences.ItemSlot.rotation;
            }
        }
    }

    /// <summary>
    /// ThrowStart begins charging only while held and after the pickup cooldown. ThrowStop, while
    /// charging, clears the player's held item and triggers the throw animation, and Drop runs when
    /// the 0.25 s timer ends; a second ThrowStop while the timer runs does nothing.
    /// </summary>
    private void UpdateInput(bool isHeld, ref State currentState, in Input currentInput)
    {
        if (currentInput.ThrowStart && isHeld && canUseItem)
        {
            currentState.ChargingThrow = true;
        }
        else if (currentInput.ThrowStop && isHeld && currentState.ChargingThrow && owner.HasValue)
        {
            if (PlayerManager.players.TryGetValue(owner.Value.id.value, out PlayerManager player) && !dropTimer.isTimerRunning)
            {
                player.InteractManager.currentState.heldItem = null;

                player.Visuals.SetTrigger(ThrowProp);

                dropTimer.StartTimer(COOLDOWN_PICKUP);
            }
        }
    }

    /// <summary>
    /// Both directions only refresh the object's layer from the held state, so a rollback restores
    /// the matching layer.
    /// </summary>
    protected override void GetUnityState(ref State state)
    {
        UpdateLayer(ref state);
    }

    protected override void SetUnityState(State state)
    {
        UpdateLayer(ref state);
    }

    /// <summary>
    /// Held with an owner gives Player Held Item, held only by a station gives Mounted
    /// Interactable, and free gives Interactable; the layer is written only when it changes.
    /// </summary>
    private void UpdateLayer(ref State state)
    {
        int interactableLayer = IsHeld(state)
            ? LayerMask.NameToLayer(owner == null ? "Mounted Interactable" : "Player Held Item")
            : LayerMask.NameToLayer("Interactable");
        if (gameObject.layer != interactableLayer)
        {
            gameObject.layer = interactableLayer;
        }
    }

    /// <summary>
    /// Maps charge time to 0–1 at 0.5 per second: 1 s gives 0.5, and 2 s or more gives 1.
    /// </summary>
    public float GetChargeAmount()
    {
        
        return Mathf.Clamp01(currentState.ThrowChargeTime * 0.5f);
        
    }

    /// <summary>
    /// When owned, builds a throw force from the charge and the last input's camera vectors and
    /// frees the player's hand; then it releases the rigidbody, applies the impulse and clears
    /// ownership and station.
    /// </summary>
    public void Drop()
    {
        Vector3 force = Vector3.zero;
        if (owner != null)
        {
            float chargeAmount = GetChargeAmount();
            float currentForce = Mathf.Lerp(MinDropForce, MaxDropForce, chargeAmount);
            // The sideways share of the force shrinks from 0.35 to 0.1 as charge grows, so at full
            // charge a 2800 forward push gets 280 to the left.
            float angleMod = Mathf.Lerp(0.35f, 0.1f, chargeAmount);
            force = currentInput.cameraForward * currentForce + currentInput.cameraLeft * (currentForce * angleMod);
            float attackSpeedMod = 1.0f;
            float weaponMod = 1.0f;
            if (TryGetComponent<InteractableSword>(out InteractableSword weapon))
            {
                // Each point of attackSpeed adds 3%: attackSpeed 10 gives 1.3 times the force.
                attackSpeedMod = 1.0f + (weapon.swordStats.currentState.attackSpeed * 0.03f);
                weaponMod = weapon.weaponThrowMultiplier;
            }

            force *= attackSpeedMod;
            force *= weaponMod;
            
            PlayerInteractManager interactManager = PlayerManager.players[owner.Value.id.value].InteractManager;
            interactManager.currentState.heldItem = default;
        }
        
        // Without an owner the force stays zero and the item is only released; a pose from the
        // last input puts it at the hand first.
        predictedRigidbody.isKinematic = false;
        if (currentInput.HeldItemPosition != null)
        {
            predictedRigidbody.position = currentInput.HeldItemPosition.Value;
        }

        if (currentInput.HeldItemRotation != null)
        {
            predictedRigidbody.rotation = currentInput.HeldItemRotation.Value;
        }

        // Velocity is zeroed first, so the impulse is the only starting motion.
        predictedRigidbody.velocity = Vector3.zero;
        predictedRigidbody.AddForce(force * 0.04f, ForceMode.Impulse);

        currentState.ChargingThrow = false;
        currentState.stationID = null;
        // With ownership released and stationID cleared, IsHeld is false from here on.
        predictionManager.SetOwnership(id.objectId, null);
        owner = null;
    }

    /// <summary>
    /// A station ID marks the item as held by that station; PickUp or Drop clears it again.
    /// </summary>
    public void AddToStation(PredictedComponentID? stationID)
    {
        currentState.stationID = stationID;
    }
    
    public bool IsHeld(in State state) => owner != null || state.stationID != null;

    /// <summary>
    /// Throw flags are cleared in extrapolated input, so a guessed repeat of a missing tick cannot
    /// start or release a throw.
    /// </summary>
    protected override void ModifyExtrapolatedInput(ref Input input)
    {
        input.ThrowStart = false;
        input.ThrowStop = false;
    }

    /// <summary>
    /// Input is sampled only on ticks with a registered owner. The throw flags are ORed, so a press
    /// seen in any frame before the tick is kept. The pose and camera vectors come from the owner's
    /// slot and camera.
    /// </summary>
    protected override void UpdateInput(ref Input input)
    {
        if (owner != null && PlayerManager.players.ContainsKey(owner.Value.id.value))
        {
            input.ThrowStart |= PlayerManager.players[owner.Value.id.value].InputManager.throwStart;
            input.ThrowStop |= PlayerManager.players[owner.Value.id.value].InputManager.throwStop;
            input.HeldItemPosition = PlayerManager.players[owner.Value.id.value].ItemSlot.ownerItemSlot.position;
            input.HeldItemRotation = PlayerManager.players[owner.Value.id.value].ItemSlot.ownerItemSlot.rotation;
            input.cameraForward = PlayerManager.players[owner.Value.id.value].CameraMovement.forward;
            input.cameraLeft = PlayerManager.players[owner.Value.id.value].CameraMovement.left;
        }
    }
    
    protected override State GetInitialState() => new State
    {
        stationID = null,
        ChargingThrow = false,
        ThrowChargeTime = 0f,
        PickupTime = 0,
        HasBeenPickedUp = false
    };
}
