using PurrNet.Packing;
using UnityEngine.Scripting;

namespace PurrNet.CodeGen.Serializers
{
	[GeneratedByIL]
	[Preserve]
	public static partial class SwordEnchantments_State_Serializer
	{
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
