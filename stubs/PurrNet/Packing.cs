// Stand-in for PurrNet's packing: a real bit buffer, Packer/DeltaPacker registries, built-in and field-wise packers, equality and copy helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using PurrNet.Pooling;

namespace PurrNet.Packing
{
    public delegate void WriteFunc<in T>(BitPacker packer, T value);
    public delegate void ReadFunc<T>(BitPacker packer, ref T value);
    public delegate bool DeltaWriteFunc<in T>(BitPacker packer, T oldValue, T newValue);
    public delegate void DeltaReadFunc<T>(BitPacker packer, T oldValue, ref T value);

    public interface IPackedAuto { }
    public interface IPurrEquatable<T> { bool PurrEquals(T other); }
    public interface IDuplicate<T> { T Duplicate(); }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public sealed class GeneratedByILAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RegisterPackersAttribute : Attribute
    {
        public readonly int order;
        public RegisterPackersAttribute(int order = 100) => this.order = order;
    }

    // Bits are stored least significant first; length is the number of bits written.
    public class BitPacker
    {
        byte[] buf = new byte[32];
        public int positionInBits { get; set; }
        public int length { get; private set; }

        void Set(int pos, bool v)
        {
            if (pos >= buf.Length * 8) Array.Resize(ref buf, Math.Max(buf.Length * 2, pos / 8 + 1));
            if (v) buf[pos >> 3] |= (byte)(1 << (pos & 7));
            else buf[pos >> 3] &= (byte)~(1 << (pos & 7));
        }

        public bool WriteBit(bool value)
        {
            Set(positionInBits++, value);
            length = Math.Max(length, positionInBits);
            return value;
        }

        public bool ReadBit()
        {
            int p = positionInBits++;
            if (p >= length) throw new InvalidOperationException("BitPacker: read past the end");
            return (buf[p >> 3] >> (p & 7) & 1) != 0;
        }

        public void AdvanceBit() => positionInBits++;

        public int AdvanceOneBitAndSet()
        {
            int p = positionInBits;
            WriteBit(true);
            return p;
        }

        // Clears the flag written at flagPosition and drops everything written after it.
        public void ResetFlagAtAndMovePosition(int flagPosition)
        {
            Set(flagPosition, false);
            positionInBits = length = flagPosition + 1;
        }

        public void WriteBits(ulong value, int bits) { for (int i = 0; i < bits; i++) WriteBit((value >> i & 1) != 0); }

        public ulong ReadBits(int bits)
        {
            ulong v = 0;
            for (int i = 0; i < bits; i++) if (ReadBit()) v |= 1UL << i;
            return v;
        }
    }

    public static class Packer<T>
    {
        internal static WriteFunc<T> write;
        internal static ReadFunc<T> read;
        public static void RegisterWriter(WriteFunc<T> func) => write = func;
        public static void RegisterReader(ReadFunc<T> func) => read = func;
        public static void Write(BitPacker packer, T value) { if (write == null) Packer.Resolve<T>(); write(packer, value); }
        public static void Read(BitPacker packer, ref T value) { if (read == null) Packer.Resolve<T>(); read(packer, ref value); }
    }

    // Without a registered delta packer: one "changed" bit, then the full value when changed.
    public static class DeltaPacker<T>
    {
        static DeltaWriteFunc<T> write;
        static DeltaReadFunc<T> read;
        public static void RegisterWriter(DeltaWriteFunc<T> func) => write = func;
        public static void RegisterReader(DeltaReadFunc<T> func) => read = func;

        public static bool WriteFunc(BitPacker packer, T oldValue, T newValue)
        {
            Packer.Scan();
            if (write != null) return write(packer, oldValue, newValue);
            if (!packer.WriteBit(!PurrEquality<T>.Equals(oldValue, newValue))) return false;
            Packer<T>.Write(packer, newValue);
            return true;
        }

        public static void ReadFunc(BitPacker packer, T oldValue, ref T value)
        {
            Packer.Scan();
            if (read != null) read(packer, oldValue, ref value);
            else if (packer.ReadBit()) Packer<T>.Read(packer, ref value);
            else value = Packer.Copy(ref oldValue);
        }
    }

    public static class Packer
    {
        static readonly HashSet<Assembly> scanned = new();
        static readonly Dictionary<object, int> refIds = new(ReferenceEqualityComparer.Instance);
        static readonly List<UnityEngine.Object> refs = new() { null };
        static bool dirty = true, scanning;

        static Packer()
        {
            AppDomain.CurrentDomain.AssemblyLoad += (_, _) => dirty = true;
            Num<bool>(1, v => v ? 1UL : 0, v => v != 0);
            Num<byte>(8, v => v, v => (byte)v);
            Num<sbyte>(8, v => (byte)v, v => (sbyte)v);
            Num<short>(16, v => (ushort)v, v => (short)v);
            Num<ushort>(16, v => v, v => (ushort)v);
            Num<char>(16, v => v, v => (char)v);
            Num<int>(32, v => (uint)v, v => (int)v);
            Num<uint>(32, v => v, v => (uint)v);
            Num<long>(64, v => (ulong)v, v => (long)v);
            Num<ulong>(64, v => v, v => v);
            Num<float>(32, v => BitConverter.SingleToUInt32Bits(v), v => BitConverter.UInt32BitsToSingle((uint)v));
            Num<double>(64, BitConverter.DoubleToUInt64Bits, BitConverter.UInt64BitsToDouble);
            Num<PackedULong>(64, v => v.value, v => new PackedULong(v));
            Num<PlayerID>(64, v => v.id.value, v => new PlayerID(v));
            Packer<string>.write = (p, v) =>
            {
                if (!p.WriteBit(v != null)) return;
                var b = Encoding.UTF8.GetBytes(v);
                p.WriteBits((ulong)b.Length, 32);
                foreach (var x in b) p.WriteBits(x, 8);
            };
            Packer<string>.read = (BitPacker p, ref string v) =>
            {
                if (!p.ReadBit()) { v = null; return; }
                var b = new byte[(int)p.ReadBits(32)];
                for (int i = 0; i < b.Length; i++) b[i] = (byte)p.ReadBits(8);
                v = Encoding.UTF8.GetString(b);
            };
        }

        static void Num<T>(int bits, Func<T, ulong> to, Func<ulong, T> from)
        {
            Packer<T>.write = (p, v) => p.WriteBits(to(v), bits);
            Packer<T>.read = (BitPacker p, ref T v) => v = from(p.ReadBits(bits));
        }

        public static T Copy<T>(ref T value) => PurrCopy<T>.Duplicate(ref value);

        // Calls every [RegisterPackers] method of the loaded assemblies that use this one, once, lowest order first.
        internal static void Scan()
        {
            if (!dirty || scanning) return;
            dirty = false;
            scanning = true;
            try
            {
                var me = typeof(Packer).Assembly;
                var name = me.GetName().Name;
                var methods = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => scanned.Add(a) && (a == me || a.GetReferencedAssemblies().Any(r => r.Name == name)))
                    .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                    .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Select(m => (m, a: m.GetCustomAttribute<RegisterPackersAttribute>()))
                    .Where(x => x.a != null).OrderBy(x => x.a.order).ToList();
                foreach (var (m, _) in methods) m.Invoke(null, null);
            }
            finally { scanning = false; }
        }

        internal static void Resolve<T>()
        {
            Scan();
            if (Packer<T>.write != null && Packer<T>.read != null) return;
            var t = typeof(T);
            Type g = t.IsGenericType ? t.GetGenericTypeDefinition() : null;
            string collection = t.IsArray ? nameof(PackCollections.RegisterArray)
                : g == typeof(List<>) ? nameof(PackCollections.RegisterList)
                : g == typeof(Dictionary<,>) ? nameof(PackCollections.RegisterDictionary)
                : g == typeof(DisposableList<>) ? nameof(PackCollections.RegisterDisposableList)
                : g == typeof(Nullable<>) ? nameof(PackCollections.RegisterNullable) : null;
            if (collection != null)
                typeof(PackCollections).GetMethod(collection).MakeGenericMethod(t.IsArray ? new[] { t.GetElementType() } : t.GetGenericArguments()).Invoke(null, null);
            else if (t.IsEnum)
            {
                Packer<T>.write = (p, v) => p.WriteBits((ulong)Convert.ToInt64(v), 64);
                Packer<T>.read = (BitPacker p, ref T v) => v = (T)Enum.ToObject(t, (long)p.ReadBits(64));
            }
            else if (typeof(UnityEngine.Object).IsAssignableFrom(t))
            {
                // Asset and scene references travel as an index into this process's table of referenced objects.
                Packer<T>.write = (p, v) =>
                {
                    if (v is not UnityEngine.Object o) { p.WriteBits(0, 32); return; }
                    if (!refIds.TryGetValue(o, out var i)) { refIds[o] = i = refs.Count; refs.Add(o); }
                    p.WriteBits((ulong)i, 32);
                };
                Packer<T>.read = (BitPacker p, ref T v) => v = (T)(object)refs[(int)p.ReadBits(32)];
            }
            else Fields<T>();
        }

        // Any other struct or class: its instance fields in declaration order (classes get a null bit first).
        static void Fields<T>()
        {
            var t = typeof(T);
            var fs = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => !typeof(Delegate).IsAssignableFrom(f.FieldType)).OrderBy(f => f.MetadataToken)
                .Select(f => (f,
                    w: typeof(Packer).GetMethod(nameof(WBox), BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(f.FieldType).CreateDelegate<Action<BitPacker, object>>(),
                    r: typeof(Packer).GetMethod(nameof(RBox), BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(f.FieldType).CreateDelegate<Func<BitPacker, object>>()))
                .ToArray();
            Packer<T>.write = (p, v) =>
            {
                if (!t.IsValueType && !p.WriteBit(v != null)) return;
                foreach (var (f, w, _) in fs) w(p, f.GetValue(v));
            };
            Packer<T>.read = (BitPacker p, ref T v) =>
            {
                if (!t.IsValueType && !p.ReadBit()) { v = default; return; }
                object o = t.IsValueType || v != null ? v : RuntimeHelpers.GetUninitializedObject(t);
                foreach (var (f, _, r) in fs) f.SetValue(o, r(p));
                v = (T)o;
            };
        }

        static void WBox<F>(BitPacker p, object v) => Packer<F>.Write(p, (F)v);
        static object RBox<F>(BitPacker p) { F v = default; Packer<F>.Read(p, ref v); return v; }
    }

    public static class PackCollections
    {
        static void WriteSeq<T>(BitPacker p, ICollection<T> c)
        {
            if (!p.WriteBit(c != null)) return;
            p.WriteBits((ulong)c.Count, 32);
            foreach (var x in c) Packer<T>.Write(p, x);
        }

        static List<T> ReadSeq<T>(BitPacker p)
        {
            if (!p.ReadBit()) return null;
            int n = (int)p.ReadBits(32);
            var l = new List<T>(n);
            for (int i = 0; i < n; i++) { T x = default; Packer<T>.Read(p, ref x); l.Add(x); }
            return l;
        }

        public static void RegisterArray<T>()
        {
            Packer<T[]>.write = (p, v) => WriteSeq(p, v);
            Packer<T[]>.read = (BitPacker p, ref T[] v) => v = ReadSeq<T>(p)?.ToArray();
        }

        public static void RegisterList<T>()
        {
            Packer<List<T>>.write = (p, v) => WriteSeq(p, v);
            Packer<List<T>>.read = (BitPacker p, ref List<T> v) => v = ReadSeq<T>(p);
        }

        public static void RegisterDisposableList<T>()
        {
            Packer<DisposableList<T>>.write = (p, v) => WriteSeq(p, v.isDisposed ? null : (ICollection<T>)v);
            Packer<DisposableList<T>>.read = (BitPacker p, ref DisposableList<T> v) =>
            {
                var l = ReadSeq<T>(p);
                v = l == null ? default : DisposableList<T>.Create(l);
            };
        }

        public static void RegisterDictionary<TKey, TValue>()
        {
            Packer<Dictionary<TKey, TValue>>.write = (p, v) => WriteSeq(p, v?.Select(kv => (kv.Key, kv.Value)).ToList());
            Packer<Dictionary<TKey, TValue>>.read = (BitPacker p, ref Dictionary<TKey, TValue> v) =>
                v = ReadSeq<(TKey, TValue)>(p)?.ToDictionary(x => x.Item1, x => x.Item2);
        }

        public static void RegisterNullable<T>() where T : struct
        {
            Packer<T?>.write = (p, v) => { if (p.WriteBit(v.HasValue)) Packer<T>.Write(p, v.Value); };
            Packer<T?>.read = (BitPacker p, ref T? v) =>
            {
                T x = default;
                if (p.ReadBit()) { Packer<T>.Read(p, ref x); v = x; }
                else v = null;
            };
        }
    }

    public static class PurrEquality<T>
    {
        static readonly Func<T, T, bool> eq = typeof(IPurrEquatable<T>).IsAssignableFrom(typeof(T))
            ? (a, b) => a is IPurrEquatable<T> x ? x.PurrEquals(b) : b is null
            : EqualityComparer<T>.Default.Equals;
        public static bool Equals(T a, T b) => eq(a, b);
    }

    // Equality and copy are chosen per type on first use (PurrEquals / Duplicate when the type has them), so an override only names the type.
    public static class PurrEquality { public static void Override<D>() => RuntimeHelpers.RunClassConstructor(typeof(PurrEquality<D>).TypeHandle); }

    public static class PurrCopy<T>
    {
        public static T Duplicate(ref T value) => value is IDuplicate<T> d ? d.Duplicate() : value;
    }

    public static class PurrCopy
    {
        public static T Duplicate<T>(ref T value) => PurrCopy<T>.Duplicate(ref value);
        public static void Override<D>() { }
    }
}
