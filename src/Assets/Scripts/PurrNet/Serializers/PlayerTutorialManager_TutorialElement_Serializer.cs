/*
 * Packs PlayerTutorialManager.TutorialElement field by field for PurrNet's BitPacker, either as a
 * full value or as a delta against a previous value. Write and Read handle title, description and
 * icon in one fixed order, which both sides must share. WriteDelta brackets the three field deltas
 * with a single change bit. ReadDelta checks that bit first and falls back to the old value when
 * nothing changed. The registration method gives the four methods to Packer and DeltaPacker and
 * also registers the struct with PurrEquality.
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
    public static class PlayerTutorialManager_TutorialElement_Serializer
    {
        /// <summary>
        /// Direct generated serializer for PlayerTutorialManager.TutorialElement.
        /// Fields: title, description, icon
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void Write(global::PurrNet.Packing.BitPacker stream, global::PlayerTutorialManager.TutorialElement value)
        {
            // Read consumes the fields in this same order; reordering either side shifts every
            // later field on the wire.
            global::PurrNet.Packing.Packer<string>.Write(stream, value.title);
            global::PurrNet.Packing.Packer<string>.Write(stream, value.description);
            global::PurrNet.Packing.Packer<global::UnityEngine.Sprite>.Write(stream, value.icon);
        }
        /// <summary>
        /// Direct generated deserializer for PlayerTutorialManager.TutorialElement.
        /// Fields: title, description, icon
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void Read(global::PurrNet.Packing.BitPacker stream, ref global::PlayerTutorialManager.TutorialElement value)
        {
            global::PurrNet.Packing.Packer<string>.Read(stream, ref value.title);
            global::PurrNet.Packing.Packer<string>.Read(stream, ref value.description);
            global::PurrNet.Packing.Packer<global::UnityEngine.Sprite>.Read(stream, ref value.icon);
        }
        /// <summary>
        /// Direct generated delta writer for PlayerTutorialManager.TutorialElement.
        /// Fields: title, description, icon
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool WriteDelta(global::PurrNet.Packing.BitPacker stream, global::PlayerTutorialManager.TutorialElement oldValue, global::PlayerTutorialManager.TutorialElement value)
        {
            // Reserves one bit set to true ahead of the field deltas and keeps its position so it
            // can be cleared later.
            var flagPosition = stream.AdvanceOneBitAndSet();
            bool anyChanges = global::PurrNet.Packing.DeltaPacker<string>.WriteFunc(stream, oldValue.title, value.title);
            // |= on bool does not short-circuit, so every field's delta is written even after an
            // earlier change; ReadDelta reads all three after a true bit, so skipping one would
            // misalign the stream.
            anyChanges |= global::PurrNet.Packing.DeltaPacker<string>.WriteFunc(stream, oldValue.description, value.description);
            anyChanges |= global::PurrNet.Packing.DeltaPacker<global::UnityEngine.Sprite>.WriteFunc(stream, oldValue.icon, value.icon);
            if (!anyChanges)
            {
                // With no field changed, the reserved bit is cleared at its position so the reader
                // sees false; returning false tells the caller no change was written.
                stream.ResetFlagAtAndMovePosition(flagPosition);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Direct generated delta reader for PlayerTutorialManager.TutorialElement.
        /// Fields: title, description, icon
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void ReadDelta(global::PurrNet.Packing.BitPacker stream, global::PlayerTutorialManager.TutorialElement oldValue, ref global::PlayerTutorialManager.TutorialElement value)
        {
            // This is the bit from AdvanceOneBitAndSet: true means all three field deltas follow
            // in write order.
            if (stream.ReadBit())
            {
                global::PurrNet.Packing.DeltaPacker<string>.ReadFunc(stream, oldValue.title, ref value.title);
                global::PurrNet.Packing.DeltaPacker<string>.ReadFunc(stream, oldValue.description, ref value.description);
                global::PurrNet.Packing.DeltaPacker<global::UnityEngine.Sprite>.ReadFunc(stream, oldValue.icon, ref value.icon);
            }
            else
            {
                // False means the writer found no change, so the old value is taken whole and no
                // field data is read.
                value = oldValue;
            }
        }
        [global::PurrNet.Packing.RegisterPackers(-1)]
        internal static void Register_Type_Generated_PurrNet()
        {
            Packer<global::PlayerTutorialManager.TutorialElement>.RegisterWriter(Write);
            DeltaPacker<global::PlayerTutorialManager.TutorialElement>.RegisterWriter(WriteDelta);
            Packer<global::PlayerTutorialManager.TutorialElement>.RegisterReader(Read);
            DeltaPacker<global::PlayerTutorialManager.TutorialElement>.RegisterReader(ReadDelta);
            PurrEquality.Override<global::PlayerTutorialManager.TutorialElement>();
        }
    }
}
