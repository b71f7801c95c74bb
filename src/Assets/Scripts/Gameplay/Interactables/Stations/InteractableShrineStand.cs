/*
 * A shrine stand that enchants a finished sword. It accepts an acceptable sword only if it is
 * quenched, has a handle, and is not yet enchanted. When the base processor completes, the held
 * sword is enchanted, dropped and the slot is cleared. The slot offset is smaller than the base
 * station's.
 */
using PurrNet.Prediction;
using UnityEngine;

public class InteractableShrineStand : InteractableProcessor
{
    [SerializeField] ParticleSystem particles;

    public override bool LocalPlayerCanInteract(ulong localPlayer)
    {
        if (PlayerManager.players.ContainsKey(localPlayer))
        {
            var player = PlayerManager.players[localPlayer];
            if (player.InteractManager.currentState.heldItem.HasValue)
            {
                var heldItem = player.InteractManager.currentState.heldItem.Value.GetIdentity<InteractableItem>(predictionManager);

                if (heldItem.TryGetComponent(out InteractableSword sword))
                {
                    // These checks order the crafting steps: the sword must be quenched and
                    // handled before it can be enchanted, and it can only be enchanted once.
                    return interactable.IsInteractable && ItemFunctions.ItemIsAcceptable(heldItem, requiredItemIDs) && sword.swordHeat.currentState.IsQuenched 
                        && sword.swordHandle.currentState.HasHandle && !sword.swordEnchantments.currentState.isEnchanted;
                }
            }
        }

        return false;
    }

    public override void OnItemProcessed()
    {
        base.OnItemProcessed();

        if (currentState.heldItemID.HasValue)
        {
            var sword = currentState.heldItemID.Value.GetIdentity<InteractableItem>(predictionManager);
            sword.GetComponent<SwordEnchantments>().EnchantSword();
            // The sword is enchanted before it is dropped. The slot is then cleared so the stand
            // is free for the next sword.
            sword.Drop();
        }

        currentState.heldItemID = null;
    }

    public override Vector3 GetItemSlotPosition(InteractableItem heldItem)
    {
        var itemSlot = GetComponent<InteractableStationReferences>().ItemSlot;
        var originalPos = GetComponent<InteractableStationReferences>().originalSlotPosition;
        var itemBounds = heldItem.GetComponent<MeshCollider>().bounds;
        float longestSide = Mathf.Max(Mathf.Max(itemBounds.extents.x, itemBounds.extents.y), itemBounds.extents.z);
        // The offset along the slot's right is half the largest half-extent; for example, a
        // largest extent of 0.4 moves the item 0.2.
        return originalPos + itemSlot.right * longestSide * 0.5f;
    }

    public override void InteractEffects()
    {
        AudioManager.instance.Play("Enchant", transform);
        particles.Play();
    }
}
