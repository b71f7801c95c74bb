/*
 * Drives a cosmetics wardrobe: interacting opens a customization canvas for the local player and
 * locks their input. Each Select method applies one cosmetic to the preview model, pushes it to
 * the local player's PlayerCosmetics when that player is registered, and disables the matching tab
 * button. Saved choices come from PlayerPrefs, falling back to the first entry of each
 * CosmeticsData list; they are applied when the owner's copy wakes and each time the wardrobe
 * opens. The Interactable on the same object supplies the Interaction event this class subscribes
 * to. Closing through ToggleOffWardrobe restores input, while pausing hides the canvas via
 * UpdateView.
 */
using PurrNet;
using PurrNet.Prediction;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Interactable))]
public class InteractableWardrobe : StatelessPredictedIdentity
{
    static readonly int IdleTrigger = Animator.StringToHash("Trigger Idle");

    [SerializeField] private Canvas customizationUI;
    [SerializeField] private CosmeticsData cosmeticsData;

    [SerializeField] private Transform colorTabGroup;
    [SerializeField] private Transform eyesTabGroup;
    [SerializeField] private Transform mouthTabGroup;
    [SerializeField] private Transform hatTabGroup;
    [SerializeField] private Transform torsoTabGroup;
    [SerializeField] private TabGroup tabGroup;
    [SerializeField] private TabButton defaultButton;

    [HideInInspector] public Interactable interactable;

    // Previews
    [SerializeField] SkinnedMeshRenderer previewBody;
    [SerializeField] SkinnedMeshRenderer previewEyes;
    [SerializeField] SkinnedMeshRenderer previewMouth;
    [SerializeField] Transform previewHatParent;
    /// <summary>
    /// Created lazily in SelectColor and shared with the colour and body calls in SelectBody.
    /// </summary>
    MaterialPropertyBlock propertyBlock;

    /// <summary>
    /// Rebinds the canvas to the main camera with plane distance 0.25 whenever view ownership
    /// changes, the same setup LateAwake does once.
    /// </summary>
    public override void OnViewOwnerChanged(PlayerID? oldOwner, PlayerID? newOwner)
    {
        if (MainCamera.instance != null)
        {
            customizationUI.worldCamera = MainCamera.instance.mainCamera;
            customizationUI.planeDistance = 0.25f;
        }
    }

    protected override void LateAwake()
    {
        if (MainCamera.instance != null)
        {
            customizationUI.worldCamera = MainCamera.instance.mainCamera;
            customizationUI.planeDistance = 0.25f;
        }

        interactable = GetComponent<Interactable>();
        // Removed in OnDestroy so the Interactable stops calling into this wardrobe after it is
        // destroyed.
        interactable.Interaction += Interact;

        if (isOwner)
        {
            string prefColor = PlayerPrefs.GetString("prefColor", cosmeticsData.colorData[0].id);
            string prefEyes = PlayerPrefs.GetString("prefEyes", cosmeticsData.eyesData[0].id);
            string prefHat = PlayerPrefs.GetString("prefHat", cosmeticsData.hatData[0].id);
            string prefBody = PlayerPrefs.GetString("prefBody", cosmeticsData.bodyData[0].id);
            string prefMouth = PlayerPrefs.GetString("prefMouth", cosmeticsData.mouthData[0].id);

            // Colour goes first because it creates propertyBlock, which SelectBody then passes to
            // the cosmetic helpers.
            SelectColor(prefColor);
            SelectEyes(prefEyes);
            SelectHat(prefHat);
            SelectBody(prefBody);
            SelectMouth(prefMouth);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (interactable) interactable.Interaction -= Interact;
    }

    protected override void Simulate(float delta)
    {
        // Set on every simulation tick rather than once, keeping the Interactable flagged while
        // this identity simulates.
        interactable.IsInteractable = true;
    }

    public void SelectHat(string id)
    {
        CosmeticsFunctions.UpdateHat(id, previewHatParent, cosmeticsData, true);

        // Reaches the player's cosmetics only when a local player exists and is registered in
        // PlayerManager; the preview above updates in every case.
        if (predictionManager.localPlayer != null &&
            PlayerManager.players.ContainsKey(predictionManager.localPlayer.Value.id.value))
            PlayerManager.players[predictionManager.localPlayer.Value.id.value].PlayerCosmetics.UpdateHat(id);

        // Disables the first child button whose name contains the id, then stops; this class never
        // sets a button back to interactable.
        for (int i = 0; i < hatTabGroup.childCount; i++)
        {
            if (hatTabGroup.GetChild(i).name.Contains(id) && hatTabGroup.GetChild(i).TryGetComponent(out Button b))
            {
                b.interactable = false;
                return;
            }
        }
    }

    public void SelectBody(string id)
    {
        CosmeticsFunctions.UpdateBody(id, previewBody, cosmeticsData, propertyBlock);

        if (predictionManager.localPlayer != null &&
            PlayerManager.players.ContainsKey(predictionManager.localPlayer.Value.id.value))
        {
            PlayerManager.players[predictionManager.localPlayer.Value.id.value].PlayerCosmetics.UpdateBody(id);
            // Reapplies the player's current colour to the preview body after the body change,
            // reading currentColorID from the player's cosmetic state.
            CosmeticsFunctions.UpdateColor(
                PlayerManager.players[predictionManager.localPlayer.Value.id.value].PlayerCosmetics.currentState
                    .currentColorID, previewBody,
                cosmeticsData, propertyBlock);
        }

        for (int i = 0; i < torsoTabGroup.childCount; i++)
        {
            if (torsoTabGroup.GetChild(i).name.Contains(id) && torsoTabGroup.GetChild(i).TryGetComponent(out Button b))
            {
                b.interactable = false;
                return;
            }
        }
    }

    public void SelectColor(string id)
    {
        if (propertyBlock == null) propertyBlock = new MaterialPropertyBlock();
        CosmeticsFunctions.UpdateColor(id, previewBody, cosmeticsData, propertyBlock);

        if (predictionManager.localPlayer != null &&
            PlayerManager.players.ContainsKey(predictionManager.localPlayer.Value.id.value))
            PlayerManager.players[predictionManager.localPlayer.Value.id.value].PlayerCosmetics.UpdateColor(id);

        for (int i = 0; i < colorTabGroup.childCount; i++)
        {
            if (colorTabGroup.GetChild(i).name.Contains(id) && colorTabGroup.GetChild(i).TryGetComponent(out Button b))
            {
                b.interactable = false;
                return;
            }
        }
    }

    public void SelectEyes(string id)
    {
        CosmeticsFunctions.UpdateEyes(id, previewEyes, cosmeticsData);

        if (predictionManager.localPlayer != null &&
            PlayerManager.players.ContainsKey(predictionManager.localPlayer.Value.id.value))
            PlayerManager.players[predictionManager.localPlayer.Value.id.value].PlayerCosmetics.UpdateEyes(id);

        for (int i = 0; i < eyesTabGroup.childCount; i++)
        {
            if (eyesTabGroup.GetChild(i).name.Contains(id) && eyesTabGroup.GetChild(i).TryGetComponent(out Button b))
            {
                b.interactable = false;
                return;
            }
        }
    }

    public void SelectMouth(string id)
    {
        // Passes null where the body and colour calls pass the shared property block.
        CosmeticsFunctions.UpdateMouth(id, previewMouth, cosmeticsData, null);

        if (predictionManager.localPlayer != null &&
            PlayerManager.players.ContainsKey(predictionManager.localPlayer.Value.id.value))
            PlayerManager.players[predictionManager.localPlayer.Value.id.value].PlayerCosmetics.UpdateMouth(id);

        for (int i = 0; i < mouthTabGroup.childCount; i++)
        {
            if (mouthTabGroup.GetChild(i).name.Contains(id) && mouthTabGroup.GetChild(i).TryGetComponent(out Button b))
            {
                b.interactable = false;
                return;
            }
        }
    }

    /// <summary>
    /// Hides the open canvas once the local player's Pause reports paused; it only hides the
    /// canvas, and ToggleOffWardrobe is the path that also re-enables input.
    /// </summary>
    protected override void UpdateView()
    {
        if (predictionManager.localPlayer == null) return;
        if (!PlayerManager.players.ContainsKey(predictionManager.localPlayer.Value.id.value)) return;
        if (PlayerManager.players[predictionManager.localPlayer.Value.id.value].Pause.Paused && customizationUI.gameObject.activeSelf)
            customizationUI.gameObject.SetActive(false);
    }

    /// <summary>
    /// The closing path re-enables the local player's input and then hides the canvas; it does
    /// nothing without a registered local player.
    /// </summary>
    public void ToggleOffWardrobe()
    {
        if (predictionManager.localPlayer == null) return;
        if (!PlayerManager.players.ContainsKey(predictionManager.localPlayer.Value.id.value)) return;
        PlayerManager.players[predictionManager.localPlayer.Value.id.value].InputManager.ToggleInput(true);
        customizationUI.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns unless the interacting ID is registered and equals the local player's ID, so only
    /// that player's screen opens the wardrobe.
    /// </summary>
    public void Interact(ulong interactingPlayer)
    {
        if (!PlayerManager.players.ContainsKey(interactingPlayer)) return;
        if (predictionManager.localPlayer == null) return;
        if (predictionManager.localPlayer.Value.id.value != interactingPlayer) return;

        PlayerManager.players[interactingPlayer].InputManager.ToggleInput(false);
        customizationUI.gameObject.SetActive(true);
        // Resets to the default tab each time the wardrobe opens.
        tabGroup.OnTabSelected(defaultButton);

        // Reapplies saved choices on each opening, using the same keys and defaults as LateAwake.
        string prefColor = PlayerPrefs.GetString("prefColor", cosmeticsData.colorData[0].id);
        string prefEyes = PlayerPrefs.GetString("prefEyes", cosmeticsData.eyesData[0].id);
        string prefHat = PlayerPrefs.GetString("prefHat", cosmeticsData.hatData[0].id);
        string prefBody = PlayerPrefs.GetString("prefBody", cosmeticsData.bodyData[0].id);
        string prefMouth = PlayerPrefs.GetString("prefMouth", cosmeticsData.mouthData[0].id);

        SelectColor(prefColor);
        SelectEyes(prefEyes);
        SelectHat(prefHat);
        SelectBody(prefBody);
        SelectMouth(prefMouth);
    }
}
