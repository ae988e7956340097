/*
 * A list-backed collection of named items with a case-insensitive name index, plus an enumerator
 * that walks it by position. Add, Remove and Clear keep the list, the name dictionary and each
 * item's Owner in step. Refresh empties both stores without touching owners. The enumerator reads
 * the owner collection by index on every step, so it sees changes made during enumeration.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.Common
{
    public class PnPGenericEnumerator<T, Owner> : IEnumerator<T> where Owner : PnPAbstractCollection<T>
    {
        internal Owner m_coll;
        internal int m_pos;

        internal PnPGenericEnumerator(Owner coll)
        {
            m_coll = coll;
            // Starts before the first element, so MoveNext must be called before Current.
            m_pos = -1;
        }

        public virtual void Dispose()
        {
        }

        public T Current
        {
            get
            {
                // Current throws before the first MoveNext and once MoveNext has returned false.
                if (m_pos < 0 || m_pos >= m_coll.Count)
                    throw new InvalidOperationException();
                return m_coll[m_pos];
            }
        }

        public virtual bool MoveNext()
        {
            m_pos++;
            if (m_pos >= m_coll.Count)
                return false;
            return true;
        }

        public virtual void Reset()
        {
            m_pos = -1;
        }

        object IEnumerator.Current { get { return Current; } }
    }

    [Serializable]
    public class PnPGenericNamedCollection<T> : ICollection<T>, PnPAbstractCollection<T>
        where T : PnPCollectionItem
    {
        private ArrayList m_items;
        private Dictionary<string, T> m_itemmap;

        public PnPGenericNamedCollection()
        {
            m_items = new ArrayList();
            // Names compare ordinal ignoring case, so "Pump" and "PUMP" count as duplicates.
            m_itemmap = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);
        }

        #region ICollection<T> Members

        public virtual int Count
        {
            get { return m_items.Count; }
        }

        public virtual bool IsReadOnly
        {
            get { return false; }
        }

        public virtual void Add(T item)
        {
            // A duplicate name throws before either store is changed, leaving the collection as it
            // was.
            if (m_itemmap.ContainsKey(item.Name))
            {
                throw new Exception("Name already exists");
            }
            m_items.Add(item);
            m_itemmap.Add(item.Name, item);
            // Owner points back to this collection while the item is a member; Remove resets it to
            // null.
            item.Owner = this;
        }

        public virtual void Clear()
        {
            // Going through Remove clears each item's Owner, which Refresh does not do.
            while (Count > 0)
            {
                Remove(this[0]);
            }
        }

        public virtual void Refresh()
        {
            m_items.Clear();
            m_itemmap.Clear();
        }

        public virtual bool Contains(T item)
        {
            // Looks the item up in the list by equality, whereas Contains(string) uses the
            // case-insensitive name map.
            return m_items.Contains(item);
        }

        public bool Contains(string name)
        {
            return m_itemmap.ContainsKey(name);
        }

        public virtual void CopyTo(T[] arr, int startAt)
        {
            if (arr == null)
            {
                throw new ArgumentNullException();
            }
            if (startAt < 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            // Example: with Count 3 and an array of length 5, startAt 2 fits while startAt 3
            // throws. Any startAt equal to the array length throws, even for an empty collection.
            if (arr.Rank != 1 || startAt >= arr.Length || Count + startAt > arr.Length)
                throw new ArgumentException();
            for (int i = 0; i < Count; i++)
            {
                arr[startAt + i] = this[i];
            }
        }

        public virtual bool Remove(T item)
        {
            if (!Contains(item))
            {
                return false;
            }
            m_items.Remove(item);
            m_itemmap.Remove(item.Name);
            item.Owner = null;
            return true;
        }

        public virtual bool Remove(string name)
        {
            if (!Contains(name))
            {
                return false;
            }
            T item = this[name];
            m_items.Remove(item);
            m_itemmap.Remove(item.Name);
            item.Owner = null;
            return true;
        }

        #endregion

        #region IEnumerable<T> Members

        public virtual IEnumerator<T> GetEnumerator()
        {
            return new PnPGenericEnumerator<T, PnPGenericNamedCollection<T>>(this);
        }

        public virtual T this[int index]
        {
            // Indexes follow insertion order and shift down after a removal.
            get { return (T)m_items[index]; }
        }

        public virtual T this[string name]
        {
            // An unknown name throws KeyNotFoundException; use Contains(string) to test first.
            get { return m_itemmap[name]; }
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
