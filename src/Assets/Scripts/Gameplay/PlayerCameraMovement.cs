/*
 * Drives a first-person camera for a networked player. Awake finds the child named "Camera", loads
 * field of view, sensitivity and bobbing from PlayerPrefs, and subscribes to the options events;
 * OnDestroy drops those subscriptions. Initialize must run before any look input is applied,
 * because it detaches the camera and seeds the stored rotation. Each frame, Update computes the
 * head-bob offset, enables or disables the camera for its owner or a spectator, then turns it from
 * input and eases it toward the rigidbody position.
 */
using PurrNet;
using Unity.Cinemachine;
using UnityEngine;
using PurrNet.Prediction;

public class PlayerCameraMovement : MonoBehaviour
{
    /// <summary>
    /// Pitch limits in signed degrees. UpdateCamera clamps to these before converting back to the
    /// 0–360 form that Euler angles use.
    /// </summary>
    public const float MinPitch = -85f;
    public const float MaxPitch = 85f;
    
    [SerializeField] private float cameraSensitivity = 0.15f; // Multiplier for how fast the camera turns
    [SerializeField] private float tiltAmount = 6f; // Max tilt angle in degrees
    [SerializeField] private float tiltSmoothing = 1.5f; // Speed of tilt interpolation
    [SerializeField] private float cameraPositionSmoothing = 10f;
    
    [SerializeField] private float headBobMagnitude = 0.2f;
    [SerializeField] private float headBobRate = 4f;
    private PlayerGroundedCheck groundedCheck;
    
    private Transform playerCamera;
    private PlayerInputManager playerControllerInput;
    private PredictedRigidbody playerRigidbody;
    private PlayerRigidbodyMovement rigidbodyMovement;
    private CinemachineImpulseSource cinemachineImpulseSource;
    private CinemachineCamera cinemachineCamera;
    
    public Vector3 forward => playerCamera.transform.forward;
    public Vector3 left => -playerCamera.transform.right;
    public Transform cameraTransform => playerCamera.transform;
    /// <summary>
    /// Maps the stored 0–360 pitch to a signed value, so 350 reads as -10 and 20 stays 20.
    /// </summary>
    public float pitchDegrees => cameraRotation.x  > 180f ? cameraRotation.x  - 360f : cameraRotation.x;
    
    [HideInInspector] public bool initialized;
    
    private float headBobOffset;
    private bool headBobbingOn;
    
    private void Awake()
    {
        playerCamera = transform.Find("Camera");
        cinemachineImpulseSource = playerCamera.GetComponent<CinemachineImpulseSource>();
        cinemachineCamera = playerCamera.GetComponent<CinemachineCamera>();
        
        playerControllerInput = GetComponent<PlayerInputManager>();
        playerRigidbody = GetComponent<PredictedRigidbody>();
        rigidbodyMovement = GetComponent<PlayerRigidbodyMovement>();
        groundedCheck = GetComponent<PlayerGroundedCheck>();

        cinemachineCamera.Lens.FieldOfView = PlayerPrefs.GetFloat("FOV", 75f);
        GraphicsOptions.UpdatedFOV += UpdateCameraFOV;

        // The stored value is in hundredths, so the default 15 becomes 0.15. This replaces
        // whatever was set in the Inspector.
        cameraSensitivity = PlayerPrefs.GetFloat("CameraSensitivity", 15f) * 0.01f;
        ControlsOptions.UpdatedCameraSensitivity += UpdateCameraSensitivity;
        
        // A stored 0, which is also the default, turns bobbing on; any other value turns it off.
        headBobbingOn = PlayerPrefs.GetInt("Camera Bobbing", 0) == 0;
        GraphicsOptions.UpdatedCameraBob += UpdatedCameraBob;
    }

    public void UpdateCameraFOV(float newFOV)
    {
        cinemachineCamera.Lens.FieldOfView = newFOV;
    }
    
    private void UpdatedCameraBob(float newCameraBob)
    {
        headBobbingOn = newCameraBob == 0;
    }
    
    private void UpdateCameraSensitivity(float newSensitivity)
    {
        cameraSensitivity = newSensitivity * 0.01f;
    }
    
    /// <summary>
    /// The option events are static, so without this they would keep calling into a destroyed
    /// component.
    /// </summary>
    private void OnDestroy()
    {
        GraphicsOptions.UpdatedFOV -= UpdateCameraFOV;
        ControlsOptions.UpdatedCameraSensitivity -= UpdateCameraSensitivity;
        GraphicsOptions.UpdatedCameraBob -= UpdatedCameraBob;
    }

    public void DestroyCamera()
    {
        // After Initialize the camera has no parent, so destroying the player does not take the
        // camera with it; this removes it explicitly.
        if (playerCamera)
        {
            UnityProxy.Destroy(playerCamera.gameObject);
        }
    }

    public void ShakeCamera(float amount)
    {
        // The impulse points in a random direction in the screen plane with a fixed length of 0.7,
        // and its force is a tenth of amount.
        cinemachineImpulseSource.DefaultVelocity =
            new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0).normalized * 0.7f;
        cinemachineImpulseSource.GenerateImpulseWithForce(amount * 0.1f);
    }

    public void Initialize()
    {
        initialized = true;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        // Once detached, the camera no longer moves with the player transform. UpdateCamera places
        // it instead by smoothing toward the rigidbody.
        playerCamera.transform.parent = null;
        
        // With no parent, the local angles equal the world angles, giving the base that
        // UpdateCamera accumulates yaw and pitch onto.
        cameraRotation = playerCamera.localEulerAngles; // Store initial camera rotation
    }
    
    private void Update()
    {
        UpdateHeadBob();
        ToggleCamera();
        UpdateCamera();
    }
    
    private void UpdateHeadBob()
    {
        float targetOffset = 0f;
        if (headBobbingOn)
        {
            timeSinceLastStep += Time.deltaTime;
            // Bobbing advances only on ground at more than 1 unit/s. Otherwise the phase and step
            // timer reset, so the next walk starts from a level camera.
            if (groundedCheck.IsGrounded() && playerRigidbody.velocity.magnitude > 1f)
            {
                // The phase advances with speed: at 5 units/s, with rate 4 and a 0.016 s frame, it
                // moves 0.32 radians.
                walkTime += Time.deltaTime * playerRigidbody.velocity.magnitude * headBobRate;
                targetOffset = Mathf.Sin(walkTime) * headBobMagnitude;
                // A step counts when the sine is near a zero crossing, at most once per 0.1 s. The
                // toggle below plays a sound on every other counted step.
                if (timeSinceLastStep > 0.1f && Mathf.Sin(walkTime) > -0.1f  && Mathf.Sin(walkTime) < 0.1f)
                {
                    playFootstepSound = !playFootstepSound;
                    timeSinceLastStep = 0;
                    if (playFootstepSound)
                    {
                        if (rigidbodyMovement.currentState.crouching)
                        {
                            AudioManager.instance.Play("Crouch Footstep", transform);
                        } 
                        else if(AudioManager.instance)
                        {
                            AudioManager.instance.Play("Footstep", transform);
                        }
                    }
                }
            }
            else
            {
                targetOffset = 0;
                timeSinceLastStep = 0;
                walkTime = 0;
            }
        }
        
        // Eases toward the target at a rate of 20 per second, so a 0.016 s frame closes about a
        // third of the gap. When bobbing is off the target stays 0, so the camera settles back.
        headBobOffset = Mathf.Lerp(headBobOffset, targetOffset, Time.deltaTime * 20f);
    }
    
    private float walkTime;
    private float timeSinceLastStep;
    private bool playFootstepSound;
    
    private void ToggleCamera()
    {
        // The camera is live for its owner, or for anyone spectating that owner.
        bool shouldEnable =  playerRigidbody.isOwner || playerRigidbody.owner != null && SpectatingManager.IsSpectating(playerRigidbody.owner.Value.id.value);
        
        for (int i = 0; i < playerCamera.childCount; i++)
        {
            playerCamera.GetChild(i).gameObject.SetActive(shouldEnable);
        }
        
        // Cinemachine uses the highest-priority camera, so the live camera at 10 wins over the
        // others at 0.
        cinemachineCamera.Priority = shouldEnable ? 10 : 0;
    }

    private Vector3 cameraRotation;
    
    private void UpdateCamera()
    {
        if (!initialized)
            return;
        
        // Yaw accumulates onto the stored rotation, not onto the transform's current angles.
        var targetRot = cameraRotation + new Vector3(0f, playerControllerInput.yaw * cameraSensitivity, 0f);
        
        // Tilt effect
        float targetTilt = -playerControllerInput.horizontal * tiltAmount;
        // Roll eases from its previous value toward strafe input times -tiltAmount, so full right
        // input heads to -6 degrees.
        targetRot.z = Mathf.Lerp(targetRot.z, targetTilt, tiltSmoothing * Time.deltaTime);
        
        // Clamp pitch
        float pitch = targetRot.x > 180f ? targetRot.x  - 360f : targetRot.x;
        // Example: a stored 350 becomes -10. Pitch input 20 at sensitivity 0.15 gives -13, which
        // is in range, and it is stored back as 347.
        pitch = Mathf.Clamp(pitch - playerControllerInput.pitch * cameraSensitivity, MinPitch, MaxPitch);
        targetRot.x = pitch < 0 ? pitch + 360f : pitch;
        
        cameraRotation = targetRot;

        playerCamera.localRotation = Quaternion.Euler(targetRot);
        
        // Eye height above the rigidbody is 0.1 when crouching and 0.75 when standing. Position
        // eases at cameraPositionSmoothing per second, 10 by default.
        var positionOffset = rigidbodyMovement.currentState.crouching ? 0.1f : 0.75f;
        playerCamera.position = Vector3.Lerp(playerCamera.position,
            playerRigidbody.position + Vector3.up * positionOffset + Vector3.up * headBobOffset,
            cameraPositionSmoothing * Time.deltaTime);
    }
}
