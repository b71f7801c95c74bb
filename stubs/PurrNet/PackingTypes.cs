// Stand-in for PurrNet's small value types: PlayerID, PackedULong, IMath<T>, and namespaces the game only imports.
using System;
using PurrNet.Packing;

namespace PurrNet.Packing
{
    public struct PackedULong : IEquatable<PackedULong>
    {
        public ulong value;
        public PackedULong(ulong value) => this.value = value;
        public static implicit operator ulong(PackedULong p) => p.value;
        public bool Equals(PackedULong other) => value == other.value;
        public override bool Equals(object obj) => obj is PackedULong p && Equals(p);
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString();
    }
}

namespace PurrNet
{
    public interface IMath<T>
    {
        T Add(T a, T b) => a;
        T Negate(T a) => a;
        T Scale(T a, float b) => a;
    }

    public partial struct PlayerID : IEquatable<PlayerID>
    {
        public PlayerID(ulong id) => this.id = new PackedULong(id);
        public PackedULong id { get; }
        public bool Equals(PlayerID other) => id.value == other.id.value;
        public override bool Equals(object obj) => obj is PlayerID p && Equals(p);
        public override int GetHashCode() => id.GetHashCode();
        public override string ToString() => $"PlayerID:{id.value}";
        public static bool operator ==(PlayerID a, PlayerID b) => a.Equals(b);
        public static bool operator !=(PlayerID a, PlayerID b) => !a.Equals(b);
    }
}

namespace PurrNet.StateMachine { internal static class Namespace { } }
namespace PurrNet.Prediction.Steering { internal static class Namespace { } }
namespace PurrNet.Prediction.Voxels { internal static class Namespace { } }
