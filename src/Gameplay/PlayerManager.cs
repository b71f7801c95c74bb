/*
 * Tracks one networked player object and acts as its hub: it caches the player's sibling
 * components, keeps a static registry of players keyed by owner id, and runs a predicted state
 * made of a display name and a weapon count. The owner's input carries its name from Steamworks
 * (or a fallback), and Simulate copies it into the state once. UpdateView shows that name on the
 * label and sets voice volume from saved preferences. The owner's Simulate also unlocks two
 * achievements. Stunning uses a timer created in LateAwake, so Stun and IsStunned depend on
 * LateAwake having run.
 */
using System;
using System.Collections.Generic;
using PurrNet;
using PurrNet.Modules;
using PurrNet.Prediction;
using PurrNet.Transports;
using PurrNet.Utils;
using TMPro;
using UnityEngine;

public class PlayerManager : PredictedIdentity<PlayerManager.Input, PlayerManager.State>
{
    /// <summary>
    /// Shared by every instance and keyed by the owner's numeric id; an entry is written when an
    /// owner is assigned, removed in OnDestroy, and onPlayersUpdated fires after each change.
    /// </summary>
    public static Dictionary<ulong, PlayerManager> players = new();
    public static event Action onPlayersUpdated;

    [SerializeField] private TMP_Text usernameText;

    [HideInInspector] public PlayerInteractManager InteractManager;
    [HideInInspector] public PlayerFingerTips FingerTips;
    [HideInInspector] public PlayerStamina Stamina;
    [HideInInspector] public PlayerVisuals Visuals;
    [HideInInspector] public PlayerInputManager InputManager;
    [HideInInspector] public PlayerItemSlot ItemSlot;
    [HideInInspector] public PlayerCameraMovement CameraMovement;
    [HideInInspector] public PlayerRigidbodyMovement RigidbodyMovement;
    [HideInInspector] public PlayerCameraData CameraData;
    [HideInInspector] public PlayerHealth PlayerHealth;
    [HideInInspector] public PlayerCosmetics PlayerCosmetics;
    [HideInInspector] public PlayerInventory PlayerInventory;
    [HideInInspector] public PlayerPause Pause;
    [HideInInspector] public AudioSource voiceAudioSource;

    [HideInInspector] public InteractableHammer Hammer;
    [HideInInspector] public InteractableWhetstone Whetstone;
    [HideInInspector] public PlayerTutorialManager TutorialManager;
    [HideInInspector] public PlayerHudPopUps hudPopUpManager;

    public TimerModule stunTimer;
    
    

    /// <summary>
    /// Any running stun is stopped and restarted with the new length rather than extended, so with
    /// 3 seconds left, Stun(1) ends the stun after 1 second.
    /// </summary>
    public void Stun(float stunTime)
    {
        if(stunTimer.isTimerRunning)
            stunTimer.StopTimer(false);
        stunTimer.StartTimer(stunTime);
    }
    
    /// <summary>
    /// Creates the stun timer and looks up the sibling components on this object; other methods use
    /// these fields without null checks.
    /// </summary>
    protected override void LateAwake()
    {
        Resources.UnloadUnusedAssets();
        
        stunTimer = new TimerModule(this, false);
        
        voiceAudioSource = GetComponent<AudioSource>();
        InteractManager = GetComponent<PlayerInteractManager>();
        FingerTips = GetComponent<PlayerFingerTips>();
        Stamina = GetComponent<PlayerStamina>();
        Visuals = GetComponent<PlayerVisuals>();
        InputManager = GetComponent<PlayerInputManager>();
        ItemSlot = GetComponent<PlayerItemSlot>();
        CameraMovement = GetComponent<PlayerCameraMovement>();
        PlayerHealth = GetComponent<PlayerHealth>();
        CameraData = GetComponent<PlayerCameraData>();
        RigidbodyMovement = GetComponent<PlayerRigidbodyMovement>();
        PlayerCosmetics = GetComponent<PlayerCosmetics>();
        PlayerInventory = GetComponent<PlayerInventory>();
        Pause = GetComponent<PlayerPause>();
        voiceAudioSource = GetComponent<AudioSource>();
        Hammer = GetComponent<InteractableHammer>();
        Whetstone = GetComponent<InteractableWhetstone>();
        TutorialManager = GetComponent<PlayerTutorialManager>();
        hudPopUpManager = GetComponent<PlayerHudPopUps>();
    }

    public bool IsStunned()
    {
        return stunTimer.isTimerRunning;
    }

    /// <summary>
    /// A cleared owner returns early, leaving the registry and cached components as they were. A
    /// new owner overwrites any existing entry under the same id, then the components are looked up
    /// again.
    /// </summary>
    public override void OnViewOwnerChanged(PlayerID? oldOwner, PlayerID? newOwner)
    {
        if (!newOwner.HasValue)
            return;
        
        ulong id = newOwner.Value.id.value;
        players[id] = this;
        
        onPlayersUpdated?.Invoke();
        
        InteractManager = GetComponent<PlayerInteractManager>();
        FingerTips = GetComponent<PlayerFingerTips>();
        Stamina = GetComponent<PlayerStamina>();
        Visuals = GetComponent<PlayerVisuals>();
        InputManager = GetComponent<PlayerInputManager>();
        ItemSlot = GetComponent<PlayerItemSlot>();
        CameraMovement = GetComponent<PlayerCameraMovement>();
        PlayerHealth = GetComponent<PlayerHealth>();
        CameraData = GetComponent<PlayerCameraData>();
        RigidbodyMovement = GetComponent<PlayerRigidbodyMovement>();
        PlayerCosmetics = GetComponent<PlayerCosmetics>();
        PlayerInventory = GetComponent<PlayerInventory>();
        Pause = GetComponent<PlayerPause>();
        voiceAudioSource = GetComponent<AudioSource>();
        Hammer = GetComponent<InteractableHammer>();
        Whetstone = GetComponent<InteractableWhetstone>();
        TutorialManager = GetComponent<PlayerTutorialManager>();
    }

    /// <summary>
    /// The registry entry is removed only while an owner is still set, using that owner's id, and
    /// listeners are told afterwards.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        stunTimer?.StopTimer(false);
        
        if (owner != null)
        {
            players.Remove(owner.Value.id.value);
            onPlayersUpdated?.Invoke();
        }
    }

    public static event Action onAnyUsernameUpdated;

    private bool audioVolumeInitialized = false;
    private bool setMushroomAchievement = false;
    private bool setWeaponAchievement = false;

    /// <summary>
    /// The label and the username event change only when the shown name differs, so repeated frames
    /// with the same name raise nothing.
    /// </summary>
    protected override void UpdateView(State viewState, State? verified)
    {
        if (usernameText.text != viewState.username)
        {
            usernameText.text = viewState.username;
            onAnyUsernameUpdated?.Invoke();
        }

        // Volume is read once, and only after a verified state carries a non-empty name, because
        // the saved key includes that name; 0.45 is used when nothing is saved.
        if (!audioVolumeInitialized && verified.HasValue && !string.IsNullOrEmpty(verified.Value.username))
        {
            voiceAudioSource.volume = PlayerPrefs.GetFloat("Player Volume: " + verified.Value.username, 0.45f);
            audioVolumeInitialized = true;
        }
    }

    protected override void Simulate(Input input, ref State state, float delta)
    {
        // The name is seeded from input only while it is still empty, so after the first owned
        // tick it stays fixed even if later input differs.
        if (String.IsNullOrEmpty(state.username) && owner != null)
            state.username = input.steamUsername;
        
        // Achievements are checked only on the owning peer. Each local flag stops its achievement
        // from being set and stored again by this instance.
        if (owner is not null && isOwner)
        {
            // All four mushroom timers must be running at the same time for the achievement to
            // unlock.
            if (PlayerHealth.mushroomRegenTimer.isTimerRunning && Stamina.mushroomRegenTimer.isTimerRunning &&
                Visuals.occlusionVisibilityTimer.isTimerRunning && RigidbodyMovement.mushroomTimer.isTimerRunning &&
                setMushroomAchievement == false)
            {
                Steamworks.SteamUserStats.SetAchievement("ALL_MUSHROOMS");
                Steamworks.SteamUserStats.StoreStats();
                setMushroomAchievement = true;
            }

            if (setWeaponAchievement == false && currentState.weaponsMade >= 3)
            {
                Steamworks.SteamUserStats.SetAchievement("3_WEAPONS");
                Steamworks.SteamUserStats.StoreStats();
                setWeaponAchievement = true;
            }
        }
    }

    /// <summary>
    /// Without an initialized Steam client a fixed placeholder name is sent, and clone processes
    /// get a distinct name so two local instances can be told apart.
    /// </summary>
    protected override void UpdateInput(ref Input input)
    {
        if(!SteamManager.Initialized)
        {
            input.steamUsername = ClonesContext.isClone
                ? "Steamless Clone"
                : $"Steamless Player";
            return;
        }
        
        if(ApplicationContext.isClone)
        {
            input.steamUsername = $"{Steamworks.SteamFriends.GetPersonaName()} (Clone)";
        }
        else
        {
            input.steamUsername = Steamworks.SteamFriends.GetPersonaName();
        }
    }

    protected override State GetInitialState()
    {
        // The empty name lets Simulate fill in the owner's name on its first tick.
        return new State { username = "" };
    }

    public void DespawnMe()
    {
        // Removes this player's object through the network hierarchy by its object id.
        hierarchy.Delete(id.objectId);
    }

    /// <summary>
    /// Predicted state: the display name and the count of weapons made.
    /// </summary>
    public struct State : IPredictedData<State>
    {
        public string username;
        public int weaponsMade;
        
        public void Dispose() { }
        
        /// <summary>
        /// Add, Negate and Scale all return the first argument unchanged, so combining or scaling
        /// states never blends a name or a count.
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
        
        /// <summary>
        /// Two states are equal only when both the name and the weapon count match.
        /// </summary>
        public bool PurrEquals(State other)
        {
            if (other.username != username)
            {
                return false;
            }
            
            if(other.weaponsMade != weaponsMade)
            {
                return false;
            }
            
            return true;
        }
    }

    /// <summary>
    /// Per-tick input that carries only the local player's display name.
    /// </summary>
    public struct Input : IPredictedData<Input>
    {
        public string steamUsername;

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
        
        /// <summary>
        /// Inputs are equal exactly when their names match.
        /// </summary>
        public bool PurrEquals(Input other)
        {
            if (other.steamUsername != steamUsername)
            {
                return false;
            }
            
            return true;
        }
    }
}
