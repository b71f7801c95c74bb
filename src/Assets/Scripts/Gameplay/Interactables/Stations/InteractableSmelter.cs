/*
 * A smelter that turns an ore into a freshly heated sword. Any acceptable held item can be placed.
 * On processing, only the server deletes the ore and spawns the configured prefab at the spawn
 * point, giving it the ore's metal data and heat. Every simulating peer plays the spawn particles
 * outside replays and asks the game manager's spawning state for a new ore. The slot is then
 * cleared.
 */
using PurrNet;
using UnityEngine;
using PurrNet.Prediction;

public class InteractableSmelter : InteractableProcessor
{
    [SerializeField] GameObject itemToCreate;
    [SerializeField] Transform itemSpawnPoint;

    [SerializeField] ParticleSystem smeltParticles;

    public override bool LocalPlayerCanInteract(ulong localPlayer)
    {
        if (PlayerManager.players.ContainsKey(localPlayer))
        {
            var player = PlayerManager.players[localPlayer];
            if (player.InteractManager.currentState.heldItem.HasValue)
            {
                InteractableItem heldItem = player.InteractManager.currentState.heldItem.Value.GetIdentity<InteractableItem>(predictionManager);

                // Unlike the quench barrel, no component check applies here, so the item only
                // needs to be in requiredItemIDs.
                return interactable.IsInteractable && ItemFunctions.ItemIsAcceptable(heldItem, requiredItemIDs);
            }
        }

        return false;
    }

    public override void OnItemProcessed()
    {
        base.OnItemProcessed();

        if (currentState.heldItemID.HasValue)
        {
            // TryGetIdentity and IsSimulating guard against an item that is already gone or is not
            // being simulated on this peer.
            if (currentState.heldItemID.Value.TryGetIdentity(predictionManager, out InteractableItem heldItem) && heldItem.IsSimulating())
            {
                if (heldItem.TryGetComponent(out InteractableOre ore))
                {
                    if (isServer)
                    {
                        // The metal data is copied out before the ore is deleted, so it can still
                        // be passed to the new sword.
                        var metalData = ore.metalData;

                        predictionManager.hierarchy.Delete(heldItem.gameObject);

                        // Creating and deleting through the prediction hierarchy keeps the new
                        // sword a predicted object on every peer.
                        var predictedid = predictionManager.hierarchy.Create(itemToCreate, itemSpawnPoint.position, itemSpawnPoint.rotation, null);

                        var sword = predictionManager.hierarchy.GetGameObject(predictedid).GetComponent<InteractableSword>();

                        sword.swordStats.AssignMetalData(metalData);
                        sword.swordHeat.Heat();
                    }

                    if (!predictionManager.isReplaying)
                        PurrNet.UnityProxy.Destroy(PurrNet.UnityProxy.Instantiate(processedParticles, itemSpawnPoint.transform.position, Quaternion.identity), 2);

                    // A replacement ore is requested for each smelted ore; without a GameManager
                    // instance the call is skipped.
                    if (GameManager.Instance)
                    {
                        GameManager.Instance.GetSpawningState().SpawnOre();
                    }
                }


            }
        }

        currentState.heldItemID = null;
    }

    public override void InteractEffects()
    {
        AudioManager.instance.Play("Smelter", transform);
        smeltParticles.Play();
    }
}
