/*
 * Keeps camera sensitivity in PlayerPrefs, with 15 as the default. Awake or Initialize loads it
 * and pushes it to the slider, the label and the static UpdatedCameraSensitivity event;
 * SetCameraSensitivity saves first and then runs the same refresh.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ControlsOptions : MonoBehaviour
{
    [Header("Camera Sensitivity")] 
    [SerializeField] private Slider cameraSensitivitySlider;
    [SerializeField] private SliderText cameraSensitivitySliderText;

    public static event Action<float> UpdatedCameraSensitivity;
    
    private void Awake()
    {
        Initialize();
    }

    public void Initialize()
    {
        UpdateCameraSensitivity(PlayerPrefs.GetFloat("CameraSensitivity", 15));   
    }
    
    private void UpdateCameraSensitivity(float targetCameraSensitivity)
    {
        // A listener that subscribes after this runs misses the value until Initialize or a setter
        // is called again.
        UpdatedCameraSensitivity?.Invoke(targetCameraSensitivity);
        cameraSensitivitySlider.value = targetCameraSensitivity;
        cameraSensitivitySliderText.SetSliderValue(targetCameraSensitivity);
    }
    
    public void SetCameraSensitivity(float targetCameraSensitivity)
    {
        PlayerPrefs.SetFloat("CameraSensitivity", targetCameraSensitivity);
        PlayerPrefs.Save();
        UpdateCameraSensitivity(targetCameraSensitivity);
    }
}
