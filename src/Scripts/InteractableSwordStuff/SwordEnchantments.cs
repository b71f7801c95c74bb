/*
 * Holds tuning constants for the sword enchantment effects and a predicted state that records
 * whether the sword is enchanted and with which type. EnchantSword seeds Unity's global random
 * generator from the prediction manager's seed, so every client sharing that seed picks the same
 * enchantment.
 */
using PurrNet.Prediction;
using UnityEngine;

public class SwordEnchantments : PredictedIdentity<SwordEnchantments.State>
{
    public static readonly float knockBackMultiplier = 2f;
    public static readonly float flameDuration = 5f;
    public static readonly float flameDamage = 3f; // Per second
    public static readonly float poisonDuration = 8f;
    public static readonly float poisonDamage = 2f; // Per second
    public static readonly float FreezeDuration = 4f;
    public static readonly float FreezeMultiplier = 0.3f; // Speed multiplier at full freeze

    public enum EnchantmentType
    {
        Flames,
        Poison,
        Frost,
        Knockback
    }

    public struct State : IPredictedData<State>
    {
        public bool isEnchanted;
        public EnchantmentType enchantmentType;

        public void Dispose() { }
    }

    public void EnchantSword()
    {
        Random.InitState((int)predictionManager.random.seed); // Same enchantment on every client
        var typeCount = System.Enum.GetValues(typeof(EnchantmentType)).Length;

        // The integer Range excludes its maximum, so this yields 0 to 3 across the four types.
        currentState.enchantmentType = (EnchantmentType)Random.Range(0, typeCount);
        currentState.isEnchanted = true;
    }
}
