/*
 * Packs the SwordEnchantments.EnchantmentType enum as its underlying int for PurrNet's BitPacker,
 * as a full value or as a delta against a previous value. Write and Read cast to and from int
 * through Packer<int>, and the delta pair does the same through DeltaPacker<int>, so the wire form
 * is exactly an int. The registration method hands all four methods to Packer and DeltaPacker. The
 * class keeps no state.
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
    public static class SwordEnchantments_EnchantmentType_Serializer
    {
        /// <summary>
        /// Direct generated serializer for SwordEnchantments.EnchantmentType.
        /// Underlying type: int
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void Write(global::PurrNet.Packing.BitPacker stream, global::SwordEnchantments.EnchantmentType value)
        {
            // The wire form is the member's numeric value, so renumbering EnchantmentType members
            // changes what a received int decodes to.
            global::PurrNet.Packing.Packer<int>.Write(stream, (int)value);
        }
        /// <summary>
        /// Direct generated deserializer for SwordEnchantments.EnchantmentType.
        /// Underlying type: int
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void Read(global::PurrNet.Packing.BitPacker stream, ref global::SwordEnchantments.EnchantmentType value)
        {
            int underlying = default;
            global::PurrNet.Packing.Packer<int>.Read(stream, ref underlying);
            // The cast accepts any int, including values with no named member; nothing here
            // rejects them.
            value = (global::SwordEnchantments.EnchantmentType)underlying;
        }
        /// <summary>
        /// Direct generated delta writer for SwordEnchantments.EnchantmentType.
        /// Underlying type: int
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool WriteDelta(global::PurrNet.Packing.BitPacker stream, global::SwordEnchantments.EnchantmentType oldValue, global::SwordEnchantments.EnchantmentType value)
        {
            // The int delta packer's bool is returned directly, with no separate change bit like
            // the struct serializers reserve.
            return global::PurrNet.Packing.DeltaPacker<int>.WriteFunc(stream, (int)oldValue, (int)value);
        }
        /// <summary>
        /// Direct generated delta reader for SwordEnchantments.EnchantmentType.
        /// Underlying type: int
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void ReadDelta(global::PurrNet.Packing.BitPacker stream, global::SwordEnchantments.EnchantmentType oldValue, ref global::SwordEnchantments.EnchantmentType value)
        {
            int underlying = default;
            // oldValue is cast to int as the baseline, so reader and writer must agree on the
            // previous value.
            global::PurrNet.Packing.DeltaPacker<int>.ReadFunc(stream, (int)oldValue, ref underlying);
            value = (global::SwordEnchantments.EnchantmentType)underlying;
        }
        [global::PurrNet.Packing.RegisterPackers(-1)]
        internal static void Register_Type_Generated_PurrNet()
        {
            Packer<global::SwordEnchantments.EnchantmentType>.RegisterWriter(Write);
            DeltaPacker<global::SwordEnchantments.EnchantmentType>.RegisterWriter(WriteDelta);
            Packer<global::SwordEnchantments.EnchantmentType>.RegisterReader(Read);
            DeltaPacker<global::SwordEnchantments.EnchantmentType>.RegisterReader(ReadDelta);
        }
    }
}
