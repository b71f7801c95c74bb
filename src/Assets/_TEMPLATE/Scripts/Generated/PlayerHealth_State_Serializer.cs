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
public static partial class PlayerHealth_State_Serializer
{
    [RegisterPackers(-1)]
    internal static void Register_Type_Generated_PurrNet()
    {
        Packer<global::PlayerHealth.State>.RegisterWriter(new WriteFunc<global::PlayerHealth.State>(Write));
        DeltaPacker<global::PlayerHealth.State>.RegisterWriter(new DeltaWriteFunc<global::PlayerHealth.State>(WriteDelta));
        Packer<global::PlayerHealth.State>.RegisterReader(new ReadFunc<global::PlayerHealth.State>(Read));
        DeltaPacker<global::PlayerHealth.State>.RegisterReader(new DeltaReadFunc<global::PlayerHealth.State>(ReadDelta));
        PurrEquality.Override<global::PlayerHealth.State>();
    }
}
}
