/*
 * Editor asset holding two colour gradients and a minimum and maximum for each of five sword
 * stats: damage, attack speed, range, durability and edge retention.
 */
using PurrNet;
using UnityEngine;

[CreateAssetMenu(fileName = "SwordRarityData", menuName = "SwordRarityData", order = 1)]
public class SwordRarityData : ScriptableObject
{
    public Gradient gradient;
    public Gradient durabilityGradient;

    public float damageRarityMin;
    public float damageRarityMax;

    public float attackSpeedRarityMin;
    public float attackSpeedRarityMax;

    public float rangeRarityMin;
    public float rangeRarityMax;

    public float durabilityRarityMin;
    public float durabilityRarityMax;

    public float edgeRetentionRarityMin;
    public float edgeRetentionRarityMax;
}
