// Stand-in for Wintellect.PowerCollections' OrderedSet, which no registry here serves: only the members Hackwork calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
    /// <summary>
    /// A sorted collection without duplicates, ordered by a comparison or by the items' default order.
    /// </summary>
    [Serializable]
    public class OrderedSet<T> : IEnumerable<T>
    {
        private readonly List<T> mItems = new List<T>();
        private readonly Comparison<T> mComparison;

        public OrderedSet()
            : this(Comparer<T>.Default.Compare)
        {
        }

        public OrderedSet(Comparison<T> comparison)
        {
            mComparison = comparison;
        }

        public int Count
        {
            get { return mItems.Count; }
        }

        /// <summary>
        /// Adds the item unless an equal one is held already.
        /// </summary>
        public void Add(T item)
        {
            int i = Find(item);
            if (i < 0)
                mItems.Insert(~i, item);
        }

        public void Clear()
        {
            mItems.Clear();
        }

        /// <summary>
        /// The index of the item, or -1 when it is not held.
        /// </summary>
        public int IndexOf(T item)
        {
            int i = Find(item);
            return i < 0 ? -1 : i;
        }

        private int Find(T item)
        {
            return mItems.BinarySearch(item, Comparer<T>.Create(mComparison));
        }

        public IEnumerator<T> GetEnumerator()
        {
            return mItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
