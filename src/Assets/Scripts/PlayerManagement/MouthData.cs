/*
 * Serializable record tying a mouth id to its material, a lip-sync phoneme sprite preset and an
 * achievement string.
 */
using PurrNet.Voice.LipSync;
using UnityEngine;

[System.Serializable]
public struct MouthData
{
    public string id;
    public Material mouth;
    public PhonemeSpritePreset mouthPreset;
    public string steamAchievement;
}
