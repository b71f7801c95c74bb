/*
 * Flashes a set of mesh and skinned renderers by setting the _Flash or _BadFlash shader integer
 * through one MaterialPropertyBlock. StartFlash starts a coroutine that waits for the end of the
 * frame, turns the flag on for 0.2 seconds and then off. Update and OnDestroy clear both flags
 * when no coroutine is stored but the flash is still marked as on.
 */
using System.Collections;
using UnityEngine;

public class FlashMaterials : MonoBehaviour
{
    [SerializeField] public MeshRenderer[] meshRenderers;
    [SerializeField] public SkinnedMeshRenderer[] skinnedMeshRenderers;
    
    private bool flashing;
    private Coroutine activeCoroutine;
    private MaterialPropertyBlock propertyBlock;
    
    /// <summary>
    /// Property ids are looked up once and shared by all instances.
    /// </summary>
    private static readonly int FlashProp = Shader.PropertyToID("_Flash");
    private static readonly int BadFlashProp = Shader.PropertyToID("_BadFlash");
    
    private void Awake()
    {
        propertyBlock = new MaterialPropertyBlock();
    }

    private void OnDestroy()
    {
        ToggleFlash(false, false);
    }

    private void Update()
    {
        if (activeCoroutine == null && flashing)
        {
            ToggleFlash(false, false);
        }
    }

    public void StartFlash(bool badFlash = false)
    {
        // A new call cancels the flash in progress and starts timing again, so repeated hits keep
        // the flash on for 0.2 seconds after the latest one.
        if (activeCoroutine != null)
        {
            StopCoroutine(activeCoroutine);
        }
        activeCoroutine = StartCoroutine(Flash(badFlash));
    }
    
    private IEnumerator Flash(bool badFlash)
    {
        yield return new WaitForEndOfFrame();
        ToggleFlash(true, badFlash);
        yield return new WaitForSeconds(0.2f);
        ToggleFlash(false, badFlash);
    }

    /// <summary>
    /// Both flags are written each time: at most one is 1, and turning off clears both.
    /// </summary>
    private void ToggleFlash(bool flash, bool badFlash)
    {
        flashing = flash;

        for (int i = 0; i < meshRenderers.Length; i++)
        {
            MeshRenderer meshRenderer = meshRenderers[i];
            // Destroyed or unset renderers are skipped.
            if (meshRenderer)
            {
                // The renderer's current block is read first so other per-renderer properties are
                // kept.
                meshRenderer.GetPropertyBlock(propertyBlock);
                propertyBlock.SetInt(FlashProp, (flash && !badFlash) ? 1 : 0);
                propertyBlock.SetInt(BadFlashProp, (flash && badFlash) ? 1 : 0);
                meshRenderer.SetPropertyBlock(propertyBlock);
            }
        }

        for (int i = 0; i < skinnedMeshRenderers.Length; i++)
        {
            SkinnedMeshRenderer skinnedMeshRenderer = skinnedMeshRenderers[i];
            if (skinnedMeshRenderer)
            {
                skinnedMeshRenderer.GetPropertyBlock(propertyBlock);
                propertyBlock.SetInt(FlashProp, (flash && !badFlash) ? 1 : 0);
                propertyBlock.SetInt(BadFlashProp, (flash && badFlash) ? 1 : 0);
                skinnedMeshRenderer.SetPropertyBlock(propertyBlock);
            }
        }
    }
}
