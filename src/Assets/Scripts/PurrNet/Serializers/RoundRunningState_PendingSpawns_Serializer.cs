/*
 * Packs RoundRunningState.PendingSpawns, made of player, spawnPos and timer, for PurrNet's
 * BitPacker as a full value or as a delta from a previous value. Full writes and reads go field by
 * field through Packer<T> in one fixed order. WriteDelta reserves one change bit, writes each
 * field's delta through DeltaPacker<T>, and clears that bit when no field differs. ReadDelta reads
 * the bit first and either decodes all three deltas or keeps the old value. Registration hands all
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
    public static class RoundRunningState_PendingSpawns_Serializer
    {
        /// <summary>
        /// Direct generated serializer for RoundRunningState.PendingSpawns.
        /// Fields: player, spawnPos, timer
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void Write(global::PurrNet.Packing.BitPacker stream, global::RoundRunningState.PendingSpawns value)
        {
            // Fixed order player, spawnPos, timer; Read must consume the fields in exactly this
            // order.
            global::PurrNet.Packing.Packer<global::PurrNet.PlayerID>.Write(stream, value.player);
            global::PurrNet.Packing.Packer<global::UnityEngine.Vector3>.Write(stream, value.spawnPos);
            global::PurrNet.Packing.Packer<float>.Write(stream, value.timer);
        }
        /// <summary>
        /// Direct generated deserializer for RoundRunningState.PendingSpawns.
        /// Fields: player, spawnPos, timer
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void Read(global::PurrNet.Packing.BitPacker stream, ref global::RoundRunningState.PendingSpawns value)
        {
            global::PurrNet.Packing.Packer<global::PurrNet.PlayerID>.Read(stream, ref value.player);
            global::PurrNet.Packing.Packer<global::UnityEngine.Vector3>.Read(stream, ref value.spawnPos);
            global::PurrNet.Packing.Packer<float>.Read(stream, ref value.timer);
        }
        /// <summary>
        /// Direct generated delta writer for RoundRunningState.PendingSpawns.
        /// Fields: player, spawnPos, timer
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool WriteDelta(global::PurrNet.Packing.BitPacker stream, global::RoundRunningState.PendingSpawns oldValue, global::RoundRunningState.PendingSpawns value)
        {
            // Reserves a bit set to true and remembers its position in case every field turns out
            // unchanged.
            var flagPosition = stream.AdvanceOneBitAndSet();
            bool anyChanges = global::PurrNet.Packing.DeltaPacker<global::PurrNet.PlayerID>.WriteFunc(stream, oldValue.player, value.player);
            // Non-short-circuit |= keeps every field's delta in the stream: with only player
            // changed, spawnPos and timer still write their unchanged-delta output, so ReadDelta's
            // three reads line up.
            anyChanges |= global::PurrNet.Packing.DeltaPacker<global::UnityEngine.Vector3>.WriteFunc(stream, oldValue.spawnPos, value.spawnPos);
            anyChanges |= global::PurrNet.Packing.DeltaPacker<float>.WriteFunc(stream, oldValue.timer, value.timer);
            if (!anyChanges)
            {
                // Clears the reserved bit so the reader takes the unchanged path; false reports
                // that nothing differed.
                stream.ResetFlagAtAndMovePosition(flagPosition);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Direct generated delta reader for RoundRunningState.PendingSpawns.
        /// Fields: player, spawnPos, timer
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void ReadDelta(global::PurrNet.Packing.BitPacker stream, global::RoundRunningState.PendingSpawns oldValue, ref global::RoundRunningState.PendingSpawns value)
        {
            // Must read the same single bit WriteDelta reserved, before any field data.
            if (stream.ReadBit())
            {
                global::PurrNet.Packing.DeltaPacker<global::PurrNet.PlayerID>.ReadFunc(stream, oldValue.player, ref value.player);
                global::PurrNet.Packing.DeltaPacker<global::UnityEngine.Vector3>.ReadFunc(stream, oldValue.spawnPos, ref value.spawnPos);
                global::PurrNet.Packing.DeltaPacker<float>.ReadFunc(stream, oldValue.timer, ref value.timer);
            }
            else
            {
                // Nothing changed on the writer side, so the previous value is reused and no field
                // bits are consumed.
                value = oldValue;
            }
        }
        [global::PurrNet.Packing.RegisterPackers(-1)]
        internal static void Register_Type_Generated_PurrNet()
        {
            Packer<global::RoundRunningState.PendingSpawns>.RegisterWriter(Write);
            DeltaPacker<global::RoundRunningState.PendingSpawns>.RegisterWriter(WriteDelta);
            Packer<global::RoundRunningState.PendingSpawns>.RegisterReader(Read);
            DeltaPacker<global::RoundRunningState.PendingSpawns>.RegisterReader(ReadDelta);
            PurrEquality.Override<global::RoundRunningState.PendingSpawns>();
        }
    }
}
