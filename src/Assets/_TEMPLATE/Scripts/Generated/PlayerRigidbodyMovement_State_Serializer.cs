/*
 * Serializes PlayerRigidbodyMovement.State, which has eleven fields. There are five floats
 * (currentSpeed, jumpCooldown, heighestFallingPoint, nonGroundedGravity,
 * attackMoveSpeedMultiplier), three bools (crouching, wasGrounded, isChasing), two nullable
 * Vector3s (knockBack, forceToAdd) and a plain Vector3, SpawnPoint. Write and Read move every
 * field through Packer in that order. WriteDelta reserves one flag bit, runs DeltaPacker for all
 * eleven fields against oldValue, and resets the flag when none of them reported a change.
 * ReadDelta reads the flag first and either decodes the eleven fields in the same order or sets
 * value to oldValue.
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
public static class PlayerRigidbodyMovement_State_Serializer
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Write(BitPacker stream, global::PlayerRigidbodyMovement.State value)
    {
        // These eleven writes set the layout that Read expects. A field added to the state must go
        // in at the same position in Write, Read, WriteDelta and ReadDelta.
        Packer<System.Single>.Write(stream, value.currentSpeed);
        Packer<System.Single>.Write(stream, value.jumpCooldown);
        Packer<System.Single>.Write(stream, value.heighestFallingPoint);
        Packer<System.Single>.Write(stream, value.nonGroundedGravity);
        Packer<System.Single>.Write(stream, value.attackMoveSpeedMultiplier);
        Packer<System.Boolean>.Write(stream, value.crouching);
        Packer<System.Boolean>.Write(stream, value.wasGrounded);
        Packer<System.Boolean>.Write(stream, value.isChasing);
        // knockBack and forceToAdd use the Nullable<Vector3> packer, so a missing value is handled
        // by that packer and not by a branch here. SpawnPoint below is a plain Vector3 and always
        // has a value.
        Packer<System.Nullable<UnityEngine.Vector3>>.Write(stream, value.knockBack);
        Packer<System.Nullable<UnityEngine.Vector3>>.Write(stream, value.forceToAdd);
        Packer<UnityEngine.Vector3>.Write(stream, value.SpawnPoint);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Read(BitPacker stream, ref global::PlayerRigidbodyMovement.State value)
    {
        Packer<System.Single>.Read(stream, ref value.currentSpeed);
        Packer<System.Single>.Read(stream, ref value.jumpCooldown);
        Packer<System.Single>.Read(stream, ref value.heighestFallingPoint);
        Packer<System.Single>.Read(stream, ref value.nonGroundedGravity);
        Packer<System.Single>.Read(stream, ref value.attackMoveSpeedMultiplier);
        Packer<System.Boolean>.Read(stream, ref value.crouching);
        Packer<System.Boolean>.Read(stream, ref value.wasGrounded);
        Packer<System.Boolean>.Read(stream, ref value.isChasing);
        Packer<System.Nullable<UnityEngine.Vector3>>.Read(stream, ref value.knockBack);
        Packer<System.Nullable<UnityEngine.Vector3>>.Read(stream, ref value.forceToAdd);
        Packer<UnityEngine.Vector3>.Read(stream, ref value.SpawnPoint);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool WriteDelta(BitPacker stream, global::PlayerRigidbodyMovement.State oldValue, global::PlayerRigidbodyMovement.State value)
    {
        // flagPosition must be kept to the end of the method, because the reset can only happen
        // after all eleven fields have been tried.
        var flagPosition = stream.AdvanceOneBitAndSet();
        
        // Example: oldValue and value differ only in SpawnPoint. If the first ten calls return
        // false and the eleventh returns true, wroteDelta turns true on the last line. The flag
        // stays set and ReadDelta will decode all eleven entries.
        var wroteDelta = DeltaPacker<System.Single>.WriteFunc(stream, oldValue.currentSpeed, value.currentSpeed);
        wroteDelta |= DeltaPacker<System.Single>.WriteFunc(stream, oldValue.jumpCooldown, value.jumpCooldown);
        wroteDelta |= DeltaPacker<System.Single>.WriteFunc(stream, oldValue.heighestFallingPoint, value.heighestFallingPoint);
        wroteDelta |= DeltaPacker<System.Single>.WriteFunc(stream, oldValue.nonGroundedGravity, value.nonGroundedGravity);
        wroteDelta |= DeltaPacker<System.Single>.WriteFunc(stream, oldValue.attackMoveSpeedMultiplier, value.attackMoveSpeedMultiplier);
        wroteDelta |= DeltaPacker<System.Boolean>.WriteFunc(stream, oldValue.crouching, value.crouching);
        wroteDelta |= DeltaPacker<System.Boolean>.WriteFunc(stream, oldValue.wasGrounded, value.wasGrounded);
        wroteDelta |= DeltaPacker<System.Boolean>.WriteFunc(stream, oldValue.isChasing, value.isChasing);
        wroteDelta |= DeltaPacker<System.Nullable<UnityEngine.Vector3>>.WriteFunc(stream, oldValue.knockBack, value.knockBack);
        wroteDelta |= DeltaPacker<System.Nullable<UnityEngine.Vector3>>.WriteFunc(stream, oldValue.forceToAdd, value.forceToAdd);
        wroteDelta |= DeltaPacker<UnityEngine.Vector3>.WriteFunc(stream, oldValue.SpawnPoint, value.SpawnPoint);
        
        // The flag covers the whole state: one changed field among eleven is enough to keep it,
        // and only a full run of false results resets it.
        if(!wroteDelta)
        {
            stream.ResetFlagAtAndMovePosition(flagPosition);
            return false;
        }
        return true;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void ReadDelta(BitPacker stream, global::PlayerRigidbodyMovement.State oldValue, ref global::PlayerRigidbodyMovement.State value)
    {
        // The flag must be read before any field, because WriteDelta placed it ahead of all field
        // data.
        var hasDelta = stream.ReadBit();
        
        if (hasDelta)
        {
            // Each ReadFunc gets the matching oldValue field as its base and writes into value
            // through ref. value's fields are replaced in the same eleven-step order the writer
            // used.
            DeltaPacker<System.Single>.ReadFunc(stream, oldValue.currentSpeed, ref value.currentSpeed);
            DeltaPacker<System.Single>.ReadFunc(stream, oldValue.jumpCooldown, ref value.jumpCooldown);
            DeltaPacker<System.Single>.ReadFunc(stream, oldValue.heighestFallingPoint, ref value.heighestFallingPoint);
            DeltaPacker<System.Single>.ReadFunc(stream, oldValue.nonGroundedGravity, ref value.nonGroundedGravity);
            DeltaPacker<System.Single>.ReadFunc(stream, oldValue.attackMoveSpeedMultiplier, ref value.attackMoveSpeedMultiplier);
            DeltaPacker<System.Boolean>.ReadFunc(stream, oldValue.crouching, ref value.crouching);
            DeltaPacker<System.Boolean>.ReadFunc(stream, oldValue.wasGrounded, ref value.wasGrounded);
            DeltaPacker<System.Boolean>.ReadFunc(stream, oldValue.isChasing, ref value.isChasing);
            DeltaPacker<System.Nullable<UnityEngine.Vector3>>.ReadFunc(stream, oldValue.knockBack, ref value.knockBack);
            DeltaPacker<System.Nullable<UnityEngine.Vector3>>.ReadFunc(stream, oldValue.forceToAdd, ref value.forceToAdd);
            DeltaPacker<UnityEngine.Vector3>.ReadFunc(stream, oldValue.SpawnPoint, ref value.SpawnPoint);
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
        Packer<global::PlayerRigidbodyMovement.State>.RegisterWriter(Write);
        DeltaPacker<global::PlayerRigidbodyMovement.State>.RegisterWriter(WriteDelta);
        Packer<global::PlayerRigidbodyMovement.State>.RegisterReader(Read);
        DeltaPacker<global::PlayerRigidbodyMovement.State>.RegisterReader(ReadDelta);
        PurrEquality.Override<global::PlayerRigidbodyMovement.State>();
    }
}
}
