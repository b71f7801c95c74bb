// Stand-in for PurrNet's pooling: DisposableList<T>, a struct over a pooled List<T>; every copy sees the same list and its disposal.
using System;
using System.Collections;
using System.Collections.Generic;
using PurrNet.Packing;

namespace PurrNet.Pooling
{
    public struct DisposableList<T> : IList<T>, IReadOnlyList<T>, IDisposable, IDuplicate<DisposableList<T>>, IPurrEquatable<DisposableList<T>>
    {
        sealed class Box { public List<T> list; }
        static readonly Stack<List<T>> pool = new();
        Box box;

        public static DisposableList<T> Create() => new() { box = new Box { list = pool.Count > 0 ? pool.Pop() : new List<T>() } };

        public static DisposableList<T> Create(IEnumerable<T> items)
        {
            var l = Create();
            l.box.list.AddRange(items);
            return l;
        }

        List<T> list => box?.list ?? throw new ObjectDisposedException(nameof(DisposableList<T>));
        public bool isDisposed => box?.list == null;
        public int Count => box?.list?.Count ?? 0;
        public bool IsReadOnly => false;
        public T this[int index] { get => list[index]; set => list[index] = value; }
        public T GetAt(int index) => list[index];
        public void Add(T item) => list.Add(item);
        public void Insert(int index, T item) => list.Insert(index, item);
        public bool Remove(T item) => list.Remove(item);
        public void RemoveAt(int index) => list.RemoveAt(index);
        public void Clear() => list.Clear();
        public bool Contains(T item) => list.Contains(item);
        public int IndexOf(T item) => list.IndexOf(item);
        public void CopyTo(T[] array, int index) => list.CopyTo(array, index);
        public IEnumerator<T> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
            if (isDisposed) return;
            box.list.Clear();
            pool.Push(box.list);
            box.list = null;
        }

        public DisposableList<T> Duplicate() => isDisposed ? default : Create(list);

        public bool PurrEquals(DisposableList<T> other)
        {
            if (isDisposed || other.isDisposed) return isDisposed == other.isDisposed;
            if (Count != other.Count) return false;
            for (int i = 0; i < Count; i++) if (!PurrEquality<T>.Equals(list[i], other.list[i])) return false;
            return true;
        }
    }
}
