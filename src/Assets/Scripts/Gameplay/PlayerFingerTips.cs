/*
 * Poses the player's fingers through one of two rigs, one for the owner view and one for
 * observers, but only while a caller keeps supplying targets. UpdateFingerTargets copies the world
 * position and rotation of the thumb, index, middle and pinky targets into the chosen rig and sets
 * its weight to full. Update lets that pose stand for one frame and turns both rigs off on the
 * first frame with no new call.
 */
using UnityEngine;
using UnityEngine.Animations.Rigging;

public class PlayerFingerTips : MonoBehaviour
{
    [SerializeField] private Rig ownerRig;
    [SerializeField] private Rig observerRig;
    
    [SerializeField] private FingerTargets ownerFingerTargets;
    [SerializeField] private FingerTargets observerFingerTargets;

    /// <summary>
    /// Set by each UpdateFingerTargets call and cleared by the next Update, so callers must call
    /// every frame to keep a rig active.
    /// </summary>
    private bool Updating;
    
    public void UpdateFingerTargets(FingerTargets fingerTargets, bool owner)
    {
        if (owner)
        {
            ownerRig.weight = 1f;
            
            ownerFingerTargets.thumb.position = fingerTargets.thumb.position;
            ownerFingerTargets.thumb.rotation = fingerTargets.thumb.rotation;
            ownerFingerTargets.index.position = fingerTargets.index.position;
            ownerFingerTargets.index.rotation = fingerTargets.index.rotation;
            ownerFingerTargets.middle.position = fingerTargets.middle.position;
            ownerFingerTargets.middle.rotation = fingerTargets.middle.rotation;
            ownerFingerTargets.pinky.position = fingerTargets.pinky.position;
            ownerFingerTargets.pinky.rotation = fingerTargets.pinky.rotation;
        }
        else
        {
            observerRig.weight = 1f;
            
            observerFingerTargets.thumb.position = fingerTargets.thumb.position;
            observerFingerTargets.thumb.rotation = fingerTargets.thumb.rotation;
            observerFingerTargets.index.position = fingerTargets.index.position;
            observerFingerTargets.index.rotation = fingerTargets.index.rotation;
            observerFingerTargets.middle.position = fingerTargets.middle.position;
            observerFingerTargets.middle.rotation = fingerTargets.middle.rotation;
            observerFingerTargets.pinky.position = fingerTargets.pinky.position;
            observerFingerTargets.pinky.rotation = fingerTargets.pinky.rotation;
        }
        
        Updating = true;
    }

    private void Update()
    {
        if (Updating)
        {
            Updating = false;
            return;
        }
        
        DisableRig();
    }

    private void DisableRig()
    {
        // Both rigs drop together, so neither affects the pose until targets arrive again.
        ownerRig.weight = 0f;
        observerRig.weight = 0f;
    }
}
