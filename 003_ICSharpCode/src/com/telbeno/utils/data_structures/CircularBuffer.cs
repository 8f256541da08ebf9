/*
 * Fixed-capacity ring buffer that keeps the newest items. nextIndex marks the next write slot and
 * beginIndex the oldest item, and itemAmount alone decides empty and full. While allowOverride is
 * true, adding to a full buffer overwrites the oldest item. front returns the newest item, back
 * the oldest, and getItems lists them from oldest to newest.
 */
using System.Collections.Generic;

namespace com.telbeno.utils.data_structures
{
    public class CircularBuffer<T>
    {
        private T[] items;
        /// <summary>
        /// -1 means nothing has ever been added; the first add sets both indexes to 0.
        /// </summary>
        private int nextIndex = -1;
        private int beginIndex = -1;
        private int itemAmount = 0;
        private bool allowOverride = true;

        public CircularBuffer(int size)
        {
            if (size < 1)
            {
                throw new System.Exception("Illegal size");
            }
            this.items = new T[size];
        }

        public bool addItem(T item)
        {
            var full = this.full();

            if (full && !allowOverride)
            {
                return false;
            }
            else
            {
                if (this.nextIndex == -1)
                {
                    items[0] = item;
                    beginIndex = nextIndex = 0;
                }
                else
                {
                    items[nextIndex] = item;
                }

                nextIndex = (nextIndex + 1) % items.Length;

                // Capacity 3 holding A, B, C, then D: D overwrites slot 0, and nextIndex and
                // beginIndex both become 1, so back is B and front is D.
                if (full)
                {
                    beginIndex = nextIndex;
                }
                else
                {
                    itemAmount++;
                }

                return true;
            }
        }

        public bool removeItem()
        {
            if (this.empty())
                return false;
            // Drops the oldest item; the slot is left as is and is overwritten later.
            beginIndex = (beginIndex + 1) % items.Length;
            itemAmount--;
            return true;
        }

        /// <summary>
        /// Queues will throw w/ an exception on empty
        /// </summary>
        public T front()
        {
            if (empty()) throw new System.Exception("Empty circular buffer");
            // The newest item sits just before nextIndex, wrapping to the last slot when nextIndex
            // is 0.
            int index = nextIndex == 0 ? items.Length - 1 : nextIndex - 1;
            return items[index];
        }
        
        public T getFrontOr(T defaultVal)
        {
            if (empty()) return defaultVal;
            return front();
        }
        
        /// <summary>
        /// Queues will throw w/ an exception on empty
        /// </summary>
        public T back()
        {
            if (empty()) throw new System.Exception("Empty circular buffer");
            return items[beginIndex];
        }

        public T getBackOr(T defaultVal)
        {
            if (empty()) return defaultVal;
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


        public void clear()
        {
            if (this.nextIndex == -1)
            {
                return;
            }

            // Before any add there is nothing to clear; otherwise the buffer empties without
            // touching the slots.
            this.beginIndex = this.nextIndex;
            this.itemAmount = 0;
        }

        public List<T> getItems()
        {
            List<T> res = new List<T>();
            // Walks itemAmount slots from beginIndex, wrapping at the end, so the order is oldest
            // to newest.
            int counter = beginIndex;
            int size = itemAmount;
            while(size > 0)
            {
                res.Add(items[counter]);
                counter++;
                if(counter == items.Length)
                {
                    counter = 0;
                }
                size--;
            }
            return res;
        }
    }
}
