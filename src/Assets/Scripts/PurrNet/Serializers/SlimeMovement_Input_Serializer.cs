/*
 * Packs SlimeMovement.Input, which has no fields. Write and Read are empty, and the delta methods
 * write or skip exactly one bit. Registration still gives the type entries in Packer, DeltaPacker
 * and PurrEquality.
 */
using System.Runtime.CompilerServices;
using PurrNet.Packing;
using UnityEngine.Scripting;

namespace PurrNet.CodeGen.Serializers
{
	[GeneratedByIL]
	[Preserve]
	public static class SlimeMovement_Input_Serializer
	{
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Write(BitPacker stream, SlimeMovement.Input value)
		{
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Read(BitPacker stream, ref SlimeMovement.Input value)
		{
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool WriteDelta(BitPacker stream, SlimeMovement.Input oldValue, SlimeMovement.Input value)
		{
			// One false bit is the whole delta, and ReadDelta's AdvanceBit skips exactly this bit.
			return stream.WriteBit(false);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void ReadDelta(BitPacker stream, SlimeMovement.Input oldValue, ref SlimeMovement.Input value)
		{
			// value is not touched, so it keeps whatever the caller passed in.
			stream.AdvanceBit();
		}

		[RegisterPackers(-1)]
		internal static void Register_Type_Generated_PurrNet()
		{
			Packer<SlimeMovement.Input>.RegisterWriter(Write);
			DeltaPacker<SlimeMovement.Input>.RegisterWriter(WriteDelta);
			Packer<SlimeMovement.Input>.RegisterReader(Read);
			DeltaPacker<SlimeMovement.Input>.RegisterReader(ReadDelta);
			PurrEquality.Override<SlimeMovement.Input>();
		}
	}
}
