/*
 * Serializes PlayerVisuals.State: lastValidDirectionInput (nullable Vector2), lastSprintInput
 * (nullable bool), pitch (float) and needsHandsLayer (bool), in that order. Write and Read carry
 * all four fields through Packer. WriteDelta reserves a flag bit, asks DeltaPacker for each
 * field's change against oldValue, and resets the flag when none reported one. ReadDelta reads
 * that flag and either decodes the four fields or sets value to oldValue. Registration installs
 * the four handlers and overrides both PurrCopy and PurrEquality.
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
public static class PlayerVisuals_State_Serializer
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Write(BitPacker stream, global::PlayerVisuals.State value)
    {
        Packer<System.Nullable<UnityEngine.Vector2>>.Write(stream, value.lastValidDirectionInput);
        Packer<System.Nullable<System.Boolean>>.Write(stream, value.lastSprintInput);
        // pitch and needsHandsLayer are plain types, unlike the two nullable fields before them,
        // so they use the non-nullable packers. The matching field in Input, normalizedPitch, is
        // nullable.
        Packer<System.Single>.Write(stream, value.pitch);
        Packer<System.Boolean>.Write(stream, value.needsHandsLayer);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Read(BitPacker stream, ref global::PlayerVisuals.State value)
    {
        Packer<System.Nullable<UnityEngine.Vector2>>.Read(stream, ref value.lastValidDirectionInput);
        Packer<System.Nullable<System.Boolean>>.Read(stream, ref value.lastSprintInput);
        Packer<System.Single>.Read(stream, ref value.pitch);
        Packer<System.Boolean>.Read(stream, ref value.needsHandsLayer);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool WriteDelta(BitPacker stream, global::PlayerVisuals.State oldValue, global::PlayerVisuals.State value)
    {
        var flagPosition = stream.AdvanceOneBitAndSet();
        
        var wroteDelta = DeltaPacker<System.Nullable<UnityEngine.Vector2>>.WriteFunc(stream, oldValue.lastValidDirectionInput, value.lastValidDirectionInput);
        wroteDelta |= DeltaPacker<System.Nullable<System.Boolean>>.WriteFunc(stream, oldValue.lastSprintInput, value.lastSprintInput);
        // Example: pitch goes from 10 to 12 and only pitch's WriteFunc returns true. wroteDelta
        // turns true here and stays true through needsHandsLayer, so the flag is kept and the
        // method returns true.
        wroteDelta |= DeltaPacker<System.Single>.WriteFunc(stream, oldValue.pitch, value.pitch);
        wroteDelta |= DeltaPacker<System.Boolean>.WriteFunc(stream, oldValue.needsHandsLayer, value.needsHandsLayer);
        
        if(!wroteDelta)
        {
            stream.ResetFlagAtAndMovePosition(flagPosition);
            return false;
        }
        return true;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void ReadDelta(BitPacker stream, global::PlayerVisuals.State oldValue, ref global::PlayerVisuals.State value)
    {
        var hasDelta = stream.ReadBit();
        
        if (hasDelta)
        {
            DeltaPacker<System.Nullable<UnityEngine.Vector2>>.ReadFunc(stream, oldValue.lastValidDirectionInput, ref value.lastValidDirectionInput);
            DeltaPacker<System.Nullable<System.Boolean>>.ReadFunc(stream, oldValue.lastSprintInput, ref value.lastSprintInput);
            DeltaPacker<System.Single>.ReadFunc(stream, oldValue.pitch, ref value.pitch);
            DeltaPacker<System.Boolean>.ReadFunc(stream, oldValue.needsHandsLayer, ref value.needsHandsLayer);
        }
        else
        {
            // An unset flag means none of the four fields was sent, so value takes oldValue's last
            // direction, sprint, pitch and hands-layer state together.
            value = oldValue;
            return;
        }
    }
    
    [RegisterPackers(-1)]
    internal static void Register_Type_Generated_PurrNet()
    {
        Packer<global::PlayerVisuals.State>.RegisterWriter(Write);
        DeltaPacker<global::PlayerVisuals.State>.RegisterWriter(WriteDelta);
        Packer<global::PlayerVisuals.State>.RegisterReader(Read);
        DeltaPacker<global::PlayerVisuals.State>.RegisterReader(ReadDelta);
        PurrCopy.Override<global::PlayerVisuals.State>();
        PurrEquality.Override<global::PlayerVisuals.State>();
    }
}
}
