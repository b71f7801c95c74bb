/*
 * Receives animation events for footsteps. Each event plays a named sound on this transform and
 * spawns the footstep particle prefab 0.1 units below the matching foot, but only when the player
 * is grounded and moving faster than 2 units per second. Each spawned particle object is destroyed
 * after 2 seconds. The crouch variants differ only in the sound name.
 */
using UnityEngine;

public class AnimationEvents : MonoBehaviour
{
    [SerializeField] private PlayerGroundedCheck playerGroundedCheck;
    [SerializeField] private Rigidbody playerRigidbody;
    [SerializeField] Transform rightFoot;
    [SerializeField] Transform leftFoot;
    [SerializeField] ParticleSystem footStepParticles;

    public void RightFootstepEvent()
    {
        if (playerGroundedCheck.IsGrounded())
        {
            // Speed is the magnitude of the full velocity vector, so vertical motion counts toward
            // the 2-unit threshold.
            if (playerRigidbody.linearVelocity.magnitude > 2f)
            {
                AudioManager.instance.Play("Footstep", transform);
                // Spawns and schedules destruction in one call; the delay of 2 is in seconds.
                PurrNet.UnityProxy.Destroy(PurrNet.UnityProxy.Instantiate(footStepParticles, rightFoot.position + Vector3.down * 0.1f, Quaternion.identity).gameObject, 2);
            }
        }
    }

    public void LeftFootstepEvent()
    {
        if (playerGroundedCheck.IsGrounded())
        {
            if (playerRigidbody.linearVelocity.magnitude > 2f)
            {
                AudioManager.instance.Play("Footstep", transform);
                PurrNet.UnityProxy.Destroy(PurrNet.UnityProxy.Instantiate(footStepParticles, leftFoot.position + Vector3.down * 0.1f, Quaternion.identity).gameObject, 2);
            }
        }
    }

    public void RightCrouchFootstepEvent()
    {
        if (playerGroundedCheck.IsGrounded())
        {
            if (playerRigidbody.linearVelocity.magnitude > 2f)
            {
                // Same as RightFootstepEvent, except it plays the crouch sound.
                AudioManager.instance.Play("Crouch Footstep", transform);
                PurrNet.UnityProxy.Destroy(PurrNet.UnityProxy.Instantiate(footStepParticles, rightFoot.position + Vector3.down * 0.1f, Quaternion.identity).gameObject, 2);
            }
        }
    }

    public void LeftCrouchFootstepEvent()
    {
        if (playerGroundedCheck.IsGrounded())
        {
            if (playerRigidbody.linearVelocity.magnitude > 2f)
            {
                AudioManager.instance.Play("Crouch Footstep", transform);
                PurrNet.UnityProxy.Destroy(PurrNet.UnityProxy.Instantiate(footStepParticles, leftFoot.position + Vector3.down * 0.1f, Quaternion.identity).gameObject, 2);
            }
        }
    }
}
