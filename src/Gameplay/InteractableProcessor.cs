/*
 * Generic predicted station that takes an accepted item from a player, holds it for
 * processingTime, then raises OnItemProcessed. The Interactable event drives Interact, and a
 * TimerModule drives both the progress slider and completion. Simulate marks the station busy
 * while that timer runs. Subclasses decide acceptance through LocalPlayerCanInteract (the base
 * always refuses), placement through GetItemSlotPosition, and effects through InteractEffects and
 * OnItemProcessed. The predicted state carries the held item's ID and the item-slot position, and
 * GetUnityState and SetUnityState copy that position to and from the slot transform, so rollbacks
 * put it back.
 */
using PurrNet.Prediction;
using PurrNet.Packing;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Interactable))]
[RequireComponent(typeof(InteractableStationReferences))]
public class InteractableProcessor : PredictedIdentity<InteractableProcessor.State>
{
    [SerializeField] private float processingTime;

    [SerializeField] private GameObject timerParent;

    [SerializeField] private Slider timerSlider;

    [SerializeField] public ParticleSystem processedParticles;
    [SerializeField] public ParticleSystem placeParticles;
    public string[] requiredItemIDs;

    [HideInInspector]
    public Interactable interactable;

    private TimerModule processingTimer;
    /// <summary>
    /// Progress the slider eases toward, from 0 to 1; it is set by timer updates and read in
    /// Update.
    /// </summary>
    private float targetSliderValue;

    protected override void UpdateView(State viewState, State? verified)
    {
        // The outline shows only when the local player could interact right now, using the same
        // subclass rule as Interact.
        if (predictionManager.localPlayer != null)
        {
            interactable.ToggleOutline(LocalPlayerCanInteract(predictionManager.localPlayer.Value.id.value));
        }
    }

    public virtual bool LocalPlayerCanInteract(ulong localPlayer)
    {
        return false;
    }

    protected override void LateAwake()
    {
        interactable = GetComponent<Interactable>();
        processingTimer = new TimerModule(this);
        interactable.Interaction += Interact;
        processingTimer.onPredictedTimerUpdated_View += UpdateTimerUI;
        processingTimer.onTimerEnded += OnItemProcessed;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (interactable)
        {
            interactable.Interaction -= Interact;
        }

        if (processingTimer != null)
        {
            processingTimer.onPredictedTimerUpdated_View -= UpdateTimerUI;
        }
    }

    protected override void Simulate(ref State state, float delta)
    {
        // The station stops accepting interactions while an item is being processed.
        interactable.IsInteractable = !processingTimer.isTimerRunning;
    }

    public void Interact(ulong interactingPlayer)
    {
        // The held item is looked up before the acceptance check; an unknown interacting player
        // makes this lookup throw.
        InteractableItem newHeldItem = ItemFunctions.GetHeldItem(interactingPlayer, predictionManager);

        if (!LocalPlayerCanInteract(interactingPlayer)) { return; }

        if (ItemFunctions.ItemIsAcceptable(newHeldItem, requiredItemIDs))
        {
            // The station records the item, takes it out of the player's hand and attaches it to
            // itself before processing starts.
            currentState.heldItemID = newHeldItem.id;
            newHeldItem.Drop();
            newHeldItem.AddToStation(id);
            
            processingTimer.StartTimer(processingTime);
            targetSliderValue = 0;
            // The slider is reset at once, not eased, so it does not slide down from the previous
            // job's full bar.
            timerSlider.value = 0;
            
            if (!predictionManager.isReplaying)
            {
                AudioManager.instance.Play("Item Place", this.transform);

                Transform itemSlotTransform = GetComponent<InteractableStationReferences>().ItemSlot;

                var newPlaceParticle = Instantiate(placeParticles, itemSlotTransform.position, Quaternion.identity);

                Destroy(newPlaceParticle.gameObject, 2f);

                InteractEffects();
            }

            // Stat updates are made only for the local interacting player. The item name selects
            // one ore stat to set to 1, with the first match in this order winning.
            if (TryGetComponent(out InteractableSmelter smelter))
            {
                if (predictionManager.localPlayer != null && interactingPlayer == predictionManager.localPlayer.Value.id.value)
                {
                    int ores_used = 0;
                    if (newHeldItem.name.Contains("Bronze")) { SteamUserStats.SetStat("USED_BRONZE", 1); }
                    else if (newHeldItem.name.Contains("Copper")) { SteamUserStats.SetStat("USED_COPPER", 1); }
                    else if (newHeldItem.name.Contains("Gold")) { SteamUserStats.SetStat("USED_GOLD", 1); }
                    else if (newHeldItem.name.Contains("Iron")) { SteamUserStats.SetStat("USED_IRON", 1); }
                    else if (newHeldItem.name.Contains("Silver")) { SteamUserStats.SetStat("USED_SILVER", 1); }
                    else if (newHeldItem.name.Contains("Steel")) { SteamUserStats.SetStat("USED_STEEL", 1); }
                    else if (newHeldItem.name.Contains("Tin")) { SteamUserStats.SetStat("USED_TIN", 1); }
                    else if (newHeldItem.name.Contains("Tungsten")) { SteamUserStats.SetStat("USED_TUNGSTEN", 1); }

                    SteamUserStats.StoreStats();

                    // The count is rebuilt from all eight flags; for example, if copper and iron
                    // were already set and gold is used now, ORES_USED becomes 3.
                    if (SteamUserStats.GetStat("USED_BRONZE", out int bronzeUsed) && bronzeUsed == 1) { ores_used += 1; }
                    if (SteamUserStats.GetStat("USED_COPPER", out int copperUsed) && copperUsed == 1) { ores_used += 1; }
                    if (SteamUserStats.GetStat("USED_GOLD", out int goldUsed) && goldUsed == 1) { ores_used += 1; }
                    if (SteamUserStats.GetStat("USED_IRON", out int ironUsed) && ironUsed == 1) { ores_used += 1; }
                    if (SteamUserStats.GetStat("USED_SILVER", out int silverUsed) && silverUsed == 1) { ores_used += 1; }
                    if (SteamUserStats.GetStat("USED_STEEL", out int steelUsed) && steelUsed == 1) { ores_used += 1; }
                    if (SteamUserStats.GetStat("USED_TIN", out int tinUsed) && tinUsed == 1) { ores_used += 1; }
                    if (SteamUserStats.GetStat("USED_TUNGSTEN", out int tungstenUsed) && tungstenUsed == 1) { ores_used += 1; }

                    SteamUserStats.SetStat("ORES_USED", ores_used);
                    SteamUserStats.StoreStats();
                }
            }

            // Placing an item in a quench barrel counts as a finished weapon for the interacting
            // player and advances their tutorial.
            if (TryGetComponent(out InteractableQuenchBarrel _) && PlayerManager.players.ContainsKey(interactingPlayer))
            {
                PlayerManager.players[interactingPlayer].TutorialManager.RegisterQuench();
                PlayerManager.players[interactingPlayer].currentState.weaponsMade += 1;
            }

            if(TryGetComponent(out InteractableShrineStand _))
            {
                if (predictionManager.localPlayer != null && interactingPlayer == predictionManager.localPlayer.Value.id.value)
                {
                    SteamUserStats.SetAchievement("ENCHANT");
                    SteamUserStats.StoreStats();
                }
            }
        }
    }

    protected override void GetUnityState(ref State state)
    {
        // A zero position from GetItemSlotPosition means the station has no custom placement, so
        // the state and the slot stay as they are.
        if (state.heldItemID != null)
        {
            Vector3 position = GetItemSlotPosition(state.heldItemID.Value.GetIdentity<InteractableItem>(predictionManager));
            if (position != Vector3.zero)
            {
                state.itemSlotPosition = position;
                GetComponent<InteractableStationReferences>().ItemSlot.position = position;
            }
        }
    }

    /// <summary>
    /// Restores the recorded slot position after a rollback, so the visible slot matches the
    /// simulated tick.
    /// </summary>
    protected override void SetUnityState(State state)
    {
        if (state.itemSlotPosition is Vector3 slotPosition)
        {
            GetComponent<InteractableStationReferences>().ItemSlot.position = slotPosition;
        }
    }

    /// <summary>
    /// The base station has no custom placement; Vector3.zero tells GetUnityState to leave the slot
    /// alone.
    /// </summary>
    public virtual Vector3 GetItemSlotPosition(InteractableItem heldItem)
    {
        return Vector3.zero;
    }

    public virtual void InteractEffects()
    {

    }

    private void Update()
    {
        // Eases the slider toward its target at 4 × deltaTime per frame, so progress looks smooth
        // between timer updates.
        timerSlider.value = Mathf.Lerp(timerSlider.value, targetSliderValue, Time.deltaTime * 4);
    }

    private void UpdateTimerUI(float timeRemaining)
    {
        timerParent.SetActive(timeRemaining > 0f);
        // Example: with processingTime 5 and 2 seconds remaining, the target is 1 − 2/5 = 0.6.
        targetSliderValue = 1f - (timeRemaining / processingTime);
    }

    /// <summary>
    /// Requires heldItemID to still be set, because it reads its value; subclasses that clear the
    /// ID call this base first.
    /// </summary>
    public virtual void OnItemProcessed()
    {
        if (!predictionManager.isReplaying)
        {
            AudioManager.instance.Play("Item Pop Out", this.transform);

            InteractableItem heldItem = currentState.heldItemID.Value.GetIdentity<InteractableItem>(predictionManager);

            var particle = Instantiate(processedParticles, heldItem.transform.position, Quaternion.identity);
            Destroy(particle.gameObject, 2f);
        }
    }

    protected override State GetInitialState()
    {
        var state = new State();
        state.heldItemID = null;
        return state;
    }

    /// <summary>
    /// Add, Negate and Scale return their first argument unchanged, so the state is never blended
    /// numerically.
    /// </summary>
    public struct State : IPredictedData<State>
    {
        /// <summary>
        /// ID of the item currently on the station, or null when the station is empty.
        /// </summary>
        public PredictedComponentID? heldItemID;

        /// <summary>
        /// Last custom slot position recorded by GetUnityState; null until a position is first
        /// recorded.
        /// </summary>
        public Vector3? itemSlotPosition;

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
    }
}
