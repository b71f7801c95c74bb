/*
 * Serializes PlayerStamina.State, whose one field is the stamina float, both whole and as a delta
 * from a previous state. WriteDelta places a flag bit and lets DeltaPacker<float> encode stamina
 * against oldValue.stamina. If that encoder returns false, it resets the flag and returns false.
 * ReadDelta reads the flag and either decodes stamina from the value in oldValue or sets value to
 * oldValue. Registration installs the four handlers and overrides PurrEquality.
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
public static class PlayerStamina_State_Serializer
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Write(BitPacker stream, global::PlayerStamina.State value)
    {
        Packer<System.Single>.Write(stream, value.stamina);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Read(BitPacker stream, ref global::PlayerStamina.State value)
    {
        Packer<System.Single>.Read(stream, ref value.stamina);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool WriteDelta(BitPacker stream, global::PlayerStamina.State oldValue, global::PlayerStamina.State value)
    {
        var flagPosition = stream.AdvanceOneBitAndSet();
        
        // Example: if stamina moves from 50 to 45 and this call returns true, the flag stays set
        // and the method returns true, so the reader decodes stamina against 50.
        var wroteDelta = DeltaPacker<System.Single>.WriteFunc(stream, oldValue.stamina, value.stamina);
        
        if(!wroteDelta)
        {
            stream.ResetFlagAtAndMovePosition(flagPosition);
            return false;
        }
        return true;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void ReadDelta(BitPacker stream, global::PlayerStamina.State oldValue, ref global::PlayerStamina.State value)
    {
        var hasDelta = stream.ReadBit();
        
        if (hasDelta)
        {
            DeltaPacker<System.Single>.ReadFunc(stream, oldValue.stamina, ref value.stamina);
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
        Packer<global::PlayerStamina.State>.RegisterWriter(Write);
        DeltaPacker<global::PlayerStamina.State>.RegisterWriter(WriteDelta);
        Packer<global::PlayerStamina.State>.RegisterReader(Read);
        DeltaPacker<global::PlayerStamina.State>.RegisterReader(ReadDelta);
        PurrEquality.Override<global::PlayerStamina.State>();
    }
}
}
