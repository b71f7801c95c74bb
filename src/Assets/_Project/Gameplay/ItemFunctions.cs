/*
 * Shared helpers for matching an item against a station's accepted IDs and for resolving a
 * player's held item into its InteractableItem.
 */
using PurrNet.Prediction;

public class ItemFunctions
{
    /// <summary>
    /// Returns false for a null item, and true if the item's itemID equals any entry in the list;
    /// duplicate entries have no effect.
    /// </summary>
    public static bool ItemIsAcceptable(InteractableItem interactableItem, string[] requiredItemIDs)
    {
        bool isAcceptable = false;

        if (interactableItem != null)
        {
            foreach (var itemID in requiredItemIDs)
            {
                if (itemID == interactableItem.itemID)
                {
                    isAcceptable = true;
                }
            }
        }
        return isAcceptable;
    }

    /// <summary>
    /// playerID must be a key in PlayerManager.players, because the indexer throws otherwise;
    /// returns null when the player's hand is empty.
    /// </summary>
    public static InteractableItem GetHeldItem(ulong playerID, PredictionManager predictionManager)
    {
        if (PlayerManager.players[playerID].InteractManager.currentState.heldItem != null)
        {
            return PlayerManager.players[playerID].InteractManager.currentState.heldItem.GetIdentity<InteractableItem>(predictionManager);
        }
        return null;
    }
}
