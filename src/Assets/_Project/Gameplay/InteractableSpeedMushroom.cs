/*
 * Speed mushroom type whose eaten effect starts the owning player's mushroom speed timer on its
 * rigidbody movement.
 */
using UnityEngine;

public class InteractableSpeedMushroom : InteractableMushroom
{
    public static readonly float Duration = 20f;
    public static readonly float SpeedBoost = 1.65f;
    public static readonly float JumpBoost = 1.65f;

    public override void EatStatusEffect()
    {
        PlayerManager.players[owner.Value.id.value].RigidbodyMovement.StartMushroomSpeedTimer();
    }
}
