/*
 * Shows a step-by-step smithing tutorial panel to the owning player and records when it is
 * finished. Each UpdateView pass shows the first unfinished step (ore, smelter, anvil, quench,
 * sharpen, handle, final). It tests only that step's condition, against the held item, the hammer
 * and whetstone counters, or the predicted flags set by RegisterQuench and RegisterHandle. Step
 * progress lives in local bools, not in the predicted State. After the final step has shown for
 * five seconds, a coroutine marks completion, saves it to PlayerPrefs and unlocks a Steam
 * achievement. ResetTutorial needs playerManager, which Initialize or UpdateView sets.
 */
using PurrNet;
using PurrNet.Prediction;
using PurrNet.Transports;
using Steamworks;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayerTutorialManager : PredictedIdentity<PlayerTutorialManager.State>
{
    /// <summary>
    /// The same string is both the PlayerPrefs key (1 means done) and the Steam achievement ID.
    /// </summary>
    private static readonly string tutorialCompletedAchievement = "FIRST_WEAPON";
    /// <summary>
    /// Multiplied by Time.deltaTime to give the Lerp factor for the panel scale; at 60 fps that is
    /// about 0.133, so each frame closes about 13% of the gap to the target.
    /// </summary>
    private static readonly float lerpSpeed = 8;

    [SerializeField] private GameObject tutorialGameObject;
    [SerializeField] private TMP_Text tutorialTitle;
    [SerializeField] private TMP_Text tutorialDescription;
    [SerializeField] private Image tutorialIcon;

    [Space]

    [SerializeField] private TutorialElement oreTutorial;
    [SerializeField] private TutorialElement smelterTutorial;
    [SerializeField] private TutorialElement anvilTutorial;
    [SerializeField] private TutorialElement quenchTutorial;
    [SerializeField] private TutorialElement sharpenTutorial;
    [SerializeField] private TutorialElement handleTutorial;
    [SerializeField] private TutorialElement finalTutorial;

    [Serializable] public struct TutorialElement
    {
        public string title;
        public string description;
        public Sprite icon;
    }

    private PlayerManager playerManager;

    private Coroutine finalTutorialCoroutine;

    /// <summary>
    /// These step flags are local and not part of State. Each is set once UpdateView sees its
    /// step's condition met.
    /// </summary>
    private bool oreCompleted;
    private bool smelterCompleted;
    private bool anvilCompleted;
    private bool quenchCompleted;
    private bool sharpeningCompleted;
    private bool handleCompleted;

    /// <summary>
    /// True in a lobby scene, when the saved flag is set, or after the final step's wait ends;
    /// non-owners keep it false.
    /// </summary>
    private bool tutorialCompleted;

    /// <summary>
    /// Flags carried in predicted state so that UpdateView reads them from the view state it is
    /// given.
    /// </summary>
    public struct State : IPredictedData<State>
    {
        public bool HasQuenched;
        public bool HasEquippedHandle;

        public void Dispose() {}

        /// <summary>
        /// Add, Negate and Scale return the first argument unchanged, so blending two states keeps
        /// a's booleans instead of mixing them.
        /// </summary>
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
    }

    /// <summary>
    /// Only the owner loads saved progress; other peers clear the completed flag, and UpdateView
    /// keeps their panel hidden.
    /// </summary>
    protected override void LateAwake()
    {
        if (isOwner)
        {
            Initialize();
        }
        else
        {
            tutorialCompleted = false;
        }
    }

    /// <summary>
    /// Repeats the LateAwake choice when ownership moves, so a new owner loads its own progress.
    /// </summary>
    public override void OnViewOwnerChanged(PlayerID? oldOwner, PlayerID? newOwner)
    {
        if (isOwner)
        {
            Initialize();
        }
        else
        {
            tutorialCompleted = false;
        }
    }

    /// <summary>
    /// A scene whose name contains "Lobby" counts as completed, so the panel never shows there;
    /// otherwise the PlayerPrefs flag decides. When completed, every step flag is set and the panel
    /// is hidden at once rather than shrinking. Step flags are not cleared on the other path;
    /// ResetTutorial clears them before calling here.
    /// </summary>
    private void Initialize()
    {
        tutorialCompleted = SceneManager.GetActiveScene().name.Contains("Lobby");

        if (!tutorialCompleted)
            tutorialCompleted = PlayerPrefs.GetInt(tutorialCompletedAchievement, 0) == 1;

        if (tutorialCompleted)
        {
            oreCompleted = true;
            smelterCompleted = true;
            anvilCompleted = true;
            quenchCompleted = true;
            sharpeningCompleted = true;
            handleCompleted = true;

            tutorialGameObject.transform.localScale = Vector3.zero;
            tutorialGameObject.SetActive(false);
        }

        playerManager = GetComponent<PlayerManager>();
    }

    /// <summary>
    /// Destroys the panel together with this identity; the null check covers a panel that is
    /// already gone.
    /// </summary>
    protected override void Destroyed()
    {
        if (tutorialGameObject != null)
            Destroy(tutorialGameObject);
    }

    /// <summary>
    /// The panel is hidden instantly, with no lerp, when prediction is not set up or this peer does
    /// not own the player.
    /// </summary>
    protected override void UpdateView(State viewState, State? verified)
    {
        if (!predictionManager.isSetup || !isOwner)
        {
            if (tutorialGameObject != null)
                tutorialGameObject.transform.localScale = Vector3.zero;

            if (tutorialGameObject != null)
                tutorialGameObject.SetActive(false);

            return;
        }

        if (playerManager == null)
            playerManager = GetComponent<PlayerManager>();

        // Without an interact manager no step can be tested, so this frame leaves the panel
        // untouched.
        if (playerManager.InteractManager == null)
            return;

        // Only the first unfinished step in this chain is shown and tested each frame. A step
        // completed now keeps its own text this frame, and the next step appears on the following
        // frame.
        TutorialElement? elementToUse = null;

        if (!oreCompleted)
        {
            elementToUse = oreTutorial;

            if (playerManager.InteractManager.currentState.heldItem != null)
            {
                // Matches the held item's itemID by substring, so the test is case sensitive.
                if (playerManager.InteractManager.currentState.heldItem.Value.GetIdentity<InteractableItem>(predictionManager).itemID.Contains("Ore"))
                {
                    oreCompleted = true;
                }
            }
        }
        else if (!smelterCompleted)
        {
            elementToUse = smelterTutorial;

            if (playerManager.InteractManager.currentState.heldItem != null)
            {
                string itemID = playerManager.InteractManager.currentState.heldItem.Value.GetIdentity<InteractableItem>(predictionManager).itemID;

                // Holding any item whose ID contains Axe, Spear or Sword counts as having used the
                // smelter.
                if (itemID.Contains("Axe") || itemID.Contains("Spear") || itemID.Contains("Sword"))
                {
                    smelterCompleted = true;
                }
            }
        }
        else if (!anvilCompleted)
        {
            elementToUse = anvilTutorial;

            // Four or more hammer hits complete the anvil step. A quench that is already
            // registered also completes it and marks the quench step done, so an early quench
            // skips straight to sharpening.
            if (playerManager.Hammer.currentState.HammerCount >= 4 || viewState.HasQuenched)
            {
                anvilCompleted = true;

                if (viewState.HasQuenched)
                {
                    quenchCompleted = true;
                }
            }
        }
        else if (!quenchCompleted)
        {
            elementToUse = quenchTutorial;

            if (viewState.HasQuenched)
            {
                anvilCompleted = true;
                quenchCompleted = true;
            }
        }
        else if (!sharpeningCompleted)
        {
            elementToUse = sharpenTutorial;

            // Four or more whetstone grinds complete sharpening.
            if (playerManager.Whetstone.currentState.GrindCount >= 4)
            {
                sharpeningCompleted = true;
            }
        }
        else if (!handleCompleted)
        {
            elementToUse = handleTutorial;

            if (viewState.HasEquippedHandle)
            {
                handleCompleted = true;
            }
        }
        else if (!tutorialCompleted)
        {
            elementToUse = finalTutorial;

            // The null check stops a second coroutine from starting on later frames during the
            // five-second wait; the final text stays up until the coroutine sets
            // tutorialCompleted.
            if (finalTutorialCoroutine == null)
            {
                finalTutorialCoroutine = StartCoroutine(WaitForFinalDescription());
            }
        }

        // The target is 0.9 per axis while a step is shown, and zero once every step is done.
        Vector3 targetScale = elementToUse != null ? Vector3.one * 0.9f : Vector3.zero;

        if (tutorialGameObject)
        {
            tutorialGameObject.transform.localScale = Vector3.Lerp(tutorialGameObject.transform.localScale, targetScale, lerpSpeed * Time.deltaTime);
            // Turns the panel off once the scale's magnitude falls to 0.025 or below. Growing from
            // zero at 60 fps, the first frame reaches about 0.12 per axis, so the panel becomes
            // active at once.
            tutorialGameObject.SetActive(tutorialGameObject.transform.localScale.magnitude > 0.025f);
        }

        if (elementToUse != null)
        {
            tutorialTitle.text = elementToUse.Value.title;
            tutorialDescription.text = elementToUse.Value.description;
            tutorialIcon.sprite = elementToUse.Value.icon;
        }

        if (tutorialGameObject)
        {
            // Forces the layout to recompute now, so the panel fits the new title and description
            // text in the same frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(tutorialGameObject.GetComponent<RectTransform>());
        }
    }

    /// <summary>
    /// Clears the saved flag, the step flags, the predicted flags and the hammer and whetstone
    /// counters, then reruns Initialize, which still treats lobby scenes as completed.
    /// playerManager must already be set.
    /// </summary>
    public void ResetTutorial()
    {
        PlayerPrefs.DeleteKey(tutorialCompletedAchievement);

        tutorialCompleted = false;

        oreCompleted = false;
        smelterCompleted = false;
        anvilCompleted = false;
        quenchCompleted = false;
        sharpeningCompleted = false;
        handleCompleted = false;

        currentState.HasEquippedHandle = false;
        currentState.HasQuenched = false;
        playerManager.Hammer.currentState.HammerCount = 0;
        playerManager.Whetstone.currentState.GrindCount = 0;

        Initialize();
    }

    /// <summary>
    /// Sets the predicted flag that the anvil and quench steps read from the view state.
    /// </summary>
    public void RegisterQuench()
    {
        currentState.HasQuenched = true;
    }

    /// <summary>
    /// Sets the predicted flag that the handle step reads from the view state.
    /// </summary>
    public void RegisterHandle()
    {
        currentState.HasEquippedHandle = true;
    }

    /// <summary>
    /// Keeps the final text up for five seconds, then marks completion and clears the handle so a
    /// later reset can start it again. It then saves the flag, sets the Steam achievement and
    /// stores the stats.
    /// </summary>
    private IEnumerator WaitForFinalDescription()
    {
        yield return new WaitForSeconds(5);

        tutorialCompleted = true;
        finalTutorialCoroutine = null;
        PlayerPrefs.SetInt(tutorialCompletedAchievement, 1);
        SteamUserStats.SetAchievement(tutorialCompletedAchievement);
        SteamUserStats.StoreStats();
    }
}
