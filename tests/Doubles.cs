using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Autodesk.ProcessPower.Common;

namespace PnPCommonMgd.Tests
{
    /// <summary>
    /// A caller's rows as an import target: the first column holds the numeric row id.
    /// </summary>
    class RowTarget : PnPImportTarget
    {
        readonly string[] m_cols;
        readonly string[][] m_rows;
        int m_pos = -1;

        public RowTarget(string[] cols, params string[][] rows)
        {
            m_cols = cols;
            m_rows = rows;
        }

        public void Prepare(PnPMap map) { m_pos = -1; }
        public void Finish() { }
        public StringCollection getPropertyNames()
        {
            var names = new StringCollection();
            names.AddRange(m_cols);
            return names;
        }
        public string GetBoundPropertyName(string propName) { return propName; }
        public void Reset() { m_pos = -1; }
        public bool Next() { return ++m_pos < m_rows.Length; }
        public string this[int xindex, int yindex] { get { return m_rows[yindex][xindex]; } }
        public string this[string col, int row] { get { return m_rows[row][Array.IndexOf(m_cols, col)]; } }
        public string this[string index] { get { return this[index, m_pos]; } }
        public string this[int index] { get { return m_rows[m_pos][index]; } }
        public MapCellKey MakeDiffKey(string keyCol, string colName, int rowIdx)
        {
            return new MapCellKey { id = int.Parse(this[keyCol, rowIdx]), colName = colName };
        }
    }
}
