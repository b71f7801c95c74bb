/*
 * Packs the ManagerMask flags enum as its underlying int for PurrNet's BitPacker, either as a full
 * value or as a delta against a previous value. Write and Read convert to and from int and defer
 * to Packer<int>; WriteDelta and ReadDelta do the same through DeltaPacker<int>, so on the wire
 * the enum is exactly an int. Register_Type_Generated_PurrNet hands all four methods to
 * Packer<ManagerMask> and DeltaPacker<ManagerMask>. The class keeps no state of its own.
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

namespace Crosstales.BWF.Model.Enum.PurrNet.CodeGen.Serializers
{
    [global::PurrNet.Packing.GeneratedByIL]
    [global::UnityEngine.Scripting.Preserve]
    public static class Crosstales_BWF_Model_Enum_ManagerMask_Serializer
    {
        /// <summary>
        /// Direct generated serializer for Crosstales.BWF.Model.Enum.ManagerMask.
        /// Underlying type: int
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void Write(global::PurrNet.Packing.BitPacker stream, global::Crosstales.BWF.Model.Enum.ManagerMask value)
        {
            // Flags combine by bitwise OR, so BadWord | Domain goes out as the single int 2 | 4 =
            // 6.
            global::PurrNet.Packing.Packer<int>.Write(stream, (int)value);
        }
        /// <summary>
        /// Direct generated deserializer for Crosstales.BWF.Model.Enum.ManagerMask.
        /// Underlying type: int
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void Read(global::PurrNet.Packing.BitPacker stream, ref global::Crosstales.BWF.Model.Enum.ManagerMask value)
        {
            int underlying = default;
            global::PurrNet.Packing.Packer<int>.Read(stream, ref underlying);
            // The cast accepts any int, including combinations with no named member, so 6 reads
            // back as BadWord | Domain without any validation.
            value = (global::Crosstales.BWF.Model.Enum.ManagerMask)underlying;
        }
        /// <summary>
        /// Direct generated delta writer for Crosstales.BWF.Model.Enum.ManagerMask.
        /// Underlying type: int
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool WriteDelta(global::PurrNet.Packing.BitPacker stream, global::Crosstales.BWF.Model.Enum.ManagerMask oldValue, global::Crosstales.BWF.Model.Enum.ManagerMask value)
        {
            // The int delta packer's bool result is returned as is; no extra change bit is wrapped
            // around it, unlike the struct serializers that reserve their own flag.
            return global::PurrNet.Packing.DeltaPacker<int>.WriteFunc(stream, (int)oldValue, (int)value);
        }
        /// <summary>
        /// Direct generated delta reader for Crosstales.BWF.Model.Enum.ManagerMask.
        /// Underlying type: int
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void ReadDelta(global::PurrNet.Packing.BitPacker stream, global::Crosstales.BWF.Model.Enum.ManagerMask oldValue, ref global::Crosstales.BWF.Model.Enum.ManagerMask value)
        {
            int underlying = default;
            // oldValue is the baseline, so the reader must pass the same previous value the writer
            // compared against, or the decoded int will differ.
            global::PurrNet.Packing.DeltaPacker<int>.ReadFunc(stream, (int)oldValue, ref underlying);
            value = (global::Crosstales.BWF.Model.Enum.ManagerMask)underlying;
        }
        [global::PurrNet.Packing.RegisterPackers(-1)]
        internal static void Register_Type_Generated_PurrNet()
        {
            // The short name ManagerMask resolves here because this namespace is nested inside the
            // enum's own namespace.
            Packer<ManagerMask>.RegisterWriter(Write);
            DeltaPacker<ManagerMask>.RegisterWriter(WriteDelta);
            Packer<ManagerMask>.RegisterReader(Read);
            DeltaPacker<ManagerMask>.RegisterReader(ReadDelta);
        }
    }
}
