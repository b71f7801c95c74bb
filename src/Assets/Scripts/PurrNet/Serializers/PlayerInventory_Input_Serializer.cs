/*
 * Serializes PlayerInventory.Input, the two bools equipHammer and equipWhetstone, for PurrNet's
 * packers. A full write sends both bools. A delta write puts a flag bit first, then each field's
 * delta against the previous input. Register_Type_Generated_PurrNet wires all four methods into
 * Packer and DeltaPacker.
 */
using System.Runtime.CompilerServices;
using PurrNet.Packing;
using UnityEngine.Scripting;

namespace PurrNet.CodeGen.Serializers
{
	[GeneratedByIL]
	[Preserve]
	public static class PlayerInventory_Input_Serializer
	{
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Write(BitPacker stream, PlayerInventory.Input value)
		{
			Packer<bool>.Write(stream, value.equipHammer);
			Packer<bool>.Write(stream, value.equipWhetstone);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Read(BitPacker stream, ref PlayerInventory.Input value)
		{
			Packer<bool>.Read(stream, ref value.equipHammer);
			Packer<bool>.Read(stream, ref value.equipWhetstone);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool WriteDelta(BitPacker stream, PlayerInventory.Input oldValue, PlayerInventory.Input value)
		{
			// The flag bit's position is kept so that ResetFlagAtAndMovePosition can clear the
			// flag when neither bool changed.
			int flagPosition = stream.AdvanceOneBitAndSet();
			bool wroteDelta = DeltaPacker<bool>.WriteFunc(stream, oldValue.equipHammer, value.equipHammer);
			// Example: equipHammer stays false and equipWhetstone goes from false to true. If the
			// first WriteFunc returns false and the second returns true, wroteDelta ends true and
			// the flag stays set.
			wroteDelta |= DeltaPacker<bool>.WriteFunc(stream, oldValue.equipWhetstone, value.equipWhetstone);
			if (!wroteDelta) {
				stream.ResetFlagAtAndMovePosition(flagPosition);
				return false;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void ReadDelta(BitPacker stream, PlayerInventory.Input oldValue, ref PlayerInventory.Input value)
		{
			// Reads the flag that WriteDelta wrote; both bool deltas are read only when the flag
			// is set.
			if (stream.ReadBit()) {
				DeltaPacker<bool>.ReadFunc(stream, oldValue.equipHammer, ref value.equipHammer);
				DeltaPacker<bool>.ReadFunc(stream, oldValue.equipWhetstone, ref value.equipWhetstone);
				return;
			}
			value = oldValue;
		}

		[RegisterPackers(-1)]
		internal static void Register_Type_Generated_PurrNet()
		{
			Packer<PlayerInventory.Input>.RegisterWriter(Write);
			DeltaPacker<PlayerInventory.Input>.RegisterWriter(WriteDelta);
			Packer<PlayerInventory.Input>.RegisterReader(Read);
			DeltaPacker<PlayerInventory.Input>.RegisterReader(ReadDelta);
			PurrEquality.Override<PlayerInventory.Input>();
		}
	}
}
