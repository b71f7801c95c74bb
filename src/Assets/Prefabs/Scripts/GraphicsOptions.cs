/*
 * Loads the saved field of view and camera-bob values from PlayerPrefs on Awake. Each setter saves
 * its new value, raises a static event for listeners, and moves the matching slider to it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GraphicsOptions : MonoBehaviour
{
    [Header("Field Of View")]
    [SerializeField] private Slider fovSlider;
    [SerializeField] private SliderText fovSliderText;

    [Header("Camera Bobbing")]
    [SerializeField] private Slider cameraBobSlider; // 0 = on, 1 = off

    /// <summary>
    /// These events are static, so listeners need no reference to this object. Initialize raises
    /// them from Awake, so a listener that subscribes after that misses the loaded values until the
    /// next change.
    /// </summary>
    public static event Action<float> UpdatedFOV;
    public static event Action<float> UpdatedCameraBob;

    private void Awake()
    {
        Initialize();
    }

    public void Initialize()
    {
        UpdateFOV(PlayerPrefs.GetFloat("FOV", 75));
        UpdateCameraBob(PlayerPrefs.GetInt("Camera Bobbing", 0));
    }

    private void UpdateFOV(float targetFOV)
    {
        UpdatedFOV?.Invoke(targetFOV);
        fovSlider.value = targetFOV;
        fovSliderText.SetSliderValue(targetFOV);
    }

    private void UpdateCameraBob(float targetCameraBob)
    {
        UpdatedCameraBob?.Invoke(targetCameraBob);
        cameraBobSlider.value = targetCameraBob;
    }

    public void SetFOV(float targetFOV)
    {
        PlayerPrefs.SetFloat("FOV", targetFOV);
        PlayerPrefs.Save();
        UpdateFOV(targetFOV);
    }

    public void SetCameraBob(float targetCameraBob)
    {
        // The cast truncates, so a value of 0.6 is saved as 0 but is still broadcast and shown on
        // the slider as 0.6.
        PlayerPrefs.SetInt("Camera Bobbing", (int)targetCameraBob);
        PlayerPrefs.Save();
        UpdateCameraBob(targetCameraBob);
    }
}
