/*
 * Forge station that reheats a held sword. It accepts the sword only when the sword is not
 * quenched and its heat is below 0.85. After processing, it drops the sword and calls Heat on it,
 * and it offsets the item slot by the size of the sword.
 */
using UnityEngine;

public class InteractableForge : InteractableProcessor
{
    [SerializeField] private ParticleSystem forgeParticles;

    /// <summary>
    /// Every condition must hold: the player is known, is holding an item with SwordHeat, the
    /// station is not busy, the item ID is accepted, the sword is not quenched and its heat is
    /// below 0.85.
    /// </summary>
    public override bool LocalPlayerCanInteract(ulong localPlayer)
    {
        if (PlayerManager.players.ContainsKey(localPlayer))
        {
            var interactManager = PlayerManager.players[localPlayer].InteractManager;
            if (interactManager.currentState.heldItem != null)
            {
                var heldItem = interactManager.currentState.heldItem.Value.GetIdentity<InteractableItem>(predictionManager);
                if (heldItem.TryGetComponent<SwordHeat>(out var heat))
                {
                    return interactable.IsInteractable
                           && ItemFunctions.ItemIsAcceptable(heldItem, requiredItemIDs)
                           && !heat.currentState.IsQuenched && heat.GetHeat() < 0.85f;
                }
            }
        }
        return false;
    }

    public override void OnItemProcessed()
    {
        // The base pop-out effects read heldItemID, so they run before the ID is cleared below.
        base.OnItemProcessed();
        if (currentState.heldItemID != null)
        {
            var item = currentState.heldItemID.Value.GetIdentity<InteractableItem>(predictionManager);
            item.Drop();
            item.GetComponent<SwordHeat>().Heat();
        }

        currentState.heldItemID = null;
    }

    /// <summary>
    /// The slot is pushed along its own right axis by the item's largest half-extent; for example,
    /// extents of (0.1, 0.6, 0.05) move it 0.6 units, so long blades sit clear of the slot.
    /// </summary>
    public override Vector3 GetItemSlotPosition(InteractableItem heldItem)
    {
        var itemSlot = GetComponent<InteractableStationReferences>().ItemSlot;
        var originalSlotPosition = GetComponent<InteractableStationReferences>().originalSlotPosition;
        var bounds = heldItem.GetComponent<MeshCollider>().bounds.extents;
        float radius = Mathf.Max(Mathf.Max(bounds.x, bounds.y), bounds.z);
        return originalSlotPosition + itemSlot.right * radius;
    }

    public override void InteractEffects()
    {
        forgeParticles.Play();
        AudioManager.instance.Play("Furnace", transform);
    }
}
