/*
 * Serializes PlayerInteractManager.Input, a single interactStart bool, over a BitPacker. Full
 * writes and reads carry the bool directly. The delta writer spends one flag bit and keeps it set
 * if DeltaPacker<bool> returns true for interactStart; otherwise it resets the flag and returns
 * false. The delta reader branches on that flag, either decoding interactStart against oldValue or
 * taking oldValue as a whole. Registration installs the four handlers and overrides PurrEquality.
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
public static class PlayerInteractManager_Input_Serializer
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Write(BitPacker stream, global::PlayerInteractManager.Input value)
    {
        Packer<System.Boolean>.Write(stream, value.interactStart);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Read(BitPacker stream, ref global::PlayerInteractManager.Input value)
    {
        Packer<System.Boolean>.Read(stream, ref value.interactStart);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool WriteDelta(BitPacker stream, global::PlayerInteractManager.Input oldValue, global::PlayerInteractManager.Input value)
    {
        // AdvanceOneBitAndSet runs before the field is written, so the flag sits ahead of the
        // field bits, which is where ReadDelta looks first.
        var flagPosition = stream.AdvanceOneBitAndSet();
        
        var wroteDelta = DeltaPacker<System.Boolean>.WriteFunc(stream, oldValue.interactStart, value.interactStart);
        
        if(!wroteDelta)
        {
            stream.ResetFlagAtAndMovePosition(flagPosition);
            return false;
        }
        return true;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void ReadDelta(BitPacker stream, global::PlayerInteractManager.Input oldValue, ref global::PlayerInteractManager.Input value)
    {
        // hasDelta is the flag WriteDelta left. Writer and reader must agree on this one-bit
        // prefix for every delta message.
        var hasDelta = stream.ReadBit();
        
        if (hasDelta)
        {
            DeltaPacker<System.Boolean>.ReadFunc(stream, oldValue.interactStart, ref value.interactStart);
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
        Packer<global::PlayerInteractManager.Input>.RegisterWriter(Write);
        DeltaPacker<global::PlayerInteractManager.Input>.RegisterWriter(WriteDelta);
        Packer<global::PlayerInteractManager.Input>.RegisterReader(Read);
        DeltaPacker<global::PlayerInteractManager.Input>.RegisterReader(ReadDelta);
        PurrEquality.Override<global::PlayerInteractManager.Input>();
    }
}
}
