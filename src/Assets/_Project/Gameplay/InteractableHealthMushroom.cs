/*
 * Health mushroom type whose eaten effect starts the owning player's mushroom health-regeneration
 * timer.
 */
using UnityEngine;

public class InteractableHealthMushroom : InteractableMushroom
{
    public static readonly float Duration = 8f;
    public static readonly float RegenRate = 8f;

    public override void EatStatusEffect()
    {
        PlayerManager.players[owner.Value.id.value].PlayerHealth.StartMushroomRegenTimer();
    }
}
