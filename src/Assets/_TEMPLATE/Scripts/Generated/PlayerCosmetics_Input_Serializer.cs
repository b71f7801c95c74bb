/*
 * Serializes PlayerCosmetics.Input over a BitPacker. It has five string fields: newColorID,
 * newEyesID, newMouthID, newHatID and newBodyID. Write and Read move the whole value, while
 * WriteDelta compares each string with the one in oldValue and ReadDelta rebuilds the fields from
 * oldValue and the stream. Both paths depend on the same field order, and the delta path also
 * depends on a single leading flag bit that says whether any per-field data follows. Registration
 * installs the four handlers in Packer and DeltaPacker and overrides PurrEquality.
 */
#pragma warning disable CS0169
#pragma warning disable CS0168
#pragma warning disable CS0162
#pragma warning disable CS0219
using System;
using System.Runtime.CompilerServices;
using PurrNet.Packing;
using PurrNet.Logging;
using PurrNet;
using UnityEngine.Scripting;
namespace PurrNet.CodeGen.Serializers
{
[GeneratedByIL]
[Preserve]
public static class PlayerCosmetics_Input_Serializer
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Write(BitPacker stream, global::PlayerCosmetics.Input value)
    {
        // This field order (colour, eyes, mouth, hat, body) is the order Read relies on. Adding or
        // moving a field means changing all four methods together.
        Packer<System.String>.Write(stream, value.newColorID);
        Packer<System.String>.Write(stream, value.newEyesID);
        Packer<System.String>.Write(stream, value.newMouthID);
        Packer<System.String>.Write(stream, value.newHatID);
        Packer<System.String>.Write(stream, value.newBodyID);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Read(BitPacker stream, ref global::PlayerCosmetics.Input value)
    {
        Packer<System.String>.Read(stream, ref value.newColorID);
        Packer<System.String>.Read(stream, ref value.newEyesID);
        Packer<System.String>.Read(stream, ref value.newMouthID);
        Packer<System.String>.Read(stream, ref value.newHatID);
        Packer<System.String>.Read(stream, ref value.newBodyID);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool WriteDelta(BitPacker stream, global::PlayerCosmetics.Input oldValue, global::PlayerCosmetics.Input value)
    {
        var flagPosition = stream.AdvanceOneBitAndSet();
        
        // The first WriteFunc sets wroteDelta and the four that follow are folded in with |=,
        // which does not short-circuit. Every string is therefore still handed to DeltaPacker
        // after one of them has reported a change.
        var wroteDelta = DeltaPacker<System.String>.WriteFunc(stream, oldValue.newColorID, value.newColorID);
        wroteDelta |= DeltaPacker<System.String>.WriteFunc(stream, oldValue.newEyesID, value.newEyesID);
        wroteDelta |= DeltaPacker<System.String>.WriteFunc(stream, oldValue.newMouthID, value.newMouthID);
        wroteDelta |= DeltaPacker<System.String>.WriteFunc(stream, oldValue.newHatID, value.newHatID);
        wroteDelta |= DeltaPacker<System.String>.WriteFunc(stream, oldValue.newBodyID, value.newBodyID);
        
        // Example: if only the newHatID call returns true, wroteDelta still ends true. The flag
        // stays set, true is returned, and ReadDelta will run all five ReadFunc calls.
        if(!wroteDelta)
        {
            stream.ResetFlagAtAndMovePosition(flagPosition);
            return false;
        }
        return true;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void ReadDelta(BitPacker stream, global::PlayerCosmetics.Input oldValue, ref global::PlayerCosmetics.Input value)
    {
        var hasDelta = stream.ReadBit();
        
        if (hasDelta)
        {
            DeltaPacker<System.String>.ReadFunc(stream, oldValue.newColorID, ref value.newColorID);
            DeltaPacker<System.String>.ReadFunc(stream, oldValue.newEyesID, ref value.newEyesID);
            DeltaPacker<System.String>.ReadFunc(stream, oldValue.newMouthID, ref value.newMouthID);
            DeltaPacker<System.String>.ReadFunc(stream, oldValue.newHatID, ref value.newHatID);
            DeltaPacker<System.String>.ReadFunc(stream, oldValue.newBodyID, ref value.newBodyID);
        }
        else
        {
            // An unset flag means no field data follows, so the reader takes oldValue as it is and
            // reads nothing more for this value.
            value = oldValue;
            return;
        }
    }
    
    [RegisterPackers(-1)]
    internal static void Register_Type_Generated_PurrNet()
    {
        Packer<global::PlayerCosmetics.Input>.RegisterWriter(Write);
        DeltaPacker<global::PlayerCosmetics.Input>.RegisterWriter(WriteDelta);
        Packer<global::PlayerCosmetics.Input>.RegisterReader(Read);
        DeltaPacker<global::PlayerCosmetics.Input>.RegisterReader(ReadDelta);
        PurrEquality.Override<global::PlayerCosmetics.Input>();
    }
}
}
