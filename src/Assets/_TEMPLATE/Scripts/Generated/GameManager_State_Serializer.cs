/*
 * Serializes GameManager.State over a BitPacker. Write and Read put nothing on the stream.
 * WriteDelta always emits a single false bit, and ReadDelta reads one bit and sets value to
 * oldValue when it is false. Register_Type_Generated_PurrNet hands the four methods to Packer and
 * DeltaPacker and overrides PurrEquality for the type.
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
/// <summary>
/// Preserve stops Unity's managed code stripping from removing this class and its registration
/// method.
/// </summary>
[GeneratedByIL]
[Preserve]
public static class GameManager_State_Serializer
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Write(BitPacker stream, global::GameManager.State value)
    {
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Read(BitPacker stream, ref global::GameManager.State value)
    {
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool WriteDelta(BitPacker stream, global::GameManager.State oldValue, global::GameManager.State value)
    {
        // Returns whatever WriteBit reports for the false bit, so the result depends on BitPacker
        // and not on a comparison of the two values.
        return stream.WriteBit(false);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void ReadDelta(BitPacker stream, global::GameManager.State oldValue, ref global::GameManager.State value)
    {
        if (!stream.ReadBit())
        {
            value = oldValue;
            return;
        }
    }
    
    [RegisterPackers(-1)]
    internal static void Register_Type_Generated_PurrNet()
    {
        Packer<global::GameManager.State>.RegisterWriter(Write);
        DeltaPacker<global::GameManager.State>.RegisterWriter(WriteDelta);
        Packer<global::GameManager.State>.RegisterReader(Read);
        DeltaPacker<global::GameManager.State>.RegisterReader(ReadDelta);
        PurrEquality.Override<global::GameManager.State>();
    }
}
}
