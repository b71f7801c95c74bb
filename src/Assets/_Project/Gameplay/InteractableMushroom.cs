/*
 * Base behaviour for an edible networked mushroom that can be eaten in two ways: by interacting
 * with it on the ground, or by clicking while holding it. Holding and clicking plays the Eat
 * animation and starts a 0.2 second timer, and the mushroom is eaten only when that timer ends.
 * Both paths end in EatMushroom. EatMushroom applies the virtual EatStatusEffect that subclasses
 * override, plays effects outside replays, requests a replacement spawn and deletes the object
 * through the prediction hierarchy. A label above the mushroom grows in when the camera is near
 * and shrinks away when the mushroom is held.
 */
using PurrNet;
using PurrNet.Packing;
using PurrNet.Prediction;
using UnityEngine;

public class InteractableMushroom : PredictedIdentity<InteractableMushroom.Input, InteractableMushroom.State>
{
    private static readonly int EatAnimation = Animator.StringToHash("Eat");

    [SerializeField] private ParticleSystem consumeParticles;
    [SerializeField] private GameObject label;

    private Interactable interactable;
    private InteractableItem interactableItem;

    /// <summary>
    /// Delay between the click and the actual eat; its end event feeds the held-eat path.
    /// </summary>
    private TimerModule eatTimer;

    private SphereCollider sphereCollider;

    protected override void LateAwake()
    {
        eatTimer = new TimerModule(this);
        eatTimer.onTimerEnded += StartEatMushroomNormal;
        interactableItem = GetComponent<InteractableItem>();
        sphereCollider = GetComponent<SphereCollider>();
        interactable = GetComponent<Interactable>();
        // Interacting with the mushroom on the ground eats it immediately, with no timer or
        // animation.
        interactable.Interaction += StartEatMushroomFromGround;
    }

    public override void OnViewOwnerChanged(PlayerID? oldOwner, PlayerID? newOwner)
    {
        interactableItem = GetComponent<InteractableItem>();
        sphereCollider = GetComponent<SphereCollider>();
        interactable = GetComponent<Interactable>();
    }

    public virtual void EatStatusEffect()
    {
        
    }
    
    /// <summary>
    /// The interacting player must be registered; the mushroom then takes that player's owner
    /// before eating, so EatStatusEffect finds the right player through owner.
    /// </summary>
    private void StartEatMushroomFromGround(ulong ownerID)
    {
        if(!PlayerManager.players.ContainsKey(ownerID)) { return; }

        PlayerManager player = PlayerManager.players[ownerID];

        owner = player.owner;
        EatMushroom(true);
    }

    /// <summary>
    /// The label eases toward its target each frame at a rate of 5 × deltaTime, which at 60 fps is
    /// about 8% of the remaining gap per frame.
    /// </summary>
    protected override void LateUpdateView(State viewState, State? verified)
    {
        if (!label) { return; }

        if (sphereCollider == null)
        {
            sphereCollider = GetComponent<SphereCollider>();
        }

        if (interactableItem == null)
        {
            interactableItem = GetComponent<InteractableItem>();
        }
        
        // The label follows a point 0.7 units above the collider centre, so it keeps up with the
        // mushroom as it moves.
        label.transform.position = Vector3.Lerp(label.transform.position, sphereCollider.bounds.center + Vector3.up * 0.7f, 5f * Time.deltaTime);
        // Full label scale is 0.003 only within 8 units of the main camera and while not held;
        // otherwise the label shrinks toward zero.
        var targetScale = (Vector3.Distance(Camera.main.transform.position, transform.position) <= 8f && !interactableItem.IsHeld(interactableItem.currentState)) ? (Vector3.one * 0.003f) : Vector3.zero;
        label.transform.localScale = Vector3.Lerp(label.transform.localScale, targetScale, 5f * Time.deltaTime);
        // Full scale has magnitude about 0.0052, so the label is switched off once it has shrunk
        // below roughly 6% of full size, or at once when held.
        label.SetActive(!interactableItem.IsHeld(interactableItem.currentState) && label.transform.localScale.magnitude > 0.0003f);
    }

    private void StartEatMushroomNormal()
    {
       EatMushroom(false);
    }

    /// <summary>
    /// fromGround is true for the interaction path and false for the timer path after a held click.
    /// </summary>
    private void EatMushroom(bool fromGround)
    {
        // The held path needs an owner, because both the status effect and clearing the hand look
        // the player up through owner.
        if (!fromGround && !owner.HasValue) return;
        // A held mushroom cannot be eaten through ground interaction.
        if (fromGround && interactableItem.IsHeld(interactableItem.currentState)) { return; }
        
        // The status effect runs during replays as well, so predicted player state stays
        // consistent; particles and sound are skipped while replaying.
        EatStatusEffect();
        if (!predictionManager.isReplaying)
        {
            var particle = Instantiate(consumeParticles, sphereCollider.bounds.center, Quaternion.identity);
            UnityProxy.Destroy(particle.gameObject, 2f);
            AudioManager.instance.Play("Eat", particle.transform);
        }
        

        if (GameManager.Instance != null)
        {
            GameManager.Instance.GetSpawningState().SpawnMushroom();
        }
        // Only the held path clears the owner's hand slot; a ground mushroom was never in a hand.
        if (!fromGround)
        {
            PlayerManager.players[owner.Value.id.value].InteractManager.currentState.heldItem = null;
        }
        
        // Deletion goes through the prediction hierarchy rather than Destroy, so the removal can
        // be rolled back and replayed.
        predictionManager.hierarchy.Delete(gameObject);
    }

    protected override void Simulate(Input input, ref State state, float delta)
    {
        // Nothing happens without an owner, or while the owning player is stunned.
        if (!owner.HasValue || owner.HasValue && PlayerManager.players.ContainsKey(owner.Value.id.value) && PlayerManager.players[owner.Value.id.value].IsStunned()) { return; }

        if (input.LeftClickStart && interactableItem.canUseItem && owner.HasValue)
        {
            // A running timer means an eat is already under way, so repeated clicks are ignored
            // until it finishes.
            if (!eatTimer.isTimerRunning)
            {
                if (PlayerManager.players.TryGetValue(owner.Value.id.value, out PlayerManager player))
                {
                    if (this.CanAnimate())
                    {
                        player.Visuals.SetTrigger(EatAnimation);
                    }

                    eatTimer.StartTimer(0.2f);
                }
            }
        }
    }

    /// <summary>
    /// The OR assignment keeps a press already recorded in this input instead of overwriting it
    /// with false.
    /// </summary>
    protected override void UpdateInput(ref Input input)
    {
        if (owner.HasValue && PlayerManager.players.ContainsKey(owner.Value.id.value))
        {
            input.LeftClickStart |= PlayerManager.players[owner.Value.id.value].InputManager.leftClickStart;
        }
    }
    
    public struct Input : IPredictedData
    {
        public bool LeftClickStart;
        
        public void Dispose() { }
    }
    
    /// <summary>
    /// Empty state; Add, Negate and Scale return their first argument unchanged.
    /// </summary>
    public struct State : IPredictedData<State>
    {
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
