/*
 * Serializes PlayerManager.State, a username string followed by a weaponsMade int, both in full
 * and as deltas. The full pair writes and reads the two fields in that order. The delta pair
 * places DeltaPacker encodings of both fields, each relative to oldValue, behind one flag bit, and
 * the writer resets that bit when no field reported a change. Registration installs the four
 * handlers and overrides PurrEquality.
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
public static class PlayerManager_State_Serializer
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Write(BitPacker stream, global::PlayerManager.State value)
    {
        Packer<System.String>.Write(stream, value.username);
        Packer<System.Int32>.Write(stream, value.weaponsMade);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Read(BitPacker stream, ref global::PlayerManager.State value)
    {
        Packer<System.String>.Read(stream, ref value.username);
        Packer<System.Int32>.Read(stream, ref value.weaponsMade);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool WriteDelta(BitPacker stream, global::PlayerManager.State oldValue, global::PlayerManager.State value)
    {
        var flagPosition = stream.AdvanceOneBitAndSet();
        
        var wroteDelta = DeltaPacker<System.String>.WriteFunc(stream, oldValue.username, value.username);
        // Example: username is unchanged and weaponsMade goes from 2 to 3. If the string call
        // returns false and the int call returns true, wroteDelta ends true and the flag is kept.
        wroteDelta |= DeltaPacker<System.Int32>.WriteFunc(stream, oldValue.weaponsMade, value.weaponsMade);
        
        if(!wroteDelta)
        {
            stream.ResetFlagAtAndMovePosition(flagPosition);
            return false;
        }
        return true;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void ReadDelta(BitPacker stream, global::PlayerManager.State oldValue, ref global::PlayerManager.State value)
    {
        var hasDelta = stream.ReadBit();
        
        if (hasDelta)
        {
            // Each type keeps its own DeltaPacker, string first and then int, and this order must
            // match the writer exactly.
            DeltaPacker<System.String>.ReadFunc(stream, oldValue.username, ref value.username);
            DeltaPacker<System.Int32>.ReadFunc(stream, oldValue.weaponsMade, ref value.weaponsMade);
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
        Packer<global::PlayerManager.State>.RegisterWriter(Write);
        DeltaPacker<global::PlayerManager.State>.RegisterWriter(WriteDelta);
        Packer<global::PlayerManager.State>.RegisterReader(Read);
        DeltaPacker<global::PlayerManager.State>.RegisterReader(ReadDelta);
        PurrEquality.Override<global::PlayerManager.State>();
    }
}
}
