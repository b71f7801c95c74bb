/*
 * Serializes PlayerHealth.Input, whose only field is the killButton bool, for PurrNet's BitPacker.
 * The full path writes and reads that bool. The delta path writes a flag bit and then
 * DeltaPacker's encoding of killButton against oldValue, and resets the flag when that call
 * returns false. Registration hands all four methods to Packer and DeltaPacker and overrides
 * PurrEquality.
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
public static class PlayerHealth_Input_Serializer
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Write(BitPacker stream, global::PlayerHealth.Input value)
    {
        Packer<System.Boolean>.Write(stream, value.killButton);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Read(BitPacker stream, ref global::PlayerHealth.Input value)
    {
        Packer<System.Boolean>.Read(stream, ref value.killButton);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool WriteDelta(BitPacker stream, global::PlayerHealth.Input oldValue, global::PlayerHealth.Input value)
    {
        // With a single field, the flag and the field's result move together: wroteDelta is
        // exactly what the killButton WriteFunc returned.
        var flagPosition = stream.AdvanceOneBitAndSet();
        
        var wroteDelta = DeltaPacker<System.Boolean>.WriteFunc(stream, oldValue.killButton, value.killButton);
        
        if(!wroteDelta)
        {
            stream.ResetFlagAtAndMovePosition(flagPosition);
            return false;
        }
        return true;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void ReadDelta(BitPacker stream, global::PlayerHealth.Input oldValue, ref global::PlayerHealth.Input value)
    {
        var hasDelta = stream.ReadBit();
        
        if (hasDelta)
        {
            // oldValue.killButton is the base that DeltaPacker reads against, so the caller must
            // pass the same earlier value the writer compared with.
            DeltaPacker<System.Boolean>.ReadFunc(stream, oldValue.killButton, ref value.killButton);
        }
        else
        {
            value = oldValue;
            return;
        }
    }
    
    [RegisterPackers(-1)]
    internal static void Register_Type_Generated_PurrNet()
    {
        Packer<global::PlayerHealth.Input>.RegisterWriter(Write);
        DeltaPacker<global::PlayerHealth.Input>.RegisterWriter(WriteDelta);
        Packer<global::PlayerHealth.Input>.RegisterReader(Read);
        DeltaPacker<global::PlayerHealth.Input>.RegisterReader(ReadDelta);
        PurrEquality.Override<global::PlayerHealth.Input>();
    }
}
}
