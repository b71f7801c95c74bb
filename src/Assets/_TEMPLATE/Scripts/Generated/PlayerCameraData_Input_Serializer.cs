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
public static partial class PlayerCameraData_Input_Serializer
{
    [RegisterPackers(-1)]
    internal static void Register_Type_Generated_PurrNet()
    {
        Packer<global::PlayerCameraData.Input>.RegisterWriter(new WriteFunc<global::PlayerCameraData.Input>(Write));
        DeltaPacker<global::PlayerCameraData.Input>.RegisterWriter(new DeltaWriteFunc<global::PlayerCameraData.Input>(WriteDelta));
        Packer<global::PlayerCameraData.Input>.RegisterReader(new ReadFunc<global::PlayerCameraData.Input>(Read));
        DeltaPacker<global::PlayerCameraData.Input>.RegisterReader(new DeltaReadFunc<global::PlayerCameraData.Input>(ReadDelta));
        PurrEquality.Override<global::PlayerCameraData.Input>();
    }
}
}
