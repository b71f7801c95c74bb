using PurrNet;
using PurrNet.Prediction;
using Steamworks;
using System;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Predicted sword stats derived from mesh shape, vertex colors, metal data and quench heat.
/// </summary>
public class SwordStats : PredictedIdentity<SwordStats.State> {
    [SerializeField] private Material[] metalMaterials;
    [SerializeField] private ParticleSystem destructionParticles;
    [SerializeField] private SwordRarityData swordRarityData;
    [SerializeField] private AnimationCurve quenchSweetSpotCurve;
    [SerializeField] private Gradient quenchQualityGradient;
    [SerializeField] private float weaponDamageMultiplier;
    [SerializeField] private float weaponSpeedMultiplier;

    private static readonly int IdleTrigger = Animator.StringToHash("Trigger Idle");

    private InteractableSword interactableSword;
    private SwordMesh swordMesh;
    private SwordHeat swordHeat;
    private MeshCollider meshCollider;
    private MeshRenderer smoothedRenderer;
    private InteractableItem interactableItem;

    private bool materialsUpdated;
    private bool setDamageAchievement = false, setDurabilityAchievement = false;

    /// <summary>
    /// Tuning factors for the stat formulas below.
    /// </summary>
    static readonly float DamageVertexCountImpact = 0.0004f;
    static readonly float DamageSharpnessImpact = 70f;
    static readonly float DurabilityHotQuenchMultiplier = -.25f;
    static readonly float DurabilityColdQuenchMultiplier = .25f;
    static readonly float DurabilityThinnessMultiplier = 6000f;
    static readonly float DurabilitySweetSpotMultiplier = 1.35f;
    static readonly float AttackSpeedMultiplier = 18f;
    static readonly float EdgeRetentionHotQuenchMultiplier = 1.25f;
    static readonly float EdgeRetentionColdQuenchMultiplier = 0.75f;
    static readonly float EdgeRetentionSweetSpotMultiplier = 1.2f;
    static readonly float EdgeRetentionMultiplier = 15f;    

    protected override void LateAwake()
    {
        interactableSword = GetComponent<InteractableSword>();
        swordMesh = GetComponent<SwordMesh>();
        swordHeat = GetComponent<SwordHeat>();
        meshCollider = GetComponent<MeshCollider>();
        interactableItem = GetComponent<InteractableItem>();
        smoothedRenderer = interactableItem.actualVisuals.GetComponent<MeshRenderer>();
    }

    protected override void Simulate(ref State state, float delta)
    {
        // The broken flag makes this branch run only once. Breaking also requires the sword to be
        // quenched.
        if (state.durability <= 0 && swordHeat.currentState.IsQuenched && !state.broken)
        {
            state.broken = true;

            // Effects are skipped during rollback replays so resimulated ticks don't spawn
            // duplicate particles or sounds.
            if (!predictionManager.isReplaying)
            {
                ParticleSystem newShatterParticles = Instantiate(destructionParticles, meshCollider.bounds.center,
                    Quaternion.identity);
                Destroy(newShatterParticles.gameObject, 2f);

                AudioManager.instance.Play("Sword Shatter", newShatterParticles.transform);

                if (owner.HasValue)
                {
                    PlayerManager.players[owner.Value.id.value].Visuals.SetTrigger(IdleTrigger);
                }
            }

            interactableSword.DestroyStats();
            // Clears the owner's held item so the player no longer references this sword.
            if (owner.HasValue)
                PlayerManager.players[owner.Value.id.value].InteractManager.currentState.heldItem =
                    default(PredictedComponentID?);

            interactableItem.Drop();

            // Only the server removes the object from the prediction hierarchy.
            if (isServer)
            {
                predictionManager.hierarchy.Delete(gameObject);
            }
        }

        // Achievements go only to the owner, once the sword has a handle and its creator is the
        // local player. The flags stop repeated Steam calls for this instance.
        if (isOwner && interactableSword.swordHandle.currentState.HasHandle)
        {
            if (currentState.durability >= 30 && !setDurabilityAchievement && interactableSword.currentState.creatorID != null)
            {
                if (predictionManager.localPlayer != null)
                {
                    if (interactableSword.currentState.creatorID.Value == predictionManager.localPlayer.Value.id.value)
                    {
                        setDurabilityAchievement = true;
                        SteamUserStats.SetAchievement("HIGH_DURABILITY");
                        SteamUserStats.StoreStats();
                    }
                }
            }

            if (currentState.damage >= 60 && !setDamageAchievement && interactableSword.currentState.creatorID != null)
            {
                if (predictionManager.localPlayer != null)
                {
                    if (interactableSword.currentState.creatorID.Value == predictionManager.localPlayer.Value.id.value)
                    {
                        setDamageAchievement = true;
                        SteamUserStats.SetAchievement("HIGH_DAMAGE");
                        SteamUserStats.StoreStats();
                    }
                }
            }
        }
    }

    public Color GetQuenchQualityColor(float quenchHeat)
    {
        return quenchQualityGradient.Evaluate(quenchSweetSpotCurve.Evaluate(quenchHeat));
    }

    public float GetSweetSpotMultiplier(float quenchHeat)
    {
        return quenchSweetSpotCurve.Evaluate(quenchHeat);
    }

    protected override void UpdateView(State viewState, State? verified)
    {
        // The material is applied once, the first time metal data appears. Later metal changes
        // don't swap it.
        if (viewState.packedMetalData.HasValue)
        {
            if (!materialsUpdated)
            {
                materialsUpdated = true;
                
                // materialIndex must be within metalMaterials.
                smoothedRenderer.material = metalMaterials[viewState.packedMetalData.Value.materialIndex];
            }
        }
    }

    public void UpdateQuenchStats(float quenchHeat)
    {
        currentState.attackSpeed = GetAttackSpeed();
        currentState.range = GetRange();
        currentState.durability = GetDurability(quenchHeat);
        // The maximum is reset to the fresh durability, so the slider starts full after quenching.
        currentState.maxDurability = currentState.durability;
        currentState.edgeRetention = GetEdgeRetention(quenchHeat);
    }

    public void UpdateMeshStats()
    {
        currentState.damage = GetDamage();
    }

    public string GetDamageString()
    {
        var formatted = currentState.damage.ToString("F1");
        
        // Drops a trailing ".0", e.g. "12.0" becomes "12".
        if (formatted.EndsWith(".0"))
            formatted = formatted.Replace(".0", "");

        string unsharpened = "";
        // Damage below 1 is labelled unsharpened.
        if (currentState.damage < 1)
        {
	        unsharpened = " (Unsharpened)";
        }
        
        // InverseLerp clamps, so values outside the rarity range take the gradient's end colors.
        var damageColor = swordRarityData.gradient.Evaluate(Mathf.InverseLerp(swordRarityData.damageRarityMin, swordRarityData.damageRarityMax, currentState.damage));
        return $"Damage: <color=#{ColorUtility.ToHtmlStringRGB(damageColor)}>{formatted}{unsharpened}";
    }

    public string GetAttackSpeedString()
    {
        var formatted = currentState.attackSpeed.ToString("F1");
        
        if (formatted.EndsWith(".0"))
            formatted = formatted.Replace(".0", "");

        var attackSpeedColor = swordRarityData.gradient.Evaluate(Mathf.InverseLerp(swordRarityData.attackSpeedRarityMin, swordRarityData.attackSpeedRarityMax, currentState.attackSpeed));
        return $"Attack Speed: <color=#{ColorUtility.ToHtmlStringRGB(attackSpeedColor)}>{formatted}";
    }

    public string GetRangeString()
    {
        var formatted = currentState.range.ToString("F1");
        
        if (formatted.EndsWith(".0"))
            formatted = formatted.Replace(".0", "");

        var rangeColor = swordRarityData.gradient.Evaluate(Mathf.InverseLerp(swordRarityData.rangeRarityMin, swordRarityData.rangeRarityMax, currentState.range));
        return $"Range: <color=#{ColorUtility.ToHtmlStringRGB(rangeColor)}>{formatted}";
    }

    public float GetDurabilitySliderAmount()
    {
        // maxDurability is 0 until UpdateQuenchStats runs, so this gives NaN (0/0) before
        // quenching.
        return currentState.durability / currentState.maxDurability;
    }

    public Color GetDurabilitySliderColor()
    {
        return swordRarityData.durabilityGradient.Evaluate(GetDurabilitySliderAmount());
    }
    
    public string GetDuralityString()
    {
        var formatted = currentState.durability.ToString("F1");
        
        if (formatted.EndsWith(".0"))
            formatted = formatted.Replace(".0", "");

        var durabilityColor = swordRarityData.gradient.Evaluate(Mathf.InverseLerp(swordRarityData.durabilityRarityMin, swordRarityData.durabilityRarityMax, currentState.durability));
        return $"Durability: <color=#{ColorUtility.ToHtmlStringRGB(durabilityColor)}>{formatted}";
    }

    public string GetEdgeRetentionString()
    {
        var formatted = currentState.edgeRetention.ToString("F1");
        
        if (formatted.EndsWith(".0"))
            formatted = formatted.Replace(".0", "");

        var edgeRetentionColor = swordRarityData.gradient.Evaluate(Mathf.InverseLerp(swordRarityData.edgeRetentionRarityMin, swordRarityData.edgeRetentionRarityMax, currentState.edgeRetention));
        return $"Edge Retention: <color=#{ColorUtility.ToHtmlStringRGB(edgeRetentionColor)}>{formatted}";
    }

    /// <summary>
    /// Per vertex, sharpness plus area·4500 is weighted by the vertex color's green channel, then
    /// averaged. The count factor is 1 + n·0.0004, so 2500 vertices doubles the result. The
    /// sharpness part is scaled by 0.72 overall, and bonusDamage by 0.9.
    /// </summary>
    private float GetDamage()
    {
        int totalCount = 0;
        float vertexValue = 0;
        for (int i = 0; i < swordMesh.vertices.Length; i++)
        {
            float vertexSharpness = VertexOperations.GetVertexSharpness(i, swordMesh.neighborTriangles, swordMesh.normals);
            float vertexSize = VertexOperations.GetVertexSize(i, swordMesh.neighborTriangles, swordMesh.vertices);
            
            vertexValue += vertexSharpness * swordMesh.vertexColors[i].g + vertexSize * 4500 * swordMesh.vertexColors[i].g;
            totalCount++;
        }

        var metalDamageMultiplier = 1f;
        if (currentState.packedMetalData.HasValue)
        {
            metalDamageMultiplier = currentState.packedMetalData.Value.damageMultiplier;
        }
        
        var vertexAverage = 0f;
        // A mesh with no vertices leaves only bonusDamage·0.9.
        if (totalCount > 0)
            vertexAverage = vertexValue / totalCount;

        // Apply sharpness and vertex area size
        return (
                   (vertexAverage * DamageSharpnessImpact) * (1 + (totalCount * DamageVertexCountImpact))
                   * metalDamageMultiplier
                   * weaponDamageMultiplier
                   * .8f
                   + currentState.bonusDamage
               )
               * .9f;
    }

    public void AssignMetalData(MetalData metalData)
    {
        currentState.packedMetalData = new PackedMetalData(metalData);
    }

    private float GetAttackSpeed()
    {
        var metalSpeedMultiplier = 1f;
        if (currentState.packedMetalData.HasValue)
        {
            metalSpeedMultiplier = currentState.packedMetalData.Value.attackSpeedMultiplier;
        }
        
        float maxDim = swordMesh.mesh.bounds.size.magnitude; // Diagonal of the bounding box
        // Lerp with 0.4 blends 0.6·diag + 0.4·diag². A diagonal of 2 gives 2.8, so 1/2.8·18 ≈ 6.43
        // before the metal and weapon multipliers.
        var dimLerp = Mathf.Lerp(maxDim, maxDim * maxDim, .4f);

        float value = 1 / dimLerp;
        return value * AttackSpeedMultiplier * metalSpeedMultiplier * weaponSpeedMultiplier + currentState.bonusAttackSpeed;
    }
    
    private float GetRange()
    {
        // Range is the mesh's local X extent only.
        return swordMesh.mesh.bounds.size.x;
    }

    /// <summary>
    /// Add, Negate and Scale copy the first operand and change only the float stats. broken,
    /// swordKills and packedMetalData pass through unchanged.
    /// </summary>
    public struct State : IPredictedData<State>
    {
        public float damage;
        public float attackSpeed;
        public float range;
        public float durability;
        public float maxDurability;
        
        public float edgeRetention;
        public float startThinness;
        public int swordKills;

        public bool broken;

        // Bonuses
        public float bonusDamage, bonusAttackSpeed, bonusDurability, bonusEdgeRetention;

        public PackedMetalData? packedMetalData;
        
        public void Dispose()
        {
        }
        
        public State Add(State a, State b)
        {
            var result = a;

            result.damage = a.damage + b.damage;
            result.attackSpeed = a.attackSpeed + b.attackSpeed;
            result.range = a.range + b.range;
            result.durability = a.durability + b.durability;
            result.maxDurability = a.maxDurability + b.maxDurability;
            
            result.edgeRetention = a.edgeRetention + b.edgeRetention;
            result.startThinness = a.startThinness + b.startThinness;
            
            result.bonusDamage = a.bonusDamage + b.bonusDamage;
            result.bonusAttackSpeed = a.bonusAttackSpeed + b.bonusAttackSpeed;
            result.bonusDurability = a.bonusDurability + b.bonusDurability;
            result.bonusEdgeRetention = a.bonusEdgeRetention + b.bonusEdgeRetention;
            
            return result;
        }

        public State Negate(State a)
        {
            var result = a;
            
            result.damage = -a.damage;
            result.attackSpeed = -a.attackSpeed;
            result.range = -a.range;
            result.durability = -a.durability;
            result.maxDurability = -a.maxDurability;
            
            result.edgeRetention = -a.edgeRetention;
            result.startThinness = -a.startThinness;

            result.bonusDamage = -a.bonusDamage;
            result.bonusAttackSpeed = -a.bonusAttackSpeed;
            result.bonusDurability = -a.bonusDurability;
            result.bonusEdgeRetention = -a.bonusEdgeRetention;
            
            return result;
        }

        public State Scale(State a, float b)
        {
            var result = a;
            
            result.damage = a.damage * b;
            result.attackSpeed = a.attackSpeed * b;
            result.range = a.range * b;
            result.durability = a.durability * b;
            result.maxDurability = a.maxDurability * b;
            
            result.edgeRetention = a.edgeRetention * b;
            result.startThinness = a.startThinness * b;

            result.bonusDamage = a.bonusDamage * b;
            result.bonusAttackSpeed = a.bonusAttackSpeed * b;
            result.bonusDurability = a.bonusDurability * b;
            result.bonusEdgeRetention = a.bonusEdgeRetention * b;
            
            return result;
        }
    }

    public float GetThinness()
{
    // The average thickness is multiplied by the minimum, so one thin spot drags the value down.
    // Pairs at 0.2 and 0.4 give 0.3·0.2 = 0.06. An empty thinnessPoints array yields NaN.
    float minThickness = Single.PositiveInfinity;
    float totalThickness = 0;
    
    // Sample across multiple point pairs to find the thinnest point
    for (int i = 0; i < thinnessPoints.Length; i++)
    {
        // Each pair's transforms are projected onto the collider surface before measuring.
        Vector3 start = swordMesh.meshCollider.ClosestPoint(thinnessPoints[i].topPoint.position);
        Vector3 end = swordMesh.meshCollider.ClosestPoint(thinnessPoints[i].bottomPoint.position);
        
        var pointThickness = Vector3.Distance(start, end);
        totalThickness += pointThickness;

        if (pointThickness < minThickness)
        {
            minThickness = pointThickness;
        }
    }
    
    return (totalThickness / thinnessPoints.Length) * minThickness;
}

    public float GetTempDurability()
    {
        // Current thinness relative to the spawn-time thinness, plus 0.1 per bonus durability
        // point, clamped to 0..1.
        return Mathf.Clamp01(GetThinness() / currentState.startThinness + currentState.bonusDurability * .1f);
    }

    public float GetDurability(float quenchHeat)
    {
        // Thinner == less sturdy
        // Hot means less durable, cold means more durable
        // <1 means less durable, >1 means more durable
        var thinness = GetThinness();
        var bounds = swordMesh.mesh.bounds.size;
        // The size is the largest axis of the bounds. The hot-quench penalty scales with it: at
        // full heat, size 4 gives a heat multiplier of 0.
        var size = Mathf.Max(Mathf.Max(bounds.x, bounds.y), bounds.z);
        // Mathf.Lerp clamps quenchHeat to 0..1. Cold gives 1.25; hot gives 1 − 0.25·size.
        float heatMultipler = Mathf.Lerp(1 + DurabilityColdQuenchMultiplier, 1 + DurabilityHotQuenchMultiplier * size, quenchHeat);

        var metalDurabilityMultiplier = 1f;
        if (currentState.packedMetalData.HasValue)
        {
            metalDurabilityMultiplier = currentState.packedMetalData.Value.durabilityMultiplier;
        }
        
        // bonusDurability is added before doubling, and the int cast truncates. Thinness 0.01 with
        // all other multipliers at 1 and cold heat: 60·1.25·1.35 = 101.25, doubled 202.5, stored
        // as 202. The result never goes below 5.
        int result = (int)(((thinness * DurabilityThinnessMultiplier) * metalDurabilityMultiplier * heatMultipler * (GetSweetSpotMultiplier(quenchHeat) * DurabilitySweetSpotMultiplier) * 1 + currentState.bonusDurability) * 2);
        if (result < 5)
            result = 5;
        
        return result;
    }

    public float GetEdgeRetention(float quenchHeat)
    {
        // Cold quench gives 0.75 and hot gives 1.25, the opposite direction to durability.
        var quenchMultiplier = Mathf.Lerp(EdgeRetentionColdQuenchMultiplier, EdgeRetentionHotQuenchMultiplier, quenchHeat);
        
        var metalEdgeRetentionMultiplier = 1f;
        if (currentState.packedMetalData.HasValue)
        {
            metalEdgeRetentionMultiplier = currentState.packedMetalData.Value.edgeRetentionMultiplier;
        }
        
        // With cold heat and metal and sweet spot at 1: 15·0.75·1.2·0.7 = 9.45.
        return (EdgeRetentionMultiplier * quenchMultiplier * metalEdgeRetentionMultiplier * (GetSweetSpotMultiplier(quenchHeat) * EdgeRetentionSweetSpotMultiplier)) * .7f + currentState.bonusEdgeRetention;
    }

    protected override State GetInitialState()
    {
        // startThinness records the shape at spawn as the baseline for GetTempDurability.
        return new State
        {
            damage = 0,
            attackSpeed = 5,
            range = 1.5f,
            durability = 0,
            maxDurability = 0,
            
            edgeRetention = 0,
            startThinness = this.GetThinness(),
            
            bonusDamage = 0,
            bonusAttackSpeed = 0,
            bonusDurability = 0,
            bonusEdgeRetention = 0,
        };
    }

    /// <summary>
    /// Each pair is measured across the blade by GetThinness.
    /// </summary>
    [SerializeField]
    private ThinnessPoints[] thinnessPoints;
    [Serializable]
    public struct ThinnessPoints
    {
        public Transform topPoint, bottomPoint;
    }
}
