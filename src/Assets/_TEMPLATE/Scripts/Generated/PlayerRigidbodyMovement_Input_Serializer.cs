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
public static partial class PlayerRigidbodyMovement_Input_Serializer
{
    [RegisterPackers(-1)]
    internal static void Register_Type_Generated_PurrNet()
    {
        Packer<global::PlayerRigidbodyMovement.Input>.RegisterWriter(new WriteFunc<global::PlayerRigidbodyMovement.Input>(Write));
        DeltaPacker<global::PlayerRigidbodyMovement.Input>.RegisterWriter(new DeltaWriteFunc<global::PlayerRigidbodyMovement.Input>(WriteDelta));
        Packer<global::PlayerRigidbodyMovement.Input>.RegisterReader(new ReadFunc<global::PlayerRigidbodyMovement.Input>(Read));
        DeltaPacker<global::PlayerRigidbodyMovement.Input>.RegisterReader(new DeltaReadFunc<global::PlayerRigidbodyMovement.Input>(ReadDelta));
        PurrEquality.Override<global::PlayerRigidbodyMovement.Input>();
    }
}
}
