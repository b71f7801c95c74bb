/*
 * Packs PlayerCosmetics.State, which holds five string IDs, into a BitPacker and reads it back.
 * Write and Read move the full value in a fixed field order. WriteDelta and ReadDelta send only
 * what changed from an earlier value, behind one leading flag bit. The registration method hands
 * all four methods to Packer and DeltaPacker for this type.
 */
using System.Runtime.CompilerServices;
using PurrNet.Packing;
using UnityEngine.Scripting;

namespace PurrNet.CodeGen.Serializers
{
	[GeneratedByIL]
	[Preserve]
	public static class PlayerCosmetics_State_Serializer
	{
		/// <summary>
		/// The field order here (color, eyes, mouth, hat, body) is the wire format, and Read must
		/// consume the fields in exactly this order.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Write(BitPacker stream, global::PlayerCosmetics.State value)
		{
			Packer<string>.Write(stream, value.currentColorID);
			Packer<string>.Write(stream, value.currentEyesID);
			Packer<string>.Write(stream, value.currentMouthID);
			Packer<string>.Write(stream, value.currentHatID);
			Packer<string>.Write(stream, value.currentBodyID);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Read(BitPacker stream, ref global::PlayerCosmetics.State value)
		{
			Packer<string>.Read(stream, ref value.currentColorID);
			Packer<string>.Read(stream, ref value.currentEyesID);
			Packer<string>.Read(stream, ref value.currentMouthID);
			Packer<string>.Read(stream, ref value.currentHatID);
			Packer<string>.Read(stream, ref value.currentBodyID);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool WriteDelta(BitPacker stream, global::PlayerCosmetics.State oldValue, global::PlayerCosmetics.State value)
		{
			// Sets a flag bit before the field deltas and keeps its position, so the flag can be
			// cleared if no field changed.
			int flagPosition = stream.AdvanceOneBitAndSet();
			// Uses |= instead of || so that every field's WriteFunc still runs after one reports a
			// change; short-circuiting would leave out later fields that ReadDelta still reads.
			bool wroteDelta = DeltaPacker<string>.WriteFunc(stream, oldValue.currentColorID, value.currentColorID);
			wroteDelta |= DeltaPacker<string>.WriteFunc(stream, oldValue.currentEyesID, value.currentEyesID);
			wroteDelta |= DeltaPacker<string>.WriteFunc(stream, oldValue.currentMouthID, value.currentMouthID);
			wroteDelta |= DeltaPacker<string>.WriteFunc(stream, oldValue.currentHatID, value.currentHatID);
			wroteDelta |= DeltaPacker<string>.WriteFunc(stream, oldValue.currentBodyID, value.currentBodyID);
			// No field reported a change, so the flag is reset at flagPosition and false is
			// returned.
			if (!wroteDelta) {
				stream.ResetFlagAtAndMovePosition(flagPosition);
				return false;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void ReadDelta(BitPacker stream, global::PlayerCosmetics.State oldValue, ref global::PlayerCosmetics.State value)
		{
			// A set flag means all five field deltas follow in WriteDelta's order. A clear flag
			// means none follow, and oldValue is copied.
			if (stream.ReadBit()) {
				DeltaPacker<string>.ReadFunc(stream, oldValue.currentColorID, ref value.currentColorID);
				DeltaPacker<string>.ReadFunc(stream, oldValue.currentEyesID, ref value.currentEyesID);
				DeltaPacker<string>.ReadFunc(stream, oldValue.currentMouthID, ref value.currentMouthID);
				DeltaPacker<string>.ReadFunc(stream, oldValue.currentHatID, ref value.currentHatID);
				DeltaPacker<string>.ReadFunc(stream, oldValue.currentBodyID, ref value.currentBodyID);
				return;
			}
			value = oldValue;
		}

		[RegisterPackers(-1)]
		internal static void Register_Type_Generated_PurrNet()
		{
			Packer<global::PlayerCosmetics.State>.RegisterWriter(Write);
			DeltaPacker<global::PlayerCosmetics.State>.RegisterWriter(WriteDelta);
			Packer<global::PlayerCosmetics.State>.RegisterReader(Read);
			DeltaPacker<global::PlayerCosmetics.State>.RegisterReader(ReadDelta);
			PurrEquality.Override<global::PlayerCosmetics.State>();
		}
	}
}
