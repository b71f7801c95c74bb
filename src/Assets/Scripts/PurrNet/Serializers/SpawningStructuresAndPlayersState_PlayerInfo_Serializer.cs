/*
 * Packs SpawningStructuresAndPlayersState.PlayerInfo, made of player, lives and spawnPosition, for
 * PurrNet's BitPacker, either in full or as a delta from a previous value. Write and Read move the
 * three fields through Packer<T> in one shared order. WriteDelta puts a single change bit in front
 * of the per-field deltas and clears it when all three match. ReadDelta inspects that bit before
 * deciding whether to decode fields or reuse the old value. The registration method gives the four
 * methods to Packer and DeltaPacker and adds a PurrEquality override.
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
    public static class SpawningStructuresAndPlayersState_PlayerInfo_Serializer
    {
        /// <summary>
        /// Direct generated serializer for SpawningStructuresAndPlayersState.PlayerInfo.
        /// Fields: player, lives, spawnPosition
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void Write(global::PurrNet.Packing.BitPacker stream, global::SpawningStructuresAndPlayersState.PlayerInfo value)
        {
            // Order player, lives, spawnPosition must match Read exactly, or later fields decode
            // from the wrong bits.
            global::PurrNet.Packing.Packer<global::PurrNet.PlayerID>.Write(stream, value.player);
            global::PurrNet.Packing.Packer<int>.Write(stream, value.lives);
            global::PurrNet.Packing.Packer<global::UnityEngine.Vector3>.Write(stream, value.spawnPosition);
        }
        /// <summary>
        /// Direct generated deserializer for SpawningStructuresAndPlayersState.PlayerInfo.
        /// Fields: player, lives, spawnPosition
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void Read(global::PurrNet.Packing.BitPacker stream, ref global::SpawningStructuresAndPlayersState.PlayerInfo value)
        {
            global::PurrNet.Packing.Packer<global::PurrNet.PlayerID>.Read(stream, ref value.player);
            global::PurrNet.Packing.Packer<int>.Read(stream, ref value.lives);
            global::PurrNet.Packing.Packer<global::UnityEngine.Vector3>.Read(stream, ref value.spawnPosition);
        }
        /// <summary>
        /// Direct generated delta writer for SpawningStructuresAndPlayersState.PlayerInfo.
        /// Fields: player, lives, spawnPosition
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool WriteDelta(global::PurrNet.Packing.BitPacker stream, global::SpawningStructuresAndPlayersState.PlayerInfo oldValue, global::SpawningStructuresAndPlayersState.PlayerInfo value)
        {
            // Reserves one bit set to true and records its position for a possible reset.
            var flagPosition = stream.AdvanceOneBitAndSet();
            bool anyChanges = global::PurrNet.Packing.DeltaPacker<global::PurrNet.PlayerID>.WriteFunc(stream, oldValue.player, value.player);
            // If only lives drops from 3 to 2, the player and spawnPosition deltas are still
            // written, since |= does not short-circuit; anyChanges ends true and the flag stays
            // set.
            anyChanges |= global::PurrNet.Packing.DeltaPacker<int>.WriteFunc(stream, oldValue.lives, value.lives);
            anyChanges |= global::PurrNet.Packing.DeltaPacker<global::UnityEngine.Vector3>.WriteFunc(stream, oldValue.spawnPosition, value.spawnPosition);
            if (!anyChanges)
            {
                // Every field matched, so the flag is cleared at its saved position and the reader
                // sees false; returning false reports no change.
                stream.ResetFlagAtAndMovePosition(flagPosition);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Direct generated delta reader for SpawningStructuresAndPlayersState.PlayerInfo.
        /// Fields: player, lives, spawnPosition
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void ReadDelta(global::PurrNet.Packing.BitPacker stream, global::SpawningStructuresAndPlayersState.PlayerInfo oldValue, ref global::SpawningStructuresAndPlayersState.PlayerInfo value)
        {
            // A true bit means three field deltas follow in write order; a false bit means none
            // do.
            if (stream.ReadBit())
            {
                global::PurrNet.Packing.DeltaPacker<global::PurrNet.PlayerID>.ReadFunc(stream, oldValue.player, ref value.player);
                global::PurrNet.Packing.DeltaPacker<int>.ReadFunc(stream, oldValue.lives, ref value.lives);
                global::PurrNet.Packing.DeltaPacker<global::UnityEngine.Vector3>.ReadFunc(stream, oldValue.spawnPosition, ref value.spawnPosition);
            }
            else
            {
                // No change was written, so the previous value stands and nothing further is read
                // for this struct.
                value = oldValue;
            }
        }
        [global::PurrNet.Packing.RegisterPackers(-1)]
        internal static void Register_Type_Generated_PurrNet()
        {
            Packer<global::SpawningStructuresAndPlayersState.PlayerInfo>.RegisterWriter(Write);
            DeltaPacker<global::SpawningStructuresAndPlayersState.PlayerInfo>.RegisterWriter(WriteDelta);
            Packer<global::SpawningStructuresAndPlayersState.PlayerInfo>.RegisterReader(Read);
            DeltaPacker<global::SpawningStructuresAndPlayersState.PlayerInfo>.RegisterReader(ReadDelta);
            PurrEquality.Override<global::SpawningStructuresAndPlayersState.PlayerInfo>();
        }
    }
}
