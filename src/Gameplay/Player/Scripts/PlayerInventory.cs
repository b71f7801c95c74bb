/*
 * Tracks as predicted state whether the player holds the hammer or the whetstone; every path here
 * sets at most one of them true. The inventory1 and inventory2 flags from PlayerInputManager
 * toggle the tools in Simulate, which also fires animation triggers, drops any item held through
 * PlayerInteractManager and copies the held flags into the hammer and whetstone identities.
 * UpdateView draws three slots: the extra slot shows the held item's sprite, and the tool slots
 * show an outline and grow to 1.2 scale when selected. EquipHammer, EquipWhetstone and PickUpItem
 * set currentState directly, without going through input.
 */
using PurrNet;
using PurrNet.Prediction;
using UnityEngine;
using UnityEngine.UI;

public class PlayerInventory : PredictedIdentity<PlayerInventory.Input, PlayerInventory.State>
{
    [SerializeField] private RectTransform extraItemUI;
    [SerializeField] private RectTransform hammerItemUI;
    [SerializeField] private RectTransform whetstoneItemUI;
    
    [SerializeField] private RectTransform inventory;
    
    [SerializeField] private InteractableHammer interactableHammer;
    [SerializeField] private InteractableWhetstone interactableWhetstone;
    
    /// <summary>
    /// Share of the remaining scale gap closed per second; at 4 and 60 fps each frame closes about
    /// 6.7%.
    /// </summary>
    [SerializeField] private float UILerpSpeed = 4f;
    
    private GameObject extraItemOutline;
    private GameObject hammerItemOutline;
    private GameObject whetstoneItemOutline;
    
    private Image extraItemIcon;
    
    private PlayerInteractManager interactManager;
    private PlayerInputManager inputManager;
    private PlayerVisuals playerVisuals;
    
    private static readonly int IdleTrigger = Animator.StringToHash("Trigger Idle");
    private static readonly int HoldingItem = Animator.StringToHash("Trigger Hold");

    /// <summary>
    /// Each slot needs a child named "Outline", and the extra slot a child "Icon" with an Image;
    /// otherwise the lookups throw here.
    /// </summary>
    protected override void LateAwake()
    {
        extraItemOutline = extraItemUI.transform.Find("Outline").gameObject;
        hammerItemOutline = hammerItemUI.transform.Find("Outline").gameObject;
        whetstoneItemOutline = whetstoneItemUI.transform.Find("Outline").gameObject;
        
        extraItemIcon = extraItemUI.transform.Find("Icon").GetComponent<Image>();

        interactManager = GetComponent<PlayerInteractManager>();
        inputManager = GetComponent<PlayerInputManager>();
        playerVisuals = GetComponent<PlayerVisuals>();
    }
    
    protected override void UpdateView(State viewState, State? verified)
    {
        // The extra slot follows the interact manager's current state, not this identity's view
        // state.
        if(interactManager.currentState.heldItem.HasValue)
        {
            // An item is currently being held
            extraItemIcon.sprite = interactManager.currentState.heldItem.Value.GetIdentity<InteractableItem>(predictionManager).itemSprite;
            extraItemIcon.enabled = true;
            
            extraItemOutline.SetActive(true);
            extraItemUI.gameObject.SetActive(true);
        }
        else
        {
            extraItemIcon.enabled = false;
            extraItemOutline.SetActive(false);
            extraItemUI.gameObject.SetActive(false);
        }
        
        // Update UI
        Vector3 extraTarget = interactManager.currentState.heldItem.HasValue ? Vector3.one * 1.2f : Vector3.one;
        extraItemUI.localScale = Vector3.Lerp(extraItemUI.localScale, extraTarget, UILerpSpeed * Time.deltaTime);

        if (viewState.holdingHammer) 
        { 
            hammerItemOutline.SetActive(true); 
        } 
        else 
        { 
            hammerItemOutline.SetActive(false); 
        }
        
        // Same scaling as the extra slot: 1.2 while selected, back to 1 otherwise.
        Vector3 hammerTarget = viewState.holdingHammer ? Vector3.one * 1.2f : Vector3.one; 
        hammerItemUI.localScale = Vector3.Lerp(hammerItemUI.localScale, hammerTarget, UILerpSpeed * Time.deltaTime);

        if (viewState.holdingWhetstone) 
        { 
            whetstoneItemOutline.SetActive(true);
        } 
        else 
        { 
            whetstoneItemOutline.SetActive(false); 
        }
        
        Vector3 whetstoneTarget = viewState.holdingWhetstone ? Vector3.one * 1.2f : Vector3.one; 
        whetstoneItemUI.localScale = Vector3.Lerp(whetstoneItemUI.localScale, whetstoneTarget, UILerpSpeed * Time.deltaTime);
    }

    /// <summary>
    /// Equip inputs toggle: with the hammer held, another hammer press returns to idle, and a
    /// whetstone press swaps tools. Either press drops a held item, even when it only puts a tool
    /// away.
    /// </summary>
    protected override void Simulate(Input input, ref State state, float delta)
    {
        // Equip hammer
        if(input.equipHammer)
        {
            state.holdingHammer = !state.holdingHammer;
            state.holdingWhetstone = false;
            
            if (this.CanAnimate())
                playerVisuals.SetTrigger(state.holdingHammer ? HoldingItem : IdleTrigger);
            
            if(interactManager.currentState.heldItem.HasValue)
                interactManager.currentState.heldItem.Value.GetIdentity<InteractableItem>(predictionManager).Drop();
        }
        
        // Equip whetstone
        if(input.equipWhetstone)
        {
            state.holdingHammer = false;
            state.holdingWhetstone = !state.holdingWhetstone;

            if (this.CanAnimate())
                playerVisuals.SetTrigger(state.holdingWhetstone ? HoldingItem : IdleTrigger); 
            
            if(interactManager.currentState.heldItem.HasValue)
                interactManager.currentState.heldItem.Value.GetIdentity<InteractableItem>(predictionManager).Drop();
        }
        
        // Update tool states
        interactableHammer.currentState.IsHeld = currentState.holdingHammer;
        interactableWhetstone.currentState.IsHeld = currentState.holdingWhetstone;

        // The inventory rect is optional; when set, its layout is rebuilt at once so slot sizes
        // match the new scales and outlines.
        if (inventory)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(inventory);
            inventory.ForceUpdateRectTransforms();
        }
    }
    
    /// <summary>
    /// Always selects the hammer rather than toggling it.
    /// </summary>
    public void EquipHammer()
    {
        currentState.holdingHammer = true;
        currentState.holdingWhetstone = false;
            
        if (this.CanAnimate())
            playerVisuals.SetTrigger(HoldingItem);
    }

    public void EquipWhetstone()
    {
        currentState.holdingHammer = false;
        currentState.holdingWhetstone = true;
            
        if (this.CanAnimate())
            playerVisuals.SetTrigger(HoldingItem);
    }
    
    /// <summary>
    /// Clears both tools, so neither tool slot stays selected once an item is picked up.
    /// </summary>
    public void PickUpItem()
    {
        currentState.holdingHammer = false;
        currentState.holdingWhetstone = false;
    }
    
    /// <summary>
    /// OR-ing never clears a flag already set in this input, so a press read in an earlier call
    /// stays recorded.
    /// </summary>
    protected override void UpdateInput(ref Input input)
    {
        input.equipHammer |= inputManager.inventory1;
        input.equipWhetstone |= inputManager.inventory2;
    }
    
    /// <summary>
    /// Extrapolated ticks get no equip presses; a repeated toggle would flip the tool on every
    /// guessed tick.
    /// </summary>
    protected override void ModifyExtrapolatedInput(ref Input input)
    {
        input.equipHammer = false;
        input.equipWhetstone = false;
    }

    /// <summary>
    /// No blending of inputs: Add, Negate and Scale return the first argument, and equality
    /// compares both flags.
    /// </summary>
    public struct Input : IPredictedData<Input>
    {
        public bool equipHammer;
        public bool equipWhetstone;

        public void Dispose() { }

        public Input Add(Input a, Input b)
        {
            return a;
        }

        public Input Negate(Input a)
        {
            return a;
        }

        public Input Scale(Input a, float b)
        {
            return a;
        }

        public bool PurrEquals(Input other)
        {
            if(other.equipHammer != equipHammer)
                return false;
            
            if(other.equipWhetstone != equipWhetstone)
                return false;
            
            return true;
        }
    }

    public struct State : IPredictedData<State>
    {
        public bool holdingHammer;
        public bool holdingWhetstone;

        public void Dispose() { }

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

        public bool PurrEquals(State other)
        {
            if(other.holdingHammer != holdingHammer)
                return false;
            
            if(other.holdingWhetstone != holdingWhetstone)
                return false;
            
            return true;
        }
   }
}
