/*
 * Cosmetic choices for color, eyes, mouth, hat and body travel as string IDs through predicted
 * input and state. When this object is the owner, Initialize loads the saved IDs from PlayerPrefs,
 * applies them at once and keeps them in the temp fields. UpdateInput sends those temp IDs every
 * tick. Simulate copies any changed ID into state and saves it for the owner, and UpdateView
 * applies each ID that differs from the last one it applied. The public UpdateX methods only
 * change a temp field, so a new choice shows up after the next input, simulate and view pass.
 */
using PurrNet;
using PurrNet.Prediction;
using PurrNet.Voice.LipSync;
using UnityEngine;

/// <summary>
/// This scripts controls cosmetics
///
/// This script setups hats, colors, body models, etc.
/// Each cosmetic has its own advanced setup functions.
///
/// Colors and hats synchronize across network.
/// </summary>
public class PlayerCosmetics : PredictedIdentity<PlayerCosmetics.Input, PlayerCosmetics.State>
{
    /// <summary>
    /// Lookup tables for every cosmetic kind; the first entry of each list supplies the default ID
    /// when no preference is saved, so each list needs at least one entry on the owner.
    /// </summary>
    [SerializeField] private CosmeticsData cosmeticsData;

    [SerializeField] private SkinnedMeshRenderer ownerArms;
    [SerializeField] private SkinnedMeshRenderer observerBody;

    [SerializeField] private SkinnedMeshRenderer observerEyes;

    [SerializeField] private SkinnedMeshRenderer observerMouth;
    [SerializeField] private PurrLipSyncSprite purrLipSyncSprite;

    [SerializeField] public Transform observerHatParent;

    /// <summary>
    /// Pending selections, filled by Initialize (owner only) and the UpdateX methods and read by
    /// UpdateInput on every input tick.
    /// </summary>
    private string tempColorID;
    private string tempEyesID;
    private string tempMouthID;
    private string tempHatID;
    private string tempBodyID;
    /// <summary>
    /// Shared by the color and body updates; a new block is made on each Initialize.
    /// </summary>
    private MaterialPropertyBlock propertyBlock;

    
    /// <summary>
    /// IDs last applied to the renderers by UpdateView; they start null, so the first view state
    /// with any ID applies it.
    /// </summary>
    public string localColorID;
    public string localEyesID;
    public string localMouthID;
    public string localHatID;
    public string localBodyID;

    protected override void LateAwake()
    {
        Initialize();
    }

    /// <summary>
    /// Re-running Initialize lets a client that gains ownership load and apply its own saved
    /// preferences.
    /// </summary>
    public override void OnViewOwnerChanged(PlayerID? oldOwner, PlayerID? newOwner)
    {
        Initialize();
    }

    public void Initialize()
    {
        propertyBlock = new MaterialPropertyBlock();
            
        // Only the owner reads preferences; every other copy gets its look from the synced state
        // through UpdateView.
        if (isOwner)
        {
            // Get setting from player prefs
            tempColorID = PlayerPrefs.GetString("prefColor", cosmeticsData.colorData[0].id);
            tempEyesID = PlayerPrefs.GetString("prefEyes", cosmeticsData.eyesData[0].id);
            tempHatID = PlayerPrefs.GetString("prefHat", cosmeticsData.hatData[0].id);
            tempBodyID = PlayerPrefs.GetString("prefBody", cosmeticsData.bodyData[0].id);
            tempMouthID = PlayerPrefs.GetString("prefMouth", cosmeticsData.mouthData[0].id);

            // Update cosmetics
            CosmeticsFunctions.UpdateColor(tempColorID, observerBody, cosmeticsData, propertyBlock);
            // Applied directly without touching the local IDs, so UpdateView still sees a
            // difference and applies the same IDs again once they reach the state.
            CosmeticsFunctions.UpdateColor(tempColorID, ownerArms, cosmeticsData, propertyBlock);
            CosmeticsFunctions.UpdateEyes(tempEyesID, observerEyes, cosmeticsData);
            CosmeticsFunctions.UpdateMouth(tempMouthID, observerMouth, cosmeticsData, purrLipSyncSprite);
            CosmeticsFunctions.UpdateHat(tempHatID, observerHatParent, cosmeticsData, false);
            CosmeticsFunctions.UpdateBody(tempBodyID, observerBody, cosmeticsData, propertyBlock);
        }
    }

    /// <summary>
    /// Each cosmetic is reapplied only when its state ID differs from the matching local ID, so
    /// unchanged choices cost nothing per frame.
    /// </summary>
    protected override void UpdateView(State viewState, State? verified)
    {
        if (localColorID != viewState.currentColorID)
        {
            CosmeticsFunctions.UpdateColor(viewState.currentColorID, observerBody, cosmeticsData, propertyBlock);
            CosmeticsFunctions.UpdateColor(viewState.currentColorID, ownerArms, cosmeticsData, propertyBlock);
            localColorID = viewState.currentColorID;
        }

        if (localEyesID != viewState.currentEyesID)
        {
            CosmeticsFunctions.UpdateEyes(viewState.currentEyesID, observerEyes, cosmeticsData);
            localEyesID = viewState.currentEyesID;
        }
        
        if (localMouthID != viewState.currentMouthID)
        {
            CosmeticsFunctions.UpdateMouth(viewState.currentMouthID, observerMouth, cosmeticsData, purrLipSyncSprite);
            localMouthID = viewState.currentMouthID;
        }

        if (localHatID != viewState.currentHatID)
        {
            CosmeticsFunctions.UpdateHat(viewState.currentHatID, observerHatParent, cosmeticsData, false);
            localHatID = viewState.currentHatID;
        }
            
        // After a body change the current color is set again on both renderers, after UpdateBody,
        // even when the color ID itself did not change.
        if (localBodyID != viewState.currentBodyID)
        {
            CosmeticsFunctions.UpdateBody(viewState.currentBodyID, observerBody, cosmeticsData, propertyBlock);
            CosmeticsFunctions.UpdateColor(viewState.currentColorID, observerBody, cosmeticsData, propertyBlock);
            CosmeticsFunctions.UpdateColor(viewState.currentColorID, ownerArms, cosmeticsData, propertyBlock);
            localBodyID = viewState.currentBodyID;
        }
    }

    /// <summary>
    /// A null ID means no request, and an ID equal to the state leaves it alone and skips the save.
    /// Because UpdateInput repeats the same IDs every tick, state and PlayerPrefs change only on
    /// the tick a new ID first arrives: with hat state "A" and temp hat "A" nothing happens; after
    /// UpdateHat("B") the next tick sets currentHatID to "B" and writes "prefHat" once.
    /// </summary>
    protected override void Simulate(Input input, ref State state, float delta)
    {
        if(input.newColorID != null)
        {
            if(input.newColorID != state.currentColorID)
            {
                state.currentColorID = input.newColorID;
                if(isOwner)
                {
                    PlayerPrefs.SetString("prefColor", state.currentColorID);
                    PlayerPrefs.Save();  // Save to disk
                }
                
                input.newColorID = null; 
            }
        }

        if(input.newEyesID != null)
        {
            if(input.newEyesID != state.currentEyesID)
            {
                state.currentEyesID = input.newEyesID;
                if(isOwner)
                {
                    PlayerPrefs.SetString("prefEyes", state.currentEyesID);
                    PlayerPrefs.Save();  // Save to disk
                }
                    
                input.newEyesID = null;
            }
        }
        
        if(input.newMouthID != null)
        {
            if(input.newMouthID != state.currentMouthID)
            {
                state.currentMouthID = input.newMouthID;
                if(isOwner)
                {
                    PlayerPrefs.SetString("prefMouth", state.currentMouthID);
                    PlayerPrefs.Save();  // Save to disk
                }
                    
                input.newMouthID = null;
            }
        }

        if(input.newHatID != null)
        {
            if(input.newHatID != state.currentHatID)
            {
                state.currentHatID = input.newHatID;
                if(isOwner)
                {
                    PlayerPrefs.SetString("prefHat", state.currentHatID);
                    PlayerPrefs.Save();  // Save to disk
                }
                    
                input.newHatID = null;
            }
        }

        if(input.newBodyID != null)
        {
            if(input.newBodyID != state.currentBodyID)
            {
                state.currentBodyID = input.newBodyID;
                if(isOwner)
                {
                    PlayerPrefs.SetString("prefBody", state.currentBodyID);
                    PlayerPrefs.Save();  // Save to disk
                }
                    
                input.newBodyID = null;
            }
        }
    }

    /// <summary>
    /// These setters only record the choice; it reaches the state and the renderers through
    /// UpdateInput, Simulate and UpdateView.
    /// </summary>
    public void UpdateColor(string id)
    {
        tempColorID = id;
    }

    public void UpdateEyes(string id)
    {
        tempEyesID = id;
    }
    
    public void UpdateMouth(string id)
    {
        tempMouthID = id;
    }

    public void UpdateHat(string id)
    {
        tempHatID = id;
    }

    public void UpdateBody(string id)
    {
        tempBodyID = id;
    }

    /// <summary>
    /// All five pending IDs are copied each call, so every input carries the full selection, not
    /// only what changed.
    /// </summary>
    protected override void UpdateInput(ref Input input)
    {
        input.newColorID = tempColorID;
        input.newEyesID = tempEyesID;
        input.newHatID = tempHatID;
        input.newBodyID = tempBodyID;
        input.newMouthID = tempMouthID;
    }

    /// <summary>
    /// Add, Negate and Scale return their first argument unchanged, so IDs are never blended;
    /// PurrEquals matches only when all five strings are equal.
    /// </summary>
    public struct Input : IPredictedData<Input>
    {
        public string newColorID;
        public string newEyesID;
        public string newMouthID;
        public string newHatID;
        public string newBodyID;

        public void Dispose() { }

        public Input Add(Input a, Input b)
        {
            return a;
        }

        public Input Negate(Input a)
        {
            return a;
        }

        public Input Scale(Input a, float b)
        {
            return a;
        }

        public bool PurrEquals(Input other)
        {
            if(other.newColorID != newColorID)
                return false;
                
            if(other.newEyesID != newEyesID)
                return false;
                
            if(other.newMouthID != newMouthID)
                return false;
                
            if(other.newHatID != newHatID)
                return false;
                
            if(other.newBodyID != newBodyID)
                return false;
                
            return true;
        }
    }

    /// <summary>
    /// Same pattern as Input: no blending, and equality needs all five current IDs to match.
    /// </summary>
    public struct State : IPredictedData<State>
    {
        public string currentColorID;
        public string currentEyesID;
        public string currentMouthID;
        public string currentHatID;
        public string currentBodyID;

        public void Dispose() { }

        public State Add(State a, State b)
        {
            return a;
        }

        public State Negate(State a)
        {
            return a;
        }

        public State Scale(State a, float b)
        {
            return a;
        }

        public bool PurrEquals(State other)
        {
            if(other.currentColorID != currentColorID)
                return false;
                
            if(other.currentEyesID != currentEyesID)
                return false;
                
            if(other.currentMouthID != currentMouthID)
                return false;
                
            if(other.currentHatID != currentHatID)
                return false;
                
            if(other.currentBodyID != currentBodyID)
                return false;
                
            return true;
        }
    }
}
