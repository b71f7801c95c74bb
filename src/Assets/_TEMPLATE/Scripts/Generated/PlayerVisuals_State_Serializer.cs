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
public static partial class PlayerVisuals_State_Serializer
{
    [RegisterPackers(-1)]
    internal static void Register_Type_Generated_PurrNet()
    {
        Packer<global::PlayerVisuals.State>.RegisterWriter(new WriteFunc<global::PlayerVisuals.State>(Write));
        DeltaPacker<global::PlayerVisuals.State>.RegisterWriter(new DeltaWriteFunc<global::PlayerVisuals.State>(WriteDelta));
        Packer<global::PlayerVisuals.State>.RegisterReader(new ReadFunc<global::PlayerVisuals.State>(Read));
        DeltaPacker<global::PlayerVisuals.State>.RegisterReader(new DeltaReadFunc<global::PlayerVisuals.State>(ReadDelta));
        PurrCopy.Override<global::PlayerVisuals.State>();
        PurrEquality.Override<global::PlayerVisuals.State>();
    }
}
}
