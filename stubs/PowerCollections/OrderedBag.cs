// Stand-in for Wintellect.PowerCollections' OrderedBag, which no registry here serves: only the members Hackwork calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
    /// <summary>
    /// A list kept sorted by the items' IComparable order; items that compare equal stay in insertion order.
    /// </summary>
    [Serializable]
    public class OrderedBag<T> : IEnumerable<T> where T : IComparable<T>
    {
        private readonly List<T> mItems = new List<T>();

        public int Count
        {
            get { return mItems.Count; }
        }

        public T this[int index]
        {
            get { return mItems[index]; }
        }

        /// <summary>
        /// Inserts the item after every item that compares less or equal.
        /// </summary>
        public void Add(T item)
        {
            mItems.Insert(Bound(item, true), item);
        }

        /// <summary>
        /// The first index of an item that compares equal, or -1 when there is none.
        /// </summary>
        public int IndexOf(T item)
        {
            int i = Bound(item, false);
            return i < mItems.Count && mItems[i].CompareTo(item) == 0 ? i : -1;
        }

        /// <summary>
        /// Binary search: the first index whose item is greater than (upper) or not less than (lower) the item.
        /// </summary>
        private int Bound(T item, bool upper)
        {
            int lo = 0, hi = mItems.Count;
            while (lo < hi)
            {
                int mid = (lo + hi) / 2;
                int c = mItems[mid].CompareTo(item);
                if (c < 0 || (upper && c == 0))
                    lo = mid + 1;
                else
                    hi = mid;
            }
            return lo;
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
