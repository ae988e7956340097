/*
 * Treats two StringCollections as equal when they hold the same strings in the same order,
 * compared ordinally and case-sensitively. The hash XORs the element hashes, so equal collections
 * hash alike and reordered ones also collide. Neither collection may be null.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Autodesk.ProcessPower.Common
{
    public class StringCollectionEqualityComparer : IEqualityComparer<StringCollection>
    {
        public bool Equals(StringCollection x, StringCollection y)
        {
            if (x.Count != y.Count)
                return false;

            for (int i = 0; i < x.Count; i++)
            {
                if (x[i] != y[i])
                    return false;
            }
            return true;
        }

        public int GetHashCode(StringCollection obj)
        {
            int hash = 0;
            StringEnumerator enm = obj.GetEnumerator();
            string s;
            while (enm.MoveNext())
            {
                s = enm.Current;
                // A null element throws here; an empty collection hashes to 0.
                hash = hash^s.GetHashCode();
            }
            return hash;
        }
    }
}
