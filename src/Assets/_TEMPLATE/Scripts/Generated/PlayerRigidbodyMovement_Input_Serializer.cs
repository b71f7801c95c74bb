/*
 * Serializes PlayerRigidbodyMovement.Input: a Vector2 direction and three bools, jump, sprint and
 * crouch, in that order. Write and Read carry all four fields. WriteDelta reserves one flag bit,
 * encodes each field against oldValue with the DeltaPacker for its type, and resets that bit if
 * none of the four calls returned true. ReadDelta reads the flag and either decodes the four
 * fields in the same order or sets value to oldValue. Registration installs the four handlers in
 * Packer and DeltaPacker and overrides PurrEquality.
 */
#pragma warning disable CS0169
#pragma warning disable CS0168
#pragma warning disable CS0162
#pragma warning disable CS0219
using System.Runtime.CompilerServices;
using PurrNet.Packing;
using PurrNet.Logging;
using PurrNet;
using UnityEngine.Scripting;
namespace PurrNet.CodeGen.Serializers
{
[GeneratedByIL]
[Preserve]
public static class PlayerRigidbodyMovement_Input_Serializer
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Write(BitPacker stream, global::PlayerRigidbodyMovement.Input value)
    {
        // direction uses the Vector2 packer and the bools use their own, so changing a field's
        // type changes what is written, and both ends must be updated together.
        Packer<UnityEngine.Vector2>.Write(stream, value.direction);
        Packer<System.Boolean>.Write(stream, value.jump);
        Packer<System.Boolean>.Write(stream, value.sprint);
        Packer<System.Boolean>.Write(stream, value.crouch);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Read(BitPacker stream, ref global::PlayerRigidbodyMovement.Input value)
    {
        Packer<UnityEngine.Vector2>.Read(stream, ref value.direction);
        Packer<System.Boolean>.Read(stream, ref value.jump);
        Packer<System.Boolean>.Read(stream, ref value.sprint);
        Packer<System.Boolean>.Read(stream, ref value.crouch);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool WriteDelta(BitPacker stream, global::PlayerRigidbodyMovement.Input oldValue, global::PlayerRigidbodyMovement.Input value)
    {
        var flagPosition = stream.AdvanceOneBitAndSet();
        
        var wroteDelta = DeltaPacker<UnityEngine.Vector2>.WriteFunc(stream, oldValue.direction, value.direction);
        // Each later field is combined with |=, which evaluates its right side every time. jump,
        // sprint and crouch are therefore all handed to DeltaPacker even after direction has
        // reported a change.
        wroteDelta |= DeltaPacker<System.Boolean>.WriteFunc(stream, oldValue.jump, value.jump);
        wroteDelta |= DeltaPacker<System.Boolean>.WriteFunc(stream, oldValue.sprint, value.sprint);
        wroteDelta |= DeltaPacker<System.Boolean>.WriteFunc(stream, oldValue.crouch, value.crouch);
        
        if(!wroteDelta)
        {
            stream.ResetFlagAtAndMovePosition(flagPosition);
            return false;
        }
        return true;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void ReadDelta(BitPacker stream, global::PlayerRigidbodyMovement.Input oldValue, ref global::PlayerRigidbodyMovement.Input value)
    {
        var hasDelta = stream.ReadBit();
        
        if (hasDelta)
        {
            DeltaPacker<UnityEngine.Vector2>.ReadFunc(stream, oldValue.direction, ref value.direction);
            DeltaPacker<System.Boolean>.ReadFunc(stream, oldValue.jump, ref value.jump);
            DeltaPacker<System.Boolean>.ReadFunc(stream, oldValue.sprint, ref value.sprint);
            DeltaPacker<System.Boolean>.ReadFunc(stream, oldValue.crouch, ref value.crouch);
        }
        else
        {
            // Taking oldValue here is what makes an unset flag mean the same input as before for
            // all four fields.
            value = oldValue;
            return;
        }
    }
    
    [RegisterPackers(-1)]
    internal static void Register_Type_Generated_PurrNet()
    {
        Packer<global::PlayerRigidbodyMovement.Input>.RegisterWriter(Write);
        DeltaPacker<global::PlayerRigidbodyMovement.Input>.RegisterWriter(WriteDelta);
        Packer<global::PlayerRigidbodyMovement.Input>.RegisterReader(Read);
        DeltaPacker<global::PlayerRigidbodyMovement.Input>.RegisterReader(ReadDelta);
        PurrEquality.Override<global::PlayerRigidbodyMovement.Input>();
    }
}
}
