/*
 * Keeps a bounded, ordered list of items, with the newest usually at the front. Both add methods
 * go through AddItem, which moves an item already present instead of repeating it and drops the
 * tail entry when the list is full. Each change made through the public members raises ListChanged
 * with the list as sender.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CalnoVia.Utility
{
    public class MostRecentlyUsed<T> : IEnumerable<T>
    {
        protected int capacity;
        protected const int kDefaultCapacity = 10;
        protected LinkedList<T> items;

        public MostRecentlyUsed() : this(kDefaultCapacity)
        {
        }

        public MostRecentlyUsed(int capacity)
        {
            this.capacity = capacity;
            items = new LinkedList<T>();
        }

        public event Action<object>? ListChanged;

        public T AddFirst(T item)
        {
            return AddItem(item, true);
        }

        public T AddLast(T item)
        {
            return AddItem(item, false);
        }

        /// <summary>
        /// Removing the item first makes a re-added item move instead of repeat, and frees a slot
        /// so an item already present never causes an eviction. When the list is still full, the
        /// tail is dropped even for an add at the end: capacity 3 holding a,b,c, then AddLast(d),
        /// gives a,b,d.
        /// </summary>
        protected T AddItem(T item, bool addFirst)
        {
            items.Remove(item);

            if (items.Count == capacity)
            {
                items.RemoveLast();
            }

            if (addFirst)
            {
                items.AddFirst(item);
            }
            else
            {
                items.AddLast(item);
            }

            RaiseListChanged();

            return item;
        }

        public void Clear()
        {
            items.Clear();
            RaiseListChanged();
        }

        /// <summary>
        /// ListChanged is raised only when an item was actually removed.
        /// </summary>
        public bool Remove(T item)
        {
            if (items.Contains(item))
            {
                items.Remove(item);
                RaiseListChanged();
                return true;
            }
            return false;
        }

        protected void RaiseListChanged()
        {
            ListChanged?.Invoke(this);
        }

        /// <summary>
        /// Yields from the live list, so changing the list during a foreach throws.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            foreach (var item in items)
                yield return item;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
