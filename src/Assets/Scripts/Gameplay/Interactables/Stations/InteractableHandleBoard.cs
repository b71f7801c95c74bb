/*
 * A board beside a workbench that fits a handle onto the sword sitting on that bench. Each
 * simulation tick it marks itself interactable only while the referenced station holds an item
 * with a SwordHandleHandler that has no handle yet. The same flag drives the local outline.
 * Interacting sets the handle in the sword's predicted state and tells the interacting player's
 * tutorial. Sound and particles are skipped during prediction replays.
 */
using PurrNet;
using PurrNet.Prediction;
using UnityEngine;

public class InteractableHandleBoard : StatelessPredictedIdentity
{
    [SerializeField] InteractableStation workBench;
    [SerializeField] ParticleSystem handleBoardParticles;
    [SerializeField] ParticleSystem handleParticles;

    [HideInInspector] public Interactable interactable;

    protected override void LateAwake()
    {
        interactable = GetComponent<Interactable>();
        // The subscription is removed in OnDestroy so a destroyed board is no longer called by
        // Interaction.
        interactable.Interaction += Interact;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (interactable)
            interactable.Interaction -= Interact;
    }

    protected override void UpdateView(StatelessState viewState, StatelessState? verified)
    {
        if (localPlayer.HasValue)
        {
            interactable.ToggleOutline(interactable.IsInteractable);
        }
    }

    protected override void Simulate(float delta)
    {
        // The value is recomputed from the workbench's state on every tick, so it follows
        // rollbacks instead of being stored here.
        interactable.IsInteractable = workBench.currentState.heldItemID.HasValue &&
            workBench.currentState.heldItemID.Value.GetIdentity<InteractableItem>(predictionManager).TryGetComponent(out SwordHandleHandler sword) && !sword.currentState.HasHandle;
    }

    public void Interact(ulong interactingPlayer)
    {
        if (workBench.currentState.heldItemID.HasValue)
        {
            var heldItem = workBench.currentState.heldItemID.Value.GetIdentity<InteractableItem>(predictionManager);

            if (heldItem.TryGetComponent(out SwordHandleHandler sword))
            {
                // This writes to the sword's own predicted state, so the handle is rolled back and
                // replayed together with the sword.
                sword.currentState.HasHandle = true;

                if (PlayerManager.players.ContainsKey(interactingPlayer))
                { 
                    PlayerManager.players[interactingPlayer].TutorialManager.RegisterHandle();
                }

                // During a replay, Interact runs again for ticks that were already shown, so the
                // effects play only once.
                if (!predictionManager.isReplaying)
                {
                    AudioManager.instance.Play("Handle Equip", transform);

                    handleBoardParticles.Play();

                    // A spawned particle copy is placed at the sword and removed after 2 seconds;
                    // the board's own particle system is simply replayed.
                    var particleTrans = PurrNet.UnityProxy.Instantiate(handleParticles, sword.transform.position, Quaternion.identity).transform;
                    PurrNet.UnityProxy.Destroy(particleTrans.gameObject, 2f);
                }
            }
        }
    }
}
