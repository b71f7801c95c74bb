using System.Runtime.CompilerServices;
using PurrNet.Packing;
using UnityEngine.Scripting;

namespace PurrNet.CodeGen.Serializers
{
	[GeneratedByIL]
	[Preserve]
	public static partial class SlimeMovement_State_Serializer
	{
		[RegisterPackers(-1)]
		internal static void Register_Type_Generated_PurrNet()
		{
			Packer<global::SlimeMovement.State>.RegisterWriter(Write);
			DeltaPacker<global::SlimeMovement.State>.RegisterWriter(WriteDelta);
			Packer<global::SlimeMovement.State>.RegisterReader(Read);
			DeltaPacker<global::SlimeMovement.State>.RegisterReader(ReadDelta);
			PurrEquality.Override<global::SlimeMovement.State>();
		}
	}
}
