/*
 * Marks an object the player can interact with. It finds the mesh renderers to highlight, toggles
 * a shader flag on their materials, and forwards each interaction, with the interacting player's
 * ID, to subscribers of Interaction.
 */
using PurrNet.Prediction;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Interactable : StatelessPredictedIdentity
{
    static readonly int InteractableProp = Shader.PropertyToID("_Interactable");
    public UnityAction<ulong> Interaction;
    public bool IsInteractable = false;

    MeshRenderer[] meshRenderers;

    /// <summary>
    /// Renderers are chosen by priority: FlashMaterials' list, then the InteractableItem's visuals,
    /// then its own MeshRenderer, else direct children only; grandchildren are not searched.
    /// </summary>
    protected override void LateAwake()
    {
        if (TryGetComponent(out FlashMaterials flashMaterials))
        {
            meshRenderers = flashMaterials.meshRenderers;
            return;
        }
        else if (TryGetComponent(out InteractableItem interactableItem))
        {
            meshRenderers = new[] { interactableItem.actualVisuals.GetComponent<MeshRenderer>() };
            return;
        }
        else if (TryGetComponent(out MeshRenderer mr))
        {
            meshRenderers = new[] { mr };
            return;
        }
        else
        {
            List<MeshRenderer> foundRenderers = new();
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).TryGetComponent(out MeshRenderer childRenderer))
                    foundRenderers.Add(childRenderer);
            }
            meshRenderers = foundRenderers.ToArray();
        }
    }

    public void ToggleOutline(bool outlineState)
    {
        foreach (MeshRenderer mr in meshRenderers)
        {
            // Sets _Interactable to 1 or 0 on every material of every chosen renderer.
            var matArray = mr.materials;
            foreach (Material m in matArray)
                m.SetInt(InteractableProp, outlineState ? 1 : 0);
        }
    }

    public void Interact(ulong ownerID) => Interaction.Invoke(ownerID);
}
