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
public static partial class PlayerManager_State_Serializer
{
    [RegisterPackers(-1)]
    internal static void Register_Type_Generated_PurrNet()
    {
        Packer<global::PlayerManager.State>.RegisterWriter(new WriteFunc<global::PlayerManager.State>(Write));
        DeltaPacker<global::PlayerManager.State>.RegisterWriter(new DeltaWriteFunc<global::PlayerManager.State>(WriteDelta));
        Packer<global::PlayerManager.State>.RegisterReader(new ReadFunc<global::PlayerManager.State>(Read));
        DeltaPacker<global::PlayerManager.State>.RegisterReader(new DeltaReadFunc<global::PlayerManager.State>(ReadDelta));
        PurrEquality.Override<global::PlayerManager.State>();
    }
}
}
