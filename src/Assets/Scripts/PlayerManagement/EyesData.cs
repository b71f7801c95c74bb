/*
 * Serializable record tying an eyes id to its material and an achievement string.
 */
using UnityEngine;

[System.Serializable]
public struct EyesData
{
    public string id;
    public Material eyes;
    public string steamAchievement;
}
