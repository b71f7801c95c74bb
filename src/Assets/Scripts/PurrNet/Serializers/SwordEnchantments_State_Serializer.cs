/*
 * Serializes SwordEnchantments.State, a bool plus an EnchantmentType enum, and sends the enum as
 * an int. Full Write and Read and the flag-guarded WriteDelta and ReadDelta all use the same
 * order, isEnchanted then enchantmentType. Registration binds all four methods to the generic
 * packers.
 */
using System.Runtime.CompilerServices;
using PurrNet.Packing;
using UnityEngine.Scripting;

namespace PurrNet.CodeGen.Serializers
{
	[GeneratedByIL]
	[Preserve]
	public static class SwordEnchantments_State_Serializer
	{
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Write(BitPacker stream, SwordEnchantments.State value)
		{
			Packer<bool>.Write(stream, value.isEnchanted);
			// The enum is cast to int and packed with Packer<int>, so the value on the wire is its
			// number, not its name.
			Packer<int>.Write(stream, (int)value.enchantmentType);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Read(BitPacker stream, ref SwordEnchantments.State value)
		{
			Packer<bool>.Read(stream, ref value.isEnchanted);
			// Unsafe.As treats the enum field's storage as an int so that Packer<int> can write
			// into it directly. This matches Write's (int) cast only while the enum is int-sized.
			Packer<int>.Read(stream, ref Unsafe.As<SwordEnchantments.EnchantmentType, int>(ref value.enchantmentType));
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool WriteDelta(BitPacker stream, SwordEnchantments.State oldValue, SwordEnchantments.State value)
		{
			int flagPosition = stream.AdvanceOneBitAndSet();
			bool wroteDelta = DeltaPacker<bool>.WriteFunc(stream, oldValue.isEnchanted, value.isEnchanted);
			// The delta also compares the enums as ints. |= keeps both calls running, so a reader
			// always finds two field deltas behind a set flag.
			wroteDelta |= DeltaPacker<int>.WriteFunc(stream, (int)oldValue.enchantmentType, (int)value.enchantmentType);
			if (!wroteDelta) {
				stream.ResetFlagAtAndMovePosition(flagPosition);
				return false;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void ReadDelta(BitPacker stream, SwordEnchantments.State oldValue, ref SwordEnchantments.State value)
		{
			if (stream.ReadBit()) {
				DeltaPacker<bool>.ReadFunc(stream, oldValue.isEnchanted, ref value.isEnchanted);
				DeltaPacker<int>.ReadFunc(stream, (int)oldValue.enchantmentType, ref Unsafe.As<SwordEnchantments.EnchantmentType, int>(ref value.enchantmentType));
				return;
			}
			value = oldValue;
		}

		[RegisterPackers(-1)]
		internal static void Register_Type_Generated_PurrNet()
		{
			Packer<SwordEnchantments.State>.RegisterWriter(Write);
			DeltaPacker<SwordEnchantments.State>.RegisterWriter(WriteDelta);
			Packer<SwordEnchantments.State>.RegisterReader(Read);
			DeltaPacker<SwordEnchantments.State>.RegisterReader(ReadDelta);
			PurrEquality.Override<SwordEnchantments.State>();
		}
	}
}
