/*
 * Converts PlayerCameraData.Input to and from a BitPacker; its two nullable Vector3 fields go
 * CameraForward first, then CameraPosition. Write and Read handle the whole value field by field
 * through Packer. WriteDelta and ReadDelta carry each field against an earlier value, behind one
 * leading flag bit that tells the reader whether any field data follows. Both pairs must visit the
 * fields in the same order, or the reader would take CameraForward's bits as CameraPosition's.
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
public static class PlayerCameraData_Input_Serializer
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Write(BitPacker stream, global::PlayerCameraData.Input value)
    {
        Packer<System.Nullable<UnityEngine.Vector3>>.Write(stream, value.CameraForward);
        Packer<System.Nullable<UnityEngine.Vector3>>.Write(stream, value.CameraPosition);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Read(BitPacker stream, ref global::PlayerCameraData.Input value)
    {
        // Reads straight into the caller's fields through ref, in the order Write used.
        Packer<System.Nullable<UnityEngine.Vector3>>.Read(stream, ref value.CameraForward);
        Packer<System.Nullable<UnityEngine.Vector3>>.Read(stream, ref value.CameraPosition);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool WriteDelta(BitPacker stream, global::PlayerCameraData.Input oldValue, global::PlayerCameraData.Input value)
    {
        // Reserves the flag bit ahead of any field data; flagPosition keeps its place so it can be
        // reset if no field reports a change.
        var flagPosition = stream.AdvanceOneBitAndSet();
        
        var wroteDelta = DeltaPacker<System.Nullable<UnityEngine.Vector3>>.WriteFunc(stream, oldValue.CameraForward, value.CameraForward);
        // The |= operator evaluates both sides, so the CameraPosition WriteFunc still runs after
        // CameraForward has reported a change. Each field's part must be on the stream for
        // ReadDelta to stay aligned.
        wroteDelta |= DeltaPacker<System.Nullable<UnityEngine.Vector3>>.WriteFunc(stream, oldValue.CameraPosition, value.CameraPosition);
        
        if(!wroteDelta)
        {
            stream.ResetFlagAtAndMovePosition(flagPosition);
            return false;
        }
        return true;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void ReadDelta(BitPacker stream, global::PlayerCameraData.Input oldValue, ref global::PlayerCameraData.Input value)
    {
        var hasDelta = stream.ReadBit();
        
        if (hasDelta)
        {
            DeltaPacker<System.Nullable<UnityEngine.Vector3>>.ReadFunc(stream, oldValue.CameraForward, ref value.CameraForward);
            DeltaPacker<System.Nullable<UnityEngine.Vector3>>.ReadFunc(stream, oldValue.CameraPosition, ref value.CameraPosition);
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
        Packer<global::PlayerCameraData.Input>.RegisterWriter(Write);
        DeltaPacker<global::PlayerCameraData.Input>.RegisterWriter(WriteDelta);
        Packer<global::PlayerCameraData.Input>.RegisterReader(Read);
        DeltaPacker<global::PlayerCameraData.Input>.RegisterReader(ReadDelta);
        PurrEquality.Override<global::PlayerCameraData.Input>();
    }
}
}
