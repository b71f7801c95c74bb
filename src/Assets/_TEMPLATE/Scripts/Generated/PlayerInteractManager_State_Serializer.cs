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
public static partial class PlayerInteractManager_State_Serializer
{
    [RegisterPackers(-1)]
    internal static void Register_Type_Generated_PurrNet()
    {
        Packer<global::PlayerInteractManager.State>.RegisterWriter(new WriteFunc<global::PlayerInteractManager.State>(Write));
        DeltaPacker<global::PlayerInteractManager.State>.RegisterWriter(new DeltaWriteFunc<global::PlayerInteractManager.State>(WriteDelta));
        Packer<global::PlayerInteractManager.State>.RegisterReader(new ReadFunc<global::PlayerInteractManager.State>(Read));
        DeltaPacker<global::PlayerInteractManager.State>.RegisterReader(new DeltaReadFunc<global::PlayerInteractManager.State>(ReadDelta));
        PurrEquality.Override<global::PlayerInteractManager.State>();
    }
}
}
