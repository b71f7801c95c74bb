/*
 * Packs SwordHandleHandler.State, which holds just the HasHandle bool, for PurrNet's BitPacker. It
 * does this both in full and as a flag-guarded delta against an earlier state, and registers those
 * methods for the type.
 */
using System.Runtime.CompilerServices;
using PurrNet.Packing;
using UnityEngine.Scripting;

namespace PurrNet.CodeGen.Serializers
{
	[GeneratedByIL]
	[Preserve]
	public static class SwordHandleHandler_State_Serializer
	{
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Write(BitPacker stream, SwordHandleHandler.State value)
		{
			Packer<bool>.Write(stream, value.HasHandle);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Read(BitPacker stream, ref SwordHandleHandler.State value)
		{
			Packer<bool>.Read(stream, ref value.HasHandle);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool WriteDelta(BitPacker stream, SwordHandleHandler.State oldValue, SwordHandleHandler.State value)
		{
			// The flag is set before the bool's delta so ReadDelta can tell from one bit whether
			// anything follows. The flag is cleared below when WriteFunc reports no change.
			int flagPosition = stream.AdvanceOneBitAndSet();
			bool wroteDelta = DeltaPacker<bool>.WriteFunc(stream, oldValue.HasHandle, value.HasHandle);
			if (!wroteDelta) {
				stream.ResetFlagAtAndMovePosition(flagPosition);
				return false;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void ReadDelta(BitPacker stream, SwordHandleHandler.State oldValue, ref SwordHandleHandler.State value)
		{
			// A clear flag means HasHandle was not sent, and the fall-through copies the whole of
			// oldValue.
			if (stream.ReadBit()) {
				DeltaPacker<bool>.ReadFunc(stream, oldValue.HasHandle, ref value.HasHandle);
				return;
			}
			value = oldValue;
		}

		[RegisterPackers(-1)]
		internal static void Register_Type_Generated_PurrNet()
		{
			// Binds Write, WriteDelta, Read and ReadDelta for SwordHandleHandler.State and calls
			// PurrEquality.Override for it.
			Packer<SwordHandleHandler.State>.RegisterWriter(Write);
			DeltaPacker<SwordHandleHandler.State>.RegisterWriter(WriteDelta);
			Packer<SwordHandleHandler.State>.RegisterReader(Read);
			DeltaPacker<SwordHandleHandler.State>.RegisterReader(ReadDelta);
			PurrEquality.Override<SwordHandleHandler.State>();
		}
	}
}
