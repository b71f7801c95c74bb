/*
 * Implements a networked, client-predicted slime ball that slimes whoever it hits fast enough and
 * then removes itself. Each simulated tick records the current owner's id in predicted state, and
 * that id survives after ownership is dropped. The predicted rigidbody's trigger event drives the
 * hit logic: above 2.5 speed it slimes a player (never its latest owner), a training dummy or an
 * enemy, then deletes itself through the prediction hierarchy. UpdateView floats a label above the
 * ball, shown only when it is near the camera and not held.
 */
using PurrNet;
using PurrNet.Packing;
using PurrNet.Prediction;
using UnityEngine;

public class interactableSlimeBall : PredictedIdentity<interactableSlimeBall.State>
{
    PredictedRigidbody predictedRigidbody;
    /// <summary>
    /// Length passed to a hit player's slime timer.
    /// </summary>
    public static readonly float Duration = 14.0f;
    public static readonly float SpeedMultiplier = 0.1f;
    [SerializeField] GameObject splat;
    [SerializeField] GameObject label;
    SphereCollider sphereCollider;
    InteractableItem interactableItem;

    protected override void LateAwake()
    {
        predictedRigidbody = GetComponent<PredictedRigidbody>();
        // Subscribed here and removed in OnDestroy, so hits only arrive while this component
        // exists.
        predictedRigidbody.onTriggerEnter += OnCollision;
    }

    protected override void OnDestroy()
    {
        predictedRigidbody.onTriggerEnter -= OnCollision;
    }

    void OnCollision(GameObject other)
    {
        if (other == null)
            return;

        if (other.layer == LayerMask.NameToLayer("Player"))
        {
            if (predictedRigidbody.linearVelocity.magnitude > 2.5f  && other.TryGetComponent(out PlayerRigidbodyMovement playerMovement))
            {
                // Because latestOwner outlives ownership, a player who has just thrown the ball
                // cannot slime themselves with it.
                if (currentState.latestOwner == playerMovement.owner.Value.id.value)
                {
                    return;
                }

                playerMovement.slimeTimer.StartTimer(Duration);
                // Only the flash, sound and splat are gated by CanAnimate; the slime effect and
                // the deletion always happen.
                if (this.CanAnimate())
                {
                    other.GetComponent<FlashMaterials>().StartFlash(false);
                    AudioManager.instance.Play("Damage", other.transform);
                    UnityProxy.Destroy(UnityProxy.Instantiate(splat, transform.position, Quaternion.identity), 2.0f);
                }

                predictionManager.hierarchy.Delete(gameObject);
                return;
            }
        }

        if (other.TryGetComponent(out TrainingDummy trainingDummy))
        {
            if (predictedRigidbody.linearVelocity.magnitude > 2.5f)
            {
                trainingDummy.StartSlime();
                if (this.CanAnimate())
                {
                    other.GetComponent<FlashMaterials>().StartFlash(false);
                    AudioManager.instance.Play("Damage", other.transform);
                    UnityProxy.Destroy(UnityProxy.Instantiate(splat, transform.position, Quaternion.identity), 2.0f);
                }

                predictionManager.hierarchy.Delete(gameObject);
            }
        }

        if (other.TryGetComponent(out EnemyHealth enemyHealth))
        {
            if (predictedRigidbody.linearVelocity.magnitude > 2.5f)
            {
                enemyHealth.StartSlime();
                if (this.CanAnimate())
                {
                    AudioManager.instance.Play("Damage", other.transform);
                    UnityProxy.Destroy(UnityProxy.Instantiate(splat, transform.position, Quaternion.identity), 2.0f);
                }

                predictionManager.hierarchy.Delete(gameObject);
            }
        }
    }

    /// <summary>
    /// Returns early when no label is assigned, so the collider and item lookups are also skipped.
    /// </summary>
    protected override void UpdateView(State viewState, State? verified)
    {
        if (!label)
        {
            return;
        }

        // Both components are looked up once, on the first view update, and then cached.
        if (sphereCollider == null)
        {
            sphereCollider = GetComponent<SphereCollider>();
        }

        if (interactableItem == null)
        {
            interactableItem = GetComponent<InteractableItem>();
        }

        // A factor of 5 × deltaTime (about 0.083 at 60 fps) moves the label roughly 8% of the
        // remaining way each frame toward a point 0.7 above the collider's centre.
        label.transform.position = Vector3.Lerp(
            label.transform.position,
            sphereCollider.bounds.center + Vector3.up * 0.7f, 5.0f * Time.deltaTime
        );

        // Target scale is 0.00015 within 8 units of the main camera while not held, otherwise
        // zero, so the label shrinks away.
        Vector3 scale = Vector3.Distance(Camera.main.transform.position, transform.position) <= 8 && interactableItem.IsHeld(interactableItem.currentState) == false ? Vector3.one * 0.00015f : Vector3.zero;
        label.transform.localScale = Vector3.Lerp(
            label.transform.localScale,
            scale, 5.0f * Time.deltaTime
        );
        // Hides the label once its scale magnitude drops to a tenth of full size or below, instead
        // of waiting for it to reach zero.
        label.SetActive(interactableItem.IsHeld(interactableItem.currentState) == false && label.transform.localScale.magnitude > 0.00015f * 0.1f);
    }
    protected override void Simulate(ref State state, float delta)
    {
        // With no owner the previous latestOwner is kept.
        if (owner == null)
            return;

        if (state.latestOwner != owner.Value.id.value)
            state.latestOwner = owner.Value.id.value;
    }

    public struct State : IPredictedData<State>
    {
        /// <summary>
        /// Null until the first tick that has an owner.
        /// </summary>
        public ulong? latestOwner;

        public void Dispose() { }

        /// <summary>
        /// Add, Negate and Scale all return the first argument unchanged, so this state is never
        /// blended numerically.
        /// </summary>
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
        /// <summary>
        /// Equality looks at latestOwner alone.
        /// </summary>
        public bool PurrEquals(State other)
        {
            if (!PurrEquality<ulong?>.Equals(other.latestOwner, latestOwner))
                return false;


            return true;
        }
    }
}
