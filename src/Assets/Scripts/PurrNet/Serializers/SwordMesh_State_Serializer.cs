/*
 * Packs SwordMesh.State, whose two fields are DisposableList<DeformationData> and
 * DisposableList<PaintData>, for PurrNet's BitPacker, in full or as a delta. Full packing hands
 * each list to the Packer registered for its list type by the DisposableList serializer classes.
 * WriteDelta reserves one change bit, writes both list deltas, and clears the bit when neither
 * list changed. ReadDelta reads that bit and either decodes both list deltas or rebuilds the value
 * from the old one through Packer.Copy. Registration adds both PurrCopy and PurrEquality overrides
 * alongside the four methods.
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
    public static class SwordMesh_State_Serializer
    {
        /// <summary>
        /// Direct generated serializer for SwordMesh.State.
        /// Fields: deformationData, paintData
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void Write(global::PurrNet.Packing.BitPacker stream, global::SwordMesh.State value)
        {
            // deformationData then paintData; Read must use the same order, or the paint list
            // would be decoded from deformation bits.
            global::PurrNet.Packing.Packer<global::PurrNet.Pooling.DisposableList<global::SwordMesh.DeformationData>>.Write(stream, value.deformationData);
            global::PurrNet.Packing.Packer<global::PurrNet.Pooling.DisposableList<global::SwordMesh.PaintData>>.Write(stream, value.paintData);
        }
        /// <summary>
        /// Direct generated deserializer for SwordMesh.State.
        /// Fields: deformationData, paintData
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void Read(global::PurrNet.Packing.BitPacker stream, ref global::SwordMesh.State value)
        {
            global::PurrNet.Packing.Packer<global::PurrNet.Pooling.DisposableList<global::SwordMesh.DeformationData>>.Read(stream, ref value.deformationData);
            global::PurrNet.Packing.Packer<global::PurrNet.Pooling.DisposableList<global::SwordMesh.PaintData>>.Read(stream, ref value.paintData);
        }
        /// <summary>
        /// Direct generated delta writer for SwordMesh.State.
        /// Fields: deformationData, paintData
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool WriteDelta(global::PurrNet.Packing.BitPacker stream, global::SwordMesh.State oldValue, global::SwordMesh.State value)
        {
            // Reserves a true bit ahead of the two list deltas and keeps its position so it can be
            // cleared.
            var flagPosition = stream.AdvanceOneBitAndSet();
            bool anyChanges = global::PurrNet.Packing.DeltaPacker<global::PurrNet.Pooling.DisposableList<global::SwordMesh.DeformationData>>.WriteFunc(stream, oldValue.deformationData, value.deformationData);
            // |= does not short-circuit, so the paint list's delta is still written after a
            // deformation change; ReadDelta reads both after a true bit.
            anyChanges |= global::PurrNet.Packing.DeltaPacker<global::PurrNet.Pooling.DisposableList<global::SwordMesh.PaintData>>.WriteFunc(stream, oldValue.paintData, value.paintData);
            if (!anyChanges)
            {
                // Neither list changed, so the flag is cleared so the reader sees false, and false
                // reports no change.
                stream.ResetFlagAtAndMovePosition(flagPosition);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Direct generated delta reader for SwordMesh.State.
        /// Fields: deformationData, paintData
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void ReadDelta(global::PurrNet.Packing.BitPacker stream, global::SwordMesh.State oldValue, ref global::SwordMesh.State value)
        {
            // Reads the single change bit WriteDelta reserved, before any list data.
            if (stream.ReadBit())
            {
                global::PurrNet.Packing.DeltaPacker<global::PurrNet.Pooling.DisposableList<global::SwordMesh.DeformationData>>.ReadFunc(stream, oldValue.deformationData, ref value.deformationData);
                global::PurrNet.Packing.DeltaPacker<global::PurrNet.Pooling.DisposableList<global::SwordMesh.PaintData>>.ReadFunc(stream, oldValue.paintData, ref value.paintData);
            }
            else
            {
                // Unlike the other struct serializers, which assign oldValue directly, this branch
                // passes oldValue to Packer.Copy, since State's fields are DisposableList
                // collections.
                value = global::PurrNet.Packing.Packer.Copy(ref oldValue);
            }
        }
        [global::PurrNet.Packing.RegisterPackers(-1)]
        internal static void Register_Type_Generated_PurrNet()
        {
            Packer<global::SwordMesh.State>.RegisterWriter(Write);
            DeltaPacker<global::SwordMesh.State>.RegisterWriter(WriteDelta);
            Packer<global::SwordMesh.State>.RegisterReader(Read);
            DeltaPacker<global::SwordMesh.State>.RegisterReader(ReadDelta);
            // Like its two DisposableList field types, State gets a PurrCopy override; it also
            // gets a PurrEquality override on the next line.
            PurrCopy.Override<global::SwordMesh.State>();
            PurrEquality.Override<global::SwordMesh.State>();
        }
    }
}
