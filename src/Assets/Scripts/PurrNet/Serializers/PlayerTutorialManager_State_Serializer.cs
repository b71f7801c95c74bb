/*
 * Converts PlayerTutorialManager.State, the HasQuenched and HasEquippedHandle bools, to and from a
 * BitPacker. Full Write and Read pass both bools in order. The delta pair wraps the per-field
 * deltas behind a single flag bit. Registration hands the methods to Packer and DeltaPacker and
 * calls PurrEquality.Override for the type.
 */
using System.Runtime.CompilerServices;
using PurrNet.Packing;
using UnityEngine.Scripting;

namespace PurrNet.CodeGen.Serializers
{
	[GeneratedByIL]
	[Preserve]
	public static class PlayerTutorialManager_State_Serializer
	{
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Write(BitPacker stream, PlayerTutorialManager.State value)
		{
			Packer<bool>.Write(stream, value.HasQuenched);
			Packer<bool>.Write(stream, value.HasEquippedHandle);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Read(BitPacker stream, ref PlayerTutorialManager.State value)
		{
			Packer<bool>.Read(stream, ref value.HasQuenched);
			Packer<bool>.Read(stream, ref value.HasEquippedHandle);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool WriteDelta(BitPacker stream, PlayerTutorialManager.State oldValue, PlayerTutorialManager.State value)
		{
			// The flag bit is set up front, and its position is needed later to clear it if
			// neither bool differs from oldValue.
			int flagPosition = stream.AdvanceOneBitAndSet();
			bool wroteDelta = DeltaPacker<bool>.WriteFunc(stream, oldValue.HasQuenched, value.HasQuenched);
			wroteDelta |= DeltaPacker<bool>.WriteFunc(stream, oldValue.HasEquippedHandle, value.HasEquippedHandle);
			if (!wroteDelta) {
				stream.ResetFlagAtAndMovePosition(flagPosition);
				return false;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void ReadDelta(BitPacker stream, PlayerTutorialManager.State oldValue, ref PlayerTutorialManager.State value)
		{
			// ReadDelta consumes the fields in exactly WriteDelta's order, HasQuenched then
			// HasEquippedHandle; reordering either side puts the reader out of step with the
			// stream.
			if (stream.ReadBit()) {
				DeltaPacker<bool>.ReadFunc(stream, oldValue.HasQuenched, ref value.HasQuenched);
				DeltaPacker<bool>.ReadFunc(stream, oldValue.HasEquippedHandle, ref value.HasEquippedHandle);
				return;
			}
			value = oldValue;
		}

		[RegisterPackers(-1)]
		internal static void Register_Type_Generated_PurrNet()
		{
			// Each of the four methods is registered for PlayerTutorialManager.State, and
			// PurrEquality.Override is called for the type.
			Packer<PlayerTutorialManager.State>.RegisterWriter(Write);
			DeltaPacker<PlayerTutorialManager.State>.RegisterWriter(WriteDelta);
			Packer<PlayerTutorialManager.State>.RegisterReader(Read);
			DeltaPacker<PlayerTutorialManager.State>.RegisterReader(ReadDelta);
			PurrEquality.Override<PlayerTutorialManager.State>();
		}
	}
}
