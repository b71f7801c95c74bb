/*
 * An anvil station that takes a heated sword which has not been quenched, and gives a placed item
 * back to an empty-handed player. The outline rule adds one extra case to the base station's rule.
 * A player holding the item whose itemID is "InteractableHammer" sees the anvil outlined while
 * something sits on it, even though the hammer itself cannot be placed there.
 */
using PurrNet;
public class InteractableAnvil : InteractableStation
{
    public override bool AdditionalOutlineCondition()
    {
        // With no local player there is no hand to inspect, so the hammer outline stays off.
        if (!localPlayer.HasValue)
            return false;

        var localPlayerID = localPlayer.Value.id.value;

        if (PlayerManager.players.ContainsKey(localPlayerID))
        {
            var player = PlayerManager.players[localPlayerID];
            if (player.InteractManager.currentState.heldItem.HasValue)
            {
                var heldItem = player.InteractManager.currentState.heldItem.Value.GetIdentity<InteractableItem>(predictionManager);

                if(heldItem.itemID == "InteractableHammer")
                {
                    if (currentState.heldItemID.HasValue)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public override bool LocalPlayerCanInteract(ulong localPlayer)
    {
        if (PlayerManager.players.ContainsKey(localPlayer))
        {
            var player = PlayerManager.players[localPlayer];
            if (player.InteractManager.currentState.heldItem.HasValue)
            {
                var heldItem = player.InteractManager.currentState.heldItem.Value.GetIdentity<InteractableItem>(predictionManager);

                // A held item without a SwordHeat component falls through to the final false, so
                // only heat-tracking items can be placed here.
                if (heldItem.TryGetComponent(out SwordHeat heat))
                {
                    // Four checks must all pass: the slot is empty, the station is interactable,
                    // the item is in requiredItemIDs, and the sword is not yet quenched.
                    return !currentState.heldItemID.HasValue && interactable.IsInteractable && ItemFunctions.ItemIsAcceptable(heldItem, requiredItemIDs) && !heat.currentState.IsQuenched;
                }
            }
            else
                return currentState.heldItemID.HasValue;
        }

        return false;
    }
}
