/*
 * Fixed-capacity ring buffer that, when full, overwrites its oldest item. nextIndex marks the slot
 * the next add writes to, beginIndex marks the oldest item, and itemAmount counts the stored
 * items. Naming is reversed from a queue: front() returns the newest item and back() returns the
 * oldest, while removeItem drops the oldest.
 */
using System;

namespace com.telbeno.cabinet.data_structures
{
    public class CircularBuffer<T>
    {
        private T[] items;
        private int itemAmount;
        /// <summary>
        /// Both indexes stay at -1 until the first add, which places the item in slot 0.
        /// </summary>
        private int nextIndex = -1;
        private int beginIndex = -1;

        private bool allowOverride = true;

        public CircularBuffer(int size)
        {
            if (size < 1)
            {
                throw new Exception("Illegal size");
            }
            items = new T[size];
        }

        /// <summary>
        /// Returns false only when the buffer is full and overriding is off. Example with size 3:
        /// after adding a, b and c the buffer is full and nextIndex is 0. Adding d writes slot 0,
        /// sets nextIndex to 1 and moves beginIndex to 1, so back() gives b and front() gives d.
        /// The count stays at 3.
        /// </summary>
        public bool addItem(T item)
        {
            bool extraction = full();

            if (extraction && !allowOverride)
            {
                return false;
            }

            if (nextIndex == -1)
            {
                items[0] = item;
                beginIndex = nextIndex = 0;
            }
            else
            {
                items[nextIndex] = item;
            }

            nextIndex = (nextIndex + 1) % items.Length;

            if (extraction)
            {
                beginIndex = nextIndex;
            }
            else
            {
                itemAmount++;
            }

            return true;
        }

        public bool removeItem()
        {
            if (empty())
            {
                return false;
            }

            beginIndex = (beginIndex + 1) % items.Length;
            itemAmount--;

            return true;
        }

        public T front()
        {
            if (empty())
            {
                throw new Exception("Empty circular buffer");
            }

            // The newest item sits just before nextIndex, wrapping to the last slot when nextIndex
            // is 0.
            int lastIndex = nextIndex == 0 ? items.Length - 1 : nextIndex - 1;

            return items[lastIndex];
        }

        public T getFrontOr(T defaultVal)
        {
            if (empty())
            {
                return defaultVal;
            }

            return front();
        }

        public T back()
        {
            if (empty())
            {
                throw new Exception("Empty circular buffer");
            }

            return items[beginIndex];
        }

        public T getBackOr(T defaultVal)
        {
            if (empty())
            {
                return defaultVal;
            }

            return back();
        }

        public bool full()
        {
            return itemAmount == items.Length;
        }

        public bool empty()
        {
            return itemAmount == 0;
        }

    }
}
