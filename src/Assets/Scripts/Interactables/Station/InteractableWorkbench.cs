/*
 * Decides, for a given player, when a workbench station is outlined and when it can be used, based
 * on the item that player holds and whether the station already holds an item.
 */
using PurrNet.Prediction.StateMachine;
using UnityEngine;


public class InteractableWorkbench : InteractableStation
{
    /// <summary>
    /// The outline shows only while the local player holds the item with id Default_Whetstone and
    /// the station holds an item. With no local player or no player entry, it returns false.
    /// </summary>
    public override bool AdditionalOutlineCondition()
    {
        if (!predictionManager.localPlayer.HasValue)
            return false;

        ulong localClientID = predictionManager.localPlayer.Value.id.value;
        if (PlayerManager.players.ContainsKey(localClientID))
        {
            PlayerManager player = PlayerManager.players[localClientID];
            PlayerInteractManager playerHolder = player.InteractManager;
            if (playerHolder.currentState.heldItem != null)
            {
                InteractableItem item = playerHolder.currentState.heldItem.Value.GetIdentity<InteractableItem>(predictionManager);
                if (item.itemID == "Default_Whetstone" && currentState.heldItemID.HasValue)
                    return true;
            }
        }
        return false;
    }

    public override bool LocalPlayerCanInteract(ulong localPlayer)
    {
        if (PlayerManager.players.ContainsKey(localPlayer))
        {
            PlayerManager player = PlayerManager.players[localPlayer];
            PlayerInteractManager playerHolder = player.InteractManager;
            if (playerHolder.currentState.heldItem != null)
            {
                InteractableItem item = playerHolder.currentState.heldItem.Value.GetIdentity<InteractableItem>(predictionManager);
                // A held item with no SwordHeat component falls through to false.
                if (item.TryGetComponent<SwordHeat>(out var swordHeat))
                {
                    // The station must be interactable, the item must pass the requiredItemIDs
                    // check, and the sword must be quenched.
                    return interactable.IsInteractable && ItemFunctions.ItemIsAcceptable(item, requiredItemIDs) && swordHeat.currentState.IsQuenched;
                }
            }
            else
            {
                // An empty-handed player can interact only when the station holds an item.
                return currentState.heldItemID != null;
            }
        }

        return false;
    }
}
