/*
 * Wraps a non-generic Hashtable from MapCellKey to MapCellValue, so key matching relies on
 * MapCellKey's Equals and GetHashCode. Add throws on a duplicate key while the indexer's setter
 * overwrites, and Keys copies the current keys into a new array in no set order.
 */
using System.Collections;

namespace Autodesk.ProcessPower.Common
{
    public class PnPDifferances
    {
        private Hashtable m_hashtab;
        public Hashtable HashTable { get { return m_hashtab; } }
        public PnPDifferances()
        {
            m_hashtab = new Hashtable();
        }

        public void Add(MapCellKey key, MapCellValue val)
        {
            m_hashtab.Add(key, val);
        }
        public MapCellValue FindCellValue(MapCellKey key)
        {
            return (MapCellValue)m_hashtab[key];
        }

        public MapCellKey[] Keys()
        {
            MapCellKey[] keys = new MapCellKey[m_hashtab.Count];
            m_hashtab.Keys.CopyTo(keys, 0);
            return keys;
        }
        public MapCellValue this[MapCellKey key]
        {
            get { return (MapCellValue)m_hashtab[key]; }
            set { m_hashtab[key] = value; }
        }

        public bool Contains(MapCellKey key)
        {
            return m_hashtab.Contains(key);
        }
    }
}
