/*
 * The base station that holds at most one item in its slot. Interacting with a filled station
 * hands the item to the interacting player. Interacting with an empty one takes the player's held
 * item when the subclass's LocalPlayerCanInteract allows it. Subclasses supply the acceptance
 * rule, an extra outline condition and the slot offset. The slot position is stored in predicted
 * state so rollbacks put the held item back in place. Sound and particles are skipped during
 * replays.
 */
using PurrNet;
using PurrNet.Prediction;
using UnityEngine;

[RequireComponent(typeof(Interactable))]
[RequireComponent(typeof(InteractableStationReferences))]
public class InteractableStation : PredictedIdentity<InteractableStation.State>
{
    public string[] requiredItemIDs;

    [SerializeField] ParticleSystem placeParticles;

    [HideInInspector] public Interactable interactable;
    
    protected override void LateAwake()
    {
        interactable = GetComponent<Interactable>();
        interactable.Interaction += Interact;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (interactable)
            interactable.Interaction -= Interact;
    }

    protected override void UpdateView(State viewState, State? verified)
    {
        if (localPlayer.HasValue)
        {
            // The outline shows whenever the local player could interact or a subclass's extra
            // condition holds.
            interactable.ToggleOutline(LocalPlayerCanInteract(localPlayer.Value.id.value) || AdditionalOutlineCondition());
        }
    }

    public virtual bool AdditionalOutlineCondition()
    {
        return false;
    }

    /// <summary>
    /// The base station accepts nothing; subclasses override this to define which items can be
    /// placed.
    /// </summary>
    public virtual bool LocalPlayerCanInteract(ulong localPlayer)
    {
        return false;
    }

    protected override void Simulate(ref State state, float delta)
    {
        // The flag is set to true on every tick, so a station is never locked by this base class.
        interactable.IsInteractable = true;
    }

    public void Interact(ulong interactingPlayer)
    {
        if(currentState.heldItemID.HasValue)
        {
            // The item is dropped before it is picked up, so it leaves the station before the
            // player takes it.
            var item = currentState.heldItemID.Value.GetIdentity<InteractableItem>(predictionManager);
            item.Drop();
            item.PickUp(interactingPlayer);

            // The slot is cleared before the effects, so the next interaction sees an empty
            // station.
            currentState.heldItemID = null;

            if (!predictionManager.isReplaying)
            {
                AudioManager.instance.Play("Item Pop Out", transform);

                var particleTrans = PurrNet.UnityProxy.Instantiate(placeParticles, GetComponent<InteractableStationReferences>().originalSlotPosition, Quaternion.identity).transform;
                PurrNet.UnityProxy.Destroy(particleTrans.gameObject, 2f);
            }
        }
        else if (LocalPlayerCanInteract(interactingPlayer))
        {
            var heldItem = ItemFunctions.GetHeldItem(interactingPlayer, predictionManager);
            // The ID is recorded first. The item is then released from the player and attached to
            // this station.
            currentState.heldItemID = heldItem.id;
            heldItem.Drop();
            heldItem.AddToStation(id);

            if (!predictionManager.isReplaying)
            {
                AudioManager.instance.Play("Item Place", transform);

                var particleTrans = PurrNet.UnityProxy.Instantiate(placeParticles, GetComponent<InteractableStationReferences>().originalSlotPosition, Quaternion.identity).transform;
                PurrNet.UnityProxy.Destroy(particleTrans.gameObject, 2f);
            }
        }
    }

    protected override void GetUnityState(ref State state)
    {
        if (state.heldItemID.HasValue)
        {
            // The subclass computes where the held item should sit from that item's collider
            // bounds.
            var slotPosition = GetItemSlotPosition(state.heldItemID.Value.GetIdentity<InteractableItem>(predictionManager));

            // A zero vector is treated as no position, so the slot is not moved to the world
            // origin.
            if (slotPosition != Vector3.zero)
            {
                state.itemSlotPosition = slotPosition;
                GetComponent<InteractableStationReferences>().ItemSlot.position = slotPosition;
            }
        }
    }

    protected override void SetUnityState(State state)
    {
        if (state.itemSlotPosition.HasValue)
        {
            // When state is restored, the stored slot position is applied to the slot transform.
            GetComponent<InteractableStationReferences>().ItemSlot.position = state.itemSlotPosition.Value;
        }
    }

    public virtual Vector3 GetItemSlotPosition(InteractableItem heldItem)
    {
        var itemSlot = GetComponent<InteractableStationReferences>().ItemSlot;
        var originalPos = GetComponent<InteractableStationReferences>().originalSlotPosition;
        var itemBounds = heldItem.GetComponent<MeshCollider>().bounds;
        float longestSide = Mathf.Max(Mathf.Max(itemBounds.extents.x, itemBounds.extents.y), itemBounds.extents.z);
        // The slot moves along its right axis by 0.8 of the largest half-extent; for example, a
        // largest extent of 0.5 shifts it 0.4.
        return originalPos + itemSlot.right * longestSide * 0.8f;
    }

    public struct State : IPredictedData<State>
    {
        public PredictedComponentID? heldItemID;
        public Vector3? itemSlotPosition;

        public void Dispose()
        {

        }

        /// <summary>
        /// Add, Negate and Scale return a copy of the first argument, so no field is ever
        /// interpolated.
        /// </summary>
        public State Add(State a, State b)
        {
            return a with
            {

            };
        }

        public State Negate(State a)
        {
            return a with
            {

            };
        }

        public State Scale(State a, float b)
        {
            return a with
            {

            };
        }
    }
}
