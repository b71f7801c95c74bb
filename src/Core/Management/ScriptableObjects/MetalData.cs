/*
 * Holds a metal's stat multipliers and material index as an editor asset, plus a struct copy of
 * them that can live in predicted state. The struct's Add, Negate and Scale act only on the four
 * multipliers. Name and material index always come from the first argument, so blending never
 * mixes them.
 */
using PurrNet;
using PurrNet.Prediction;
using UnityEngine;

[CreateAssetMenu(fileName = "MetalData", menuName = "MetalData", order = 1)]
public class MetalData : ScriptableObject
{
    public string metalName;
    public float damageMultiplier;
    public float attackSpeedMultiplier;
    public float durabilityMultiplier;
    public float edgeRetentionMultiplier;
    public int materialIndex;
}

public struct PackedMetalData : IPredictedData<PackedMetalData>
{
    public string metalName;
    public float damageMultiplier;
    public float attackSpeedMultiplier;
    public float durabilityMultiplier;
    public float edgeRetentionMultiplier;
    public int materialIndex;

    /// <summary>
    /// Copies every field from the asset, so metalData must not be null.
    /// </summary>
    public PackedMetalData(MetalData metalData)
    {
        metalName = metalData.metalName;
        damageMultiplier = metalData.damageMultiplier;
        attackSpeedMultiplier = metalData.attackSpeedMultiplier;
        durabilityMultiplier = metalData.durabilityMultiplier;
        edgeRetentionMultiplier = metalData.edgeRetentionMultiplier;
        materialIndex = metalData.materialIndex;
    }

    public void Dispose() {}

    /// <summary>
    /// For example, damage 1.2 plus 0.8 gives 2.0, while a's name and material index are kept.
    /// </summary>
    public PackedMetalData Add(PackedMetalData a, PackedMetalData b)
    {
        var d = a;
        d.damageMultiplier = a.damageMultiplier + b.damageMultiplier;
        d.attackSpeedMultiplier = a.attackSpeedMultiplier + b.attackSpeedMultiplier;
        d.durabilityMultiplier = a.durabilityMultiplier + b.durabilityMultiplier;
        d.edgeRetentionMultiplier = a.edgeRetentionMultiplier + b.edgeRetentionMultiplier;
        return d;
    }

    /// <summary>
    /// Flips the sign of the four multipliers only, for example damage 1.5 becomes -1.5.
    /// </summary>
    public PackedMetalData Negate(PackedMetalData a)
    {
        var d = a;
        d.damageMultiplier = -a.damageMultiplier;
        d.attackSpeedMultiplier = -a.attackSpeedMultiplier;
        d.durabilityMultiplier = -a.durabilityMultiplier;
        d.edgeRetentionMultiplier = -a.edgeRetentionMultiplier;
        return d;
    }

    /// <summary>
    /// For example, scaling damage 1.5 by 0.5 gives 0.75; materialIndex stays as it was and is not
    /// scaled.
    /// </summary>
    public PackedMetalData Scale(PackedMetalData a, float b)
    {
        var d = a;
        d.damageMultiplier = a.damageMultiplier * b;
        d.attackSpeedMultiplier = a.attackSpeedMultiplier * b;
        d.durabilityMultiplier = a.durabilityMultiplier * b;
        d.edgeRetentionMultiplier = a.edgeRetentionMultiplier * b;
        return d;
    }
}
