/*
 * Serializes PlayerInventory.State, the holdingHammer and holdingWhetstone bools, for PurrNet's
 * BitPacker, either in full or as a delta against an earlier state. The delta form is one flag bit
 * followed by per-field deltas. When the flag is clear, the reader copies the whole old state.
 * Registration binds these methods to the generic packers for the type.
 */
using System.Runtime.CompilerServices;
using PurrNet.Packing;
using UnityEngine.Scripting;

namespace PurrNet.CodeGen.Serializers
{
	[GeneratedByIL]
	[Preserve]
	public static class PlayerInventory_State_Serializer
	{
		/// <summary>
		/// Writes two bools in a fixed order, hammer then whetstone, and Read below mirrors that
		/// order.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Write(BitPacker stream, global::PlayerInventory.State value)
		{
			Packer<bool>.Write(stream, value.holdingHammer);
			Packer<bool>.Write(stream, value.holdingWhetstone);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Read(BitPacker stream, ref global::PlayerInventory.State value)
		{
			Packer<bool>.Read(stream, ref value.holdingHammer);
			Packer<bool>.Read(stream, ref value.holdingWhetstone);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool WriteDelta(BitPacker stream, global::PlayerInventory.State oldValue, global::PlayerInventory.State value)
		{
			int flagPosition = stream.AdvanceOneBitAndSet();
			bool wroteDelta = DeltaPacker<bool>.WriteFunc(stream, oldValue.holdingHammer, value.holdingHammer);
			// |= keeps the second WriteFunc call running even when the first has already reported
			// a change, so whenever the flag stays set, both field deltas are in the stream.
			wroteDelta |= DeltaPacker<bool>.WriteFunc(stream, oldValue.holdingWhetstone, value.holdingWhetstone);
			if (!wroteDelta) {
				stream.ResetFlagAtAndMovePosition(flagPosition);
				return false;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void ReadDelta(BitPacker stream, global::PlayerInventory.State oldValue, ref global::PlayerInventory.State value)
		{
			if (stream.ReadBit()) {
				DeltaPacker<bool>.ReadFunc(stream, oldValue.holdingHammer, ref value.holdingHammer);
				DeltaPacker<bool>.ReadFunc(stream, oldValue.holdingWhetstone, ref value.holdingWhetstone);
				return;
			}
			// With the flag clear, nothing else was written for this value, so it becomes oldValue
			// unchanged.
			value = oldValue;
		}

		[RegisterPackers(-1)]
		internal static void Register_Type_Generated_PurrNet()
		{
			Packer<global::PlayerInventory.State>.RegisterWriter(Write);
			DeltaPacker<global::PlayerInventory.State>.RegisterWriter(WriteDelta);
			Packer<global::PlayerInventory.State>.RegisterReader(Read);
			DeltaPacker<global::PlayerInventory.State>.RegisterReader(ReadDelta);
			PurrEquality.Override<global::PlayerInventory.State>();
		}
	}
}
