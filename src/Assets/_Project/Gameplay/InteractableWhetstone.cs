/*
 * Held whetstone that sharpens a quenched sword by grinding it. While the whetstone is held, each
 * click costs stamina, plays an alternating sword-swing animation and starts a 0.2 second grind
 * timer. When that timer ends, Grind raycasts from the owner's camera and registers a grind on the
 * sword mesh it hits. A click made while the timer is running is stored in state as a queued grind
 * and fires on the next tick after the timer stops. View code switches between first-person and
 * observer visuals and finger targets, depending on whether this client owns or spectates the
 * holder.
 */
using UnityEngine;
using PurrNet.Prediction;
using PurrNet.Packing;

public class InteractableWhetstone : PredictedIdentity<InteractableWhetstone.Input, InteractableWhetstone.State>
{
    private static readonly int SwordAttack1 = Animator.StringToHash("Sword Attack 1");
    private static readonly int SwordAttack2 = Animator.StringToHash("Sword Attack 2");

    [SerializeField] private float cooldown;
    [SerializeField] private float range;
    /// <summary>
    /// Radius of the grind mark passed to the sword mesh at the hit point.
    /// </summary>
    [SerializeField] private float radius;

    [SerializeField] private float staminaRequirement;

    [SerializeField] private ParticleSystem grindParticles;

    [SerializeField] private FingerTargets observerFingerTargets;
    [SerializeField] private FingerTargets ownerFingerTargets;

    [SerializeField] private GameObject observerVisuals;
    [SerializeField] private GameObject ownerVisuals;

    private TimerModule cooldownTimer;
    
    /// <summary>
    /// Windup between the swing and the grind raycast; its end event calls Grind.
    /// </summary>
    private TimerModule grindTimer;

    protected override void LateAwake()
    {
        cooldownTimer = new TimerModule(this);
        grindTimer = new TimerModule(this);
        grindTimer.onTimerEnded += Grind;
    }

    /// <summary>
    /// The ray starts from the camera position and direction stored in the owner's predicted camera
    /// state, so it matches the tick being simulated, and it only tests the mounted-interactable
    /// layer up to range.
    /// </summary>
    private void Grind()
    {
        if (!PlayerManager.players.ContainsKey(owner.Value.id.value)) { return; }
        var camera = PlayerManager.players[owner.Value.id.value].CameraData;
        var ray = new Ray(camera.currentState.CameraPosition, camera.currentState.CameraForward);
        var mask = LayerMask.GetMask("Mounted Interactable");

        if (Physics.Raycast(ray, out var hit, range, mask))
        {
            if (hit.transform.gameObject.TryGetComponent<InteractableSword>(out var sword))
            {
                // Only a quenched sword can be ground; a hit on a hot or unquenched sword does
                // nothing.
                if (sword.swordHeat.currentState.IsQuenched)
                {
                    sword.swordMesh.RegisterGrind(hit.point, radius);
                    // The count is written to currentState directly because Grind runs from the
                    // timer callback, not inside Simulate's ref state.
                    currentState.GrindCount++;

                    if (!predictionManager.isReplaying)
                    {
                        AudioManager.instance.Play("Sharpen", this.transform);
                        var particle = Instantiate(grindParticles, hit.point, Quaternion.identity);
                        Destroy(particle.gameObject, 2f);
                    }
                }
            }
        }
    }

    
    protected override void Simulate(Input input, ref State state, float delta)
    {
        PlayerManager player = null;
        bool hasPlayer = owner.HasValue && PlayerManager.players.ContainsKey(owner.Value.id.value);
        if (hasPlayer)
        {
            player = PlayerManager.players[owner.Value.id.value];
        }
        
        // Losing the owner, being stunned or no longer holding the whetstone cancels any grind in
        // progress and drops the queued click, so a pending grind never fires after the whetstone
        // is put down.
        if (!owner.HasValue || hasPlayer && player.IsStunned() || !currentState.IsHeld)
        {
            if (grindTimer.isTimerRunning)
                grindTimer.StopTimer();
            state.queueGrind = false;
            return;
        }

        if (hasPlayer)
        {
            // Requested on every held tick, including idle ones, so the hands stay animated while
            // the whetstone is held.
            player.Visuals.MarkTickAsNeedsHandAnimation();
        }

        if (input.LeftClick || state.queueGrind)
        {
            if (hasPlayer)
            {
                if (!grindTimer.isTimerRunning)
                {
                    // The queue is cleared before the stamina check, so a queued grind without
                    // enough stamina is discarded rather than retried.
                    state.queueGrind = false;
                    var stamina = player.Stamina;
                    if (!stamina.HasStamina(staminaRequirement, true)) { return; }
                    stamina.ReduceStamina(staminaRequirement);
                    if (this.CanAnimate())
                    {
                        // Swing animations alternate; for example armDirection true plays Sword
                        // Attack 1 and sets up Sword Attack 2 for the next swing.
                        var animation = state.armDirection ? SwordAttack1 : SwordAttack2;
                        player.Visuals.SetTrigger(animation);
                        AudioManager.instance.Play("Swing", this.transform);
                    }
                    // The toggle happens even when animation is skipped, so the alternation stays
                    // in step across replays.
                    state.armDirection = !state.armDirection;
                    grindTimer.StartTimer(0.2f);
                }
                else
                {
                    // The click arrived during the windup, so it is remembered and replayed on the
                    // first tick after the timer stops.
                    state.queueGrind = true;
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
        if (owner.HasValue)
        {
            if (PlayerManager.players.ContainsKey(owner.Value.id.value))
            {
                input.LeftClick |= PlayerManager.players[owner.Value.id.value].InputManager.leftClickStart;
            }
        }
    }

    protected override void LateUpdateView(State viewState, State? verified)
    {
        bool isSpectating = false;
        if (SpectatingManager.Instance != null)
        {
            isSpectating = owner.HasValue && SpectatingManager.IsSpectating(owner.Value.id.value);
        }
        // Spectators of the holder see the first-person view, just as the owner does.
        bool isLocalView = isOwner || isSpectating;
        ownerVisuals.SetActive(isLocalView && viewState.IsHeld);
        observerVisuals.SetActive(!isLocalView && viewState.IsHeld);

        if (viewState.IsHeld)
        {
            var fingerTargets = isLocalView ? ownerFingerTargets : observerFingerTargets;
            // Finger targets are refreshed every frame while held, using the set that matches the
            // visuals just enabled.
            GetComponent<PlayerFingerTips>().UpdateFingerTargets(fingerTargets, isLocalView);
        }
    }

    public struct Input : IPredictedData
    {
        public bool LeftClick;
        
        public void Dispose() { }
    }
    
    public struct State : IPredictedData<State>
    {
        /// <summary>
        /// Selects the next swing animation and is flipped after each started grind.
        /// </summary>
        public bool armDirection;
        public bool IsHeld;
        public int GrindCount;
        /// <summary>
        /// Set when a click arrives while the grind timer is running; consumed by the next tick
        /// that can start a grind.
        /// </summary>
        public bool queueGrind;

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
