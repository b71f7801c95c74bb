/*
 * Serializes PlayerHealth.State, which holds currentHealth as a float, both in full and as a
 * change against a previous state. WriteDelta reserves one flag bit and lets DeltaPacker<float>
 * encode currentHealth relative to oldValue.currentHealth. If that encoder returns false,
 * WriteDelta resets the flag. ReadDelta mirrors this by reading the flag first. Registration
 * installs the four methods and overrides PurrEquality for the type.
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
public static class PlayerHealth_State_Serializer
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Write(BitPacker stream, global::PlayerHealth.State value)
    {
        Packer<System.Single>.Write(stream, value.currentHealth);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Read(BitPacker stream, ref global::PlayerHealth.State value)
    {
        Packer<System.Single>.Read(stream, ref value.currentHealth);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool WriteDelta(BitPacker stream, global::PlayerHealth.State oldValue, global::PlayerHealth.State value)
    {
        var flagPosition = stream.AdvanceOneBitAndSet();
        
        var wroteDelta = DeltaPacker<System.Single>.WriteFunc(stream, oldValue.currentHealth, value.currentHealth);
        
        // Example: the previous state held 100 and the current one also holds 100. If the float
        // WriteFunc returns false, the flag is reset and false is returned, and a reader keeps the
        // 100 from oldValue.
        if(!wroteDelta)
        {
            stream.ResetFlagAtAndMovePosition(flagPosition);
            return false;
        }
        return true;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void ReadDelta(BitPacker stream, global::PlayerHealth.State oldValue, ref global::PlayerHealth.State value)
    {
        var hasDelta = stream.ReadBit();
        
        if (hasDelta)
        {
            DeltaPacker<System.Single>.ReadFunc(stream, oldValue.currentHealth, ref value.currentHealth);
        }
        else
        {
            // Here value takes all of oldValue, not only its currentHealth.
            value = oldValue;
            return;
        }
    }
    
    [RegisterPackers(-1)]
    internal static void Register_Type_Generated_PurrNet()
    {
        Packer<global::PlayerHealth.State>.RegisterWriter(Write);
        DeltaPacker<global::PlayerHealth.State>.RegisterWriter(WriteDelta);
        Packer<global::PlayerHealth.State>.RegisterReader(Read);
        DeltaPacker<global::PlayerHealth.State>.RegisterReader(ReadDelta);
        PurrEquality.Override<global::PlayerHealth.State>();
    }
}
}
