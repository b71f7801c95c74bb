/*
 * Serializes SlimeMovement.State, whose only field is the float jumpTimer, for PurrNet's
 * BitPacker. Write and Read send the float in full. WriteDelta sets a flag, writes jumpTimer's
 * delta against oldValue, and clears the flag if DeltaPacker<float> reports no change. ReadDelta
 * follows that flag.
 */
using System.Runtime.CompilerServices;
using PurrNet.Packing;
using UnityEngine.Scripting;

namespace PurrNet.CodeGen.Serializers
{
	[GeneratedByIL]
	[Preserve]
	public static class SlimeMovement_State_Serializer
	{
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Write(BitPacker stream, global::SlimeMovement.State value)
		{
			Packer<float>.Write(stream, value.jumpTimer);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Read(BitPacker stream, ref global::SlimeMovement.State value)
		{
			Packer<float>.Read(stream, ref value.jumpTimer);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool WriteDelta(BitPacker stream, global::SlimeMovement.State oldValue, global::SlimeMovement.State value)
		{
			int flagPosition = stream.AdvanceOneBitAndSet();
			// With a single field, whether the flag stays set rests on this one WriteFunc result
			// alone.
			bool wroteDelta = DeltaPacker<float>.WriteFunc(stream, oldValue.jumpTimer, value.jumpTimer);
			if (!wroteDelta) {
				stream.ResetFlagAtAndMovePosition(flagPosition);
				return false;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void ReadDelta(BitPacker stream, global::SlimeMovement.State oldValue, ref global::SlimeMovement.State value)
		{
			if (stream.ReadBit()) {
				DeltaPacker<float>.ReadFunc(stream, oldValue.jumpTimer, ref value.jumpTimer);
				return;
			}
			// The flag is clear, so jumpTimer was not sent and value takes oldValue's.
			value = oldValue;
		}

		[RegisterPackers(-1)]
		internal static void Register_Type_Generated_PurrNet()
		{
			Packer<global::SlimeMovement.State>.RegisterWriter(Write);
			DeltaPacker<global::SlimeMovement.State>.RegisterWriter(WriteDelta);
			Packer<global::SlimeMovement.State>.RegisterReader(Read);
			DeltaPacker<global::SlimeMovement.State>.RegisterReader(ReadDelta);
			PurrEquality.Override<global::SlimeMovement.State>();
		}
	}
}
