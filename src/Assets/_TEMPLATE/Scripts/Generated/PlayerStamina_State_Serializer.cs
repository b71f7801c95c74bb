#pragma warning disable CS0169
#pragma warning disable CS0168
#pragma warning disable CS0162
#pragma warning disable CS0219
using System.Runtime.CompilerServices;
using PurrNet.Packing;
using PurrNet.Logging;
using PurrNet;
using UnityEngine.Scripting;
#pragma warning disable CS0169
#pragma warning disable CS0168
#pragma warning disable CS0162
#pragma warning disable CS0219
namespace PurrNet.CodeGen.Serializers
{
[GeneratedByIL]
[Preserve]
public static partial class PlayerStamina_State_Serializer
{
    [RegisterPackers(-1)]
    internal static void Register_Type_Generated_PurrNet()
    {
        Packer<global::PlayerStamina.State>.RegisterWriter(new WriteFunc<global::PlayerStamina.State>(Write));
        DeltaPacker<global::PlayerStamina.State>.RegisterWriter(new DeltaWriteFunc<global::PlayerStamina.State>(WriteDelta));
        Packer<global::PlayerStamina.State>.RegisterReader(new ReadFunc<global::PlayerStamina.State>(Read));
        DeltaPacker<global::PlayerStamina.State>.RegisterReader(new DeltaReadFunc<global::PlayerStamina.State>(ReadDelta));
        PurrEquality.Override<global::PlayerStamina.State>();
    }
}
}
