/*
 * Turns a predicted object into a bouncer. A player movement component that enters its trigger
 * gets an upward force. A predicted rigidbody that hits it, if it has no player movement
 * component, gets a stronger upward velocity change. Particles and sounds play in both cases. The
 * handlers are attached in LateAwake and removed in Destroyed.
 */
using PurrNet;
using PurrNet.Prediction;
using UnityEngine;

[RequireComponent(typeof(PredictedRigidbody))]
public class BouncyObject : StatelessPredictedIdentity
{
   /// <summary>
   /// Used directly as a force for players, and multiplied by 5 as a velocity change for other
   /// bodies.
   /// </summary>
   [SerializeField] private float bounceAmount;
   [SerializeField] private ParticleSystem BounceParticles;

    protected override void LateAwake()
    {
        GetComponent<PredictedRigidbody>().onCollisionEnter += OnCollision;
        GetComponent<PredictedRigidbody>().onTriggerEnter += OnTrigger;
    }

    protected override void Destroyed()
    {
        GetComponent<PredictedRigidbody>().onCollisionEnter -= OnCollision;
        GetComponent<PredictedRigidbody>().onTriggerEnter -= OnTrigger;
    }


    private void OnTrigger(GameObject other)
    {
        if (other != null && other.TryGetComponent(out PlayerRigidbodyMovement playerRigidbodyMovement))
        {
            playerRigidbodyMovement.AddForce(Vector3.up * bounceAmount);
            
            // The force is applied during replays too; effects are skipped then so that ticks run
            // again do not spawn particles and sounds twice.
            if (predictionManager.isReplaying) return;
            // The particles appear one unit below the player and are destroyed after 2 seconds.
            ParticleSystem particles = UnityProxy.Instantiate(BounceParticles, playerRigidbodyMovement.transform.position - Vector3.up * 1, Quaternion.identity);
            UnityProxy.Destroy(particles.gameObject, 2);
            
            AudioManager.instance.Play("Item Thud", particles.transform);
            AudioManager.instance.Play("Jump", particles.transform);
        }
    }

    private void OnCollision(GameObject other, PhysicsCollision physicsEvent)
    {
        // Player objects are ignored here; they bounce only through the trigger path.
        if (other.TryGetComponent(out PlayerRigidbodyMovement playerRigidbodyMovement) == false)
        {
            if(other.TryGetComponent(out PredictedRigidbody predictedRigidbody))
            {
                predictedRigidbody.AddForce(Vector3.up * bounceAmount * 5, ForceMode.VelocityChange);
                
                if (predictionManager.isReplaying) return;
                
                // Effects are placed 0.2 units above the first contact point.
                ParticleSystem particles = UnityProxy.Instantiate(BounceParticles, physicsEvent.contacts[0].point + Vector3.up * 0.2f,  Quaternion.identity);
                UnityProxy.Destroy(particles.gameObject, 2);

                AudioManager.instance.Play("Item Thud", particles.transform);
                AudioManager.instance.Play("Jump", particles.transform);
            }
            return;
        }
    }
}
