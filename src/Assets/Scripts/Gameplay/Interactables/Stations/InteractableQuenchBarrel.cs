/*
 * A quench barrel that accepts a hot sword, cools it, and grades the result from how hot the sword
 * was. While the local or spectated player holds a sword that can be quenched, a meter shows its
 * temperature as a number, a colour and a needle position. The meter is also scaled by the
 * camera's distance to it. When the base processor finishes, the item is taken out of the barrel.
 * Its heat is read before Quench runs, and the quench stats are updated from that reading. The
 * sword's latest owner is then shown a grade popup, and the barrel slot is cleared.
 */
using PurrNet;
using PurrNet.Prediction;
using UnityEngine;
using TMPro;

public class InteractableQuenchBarrel : InteractableProcessor
{
    [SerializeField] ParticleSystem quenchParticles;

    [SerializeField] GameObject quenchMeter;
    [SerializeField] GameObject quenchNeedle;
    [SerializeField] TMP_Text heatText;

    public override bool LocalPlayerCanInteract(ulong localPlayer)
    {
        if (PlayerManager.players.ContainsKey(localPlayer))
        {
            var player = PlayerManager.players[localPlayer];
            if (player.InteractManager.currentState.heldItem.HasValue)
            {
                var heldItem = player.InteractManager.currentState.heldItem.Value.GetIdentity<InteractableItem>(predictionManager);

                // Only items that track heat qualify, and heat.CanQuench decides whether this
                // sword is ready.
                if (heldItem.TryGetComponent(out SwordHeat heat))
                {
                    return interactable.IsInteractable && ItemFunctions.ItemIsAcceptable(heldItem, requiredItemIDs) && heat.CanQuench();
                }
            }
        }

        return false;
    }

    protected override void LateUpdateView(State viewState, State? verified)
    {
        // The meter shows when either the local player or the player being spectated could quench
        // right now.
        quenchMeter.SetActive(
            localPlayer.HasValue && LocalPlayerCanInteract(localPlayer.Value.id.value) ||
            SpectatingManager.Instance != null && LocalPlayerCanInteract(SpectatingManager.Instance.spectatingPlayer));

        // The local player takes priority; the spectated player's readout is used only when there
        // is no local player who can interact.
        if (localPlayer.HasValue && LocalPlayerCanInteract(localPlayer.Value.id.value) && PlayerManager.players.ContainsKey(localPlayer.Value.id.value))
        {
            var player = PlayerManager.players[localPlayer.Value.id.value];

            if (player.InteractManager.currentState.heldItem.HasValue && player.InteractManager.currentState.heldItem.Value.GetIdentity<InteractableItem>(predictionManager).TryGetComponent(out InteractableSword sword))
            {
                // Heat is treated as a fraction scaled by 1200 for display; for example, GetHeat
                // 0.7 gives (int)840, shown as "840°C".
                heatText.text = ((int)(sword.swordHeat.GetHeat() * 1200)).ToString() + "°C";
                heatText.color = sword.swordStats.GetQuenchQualityColor(sword.swordHeat.GetHeat());

                // Lerp maps heat 0..1 to -1..1, and scaling by 1.1 spans x from -1.1 to 1.1; for
                // example, heat 0.5 puts the needle at x 0.
                quenchNeedle.transform.localPosition = new Vector3(1.1f * Mathf.Lerp(-1, 1, sword.swordHeat.GetHeat()), -0.13f, 0);
            }
        }   
        else if(SpectatingManager.Instance != null)
        {
            if(LocalPlayerCanInteract(SpectatingManager.Instance.spectatingPlayer) && PlayerManager.players.ContainsKey(SpectatingManager.Instance.spectatingPlayer))
            {
                var player = PlayerManager.players[SpectatingManager.Instance.spectatingPlayer];

                if (player.InteractManager.currentState.heldItem.HasValue)
                {
                    if(player.InteractManager.currentState.heldItem.Value.GetIdentity<InteractableItem>(predictionManager).TryGetComponent(out InteractableSword sword))
                    {
                        heatText.text = ((int)(sword.swordHeat.GetHeat() * 1200)).ToString() + "°C";
                        heatText.color = sword.swordStats.GetQuenchQualityColor(sword.swordHeat.GetHeat());

                        quenchNeedle.transform.localPosition = new Vector3(1.1f * Mathf.Lerp(-1, 1, sword.swordHeat.GetHeat()), -0.13f, 0);
                    }
                }
            }
        }

        // Past 15 units from the main camera the meter shrinks toward zero. The scale eases at 5 ×
        // deltaTime per frame instead of snapping.
        var targetScale = Vector3.Distance(Camera.main.transform.position, quenchMeter.transform.position) <= 15f ? Vector3.one * 0.022f : Vector3.zero;

        quenchMeter.transform.localScale = Vector3.Lerp(quenchMeter.transform.localScale, targetScale,  5 * Time.deltaTime);
    }

    public override void OnItemProcessed()
    {
        base.OnItemProcessed();

        if(currentState.heldItemID.HasValue)
        {
            var sword = currentState.heldItemID.Value.GetIdentity<InteractableItem>(predictionManager).GetComponent<InteractableSword>();
            sword.interactableItem.Drop();
            // Both readings are taken before Quench is called, so the stats and the popup reflect
            // the sword as it entered the water.
            var heatPercentage = sword.swordHeat.GetQuenchHeatPercentage();
            var heat = sword.swordHeat.GetHeat() * 1200;
            sword.swordHeat.Quench();

            sword.swordStats.UpdateQuenchStats(heatPercentage);

            if(sword.currentState.latestOwner.HasValue && PlayerManager.players.ContainsKey(sword.currentState.latestOwner.Value))
            {
                var latestOwner = PlayerManager.players[sword.currentState.latestOwner.Value];

                // Only the owning client of the latest owner shows the popup, and only when
                // animation is allowed.
                if (latestOwner.isOwner && this.CanAnimate())
                {
                    // The grades use the same 1200 scale as the meter. Above 920 is too hot and
                    // below 730 too cold; 790 to 860 inclusive is perfect, and everything else is
                    // good. For example, heat 0.7 gives 840, which is Perfect, and 0.75 gives 900,
                    // which is Good.
                    if (heat > 920)
                        latestOwner.hudPopUpManager.StartPopUp("Too Hot!", true);
                    else if (heat < 730)
                        latestOwner.hudPopUpManager.StartPopUp("Too Cold!", true);
                    else if (heat <= 860 && heat >= 790)
                        latestOwner.hudPopUpManager.StartPopUp("Perfect!",  false);
                    else latestOwner.hudPopUpManager.StartPopUp("Good!", false);
                }
            }
        }

        // The slot is cleared even when no item was held, so the barrel is always left empty after
        // processing.
        currentState.heldItemID = null;
    }

    public override Vector3 GetItemSlotPosition(InteractableItem heldItem)
    {
        var itemSlot = GetComponent<InteractableStationReferences>().ItemSlot;
        var itemBounds = heldItem.GetComponent<MeshCollider>().bounds;
        float longestSide = Mathf.Max(Mathf.Max(itemBounds.size.x, itemBounds.size.y), itemBounds.size.z);
        // The item hovers above the barrel's origin by its longest full bounds size plus 0.1. It
        // keeps the slot's x and z.
        return new Vector3(itemSlot.position.x, transform.position.y + longestSide + 0.1f, itemSlot.position.z);
    }

    public override void InteractEffects()
    {
        quenchParticles.Play();
        AudioManager.instance.Play("Quench", transform);
    }
}
