using PurrNet.Packing;
using UnityEngine.Scripting;

namespace PurrNet.CodeGen.Serializers
{
	[GeneratedByIL]
	[Preserve]
	public static partial class SlimeMovement_Input_Serializer
	{
		[RegisterPackers(-1)]
		internal static void Register_Type_Generated_PurrNet()
		{
			Packer<SlimeMovement.Input>.RegisterWriter(Write);
			DeltaPacker<SlimeMovement.Input>.RegisterWriter(WriteDelta);
			Packer<SlimeMovement.Input>.RegisterReader(Read);
			DeltaPacker<SlimeMovement.Input>.RegisterReader(ReadDelta);
			PurrEquality.Override<SlimeMovement.Input>();
		}
	}
}
