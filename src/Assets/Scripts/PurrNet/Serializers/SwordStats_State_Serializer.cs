/*
 * Packs SwordStats.State for PurrNet's BitPacker, in full or as a delta from a previous value. The
 * struct has fourteen fields: seven floats from damage to startThinness, the swordKills int, the
 * broken bool, four bonus floats, and a nullable PackedMetalData. Write and Read move them through
 * Packer<T> in one fixed order, and the delta pair does the same through DeltaPacker<T>. A single
 * change bit in front of the deltas lets an unchanged state cost one bit. Registration hands all
 * four methods to PurrNet and adds a PurrEquality override.
 */
using global::PurrNet.Modules;
using Unity.Mathematics;
using UnityEngine;
using Object = UnityEngine.Object;
using global::PurrNet.Logging;
using global::PurrNet.Packing;
using global::PurrNet.Pooling;
using global::PurrNet.Transports;
using global::PurrNet.StateMachine;
using global::PurrNet.Prediction;
using global::PurrNet.Prediction.StateMachine;
using global::PurrNet.Prediction.Steering;
using global::PurrNet.Prediction.Voxels;

namespace PurrNet.CodeGen.Serializers
{
    [global::PurrNet.Packing.GeneratedByIL]
    [global::UnityEngine.Scripting.Preserve]
    public static class SwordStats_State_Serializer
    {
        /// <summary>
        /// Direct generated serializer for SwordStats.State.
        /// Fields: damage, attackSpeed, range, durability, maxDurability, edgeRetention, startThinness, swordKills, broken, bonusDamage, bonusAttackSpeed, bonusDurability, bonusEdgeRetention, packedMetalData
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void Write(global::PurrNet.Packing.BitPacker stream, global::SwordStats.State value)
        {
            // Field order here defines the wire layout: seven floats, an int, a bool, four bonus
            // floats, then the nullable; Read and both delta methods repeat it exactly.
            global::PurrNet.Packing.Packer<float>.Write(stream, value.damage);
            global::PurrNet.Packing.Packer<float>.Write(stream, value.attackSpeed);
            global::PurrNet.Packing.Packer<float>.Write(stream, value.range);
            global::PurrNet.Packing.Packer<float>.Write(stream, value.durability);
            global::PurrNet.Packing.Packer<float>.Write(stream, value.maxDurability);
            global::PurrNet.Packing.Packer<float>.Write(stream, value.edgeRetention);
            global::PurrNet.Packing.Packer<float>.Write(stream, value.startThinness);
            // swordKills is the one int among the floats; swapping its position with a float would
            // make both sides misread, since they share no type tags.
            global::PurrNet.Packing.Packer<int>.Write(stream, value.swordKills);
            global::PurrNet.Packing.Packer<bool>.Write(stream, value.broken);
            global::PurrNet.Packing.Packer<float>.Write(stream, value.bonusDamage);
            global::PurrNet.Packing.Packer<float>.Write(stream, value.bonusAttackSpeed);
            global::PurrNet.Packing.Packer<float>.Write(stream, value.bonusDurability);
            global::PurrNet.Packing.Packer<float>.Write(stream, value.bonusEdgeRetention);
            // Packer<PackedMetalData?> depends on the nullable registration in
            // System_Nullable_1_PackedMetalData__Serializer.
            global::PurrNet.Packing.Packer<global::System.Nullable<global::PackedMetalData>>.Write(stream, value.packedMetalData);
        }
        /// <summary>
        /// Direct generated deserializer for SwordStats.State.
        /// Fields: damage, attackSpeed, range, durability, maxDurability, edgeRetention, startThinness, swordKills, broken, bonusDamage, bonusAttackSpeed, bonusDurability, bonusEdgeRetention, packedMetalData
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void Read(global::PurrNet.Packing.BitPacker stream, ref global::SwordStats.State value)
        {
            // Each ref read overwrites a field of value in place; all fourteen are read, so none
            // of value's earlier contents survive.
            global::PurrNet.Packing.Packer<float>.Read(stream, ref value.damage);
            global::PurrNet.Packing.Packer<float>.Read(stream, ref value.attackSpeed);
            global::PurrNet.Packing.Packer<float>.Read(stream, ref value.range);
            global::PurrNet.Packing.Packer<float>.Read(stream, ref value.durability);
            global::PurrNet.Packing.Packer<float>.Read(stream, ref value.maxDurability);
            global::PurrNet.Packing.Packer<float>.Read(stream, ref value.edgeRetention);
            global::PurrNet.Packing.Packer<float>.Read(stream, ref value.startThinness);
            global::PurrNet.Packing.Packer<int>.Read(stream, ref value.swordKills);
            global::PurrNet.Packing.Packer<bool>.Read(stream, ref value.broken);
            global::PurrNet.Packing.Packer<float>.Read(stream, ref value.bonusDamage);
            global::PurrNet.Packing.Packer<float>.Read(stream, ref value.bonusAttackSpeed);
            global::PurrNet.Packing.Packer<float>.Read(stream, ref value.bonusDurability);
            global::PurrNet.Packing.Packer<float>.Read(stream, ref value.bonusEdgeRetention);
            global::PurrNet.Packing.Packer<global::System.Nullable<global::PackedMetalData>>.Read(stream, ref value.packedMetalData);
        }
        /// <summary>
        /// Direct generated delta writer for SwordStats.State.
        /// Fields: damage, attackSpeed, range, durability, maxDurability, edgeRetention, startThinness, swordKills, broken, bonusDamage, bonusAttackSpeed, bonusDurability, bonusEdgeRetention, packedMetalData
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool WriteDelta(global::PurrNet.Packing.BitPacker stream, global::SwordStats.State oldValue, global::SwordStats.State value)
        {
            // Reserves one bit set to true ahead of all fourteen field deltas and keeps its
            // position for a possible reset.
            var flagPosition = stream.AdvanceOneBitAndSet();
            // Example: damage goes 10 to 12 and nothing else changes; this call returns true,
            // anyChanges is true, and the thirteen later fields still write their unchanged-delta
            // output.
            bool anyChanges = global::PurrNet.Packing.DeltaPacker<float>.WriteFunc(stream, oldValue.damage, value.damage);
            anyChanges |= global::PurrNet.Packing.DeltaPacker<float>.WriteFunc(stream, oldValue.attackSpeed, value.attackSpeed);
            anyChanges |= global::PurrNet.Packing.DeltaPacker<float>.WriteFunc(stream, oldValue.range, value.range);
            anyChanges |= global::PurrNet.Packing.DeltaPacker<float>.WriteFunc(stream, oldValue.durability, value.durability);
            anyChanges |= global::PurrNet.Packing.DeltaPacker<float>.WriteFunc(stream, oldValue.maxDurability, value.maxDurability);
            anyChanges |= global::PurrNet.Packing.DeltaPacker<float>.WriteFunc(stream, oldValue.edgeRetention, value.edgeRetention);
            anyChanges |= global::PurrNet.Packing.DeltaPacker<float>.WriteFunc(stream, oldValue.startThinness, value.startThinness);
            // |= never short-circuits, so every remaining field writes its delta even once
            // anyChanges is true; ReadDelta reads all fourteen after a true bit and would misalign
            // if any were skipped.
            anyChanges |= global::PurrNet.Packing.DeltaPacker<int>.WriteFunc(stream, oldValue.swordKills, value.swordKills);
            anyChanges |= global::PurrNet.Packing.DeltaPacker<bool>.WriteFunc(stream, oldValue.broken, value.broken);
            anyChanges |= global::PurrNet.Packing.DeltaPacker<float>.WriteFunc(stream, oldValue.bonusDamage, value.bonusDamage);
            anyChanges |= global::PurrNet.Packing.DeltaPacker<float>.WriteFunc(stream, oldValue.bonusAttackSpeed, value.bonusAttackSpeed);
            anyChanges |= global::PurrNet.Packing.DeltaPacker<float>.WriteFunc(stream, oldValue.bonusDurability, value.bonusDurability);
            anyChanges |= global::PurrNet.Packing.DeltaPacker<float>.WriteFunc(stream, oldValue.bonusEdgeRetention, value.bonusEdgeRetention);
            // The nullable delta goes through DeltaPacker<PackedMetalData?>, which depends on the
            // same nullable registration as Write.
            anyChanges |= global::PurrNet.Packing.DeltaPacker<global::System.Nullable<global::PackedMetalData>>.WriteFunc(stream, oldValue.packedMetalData, value.packedMetalData);
            if (!anyChanges)
            {
                // All fourteen fields matched, so the flag is cleared at its position, leaving a
                // false bit for the reader, and false is returned.
                stream.ResetFlagAtAndMovePosition(flagPosition);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Direct generated delta reader for SwordStats.State.
        /// Fields: damage, attackSpeed, range, durability, maxDurability, edgeRetention, startThinness, swordKills, broken, bonusDamage, bonusAttackSpeed, bonusDurability, bonusEdgeRetention, packedMetalData
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void ReadDelta(global::PurrNet.Packing.BitPacker stream, global::SwordStats.State oldValue, ref global::SwordStats.State value)
        {
            // True means fourteen field deltas follow in write order; false means none do.
            if (stream.ReadBit())
            {
                global::PurrNet.Packing.DeltaPacker<float>.ReadFunc(stream, oldValue.damage, ref value.damage);
                global::PurrNet.Packing.DeltaPacker<float>.ReadFunc(stream, oldValue.attackSpeed, ref value.attackSpeed);
                global::PurrNet.Packing.DeltaPacker<float>.ReadFunc(stream, oldValue.range, ref value.range);
                global::PurrNet.Packing.DeltaPacker<float>.ReadFunc(stream, oldValue.durability, ref value.durability);
                global::PurrNet.Packing.DeltaPacker<float>.ReadFunc(stream, oldValue.maxDurability, ref value.maxDurability);
                global::PurrNet.Packing.DeltaPacker<float>.ReadFunc(stream, oldValue.edgeRetention, ref value.edgeRetention);
                global::PurrNet.Packing.DeltaPacker<float>.ReadFunc(stream, oldValue.startThinness, ref value.startThinness);
                global::PurrNet.Packing.DeltaPacker<int>.ReadFunc(stream, oldValue.swordKills, ref value.swordKills);
                global::PurrNet.Packing.DeltaPacker<bool>.ReadFunc(stream, oldValue.broken, ref value.broken);
                global::PurrNet.Packing.DeltaPacker<float>.ReadFunc(stream, oldValue.bonusDamage, ref value.bonusDamage);
                global::PurrNet.Packing.DeltaPacker<float>.ReadFunc(stream, oldValue.bonusAttackSpeed, ref value.bonusAttackSpeed);
                global::PurrNet.Packing.DeltaPacker<float>.ReadFunc(stream, oldValue.bonusDurability, ref value.bonusDurability);
                global::PurrNet.Packing.DeltaPacker<float>.ReadFunc(stream, oldValue.bonusEdgeRetention, ref value.bonusEdgeRetention);
                // Last field, matching the last WriteFunc, so the stream ends at the same bit the
                // writer stopped at.
                global::PurrNet.Packing.DeltaPacker<global::System.Nullable<global::PackedMetalData>>.ReadFunc(stream, oldValue.packedMetalData, ref value.packedMetalData);
            }
            else
            {
                // The writer saw no change, so the previous state is assigned directly and nothing
                // else is read.
                value = oldValue;
            }
        }
        [global::PurrNet.Packing.RegisterPackers(-1)]
        internal static void Register_Type_Generated_PurrNet()
        {
            Packer<global::SwordStats.State>.RegisterWriter(Write);
            DeltaPacker<global::SwordStats.State>.RegisterWriter(WriteDelta);
            Packer<global::SwordStats.State>.RegisterReader(Read);
            DeltaPacker<global::SwordStats.State>.RegisterReader(ReadDelta);
            // Only a PurrEquality override is added here; State gets no PurrCopy override,
            // matching the plain assignment in ReadDelta.
            PurrEquality.Override<global::SwordStats.State>();
        }
    }
}
