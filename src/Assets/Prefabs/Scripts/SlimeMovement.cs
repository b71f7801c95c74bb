/*
 * Makes a slime hop toward the nearest living player within its detection radius, using
 * client-side prediction. Each Simulate tick counts down a jump timer stored in the predicted
 * State, slowed by any slime or freeze effect on the enemy. When the timer runs out it is reset,
 * and the slime looks for a target. If one is found, the rigidbody turns to face it horizontally
 * and gets an instant velocity change forward and upward. LateAwake must cache the rigidbody and
 * health components before Simulate runs.
 */
using PurrNet.Prediction;
using UnityEngine;

public class SlimeMovement : PredictedIdentity<SlimeMovement.Input, SlimeMovement.State>
{
    [SerializeField] private float playerDetectRadius = 15f;
    [SerializeField] private float jumpCooldown = 1.5f;
    [SerializeField] private float jumpForwardForce = 4f;
    [SerializeField] private float jumpUpForce = 5f;

    private PredictedRigidbody predictedRigidbody;
    private EnemyHealth enemyHealth;

    // The slime moves on its own, it has no player input
    public struct Input : IPredictedData
    {
        public void Dispose() { }
    }

    public struct State : IPredictedData<State>
    {
        public float jumpTimer;

        public void Dispose() { }
    }

    protected override void LateAwake()
    {
        predictedRigidbody = GetComponent<PredictedRigidbody>();
        enemyHealth = GetComponent<EnemyHealth>();
    }

    protected override void Simulate(Input input, ref State state, float delta)
    {
        var speedMultiplier = GetSpeedMultiplier();

        // Time is scaled by the multiplier, so a slowed slime waits longer between jumps: at 0.5 a
        // 1.5 s cooldown lasts 3 s.
        state.jumpTimer -= delta * speedMultiplier;
        if (state.jumpTimer > 0)
            return;

        // The reset happens before the target check, so a slime with no target searches again only
        // once per cooldown.
        state.jumpTimer = jumpCooldown;

        if (!TryGetClosestPlayer(out var targetPosition))
            return;

        // Flattening drops height differences; a target straight above or below gives a zero
        // vector, which the next check keeps out of LookRotation.
        var direction = Vector3.ProjectOnPlane(targetPosition - predictedRigidbody.position, Vector3.up).normalized;
        if (direction != Vector3.zero)
            predictedRigidbody.rotation = Quaternion.LookRotation(direction);

        // VelocityChange ignores mass, and the multiplier also shrinks the jump itself.
        predictedRigidbody.AddForce((direction * jumpForwardForce + Vector3.up * jumpUpForce) * speedMultiplier, ForceMode.VelocityChange);
    }

    private float GetSpeedMultiplier()
    {
        var multiplier = 1f;

        if (enemyHealth.slimeTimer.isTimerRunning)
            multiplier *= Mathf.Lerp(1f, interactableSlimeBall.SpeedMultiplier, enemyHealth.slimeTimer.remaining / interactableSlimeBall.Duration);

        if (enemyHealth.freezeTimer.isTimerRunning)
            multiplier *= Mathf.Lerp(1f, SwordEnchantments.FreezeMultiplier, enemyHealth.freezeTimer.remaining / SwordEnchantments.FreezeDuration);

        return multiplier;
    }

    private bool TryGetClosestPlayer(out Vector3 position)
    {
        position = Vector3.zero;
        // Starting at the radius caps detection range. A player exactly at the radius still
        // counts, since only a greater distance is skipped.
        var closestDistance = playerDetectRadius;
        var found = false;

        foreach (var player in PlayerManager.players.Values)
        {
            // Skips destroyed entries and players with no health left.
            if (!player || player.PlayerHealth.currentState.currentHealth <= 0)
                continue;

            var playerPosition = player.RigidbodyMovement.playerRigidbody.position;
            var distance = Vector3.Distance(predictedRigidbody.position, playerPosition);
            if (distance > closestDistance)
                continue;

            closestDistance = distance;
            position = playerPosition;
            found = true;
        }

        return found;
    }
}
