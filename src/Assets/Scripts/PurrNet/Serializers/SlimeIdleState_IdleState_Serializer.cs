/*
 * Serializes SlimeIdleState.IdleState, which has no fields packed here. Full Write and Read move
 * no data. The delta pair exchanges a single bit so the reader stays aligned with the writer.
 */
using System.Runtime.CompilerServices;
using PurrNet.Packing;
using UnityEngine.Scripting;

namespace PurrNet.CodeGen.Serializers
{
	[GeneratedByIL]
	[Preserve]
	public static class SlimeIdleState_IdleState_Serializer
	{
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Write(BitPacker stream, SlimeIdleState.IdleState value)
		{
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Read(BitPacker stream, ref SlimeIdleState.IdleState value)
		{
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool WriteDelta(BitPacker stream, SlimeIdleState.IdleState oldValue, SlimeIdleState.IdleState value)
		{
			// Writes one false bit and returns whatever WriteBit returns; no field data follows.
			return stream.WriteBit(false);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void ReadDelta(BitPacker stream, SlimeIdleState.IdleState oldValue, ref SlimeIdleState.IdleState value)
		{
			// Skips the one bit that WriteDelta wrote and leaves value as it is.
			stream.AdvanceBit();
		}

		[RegisterPackers(-1)]
		internal static void Register_Type_Generated_PurrNet()
		{
			Packer<SlimeIdleState.IdleState>.RegisterWriter(Write);
			DeltaPacker<SlimeIdleState.IdleState>.RegisterWriter(WriteDelta);
			Packer<SlimeIdleState.IdleState>.RegisterReader(Read);
			DeltaPacker<SlimeIdleState.IdleState>.RegisterReader(ReadDelta);
			PurrEquality.Override<SlimeIdleState.IdleState>();
		}
	}
}
