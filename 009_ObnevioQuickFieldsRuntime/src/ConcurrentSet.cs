using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.QuickFields.Runtime
{
    /// <summary>
    /// A thread-safe set that keeps insertion order; equality comes from the given comparer and enumeration works on
    /// a snapshot, so the set may change while it is enumerated.
    /// </summary>
    internal class ConcurrentSet<T> : IEnumerable<T>
    {
        private readonly List<T> items = new List<T>();
        private readonly IEqualityComparer<T> comparer;

        public ConcurrentSet(IEqualityComparer<T> comparer)
        {
            this.comparer = comparer ?? EqualityComparer<T>.Default;
        }

        /// <summary>
        /// Adds the item unless an equal one is already held; returns true if it was added.
        /// </summary>
        public bool Add(T item)
        {
            lock (this.items)
            {
                if (this.items.Contains(item, this.comparer))
                    return false;
                this.items.Add(item);
                return true;
            }
        }

        /// <summary>
        /// Removes the item equal to the given one; returns true if one was removed.
        /// </summary>
        public bool Remove(T item)
        {
            lock (this.items)
            {
                int index = this.items.FindIndex(i => this.comparer.Equals(i, item));
                if (index < 0)
                    return false;
                this.items.RemoveAt(index);
                return true;
            }
        }

        public bool Contains(T item)
        {
            lock (this.items)
            {
                return this.items.Contains(item, this.comparer);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            T[] snapshot;
            lock (this.items)
            {
                snapshot = this.items.ToArray();
            }
            return ((IEnumerable<T>)snapshot).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
