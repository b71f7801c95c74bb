/*
 * Holds two serializers for SwordMesh data. DeformationData is a Vector3 position plus four
 * floats, and PaintData is a float, a Vector3 and another float. Each class packs its struct in
 * full with Write and Read, and as a change set with WriteDelta and ReadDelta. In the change set,
 * one leading flag bit says whether per-field deltas follow, and a clear flag makes the reader
 * reuse oldValue. The two classes share no state, and each registers its own four methods with
 * Packer and DeltaPacker for its type.
 */
using System.Runtime.CompilerServices;
using PurrNet.Packing;
using UnityEngine;
using UnityEngine.Scripting;

namespace PurrNet.CodeGen.Serializers
{
	[GeneratedByIL]
	[Preserve]
	public static class SwordMesh_DeformationData_Serializer
	{
		/// <summary>
		/// Sends localDeformPosition first, then hammerRadius, hammerStrength, hammerSmoothing and
		/// currentSwordHeat; Read and both delta methods follow this same order.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Write(BitPacker stream, SwordMesh.DeformationData value)
		{
			Packer<Vector3>.Write(stream, value.localDeformPosition);
			Packer<float>.Write(stream, value.hammerRadius);
			Packer<float>.Write(stream, value.hammerStrength);
			Packer<float>.Write(stream, value.hammerSmoothing);
			Packer<float>.Write(stream, value.currentSwordHeat);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Read(BitPacker stream, ref SwordMesh.DeformationData value)
		{
			Packer<Vector3>.Read(stream, ref value.localDeformPosition);
			Packer<float>.Read(stream, ref value.hammerRadius);
			Packer<float>.Read(stream, ref value.hammerStrength);
			Packer<float>.Read(stream, ref value.hammerSmoothing);
			Packer<float>.Read(stream, ref value.currentSwordHeat);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool WriteDelta(BitPacker stream, SwordMesh.DeformationData oldValue, SwordMesh.DeformationData value)
		{
			int flagPosition = stream.AdvanceOneBitAndSet();
			// The Vector3 position goes through DeltaPacker<Vector3> and the other four fields
			// through DeltaPacker<float>. Each result is ORed in, so all five fields get their
			// WriteFunc call once the flag is set.
			bool wroteDelta = DeltaPacker<Vector3>.WriteFunc(stream, oldValue.localDeformPosition, value.localDeformPosition);
			wroteDelta |= DeltaPacker<float>.WriteFunc(stream, oldValue.hammerRadius, value.hammerRadius);
			wroteDelta |= DeltaPacker<float>.WriteFunc(stream, oldValue.hammerStrength, value.hammerStrength);
			wroteDelta |= DeltaPacker<float>.WriteFunc(stream, oldValue.hammerSmoothing, value.hammerSmoothing);
			wroteDelta |= DeltaPacker<float>.WriteFunc(stream, oldValue.currentSwordHeat, value.currentSwordHeat);
			// Example: a repeated hammer hit with the same position, radius, strength, smoothing
			// and heat leaves wroteDelta false if every WriteFunc reports no change, and the
			// reserved flag is then cleared.
			if (!wroteDelta) {
				stream.ResetFlagAtAndMovePosition(flagPosition);
				return false;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void ReadDelta(BitPacker stream, SwordMesh.DeformationData oldValue, ref SwordMesh.DeformationData value)
		{
			// Fields are read in WriteDelta's order; any mismatch would shift the bits of every
			// following field.
			if (stream.ReadBit()) {
				DeltaPacker<Vector3>.ReadFunc(stream, oldValue.localDeformPosition, ref value.localDeformPosition);
				DeltaPacker<float>.ReadFunc(stream, oldValue.hammerRadius, ref value.hammerRadius);
				DeltaPacker<float>.ReadFunc(stream, oldValue.hammerStrength, ref value.hammerStrength);
				DeltaPacker<float>.ReadFunc(stream, oldValue.hammerSmoothing, ref value.hammerSmoothing);
				DeltaPacker<float>.ReadFunc(stream, oldValue.currentSwordHeat, ref value.currentSwordHeat);
				return;
			}
			value = oldValue;
		}

		[RegisterPackers(-1)]
		internal static void Register_Type_Generated_PurrNet()
		{
			Packer<SwordMesh.DeformationData>.RegisterWriter(Write);
			DeltaPacker<SwordMesh.DeformationData>.RegisterWriter(WriteDelta);
			Packer<SwordMesh.DeformationData>.RegisterReader(Read);
			DeltaPacker<SwordMesh.DeformationData>.RegisterReader(ReadDelta);
			PurrEquality.Override<SwordMesh.DeformationData>();
		}
	}

	/// <summary>
	/// Uses the same flag-guarded pattern for PaintData, whose field order is sharpnessDecrease,
	/// localPaintPosition, whetstoneRadius. Unlike in DeformationData, the Vector3 sits in the
	/// middle, and every method keeps that order.
	/// </summary>
	[GeneratedByIL]
	[Preserve]
	public static class SwordMesh_PaintData_Serializer
	{
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Write(BitPacker stream, SwordMesh.PaintData value)
		{
			Packer<float>.Write(stream, value.sharpnessDecrease);
			Packer<Vector3>.Write(stream, value.localPaintPosition);
			Packer<float>.Write(stream, value.whetstoneRadius);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Read(BitPacker stream, ref SwordMesh.PaintData value)
		{
			Packer<float>.Read(stream, ref value.sharpnessDecrease);
			Packer<Vector3>.Read(stream, ref value.localPaintPosition);
			Packer<float>.Read(stream, ref value.whetstoneRadius);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool WriteDelta(BitPacker stream, SwordMesh.PaintData oldValue, SwordMesh.PaintData value)
		{
			// The flag bit is reserved before the three field deltas, and its position lets the
			// no-change branch reset it.
			int flagPosition = stream.AdvanceOneBitAndSet();
			bool wroteDelta = DeltaPacker<float>.WriteFunc(stream, oldValue.sharpnessDecrease, value.sharpnessDecrease);
			// Uses |= rather than || so that whetstoneRadius is still written after an earlier
			// field reports a change.
			wroteDelta |= DeltaPacker<Vector3>.WriteFunc(stream, oldValue.localPaintPosition, value.localPaintPosition);
			wroteDelta |= DeltaPacker<float>.WriteFunc(stream, oldValue.whetstoneRadius, value.whetstoneRadius);
			if (!wroteDelta) {
				stream.ResetFlagAtAndMovePosition(flagPosition);
				return false;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void ReadDelta(BitPacker stream, SwordMesh.PaintData oldValue, ref SwordMesh.PaintData value)
		{
			// With the flag set, the three deltas are read against oldValue in write order; with
			// the flag clear, value takes oldValue as is.
			if (stream.ReadBit()) {
				DeltaPacker<float>.ReadFunc(stream, oldValue.sharpnessDecrease, ref value.sharpnessDecrease);
				DeltaPacker<Vector3>.ReadFunc(stream, oldValue.localPaintPosition, ref value.localPaintPosition);
				DeltaPacker<float>.ReadFunc(stream, oldValue.whetstoneRadius, ref value.whetstoneRadius);
				return;
			}
			value = oldValue;
		}

		[RegisterPackers(-1)]
		internal static void Register_Type_Generated_PurrNet()
		{
			Packer<SwordMesh.PaintData>.RegisterWriter(Write);
			DeltaPacker<SwordMesh.PaintData>.RegisterWriter(WriteDelta);
			Packer<SwordMesh.PaintData>.RegisterReader(Read);
			DeltaPacker<SwordMesh.PaintData>.RegisterReader(ReadDelta);
			PurrEquality.Override<SwordMesh.PaintData>();
		}
	}
}
