using PurrNet.Packing;
using UnityEngine.Scripting;

namespace PurrNet.CodeGen.Serializers
{
	[GeneratedByIL]
	[Preserve]
	public static partial class SwordMesh_DeformationData_Serializer
	{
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

	[GeneratedByIL]
	[Preserve]
	public static partial class SwordMesh_PaintData_Serializer
	{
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
