/*
 * Static helpers that apply a cosmetic by id. Each one scans the matching CosmeticsData array,
 * applies the first entry with an equal id and returns; an unknown id changes nothing. Body and
 * color work on the renderer's shared material array and pick slots whose material name contains
 * "Player" or "ReColor". UpdateBody overwrites the slots that UpdateColor fills, so applying body
 * after color discards the color material.
 */
using PurrNet;
using PurrNet.Voice.LipSync;
using UnityEngine;

public class CosmeticsFunctions : MonoBehaviour
{
    public static void UpdateHat(string id, Transform hatParent, CosmeticsData cosmeticsData, bool isPreview)
    {
        foreach (var hatCosmetics in cosmeticsData.hatData)
        {
            if (hatCosmetics.id != id) continue;
            // Every existing child is removed, so the parent holds only the new hat.
            for (int i = hatParent.childCount - 1; i >= 0; i--)
            {
                UnityProxy.Destroy(hatParent.GetChild(i).gameObject);
            }
            var hatPlayer = UnityProxy.Instantiate(hatCosmetics.hat, hatParent);
            hatPlayer.transform.localPosition = Vector3.zero;
            hatPlayer.transform.localRotation = Quaternion.identity;
            // The hat is snapped to the parent's origin with a fixed 0.01 local scale; the layer
            // below is set on the root object only, not on its children.
            hatPlayer.transform.localScale = Vector3.one * 0.01f;
            hatPlayer.gameObject.layer = isPreview ? LayerMask.NameToLayer("Render Texture") : LayerMask.NameToLayer("Player");
            return;
        }
    }
    
    public static void UpdateBody(string id, SkinnedMeshRenderer bodyRenderer, CosmeticsData cosmeticsData, MaterialPropertyBlock propertyBlock)
    {
        foreach (var bodyCosmetics in cosmeticsData.bodyData)
        {
            if (bodyCosmetics.id != id) continue;
            bodyRenderer.sharedMesh = bodyCosmetics.bodyMesh;
            // sharedMaterials returns a new array, so changes count only once it is assigned back
            // below.
            var materials = bodyRenderer.sharedMaterials;
            for (int i = 0; i < materials.Length; i++)
            {
                // A slot is replaced only if its material name contains "Player" or "ReColor"; for
                // example, in ["Player_Body", "Eyes"] only the first slot changes, and the recolor
                // flag decides which material goes in.
                if (!bodyRenderer.sharedMaterials[i].name.Contains("Player") && 
                    !bodyRenderer.sharedMaterials[i].name.Contains("ReColor"))
                    continue;
                materials[i] = bodyCosmetics.recolor ? cosmeticsData.recolorMaterial: cosmeticsData.defaultPlayerMaterial;
            }
            bodyRenderer.sharedMaterials = materials;
            return;
        }
    }
    
    public static void UpdateColor(string id, SkinnedMeshRenderer bodyRenderer, CosmeticsData cosmeticsData, MaterialPropertyBlock propertyBlock)
    {
        foreach (var colorCosmetics in cosmeticsData.colorData)
        {
            if (colorCosmetics.id != id) continue;
            var materials = bodyRenderer.sharedMaterials;
            for (int i = 0; i < materials.Length; i++)
            {
                // "Player" slots get the color's own material, while "ReColor" slots keep their
                // material and get overrideColor through the property block, so the shared
                // material is left as it was.
                if (materials[i].name.Contains("Player"))
                {
                    materials[i] = colorCosmetics.material;
                }
                else if (materials[i].name.Contains("ReColor"))
                {
                    // The block passed in is first filled from the renderer, so other per-renderer
                    // overrides already set stay in place.
                    bodyRenderer.GetPropertyBlock(propertyBlock);
                    propertyBlock.SetColor("_ReColor", colorCosmetics.overrideColor);
                    bodyRenderer.SetPropertyBlock(propertyBlock);
                }
            }
            bodyRenderer.sharedMaterials = materials;
            return;
        }
    }
   
    
    public static void UpdateEyes(string id, SkinnedMeshRenderer eyesRenderer, CosmeticsData cosmeticsData)
    {
        foreach (var eyesCosmetics in cosmeticsData.eyesData)
        {
            if (eyesCosmetics.id != id)  continue;
            // Assigning .material gives this renderer its own copy of the material.
            eyesRenderer.material = eyesCosmetics.eyes;
            return;
        }
    }
    
    public static void UpdateMouth(string id, SkinnedMeshRenderer mouthRenderer, CosmeticsData cosmeticsData, PurrLipSyncSprite purrLipSyncSprite = null)
    {
        foreach (var mouthCosmetics in cosmeticsData.mouthData)
        {
            if (mouthCosmetics.id != id) continue;
            mouthRenderer.material = mouthCosmetics.mouth;
            // The lip-sync preset is swapped only when a component is passed in.
            if (purrLipSyncSprite != null)
                purrLipSyncSprite._materialPreset = mouthCosmetics.mouthPreset;
            return;
        }
    }
}
