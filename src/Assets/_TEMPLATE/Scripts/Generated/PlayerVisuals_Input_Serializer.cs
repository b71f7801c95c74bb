/*
 * Serializes PlayerVisuals.Input: directionInput (nullable Vector2), sprintInput (nullable bool)
 * and normalizedPitch (nullable float), in that order. Write and Read carry the three fields
 * through the packers for their nullable types. WriteDelta places their per-field DeltaPacker
 * encodings, each against oldValue, behind one flag bit and resets that bit if none reported a
 * change; ReadDelta mirrors this. Unlike most of the serializers here, registration overrides
 * PurrCopy as well as PurrEquality for this type.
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
public static class PlayerVisuals_Input_Serializer
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Write(BitPacker stream, global::PlayerVisuals.Input value)
    {
        // Every field is nullable, so each Packer call is for the Nullable type, and null is
        // encoded by that packer rather than tested here.
        Packer<System.Nullable<UnityEngine.Vector2>>.Write(stream, value.directionInput);
        Packer<System.Nullable<System.Boolean>>.Write(stream, value.sprintInput);
        Packer<System.Nullable<System.Single>>.Write(stream, value.normalizedPitch);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Read(BitPacker stream, ref global::PlayerVisuals.Input value)
    {
        Packer<System.Nullable<UnityEngine.Vector2>>.Read(stream, ref value.directionInput);
        Packer<System.Nullable<System.Boolean>>.Read(stream, ref value.sprintInput);
        Packer<System.Nullable<System.Single>>.Read(stream, ref value.normalizedPitch);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool WriteDelta(BitPacker stream, global::PlayerVisuals.Input oldValue, global::PlayerVisuals.Input value)
    {
        var flagPosition = stream.AdvanceOneBitAndSet();
        
        var wroteDelta = DeltaPacker<System.Nullable<UnityEngine.Vector2>>.WriteFunc(stream, oldValue.directionInput, value.directionInput);
        // |= keeps evaluating, so sprintInput and normalizedPitch are still written after
        // directionInput reports a change. ReadDelta reads all three whenever the flag is set.
        wroteDelta |= DeltaPacker<System.Nullable<System.Boolean>>.WriteFunc(stream, oldValue.sprintInput, value.sprintInput);
        wroteDelta |= DeltaPacker<System.Nullable<System.Single>>.WriteFunc(stream, oldValue.normalizedPitch, value.normalizedPitch);
        
        if(!wroteDelta)
        {
            stream.ResetFlagAtAndMovePosition(flagPosition);
            return false;
        }
        return true;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void ReadDelta(BitPacker stream, global::PlayerVisuals.Input oldValue, ref global::PlayerVisuals.Input value)
    {
        var hasDelta = stream.ReadBit();
        
        if (hasDelta)
        {
            DeltaPacker<System.Nullable<UnityEngine.Vector2>>.ReadFunc(stream, oldValue.directionInput, ref value.directionInput);
            DeltaPacker<System.Nullable<System.Boolean>>.ReadFunc(stream, oldValue.sprintInput, ref value.sprintInput);
            DeltaPacker<System.Nullable<System.Single>>.ReadFunc(stream, oldValue.normalizedPitch, ref value.normalizedPitch);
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
        Packer<global::PlayerVisuals.Input>.RegisterWriter(Write);
        DeltaPacker<global::PlayerVisuals.Input>.RegisterWriter(WriteDelta);
        Packer<global::PlayerVisuals.Input>.RegisterReader(Read);
        DeltaPacker<global::PlayerVisuals.Input>.RegisterReader(ReadDelta);
        // Only the PlayerVisuals serializers call PurrCopy.Override; the others stop at
        // PurrEquality.
        PurrCopy.Override<global::PlayerVisuals.Input>();
        PurrEquality.Override<global::PlayerVisuals.Input>();
    }
}
}
