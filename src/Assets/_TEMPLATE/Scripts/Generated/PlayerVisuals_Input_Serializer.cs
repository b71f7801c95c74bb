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
public static partial class PlayerVisuals_Input_Serializer
{
    [RegisterPackers(-1)]
    internal static void Register_Type_Generated_PurrNet()
    {
        Packer<global::PlayerVisuals.Input>.RegisterWriter(new WriteFunc<global::PlayerVisuals.Input>(Write));
        DeltaPacker<global::PlayerVisuals.Input>.RegisterWriter(new DeltaWriteFunc<global::PlayerVisuals.Input>(WriteDelta));
        Packer<global::PlayerVisuals.Input>.RegisterReader(new ReadFunc<global::PlayerVisuals.Input>(Read));
        DeltaPacker<global::PlayerVisuals.Input>.RegisterReader(new DeltaReadFunc<global::PlayerVisuals.Input>(ReadDelta));
        PurrCopy.Override<global::PlayerVisuals.Input>();
        PurrEquality.Override<global::PlayerVisuals.Input>();
    }
}
}
