/*
 * When eaten, finds the owning player's visuals by the owner id and starts their occlusion
 * visibility timer.
 */
using PurrNet.Prediction;
using UnityEngine;



public class InteractableVisionMushroom : InteractableMushroom
{
    public static readonly float Duration = 35;
    public override void EatStatusEffect()
    {
        PlayerVisuals visuals = PlayerManager.players[owner.Value.id.value].Visuals;
        visuals.StartOcclusionVisibilityTimer();
    }
}
