/*
 * Polls the Input System "Player" action map each frame into public fields that other player
 * components read. Initialize must be called before anything happens: it looks up and enables
 * every action, subscribes event handlers for pause, chat typing and optional push-to-talk, and
 * sets the initialized flag that Update and OnDestroy check. Two gates, canRegisterInput and
 * canRegisterInputSecondary, can zero all movement and action fields. Only the first one controls
 * cursor lock and the chat toggle. OnDestroy disables the same actions and removes the handlers
 * Initialize added.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerInputManager : MonoBehaviour
{
    [SerializeField] private InputActionAsset inputActionAsset;

    /// <summary>
    /// Per-frame values written by Update. Start and stop flags hold true only in the frame the
    /// action was pressed or released.
    /// </summary>
    [HideInInspector] public float horizontal;
    [HideInInspector] public float vertical;
    [HideInInspector] public float pitch;
    [HideInInspector] public float yaw;
    [HideInInspector] public bool jump;

    [HideInInspector] public bool rightClickStart;
    [HideInInspector] public bool rightClickStop;
    [HideInInspector] public bool leftClickStart;
    [HideInInspector] public bool leftClickStop;

    [HideInInspector] public bool sprint;
    [HideInInspector] public bool crouch;
    [HideInInspector] public bool interactStart;
    [HideInInspector] public bool throwStart;
    [HideInInspector] public bool throwStop;
    [HideInInspector] public bool inventory1;
    [HideInInspector] public bool inventory2;
    /// <summary>
    /// Declared but never written here, so the zeroing branch in Update leaves it unchanged.
    /// </summary>
    [HideInInspector] public bool typing;
    /// <summary>
    /// Set by event callbacks rather than polling, so the input gates in Update never clear it.
    /// </summary>
    [HideInInspector] public bool pushToTalk;

    InputAction forwardsAction;
    InputAction backwardsAction;
    InputAction rightAction;
    InputAction leftAction;
    InputAction jumpAction;
    InputAction pitchAction;
    InputAction yawAction;
    InputAction rightClickAction;
    InputAction leftClickAction;
    InputAction sprintAction;
    InputAction crouchAction;
    InputAction interactAction;
    InputAction throwAction;
    InputAction inventory1Action;
    InputAction inventory2Action;
    InputAction pauseAction;
    InputAction typingAction;
    InputAction pushToTalkAction;

    PlayerHealth health;
    [HideInInspector] public bool initialized = false;
    /// <summary>
    /// Set by ToggleInput. When false, the cursor is unlocked and visible, chat toggling is ignored
    /// and all polled input is zeroed.
    /// </summary>
    [HideInInspector] public bool canRegisterInput = false;
    /// <summary>
    /// Set by SecondaryToggleInput. When false, polled input is zeroed, but the cursor and chat
    /// toggle are left alone.
    /// </summary>
    [HideInInspector] public bool canRegisterInputSecondary = false;
    
        PlayerPause playerPause;
    PlayerChatManager playerChatManager;
    public void Initialize()
    {
        // The flags are set before the actions are looked up, so input is enabled as soon as
        // Initialize returns.
        initialized = true;
        canRegisterInput = true;
        canRegisterInputSecondary = true;

        forwardsAction = inputActionAsset.FindActionMap("Player").FindAction("Forwards");
        forwardsAction.Enable();

        backwardsAction = inputActionAsset.FindActionMap("Player").FindAction("Backwards");
        backwardsAction.Enable();

        rightAction = inputActionAsset.FindActionMap("Player").FindAction("Right");
        rightAction.Enable();

        leftAction = inputActionAsset.FindActionMap("Player").FindAction("Left");
        leftAction.Enable();

        jumpAction = inputActionAsset.FindActionMap("Player").FindAction("Jump");
        jumpAction.Enable();

        pitchAction = inputActionAsset.FindActionMap("Player").FindAction("Pitch");
        pitchAction.Enable();

        yawAction = inputActionAsset.FindActionMap("Player").FindAction("Yaw");
        yawAction.Enable();

        rightClickAction = inputActionAsset.FindActionMap("Player").FindAction("Right Click");
        rightClickAction.Enable();

        leftClickAction = inputActionAsset.FindActionMap("Player").FindAction("Left Click");
        leftClickAction.Enable();

        sprintAction = inputActionAsset.FindActionMap("Player").FindAction("Sprint");
        sprintAction.Enable();

        crouchAction = inputActionAsset.FindActionMap("Player").FindAction("Crouch");
        crouchAction.Enable();

        interactAction = inputActionAsset.FindActionMap("Player").FindAction("Interact");
        interactAction.Enable();

        throwAction = inputActionAsset.FindActionMap("Player").FindAction("Throw");
        throwAction.Enable();

        inventory1Action = inputActionAsset.FindActionMap("Player").FindAction("Inventory1");
        inventory1Action.Enable();

        inventory2Action = inputActionAsset.FindActionMap("Player").FindAction("Inventory2");
        inventory2Action.Enable();

        pauseAction = inputActionAsset.FindActionMap("Player").FindAction("OpenPause");
        pauseAction.performed += PauseInput;
        pauseAction.Enable();
        
        typingAction = inputActionAsset.FindActionMap("Player").FindAction("ToggleTyping");
        typingAction.performed += ToggleTyping;
        typingAction.Enable();
        
        pushToTalkAction = inputActionAsset.FindActionMap("Player").FindAction("PushToTalk");
        // Push-to-talk is optional. If the map lacks the action, nothing is subscribed and
        // pushToTalk stays false.
        if (pushToTalkAction != null)
        {
            pushToTalkAction.started += PushToTalkDown;
            pushToTalkAction.canceled += PushToTalkUp;
            pushToTalkAction.Enable();
        }

        health = GetComponent<PlayerHealth>();

        playerChatManager = GetComponent<PlayerChatManager>();
        playerPause = GetComponent<PlayerPause>();
    }

    void ToggleTyping(InputAction.CallbackContext obj)
    {
        if (!canRegisterInput)
            return;
        
        playerChatManager.EnterInput();
    }

    /// <summary>
    /// Pause is not gated by either input flag. It also closes chat typing before pausing.
    /// </summary>
    void PauseInput(InputAction.CallbackContext input)
    {
        playerChatManager.DisableTyping();
        playerPause.PauseInput();
    }

    /// <summary>
    /// Press and release are tracked through started and canceled, so pushToTalk stays true for as
    /// long as the key is held.
    /// </summary>
    void PushToTalkDown(InputAction.CallbackContext obj)
    {
        pushToTalk = true;
    }
    
    void PushToTalkUp(InputAction.CallbackContext obj)
    {
        pushToTalk = false;
    }

    public void SecondaryToggleInput(bool targetStateSecondary)
    {
        canRegisterInputSecondary = targetStateSecondary;
    }

    public void ToggleInput(bool targetState)
    {
        canRegisterInput = targetState;
    }

    private void OnDestroy()
    {
        // Without this check, destroying an object that was never initialized would call Disable
        // on null action references.
        if (!initialized)
            return;

        forwardsAction.Disable();
        backwardsAction.Disable();
        rightAction.Disable();
        leftAction.Disable();
        jumpAction.Disable();
        pitchAction.Disable();
        yawAction.Disable();
        rightClickAction.Disable();
        leftClickAction.Disable();
        sprintAction.Disable();
        crouchAction.Disable();
        interactAction.Disable();
        throwAction.Disable();
        inventory1Action.Disable();
        inventory2Action.Disable();
        pauseAction.performed -= PauseInput;
        pauseAction.Disable();
        typingAction.performed -= ToggleTyping;
        typingAction.Disable();
        if (pushToTalkAction != null)
        {
            pushToTalkAction.started -= PushToTalkDown;
            pushToTalkAction.canceled -= PushToTalkUp;
            pushToTalkAction.Disable();
        }
    }

    void Update()
    {
        if (!initialized)
            return;
        
        // Cursor state is reapplied every frame from canRegisterInput, so a UI that needs the
        // mouse only has to call ToggleInput(false).
        Cursor.lockState = canRegisterInput ? CursorLockMode.Locked : CursorLockMode.None;
        Cursor.visible = !canRegisterInput;

        // Either gate being false clears every movement and action field each frame, so consumers
        // never see stale input.
        if (!canRegisterInput || !canRegisterInputSecondary)
        {
            horizontal = 0;
            vertical = 0;
            pitch = 0;
            yaw = 0;
            jump = false;
            rightClickStart = false;
            rightClickStop = false;
            leftClickStart = false;
            leftClickStop = false;
            sprint = false;
            crouch = false;
            interactStart = false;
            throwStart = false;
            throwStop = false;
            inventory1 = false;
            inventory2 = false;
            return;
        }

        // Opposite keys cancel out. Holding right and left gives 1 + -1 = 0, so each axis is
        // always -1, 0 or 1.
        horizontal = (rightAction.IsPressed() ? 1 : 0) + (leftAction.IsPressed() ? -1 : 0);
        vertical = (forwardsAction.IsPressed() ? 1 : 0) + (backwardsAction.IsPressed() ? -1 : 0);

        // Pitch and yaw are raw action values, such as mouse deltas, with no scaling applied here.
        pitch = pitchAction.ReadValue<float>();
        yaw = yawAction.ReadValue<float>();
        jump = jumpAction.WasPressedThisFrame();

        inventory1 = inventory1Action.WasPressedThisFrame();
        inventory2 = inventory2Action.WasPressedThisFrame();

        rightClickStart = rightClickAction.WasPressedThisFrame();
        rightClickStop = rightClickAction.WasReleasedThisFrame();

        leftClickStart = leftClickAction.WasPressedThisFrame();
        leftClickStop = leftClickAction.WasReleasedThisFrame();

        sprint = sprintAction.IsPressed();
        crouch = crouchAction.IsPressed();

        interactStart = interactAction.WasPressedThisFrame();
        throwStart = throwAction.WasPressedThisFrame();
        throwStop = throwAction.WasReleasedThisFrame();

    }
}
