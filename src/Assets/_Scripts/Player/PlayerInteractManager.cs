/*
 * Lets a player interact with world objects under PurrNet client-side prediction, and keeps that
 * player's HUD in step with what they hold. On each simulated tick with an owner, TryInteract
 * reads the interact input and aims from the camera (PlayerCanInteract, filtered by
 * GetIsInteractable) to pick a target. It stores the target's id in the predicted state and starts
 * a short timer whose end calls Interact on that target. UpdateView handles only display: it shows
 * or hides the detached HUD and refreshes sounds, prompts, sword stats and charge bars from the
 * held item, hammer and whetstone. InitializeReferences must have run before any of this.
 */
using PurrNet;
using PurrNet.Prediction;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.Animations.Rigging;

public class PlayerInteractManager : PredictedIdentity<PlayerInteractManager.Input, PlayerInteractManager.State>
{
    /// <summary>
    /// Hashed once, so visuals.SetTrigger takes the int id instead of hashing the name on every
    /// interaction.
    /// </summary>
    private static readonly int IdleTrigger = Animator.StringToHash("Trigger Idle");
    
    [Header("Interact Settings")]
    [SerializeField] public float raycastDistance;
    /// <summary>
    /// Radius of the fallback sphere cast, used when the straight ray finds no accepted target, so
    /// aim need not be exact.
    /// </summary>
    [SerializeField] private float raycastRadius;
    [SerializeField] private Slider throwChargeBar;
    [SerializeField] private Slider hammerChargeBar;
    /// <summary>
    /// Layers that block sight: a Linecast from the hit point back to the camera through these
    /// rejects the candidate.
    /// </summary>
    [SerializeField] private LayerMask obstacleLayers;
    /// <summary>
    /// The hammer and whetstone count as held in IsHoldingItem even though neither is the state's
    /// heldItem.
    /// </summary>
    [SerializeField] private InteractableHammer interactableHammer;
    [SerializeField] private InteractableWhetstone interactableWhetstone;
    
    private GameObject interactUI;
    private GameObject dropUI;
    private GameObject holdingItemUI;
    private GameObject swordStatsUI;
    private GameObject swordHeatUI;
    private GameObject HUD;
    private GameObject mushroomUI;
    private GameObject resharpenPopUp;
    private PlayerCameraData cameraData;
    private PlayerHealth playerHealth;
    private PlayerInputManager inputManager;
    private PlayerInventory inventory;
    private PlayerItemSlot itemSlot;
    private PlayerVisuals visuals;
    private TimerModule interactTimer;
    private TimerModule interactCooldownTimer;
    private GameObject hitUI;
    private GameObject holdHitUI;
    private GameObject blockUI;
    private GameObject eatUI;
    private GameObject viewLivesUI;
    private TMP_Text statsDamageText;
    private TMP_Text statsAttackSpeedText;
    private TMP_Text statsRangeText;
    private TMP_Text statsDurabilityText;
    private TMP_Text statsEdgeRetentionText;
    private TMP_Text statsHeatText;
    private Slider statsDurabilitySlider;
    private Image statsDurabilitySliderFill;

    /// <summary>
    /// Holding status from the previous UpdateSound call, so a sound plays only when the status
    /// changes.
    /// </summary>
    private bool wasHoldingItem;
    /// <summary>
    /// Lets InitializeReferences run once whichever of LateAwake or an owner change comes first. A
    /// second run would throw, because the HUD has been detached and transform.Find("HUD") would
    /// return null.
    /// </summary>
    private bool initialized;
    
    public override void OnViewOwnerChanged(PlayerID? oldOwner, PlayerID? newOwner)
    {
        // The owner can change before LateAwake, so references are resolved here too; the
        // initialized flag makes the later call a no-op.
        InitializeReferences();
    }

    protected override void LateAwake()
    {
        interactTimer = new TimerModule(this, false);
        interactCooldownTimer = new TimerModule(this, false);
        // Interact runs when the short interaction delay ends, not on the tick the input is read.
        interactTimer.onTimerEnded += Interact;
        
        InitializeReferences();
        
        // Adds this slot to the static lookup under the owner's id; owner must have a value at
        // this point.
        itemSlot.Initialize(owner.Value.id.value);
    }

    private void InitializeReferences()
    {
        if (initialized)
            return;
        
        cameraData = GetComponent<PlayerCameraData>();
        inputManager = GetComponent<PlayerInputManager>();
        itemSlot = GetComponent<PlayerItemSlot>();
        playerHealth = GetComponent<PlayerHealth>();
        visuals = GetComponent<PlayerVisuals>();
        inventory = GetComponent<PlayerInventory>();
        
        // Every lookup below is by exact child path, so renaming a HUD child makes Find return
        // null and .gameObject throw.
        HUD = transform.Find("HUD").gameObject;
        if (MainCamera.instance != null)
        {
            HUD.GetComponent<Canvas>().worldCamera = MainCamera.instance.mainCamera;
        }
        // Places the canvas 0.15 units in front of its camera.
        HUD.GetComponent<Canvas>().planeDistance = 0.15f;
        interactUI = transform.Find("HUD/Interact UI").gameObject;
        holdingItemUI = transform.Find("HUD/Holding Item UI").gameObject;
        swordStatsUI = transform.Find("HUD/Bottom Left/Sword Stats").gameObject;
        resharpenPopUp = transform.Find("HUD/Bottom Left/Sharpen Pop Up").gameObject;
        swordHeatUI = transform.Find("HUD/Bottom Left/Sword Heat").gameObject;
        viewLivesUI = transform.Find("HUD/View Lives").gameObject;
        mushroomUI = transform.Find("HUD/Mushrooms Display").gameObject;
        
        hitUI = holdingItemUI.transform.Find("Hit").gameObject;
        holdHitUI = holdingItemUI.transform.Find("Hold Hit").gameObject;
        blockUI = holdingItemUI.transform.Find("Block").gameObject;
        eatUI = holdingItemUI.transform.Find("Eat").gameObject;
        dropUI = holdingItemUI.transform.Find("Drop").gameObject;
        
        statsDamageText = swordStatsUI.transform.Find("Damage/Text").GetComponent<TMP_Text>();
        statsAttackSpeedText = swordStatsUI.transform.Find("Attack Speed/Text").GetComponent<TMP_Text>();
        statsRangeText = swordStatsUI.transform.Find("Range/Text").GetComponent<TMP_Text>();
        statsEdgeRetentionText = swordStatsUI.transform.Find("Edge Retention/Text").GetComponent<TMP_Text>();
        statsDurabilityText = swordStatsUI.transform.Find("Durability/Text").GetComponent<TMP_Text>();
        statsDurabilitySlider = swordStatsUI.transform.Find("Durability Bar").GetComponent<Slider>();
        statsDurabilitySliderFill = swordStatsUI.transform.Find("Durability Bar/Fill").GetComponent<Image>();

        statsHeatText = swordHeatUI.transform.Find("Heat/Text").GetComponent<TMP_Text>();
        
        // From here on the HUD no longer follows the player's transform and is not destroyed with
        // it, so OnDestroy destroys it explicitly.
        HUD.transform.SetParent(null);

        initialized = true;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (HUD)
        {
            Destroy(HUD.gameObject);
        }
    }

    /// <summary>
    /// Undoes LateAwake: unhooks the timer handler and removes the slot registration. Any held item
    /// is released by clearing its owner before Drop is called.
    /// </summary>
    protected override void Destroyed()
    {
        if (interactTimer != null)
        {
            interactTimer.onTimerEnded -= Interact;
        }
        
        if (itemSlot)
        { 
            itemSlot.CleanUp(owner.Value.id.value);
        }

        if (currentState.heldItem != null)
        {
            currentState.heldItem.Value.GetIdentity<InteractableItem>(predictionManager).owner = null;
            currentState.heldItem.Value.GetIdentity<InteractableItem>(predictionManager).Drop();
        }
    }

    /// <summary>
    /// Runs when interactTimer ends. Resolves the stored target id, resets the animation to idle
    /// for some target types, and calls the target's Interact with the owner's id. It then equips
    /// the hammer or whetstone if the anvil or workbench now holds an item, and clears the target
    /// so it fires once.
    /// </summary>
    private void Interact()
    {
        if (owner.HasValue && currentState.tempInteractable != null)
        {
            bool isHolding;
            if (this.CanAnimate() && 
                (currentState.tempInteractable.GetIdentity<Interactable>(predictionManager).TryGetComponent(out ReadyUpShrine readyUpShrine) ||
                 currentState.tempInteractable.GetIdentity<Interactable>(predictionManager).TryGetComponent(out InteractableWardrobe wardrobe) ||
                 currentState.tempInteractable.GetIdentity<Interactable>(predictionManager).TryGetComponent(out InteractableHandleBoard board)))
            {
                // Shrines, wardrobes and handle boards reset to idle only with empty hands;
                // stations and processors below always do.
                if (!IsHoldingItem(out isHolding))
                {
                    visuals.SetTrigger(IdleTrigger);
                }
            }
            
            if (this.CanAnimate() && 
                (currentState.tempInteractable.GetIdentity<Interactable>(predictionManager).TryGetComponent(out InteractableStation station) ||
                 currentState.tempInteractable.GetIdentity<Interactable>(predictionManager).TryGetComponent(out InteractableProcessor processor)))
            {
                visuals.SetTrigger(IdleTrigger);
            }
            
            currentState.tempInteractable.GetIdentity<Interactable>(predictionManager).Interact(owner.Value.id.value);
            
            // Checked after Interact, so it sees the anvil or workbench state as this interaction
            // left it.
            if (currentState.tempInteractable.GetIdentity<Interactable>(predictionManager).TryGetComponent(out InteractableAnvil anvil) && anvil.currentState.heldItemID != null)
            {
                inventory.EquipHammer();
            }
            else if (currentState.tempInteractable.GetIdentity<Interactable>(predictionManager).TryGetComponent(out InteractableWorkbench workbench) && workbench.currentState.heldItemID != null)
            {
                inventory.EquipWhetstone();
            }
            currentState.tempInteractable = null;
        }
    }

    /// <summary>
    /// An unowned player never interacts; TryInteract reads currentInput and currentState rather
    /// than the passed input and state.
    /// </summary>
    protected override void Simulate(Input input, ref State state, float delta)
    {
        if (!owner.HasValue)
            return;
        TryInteract();
    }

    public void TryInteract()
    {
        // Three gates: the interactStart flag, the 0.3 s cooldown not running, and an accepted
        // target under aim.
        if (currentInput.interactStart && !interactCooldownTimer.isTimerRunning && PlayerCanInteract(out Interactable interactable))
        {
            currentState.tempInteractable = interactable.id;
                
            // Example: a press at t=0 fires Interact at 0.065 s, and no new interaction can start
            // until 0.3 s.
            interactTimer.StartTimer(0.065f);
            interactCooldownTimer.StartTimer(0.3f);

            // Empty-handed use of anything that is not a pickup resets the animation to idle right
            // away; Interact may do so again for certain types.
            if (this.CanAnimate() && !interactable.TryGetComponent(out InteractableItem interactableItem) && !IsHoldingItem(out bool isInteractableItem))
            {
                visuals.SetTrigger(IdleTrigger);
            }
        }
    }

    /// <summary>
    /// True when the state's heldItem is owned by this player (out true), or when the hammer or
    /// whetstone is held (out false). A heldItem owned by someone else falls through to the hammer
    /// check. Before the prediction manager is set up, it returns false with false.
    /// </summary>
    private bool IsHoldingItem(out bool isInteractableItem)
    {
        if (predictionManager.isSetup)
        {
            if (currentState.heldItem != null)
            {
                if (currentState.heldItem.GetIdentity<InteractableItem>(predictionManager).owner == owner)
                {
                    isInteractableItem = true;
                    return true;
                }
            }

            if (interactableHammer.currentState.IsHeld || interactableWhetstone.currentState.IsHeld)
            {
                isInteractableItem = false;
                return true;
            }
        }
        isInteractableItem = false;
        return false;
    }

    /// <summary>
    /// Two passes from the camera pose on the "Interactable" layer: a precise ray first, then a
    /// sphere cast of raycastRadius over the same distance. In the sphere cast, the first result
    /// that passes the same four checks wins.
    /// </summary>
    public bool PlayerCanInteract(out Interactable interactable)
    {
        interactable = null;
        
        // UpdateView calls this too, so the interact prompt also disappears for the 0.3 s after
        // each interaction.
        if (interactCooldownTimer.isTimerRunning)
        {
            return false;
        }
        
        if (Physics.Raycast(cameraData.currentState.CameraPosition,
                cameraData.currentState.CameraForward, out RaycastHit hit,
                raycastDistance, LayerMask.GetMask("Interactable")))
        {
            
            if (hit.transform.TryGetComponent(out Interactable interactableHit) && 
                interactableHit.IsInteractable &&
                !Physics.Linecast(hit.point, cameraData.currentState.CameraPosition, obstacleLayers) && 
                GetIsInteractable(interactableHit))
            {
                interactable = interactableHit;
                return true;
            }
        }

        RaycastHit[] results = Physics.SphereCastAll(cameraData.currentState.CameraPosition, raycastRadius,
            cameraData.currentState.CameraForward, raycastDistance, LayerMask.GetMask("Interactable"));
        
        if (results.Length != 0)
        {
            foreach (RaycastHit hitResult in results)
            {
                if (hitResult.transform.TryGetComponent(out Interactable interactableHit) && 
                    interactableHit.IsInteractable &&
                    !Physics.Linecast(hitResult.point, cameraData.currentState.CameraPosition, obstacleLayers) && 
                    GetIsInteractable(interactableHit))
                {
                    interactable = interactableHit;
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Checks target types in order. Items are always accepted, and mushrooms only while anything
    /// is held, including the hammer or whetstone. Stations and processors are accepted only if
    /// they accept this owner's id. Handle boards, shrines and wardrobes are always accepted, and
    /// every other type is rejected.
    /// </summary>
    public bool GetIsInteractable(Interactable interactable)
    {
        // Computed up front, though only the mushroom case uses it.
        bool isHoldingItem = IsHoldingItem(out bool isInteractableItem);

        if (interactable.TryGetComponent(out InteractableItem item))
        {
            return true;
        }

        if (interactable.TryGetComponent(out InteractableMushroom mushroom) && isHoldingItem)
        {
            return true;
        }
        
        if (interactable.TryGetComponent(out InteractableStation station) && owner != null && station.LocalPlayerCanInteract(owner.Value.id.value))
        {
            return true;
        }
        
        if (interactable.TryGetComponent(out InteractableProcessor processor) && owner != null && processor.LocalPlayerCanInteract(owner.Value.id.value))
        {
            return true;
        }
        
        if (interactable.TryGetComponent(out InteractableHandleBoard handleBoard))
        {
            return true;
        }
        
        if (interactable.TryGetComponent(out ReadyUpShrine readyUpShrine))
        {
            return true;
        }
        
        if (interactable.TryGetComponent(out InteractableWardrobe wardrobe))
        {
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Per-frame display only; the HUD shows for the owning player while input is accepted, or for
    /// anyone spectating that owner.
    /// </summary>
    protected override void UpdateView(State viewState, State? verified)
    {
        bool shouldRenderUI = (isOwner && inputManager.canRegisterInput);
        if (owner != null)
        {
            // Ensure observer perspectives always see UI when spectated
            shouldRenderUI = shouldRenderUI || SpectatingManager.IsSpectating(owner.Value.id.value);
        }
        if (HUD)
        {
            HUD.SetActive(shouldRenderUI);
        }

        if (shouldRenderUI)
        {
            UpdateSound();
            UpdateDropUI();
            UpdateSwordStats();
            UpdateChargeBar();
            if (interactUI)
            {
                interactUI.SetActive(PlayerCanInteract(out Interactable interactable) && interactable.IsInteractable && !throwChargeBar.gameObject.activeInHierarchy && !hammerChargeBar.gameObject.activeInHierarchy);
            }

            if (viewLivesUI)
            {
                // Matched by substring of the active scene name, so any scene whose name contains
                // "Lobby" or "Training Area" hides the lives panel.
                viewLivesUI.SetActive(!SceneManager.GetActiveScene().name.Contains("Lobby") && !SceneManager.GetActiveScene().name.Contains("Training Area"));
            }

            if (mushroomUI)
            {
                // In scenes named with "Training Area", where View Lives is also hidden, the
                // mushroom display sits higher, at y -30 instead of -190.5.
                mushroomUI.GetComponent<RectTransform>().anchoredPosition = SceneManager.GetActiveScene().name.Contains("Training Area") ? new Vector2(10, -30) : new Vector2(10, -190.5f);
            }
            
            // Runs after UpdateSwordStats has changed the pop-up's active state, so the
            // container's layout reflects it in the same frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(resharpenPopUp.transform.parent.GetComponent<RectTransform>());
        }
    }

    /// <summary>
    /// Plays Pick Up when holding turns from false to true and Throw on the reverse; the hammer and
    /// whetstone count as holding. It runs only while the UI renders, so a change made while hidden
    /// sounds on the next visible frame.
    /// </summary>
    private void UpdateSound()
    {
        bool isHoldingItem = IsHoldingItem(out bool isInteractableItem);

        if (!wasHoldingItem && isHoldingItem)
        {
            AudioManager.instance.Play("Pick Up", transform);
        }
        else if (wasHoldingItem && !isHoldingItem)
        {
            AudioManager.instance.Play("Throw", transform);
        }
        
        wasHoldingItem = isHoldingItem;
    }

    private void UpdateDropUI()
    {
        bool isHoldingItem = IsHoldingItem(out bool isInteractableItem);
        // The panel shows for a held pickup, the hammer or the whetstone; the drop prompt shows
        // only for a pickup.
        holdingItemUI.SetActive((isHoldingItem && isInteractableItem) || interactableWhetstone.currentState.IsHeld || interactableHammer.currentState.IsHeld);
        dropUI.SetActive(isHoldingItem && isInteractableItem);
        
        bool isSword = false;
        bool hasHandle = false;
        bool isEatableItem = false;
        if (isHoldingItem && isInteractableItem)
        {
            InteractableItem item = currentState.heldItem.GetIdentity<InteractableItem>(predictionManager);
            isSword = item.TryGetComponent(out SwordHandleHandler handleHandler);
            
            if (isSword)
            {
                hasHandle = handleHandler.currentState.HasHandle;
            }

            // An item counts as edible when its itemID contains "Mushroom".
            isEatableItem = item.itemID.Contains("Mushroom");
        }
        
        // The hit prompt shows for a sword with a handle or for the whetstone; hold-hit is for the
        // hammer, and block only for a sword with a handle.
        hitUI.gameObject.SetActive((isSword && hasHandle) || interactableWhetstone.currentState.IsHeld);
        holdHitUI.gameObject.SetActive(interactableHammer.currentState.IsHeld);
        blockUI.gameObject.SetActive(isSword && hasHandle);
        eatUI.gameObject.SetActive(isEatableItem);
    }

    /// <summary>
    /// Only a held InteractableSword drives these panels. Stats show once it is quenched and has a
    /// handle, and heat shows until it is quenched. The resharpen pop-up grows toward full size
    /// while a finished sword's damage is at most 1.0, and shrinks otherwise.
    /// </summary>
    public void UpdateSwordStats()
    {
        Vector3 baseTargetScale = Vector3.zero;
        bool isHoldingItem = IsHoldingItem(out bool isInteractableItem);
        if (isHoldingItem && isInteractableItem && currentState.heldItem.GetIdentity<InteractableItem>(predictionManager).TryGetComponent(out InteractableSword sword))
        {
            if (sword.swordHeat.currentState.IsQuenched && sword.swordHandle.currentState.HasHandle)
            {
                swordStatsUI.gameObject.SetActive(true);
                statsDamageText.text = sword.swordStats.GetDamageString();
                statsAttackSpeedText.text = sword.swordStats.GetAttackSpeedString();
                statsRangeText.text = sword.swordStats.GetRangeString();
                statsDurabilityText.text = sword.swordStats.GetDuralityString();
                statsEdgeRetentionText.text = sword.swordStats.GetEdgeRetentionString();
                statsDurabilitySlider.value = sword.swordStats.GetDurabilitySliderAmount();
                statsDurabilitySliderFill.color = sword.swordStats.GetDurabilitySliderColor();
            }
            else
            {
                swordStatsUI.gameObject.SetActive(false);
            }

            if (sword.swordHeat.currentState.IsQuenched && sword.swordHandle.currentState.HasHandle && sword.swordStats.currentState.damage <= 1.0f)
            {
                baseTargetScale = Vector3.one;
            }
            
            if (!sword.swordHeat.currentState.IsQuenched)
            {
                swordHeatUI.gameObject.SetActive(true);
                // Heat is scaled by 1200 and truncated: GetHeat 0.5 shows "600°C", coloured by the
                // quench quality at that heat.
                statsHeatText.text = ((int)(sword.swordHeat.GetHeat() * 1200)) + "°C";
                statsHeatText.color = sword.swordStats.GetQuenchQualityColor(sword.swordHeat.GetHeat());
            }
            else
            {
                swordHeatUI.gameObject.SetActive(false);
            }
        }
        else
        {
            swordStatsUI.gameObject.SetActive(false);
            swordHeatUI.gameObject.SetActive(false);
            // With no sword held, the pop-up snaps to zero at once instead of shrinking.
            resharpenPopUp.transform.localScale = Vector3.zero;

        }

        float lerpSpeed = 10f;
        // Each frame closes lerpSpeed × deltaTime of the gap, about a sixth at 60 fps. Hidden once
        // sqrMagnitude is at most 0.05; for uniform scale s that is 3s², so below s ≈ 0.13.
        resharpenPopUp.transform.localScale = Vector3.Lerp(resharpenPopUp.transform.localScale, baseTargetScale, lerpSpeed * Time.deltaTime);
        resharpenPopUp.gameObject.SetActive(resharpenPopUp.transform.localScale.sqrMagnitude > 0.05f);
        
    }
    
    /// <summary>
    /// The throw bar appears once ThrowChargeTime exceeds 0.2, and the hammer bar once
    /// HammerChargeTime exceeds 0.01. Hidden bars reset to 0, so each charge starts empty. The
    /// shown value eases toward the charge amount, and throw takes precedence when both are
    /// charging.
    /// </summary>
    public void UpdateChargeBar()
    {
        bool isChargingThrow = IsHoldingItem(out bool isInteractableItem) && isInteractableItem && currentState.heldItem.GetIdentity<InteractableItem>(predictionManager).currentState.ChargingThrow;
        bool isChargingHammer = interactableHammer.currentState.ChargingHammer;
        throwChargeBar.gameObject.SetActive(isChargingThrow && currentState.heldItem.GetIdentity<InteractableItem>(predictionManager).currentState.ThrowChargeTime > 0.2f);
        hammerChargeBar.gameObject.SetActive(isChargingHammer && interactableHammer.currentState.HammerChargeTime > 0.01f);
        
        if (!throwChargeBar.isActiveAndEnabled)
        {
            throwChargeBar.value = 0;
        }
        
        if (!hammerChargeBar.isActiveAndEnabled)
        {
            hammerChargeBar.value = 0;
        }

        float lerpSpeed = 6f;
        if (isChargingThrow)
        {
            throwChargeBar.value = Mathf.Lerp(throwChargeBar.value,
                currentState.heldItem.GetIdentity<InteractableItem>(predictionManager).GetChargeAmount(), Time.deltaTime* lerpSpeed);
        }
        else if (isChargingHammer)
        {
            hammerChargeBar.value = Mathf.Lerp(hammerChargeBar.value, interactableHammer.GetChargeAmount(), Time.deltaTime * lerpSpeed);
        }
    }

    /// <summary>
    /// Extrapolated ticks never repeat a press, so predicted future ticks cannot start extra
    /// interactions.
    /// </summary>
    protected override void ModifyExtrapolatedInput(ref Input input)
    {
        input.interactStart = false;
    }

    protected override void UpdateInput(ref Input input)
    {
        // OR-ing keeps a press seen on any frame between ticks until the input is consumed.
        input.interactStart |= inputManager.interactStart;
    }

    public struct Input : IPredictedData
    {
        public bool interactStart;

        public void Dispose()
        {
        }
    }

    protected override State GetInitialState()
    {
        // Play starts with nothing held and no pending target.
        return new State() { heldItem = null, tempInteractable = null };
    }

    /// <summary>
    /// heldItem is the pickup this player holds, and tempInteractable is the target that
    /// TryInteract chose, waiting for the timer. Add, Negate and Scale return their first argument,
    /// so ids pass through unblended.
    /// </summary>
    public struct State : IPredictedData<State>
    {
        public PredictedComponentID? heldItem;
        public PredictedComponentID? tempInteractable;
        
        public void Dispose()
        {
        }

        public State Add(State a, State b)
        {
            return a;
        }

        public State Negate(State a)
        {
            return a;
        }

        public State Scale(State a, float b)
        {
            return a;
        }
    }
}
