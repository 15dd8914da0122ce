using System;
using System.Collections.Generic;

namespace Hackwork
{
    /// <summary>
    /// Implementation of a priority queue implemented via a heap
    /// </summary>
    /// <typeparam name="T">Objects inserted into the priority queue.
    /// Must implement the IComparable interface so that an order
    /// between T objects can be defined.</typeparam>
    class PriorityQueue<T> where T : IComparable<T>, new()
    {
        /// <summary>
        /// Index 0 holds a placeholder made by new T(), so the root is at 1, the children of k are
        /// at 2k and 2k+1, and the parent is at k/2.
        /// </summary>
        private List<T> mHeap;
        /// <summary>
        /// Counts the live elements. mHeap can hold stale slots past mSize that Insert later
        /// reuses.
        /// </summary>
        private int mSize;

        public PriorityQueue()
        {
            mSize = 0;
            mHeap = new List<T>(1);
            mHeap.Add(new T());
        }

        public T GetMin()
        {
            // Returns the smallest element. With Count 0 this returns whatever sits at index 1, or
            // throws if nothing was ever inserted.
            return mHeap[1];
        }

        public void DeleteMin()
        {
            // Swap element 1 with element n:
            mHeap[1] = mHeap[mSize];
            // The old minimum stays in slot mSize + 1 until a later Insert overwrites it.
            mSize--;

            // Then successively swap with whichever child has a lower value until
            // the n-th node is in a correct place.
            int currIndex = 1;
            // Sifts down while a child compares lower than the current element.
            while (2 * currIndex <= mSize 
                && (mHeap[2 * currIndex].CompareTo(mHeap[currIndex]) < 0
                    || (2 * currIndex + 1 <= mSize && mHeap[2 * currIndex + 1].CompareTo(mHeap[currIndex]) < 0)))
            {
                int toSwap;
                // Picks the right child when it is not larger than the left. When 2 * currIndex ==
                // mSize only the left child exists.
                if (2 * currIndex != mSize && mHeap[2 * currIndex].CompareTo(mHeap[2 * currIndex + 1]) >= 0)
                {
                    toSwap = 2 * currIndex + 1;
                }
                else
                {
                    toSwap = 2 * currIndex;
                }

                T temp = mHeap[currIndex];
                mHeap[currIndex] = mHeap[toSwap];
                mHeap[toSwap] = temp;

                currIndex = toSwap;
            }
        }

        public void Insert(T value)
        {
            mSize++;
            // The list only grows when no stale slot is free for reuse.
            if (mSize >= mHeap.Count)
            {
                mHeap.Add(value);
            }
            else
            {
                mHeap[mSize] = value;
            }

            // Correct the priority-queue
            int currIndex = mSize;
            // Sifts up while the new element compares lower than its parent.
            while (currIndex > 1 && mHeap[currIndex].CompareTo(mHeap[currIndex / 2]) < 0)
            {
                T temp = mHeap[currIndex];
                mHeap[currIndex] = mHeap[currIndex / 2];
                mHeap[currIndex / 2] = temp;

                currIndex = currIndex / 2;
            }
        }

        public int Count
        {
            get { return mSize; }
        }
    }
}
