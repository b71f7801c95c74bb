/*
 * Serializable record tying a hat id to its GameObject and an achievement string.
 */
using UnityEngine;

[System.Serializable]
public struct HatData
{
    public string id;
    public GameObject hat;
    public string steamAchievement;
}
