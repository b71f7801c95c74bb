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
public static partial class PlayerCameraData_State_Serializer
{
    [RegisterPackers(-1)]
    internal static void Register_Type_Generated_PurrNet()
    {
        Packer<global::PlayerCameraData.State>.RegisterWriter(new WriteFunc<global::PlayerCameraData.State>(Write));
        DeltaPacker<global::PlayerCameraData.State>.RegisterWriter(new DeltaWriteFunc<global::PlayerCameraData.State>(WriteDelta));
        Packer<global::PlayerCameraData.State>.RegisterReader(new ReadFunc<global::PlayerCameraData.State>(Read));
        DeltaPacker<global::PlayerCameraData.State>.RegisterReader(new DeltaReadFunc<global::PlayerCameraData.State>(ReadDelta));
        PurrEquality.Override<global::PlayerCameraData.State>();
    }
}
}
