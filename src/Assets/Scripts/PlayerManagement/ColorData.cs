/*
 * Serializable record tying a color id to a material, an override color and an achievement string.
 */
using UnityEngine;

[System.Serializable]
public struct ColorData
{
    public string id;
    public Material material;
    public Color overrideColor;
    public string steamAchievement;
}
