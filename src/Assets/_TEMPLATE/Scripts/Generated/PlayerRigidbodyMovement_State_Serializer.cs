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
public static partial class PlayerRigidbodyMovement_State_Serializer
{
    [RegisterPackers(-1)]
    internal static void Register_Type_Generated_PurrNet()
    {
        Packer<global::PlayerRigidbodyMovement.State>.RegisterWriter(new WriteFunc<global::PlayerRigidbodyMovement.State>(Write));
        DeltaPacker<global::PlayerRigidbodyMovement.State>.RegisterWriter(new DeltaWriteFunc<global::PlayerRigidbodyMovement.State>(WriteDelta));
        Packer<global::PlayerRigidbodyMovement.State>.RegisterReader(new ReadFunc<global::PlayerRigidbodyMovement.State>(Read));
        DeltaPacker<global::PlayerRigidbodyMovement.State>.RegisterReader(new DeltaReadFunc<global::PlayerRigidbodyMovement.State>(ReadDelta));
        PurrEquality.Override<global::PlayerRigidbodyMovement.State>();
    }
}
}
