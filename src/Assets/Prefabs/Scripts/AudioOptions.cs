/*
 * Runs the audio settings menu: it reads per-channel volumes from PlayerPrefs, turns each
 * percentage into decibels on the AudioMixer, and fills a microphone dropdown from
 * AudioDevices.devices. UI setters for volume all go through ChangeVolume, which saves the value
 * and applies it again. The chosen microphone is saved by display name and sent out through the
 * static OnMicChanged event, and UsePushToTalk is a static flag that other code can read. Volumes
 * and the dropdown are loaded in Awake, OnEnable and Initialize, so each time the menu opens it
 * picks up saved values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PurrNet.Voice;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

public class AudioOptions : MonoBehaviour
{
    /// <summary>
    /// volumeKey is both the PlayerPrefs key and the name of the exposed AudioMixer parameter;
    /// currentVolume is a percentage where 100 maps to 0 dB.
    /// </summary>
    [System.Serializable]
    public struct VolumeType
    {
        public string volumeKey;
        public SliderText volumeSliderText;
        public Slider volumeSlider;
        [HideInInspector]
        public float currentVolume;
    }
    
    [Header("Audio Settings")]
    [SerializeField] private AudioMixer audioMixer;
    [SerializeField] private VolumeType[] volumes;
    
    private PurrVoicePlayer voicePlayer;

    public static bool UsePushToTalk;

    [Header("Microphone")]
    [SerializeField] private TMP_Dropdown pushToTalkDropdown;
    [SerializeField] private TMP_Dropdown microphonesDropdown;


    public static event Action<IAudioInputSource> OnMicChanged;

    private void OnEnable()
    {
        InitializeVolumes();
        InitializeMicrophoneDropdown();
    }


    private void Awake()
    {
        InitializeVolumes();
        InitializeMicrophoneDropdown();
        // The push-to-talk listener is added only here and not in OnEnable, so it is not added
        // again each time the menu is enabled.
        InitializePushToTalk();
    }

    private void InitializePushToTalk()
    {
        pushToTalkDropdown.onValueChanged.AddListener(OnPushToTalkChanged);
        // With nothing saved, both the static flag and the dropdown keep their current values.
        if (!PlayerPrefs.HasKey("PushToTalk")) return;
        UsePushToTalk = PlayerPrefs.GetInt("PushToTalk") == 1;
        pushToTalkDropdown.SetValueWithoutNotify(UsePushToTalk ? 1 : 0);
    }

    private void OnPushToTalkChanged(int newIndex)
    {
        // The raw dropdown index is what gets saved, so option 1 must be the push-to-talk choice.
        PlayerPrefs.SetInt("PushToTalk", newIndex);
        UsePushToTalk = newIndex == 1;
    }

    public void Initialize()
    {
        InitializeVolumes();
        InitializeMicrophoneDropdown();
    }
    
    private void InitializeMicrophoneDropdown()
    {
        var firstMic = AudioDevices.devices.FirstOrDefault();
        if (PlayerPrefs.HasKey("Microphone"))
        {
            string micDeviceName = PlayerPrefs.GetString("Microphone");
            for (int i = 0; i < AudioDevices.devices.Count; i++)
            {
                if (AudioDevices.devices[i].device.displayName != micDeviceName) continue;
                firstMic = AudioDevices.devices[i];
                break;
            }
        }
        // The options are rebuilt in device order, so dropdown index i always means
        // AudioDevices.devices[i]; SetMicrophone and the selection below depend on this.
        microphonesDropdown.ClearOptions();
        
        List<string> options = new List<string>();
        for (int i = 0; i < AudioDevices.devices.Count; i++)
        {
            options.Add(AudioDevices.devices[i].device.displayName);
        }

        microphonesDropdown.AddOptions(options);

        // The saved microphone is found by display name; if it is no longer listed, the dropdown
        // falls back to index 0.
        if (PlayerPrefs.HasKey("Microphone"))
        {
            string micDeviceName = PlayerPrefs.GetString("Microphone");
            for (int i = 0; i < AudioDevices.devices.Count; i++)
            {
                if (AudioDevices.devices[i].device.displayName != micDeviceName) continue;
                microphonesDropdown.value = i;
                microphonesDropdown.RefreshShownValue();
                return;
            }
        }
        
        microphonesDropdown.value = 0;
        microphonesDropdown.RefreshShownValue();
        
    }
    
    
    public void InitializeVolumes()
    {
        for (int i = 0; i < volumes.Length; i++)
        {
            // A channel that was never saved starts at 50, which is about -6 dB.
            volumes[i].currentVolume = PlayerPrefs.GetFloat(volumes[i].volumeKey, 50);
            UpdateVolume(i);
        }        
    }
    
    private void UpdateVolume(int volumeIndex)
    {
        // Log10(0) is negative infinity, so zero is treated on its own and set to -80 dB.
        if (volumes[volumeIndex].currentVolume == 0)
        {
            audioMixer.SetFloat(volumes[volumeIndex].volumeKey, -80f);
        }
        else
        {
            // Decibels are 20·log10(v/100): 100 gives 0 dB, 50 gives about -6.02 dB, 10 gives -20
            // dB.
            audioMixer.SetFloat(volumes[volumeIndex].volumeKey, Mathf.Log10(volumes[volumeIndex].currentVolume * 0.01f) * 20);
        }

        volumes[volumeIndex].volumeSlider.value = volumes[volumeIndex].currentVolume;
        volumes[volumeIndex].volumeSliderText.SetSliderValue(volumes[volumeIndex].volumeSlider.value);
    }

    private void ChangeVolume(string key, float targetVolume)
    {
        // Each entry with a matching key is updated; a key with no entry changes nothing and saves
        // nothing.
        for (int i = 0; i < volumes.Length; i++)
        {
            if (volumes[i].volumeKey != key) continue;
            volumes[i].currentVolume = targetVolume;
            PlayerPrefs.SetFloat(volumes[i].volumeKey, volumes[i].currentVolume);
            PlayerPrefs.Save();
            UpdateVolume(i);
        }
    }
    
    /// <summary>
    /// These literal keys must match volumeKey entries set in the inspector, or the slider has no
    /// effect.
    /// </summary>
    public void SetMasterVolume(float targetVolume)
    {
        ChangeVolume("Master", targetVolume);
    }

    public void SetSFXVolume(float targetVolume)
    {
        ChangeVolume("SFX", targetVolume);
    }
    
    public void SetMusicVolume(float targetVolume)
    {
        ChangeVolume("Music", targetVolume);
    }
    
    public void SetAmbienceVolume(float targetVolume)
    {
        ChangeVolume("Ambience", targetVolume);
    }
    
    public void SetVoicesVolume(float targetVolume)
    {
        ChangeVolume("Voices", targetVolume);
    }

    public void SetMicrophone(int microphoneIndex)
    {
        if (microphoneIndex <= microphonesDropdown.options.Count)
        {
            // The device is found from the option's text, and its name is saved before
            // OnMicChanged fires; if no device has that name, nothing is saved or raised.
            string selectedMic = microphonesDropdown.options[microphoneIndex].text;
            for (int i = 0; i < AudioDevices.devices.Count; i++)
            {
                if (AudioDevices.devices[i].device.displayName != selectedMic) continue;
                PlayerPrefs.SetString("Microphone", AudioDevices.devices[i].device.displayName);
                PlayerPrefs.Save();
                
                OnMicChanged?.Invoke(AudioDevices.devices[i]);
                
                break;
            }
        }
    }
}
