/*
 * Stamina mushroom type whose eaten effect starts the owning player's mushroom
 * stamina-regeneration timer.
 */
using UnityEngine;

public class InteractableStaminaMushroom : InteractableMushroom
{
    public static readonly float Duration = 20f;
    public static readonly float RegenRate = 15f;


    public override void EatStatusEffect()
    {
        PlayerManager.players[owner.Value.id.value].Stamina.StartMushroomRegenTimer();
    }
}
