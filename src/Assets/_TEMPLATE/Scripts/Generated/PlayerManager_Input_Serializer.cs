/*
 * Serializes PlayerManager.Input, a single steamUsername string, for a BitPacker. Write and Read
 * carry the string as it is. WriteDelta places DeltaPacker<string>'s comparison with oldValue
 * behind one flag bit and returns whether that comparison wrote anything. ReadDelta reads the flag
 * and either decodes the string against the one in oldValue or sets value to oldValue.
 * Registration installs all four methods in Packer and DeltaPacker and overrides PurrEquality.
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
public static class PlayerManager_Input_Serializer
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Write(BitPacker stream, global::PlayerManager.Input value)
    {
        Packer<System.String>.Write(stream, value.steamUsername);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Read(BitPacker stream, ref global::PlayerManager.Input value)
    {
        Packer<System.String>.Read(stream, ref value.steamUsername);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool WriteDelta(BitPacker stream, global::PlayerManager.Input oldValue, global::PlayerManager.Input value)
    {
        var flagPosition = stream.AdvanceOneBitAndSet();
        
        // With only one field, the result of this call alone decides whether the flag bit stays
        // set and whether the caller gets true.
        var wroteDelta = DeltaPacker<System.String>.WriteFunc(stream, oldValue.steamUsername, value.steamUsername);
        
        if(!wroteDelta)
        {
            stream.ResetFlagAtAndMovePosition(flagPosition);
            return false;
        }
        return true;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void ReadDelta(BitPacker stream, global::PlayerManager.Input oldValue, ref global::PlayerManager.Input value)
    {
        var hasDelta = stream.ReadBit();
        
        if (hasDelta)
        {
            DeltaPacker<System.String>.ReadFunc(stream, oldValue.steamUsername, ref value.steamUsername);
        }
        else
        {
            // value is set to oldValue as a whole, so its steamUsername carries over whether or
            // not it is null.
            value = oldValue;
            return;
        }
    }
    
    [RegisterPackers(-1)]
    internal static void Register_Type_Generated_PurrNet()
    {
        Packer<global::PlayerManager.Input>.RegisterWriter(Write);
        DeltaPacker<global::PlayerManager.Input>.RegisterWriter(WriteDelta);
        Packer<global::PlayerManager.Input>.RegisterReader(Read);
        DeltaPacker<global::PlayerManager.Input>.RegisterReader(ReadDelta);
        PurrEquality.Override<global::PlayerManager.Input>();
    }
}
}
