/*
 * Serializes PlayerInteractManager.State: heldItem and tempInteractable, each a nullable
 * PredictedComponentID from PurrNet.Prediction. Write and Read pass both fields through Packer in
 * that order. WriteDelta reserves a flag bit, asks DeltaPacker to encode each field against
 * oldValue, and resets the flag when neither call returned true. ReadDelta reads the flag and
 * either decodes both fields or sets value to oldValue. Registration installs the four handlers in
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
public static class PlayerInteractManager_State_Serializer
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Write(BitPacker stream, global::PlayerInteractManager.State value)
    {
        // Nullable fields go through the Packer for the Nullable type itself, so a null heldItem
        // or tempInteractable is handled by that packer and not tested here.
        Packer<System.Nullable<PurrNet.Prediction.PredictedComponentID>>.Write(stream, value.heldItem);
        Packer<System.Nullable<PurrNet.Prediction.PredictedComponentID>>.Write(stream, value.tempInteractable);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Read(BitPacker stream, ref global::PlayerInteractManager.State value)
    {
        Packer<System.Nullable<PurrNet.Prediction.PredictedComponentID>>.Read(stream, ref value.heldItem);
        Packer<System.Nullable<PurrNet.Prediction.PredictedComponentID>>.Read(stream, ref value.tempInteractable);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool WriteDelta(BitPacker stream, global::PlayerInteractManager.State oldValue, global::PlayerInteractManager.State value)
    {
        var flagPosition = stream.AdvanceOneBitAndSet();
        
        var wroteDelta = DeltaPacker<System.Nullable<PurrNet.Prediction.PredictedComponentID>>.WriteFunc(stream, oldValue.heldItem, value.heldItem);
        // Example: if heldItem's WriteFunc returns false and tempInteractable's returns true,
        // wroteDelta becomes true on this line and both field entries stay on the stream.
        wroteDelta |= DeltaPacker<System.Nullable<PurrNet.Prediction.PredictedComponentID>>.WriteFunc(stream, oldValue.tempInteractable, value.tempInteractable);
        
        if(!wroteDelta)
        {
            stream.ResetFlagAtAndMovePosition(flagPosition);
            return false;
        }
        return true;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void ReadDelta(BitPacker stream, global::PlayerInteractManager.State oldValue, ref global::PlayerInteractManager.State value)
    {
        var hasDelta = stream.ReadBit();
        
        if (hasDelta)
        {
            DeltaPacker<System.Nullable<PurrNet.Prediction.PredictedComponentID>>.ReadFunc(stream, oldValue.heldItem, ref value.heldItem);
            // Reads must follow the write order, heldItem then tempInteractable, each against the
            // matching field of oldValue.
            DeltaPacker<System.Nullable<PurrNet.Prediction.PredictedComponentID>>.ReadFunc(stream, oldValue.tempInteractable, ref value.tempInteractable);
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
        Packer<global::PlayerInteractManager.State>.RegisterWriter(Write);
        DeltaPacker<global::PlayerInteractManager.State>.RegisterWriter(WriteDelta);
        Packer<global::PlayerInteractManager.State>.RegisterReader(Read);
        DeltaPacker<global::PlayerInteractManager.State>.RegisterReader(ReadDelta);
        PurrEquality.Override<global::PlayerInteractManager.State>();
    }
}
}
