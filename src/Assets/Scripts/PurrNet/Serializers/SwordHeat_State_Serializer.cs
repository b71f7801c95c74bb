/*
 * Serializes SwordHeat.State, whose single field is the IsQuenched bool, for PurrNet's packers.
 * Only IsQuenched passes through these methods, either in full or as a delta behind a flag bit.
 */
using System.Runtime.CompilerServices;
using PurrNet.Packing;
using UnityEngine.Scripting;

namespace PurrNet.CodeGen.Serializers
{
	[GeneratedByIL]
	[Preserve]
	public static class SwordHeat_State_Serializer
	{
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Write(BitPacker stream, SwordHeat.State value)
		{
			Packer<bool>.Write(stream, value.IsQuenched);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Read(BitPacker stream, ref SwordHeat.State value)
		{
			Packer<bool>.Read(stream, ref value.IsQuenched);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool WriteDelta(BitPacker stream, SwordHeat.State oldValue, SwordHeat.State value)
		{
			int flagPosition = stream.AdvanceOneBitAndSet();
			bool wroteDelta = DeltaPacker<bool>.WriteFunc(stream, oldValue.IsQuenched, value.IsQuenched);
			// If IsQuenched's WriteFunc reported no change, the flag is reset and false tells the
			// caller that no delta was written.
			if (!wroteDelta) {
				stream.ResetFlagAtAndMovePosition(flagPosition);
				return false;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void ReadDelta(BitPacker stream, SwordHeat.State oldValue, ref SwordHeat.State value)
		{
			// Mirrors WriteDelta: with the flag set, it reads IsQuenched's delta relative to
			// oldValue; with the flag clear, it copies oldValue.
			if (stream.ReadBit()) {
				DeltaPacker<bool>.ReadFunc(stream, oldValue.IsQuenched, ref value.IsQuenched);
				return;
			}
			value = oldValue;
		}

		[RegisterPackers(-1)]
		internal static void Register_Type_Generated_PurrNet()
		{
			Packer<SwordHeat.State>.RegisterWriter(Write);
			DeltaPacker<SwordHeat.State>.RegisterWriter(WriteDelta);
			Packer<SwordHeat.State>.RegisterReader(Read);
			DeltaPacker<SwordHeat.State>.RegisterReader(ReadDelta);
			PurrEquality.Override<SwordHeat.State>();
		}
	}
}
