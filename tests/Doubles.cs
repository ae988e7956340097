/*
 * Supplies the caller's side of the library in tests: RowTarget serves in-memory rows to the
 * import comparison and RowSource serves them to the export. Each keeps a cursor that starts at
 * -1, is set back there by Prepare (or by Reset on RowTarget) and is moved by Next. The
 * one-argument indexers read the row under that cursor. Fixtures gives each test a fresh temporary
 * folder, opens the .xlsx that an Excel export leaves beside the given name, and builds the pump
 * map most tests use.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.Common;
using ClosedXML.Excel;

namespace PnPCommonMgd.Tests
{
    /// <summary>
    /// A caller's rows as an import target: the first column holds the numeric row id. Its cells are read
    /// by bound names, which are the property names behind BoundPrefix.
    /// </summary>
    class RowTarget : PnPImportTarget
    {
        readonly string[] m_cols;
        readonly string[][] m_rows;
        /// <summary>
        /// Starting at -1 makes the first Next land on row 0.
        /// </summary>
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
        public string BoundPrefix { get; set; } = "";
        /// <summary>
        /// With the default empty prefix the bound name is the property name. DifferencesTests sets
        /// "Pump." to check that the library asks for bound names.
        /// </summary>
        public string GetBoundPropertyName(string propName) { return BoundPrefix + propName; }
        public void Reset() { m_pos = -1; }
        public bool Next() { return ++m_pos < m_rows.Length; }
        public string this[int xindex, int yindex] { get { return m_rows[yindex][xindex]; } }
        /// <summary>
        /// The column is found by its bound name, so once a prefix is set, Pump.Id is found but Id
        /// is not.
        /// </summary>
        public string this[string col, int row] { get { return m_rows[row][Array.FindIndex(m_cols, c => GetBoundPropertyName(c) == col)]; } }
        public string this[string index] { get { return this[index, m_pos]; } }
        public string this[int index] { get { return m_rows[m_pos][index]; } }
        public MapCellKey MakeDiffKey(string keyCol, string colName, int rowIdx)
        {
            // keyCol arrives as a plain property name and is bound here before the lookup. Its
            // cell must parse as an integer; for example "2" gives id 2.
            return new MapCellKey { id = int.Parse(this[GetBoundPropertyName(keyCol), rowIdx]), colName = colName };
        }
    }

    /// <summary>
    /// A caller's rows, or its DataTable, as an export source.
    /// </summary>
    class RowSource : PnPExportSource
    {
        readonly List<string> m_cols;
        readonly List<List<string>> m_rows;
        int m_pos = -1;

        public RowSource(string sheet, string[] cols, params string[][] rows)
        {
            SheetName = sheet;
            m_cols = cols.ToList();
            // The arrays are copied into new lists, so a caller's later changes to them do not
            // reach the source.
            m_rows = rows.Select(r => r.ToList()).ToList();
        }

        public void Prepare(PnPMap map) { m_pos = -1; }
        public void Close() { }
        public void Dispose() { }
        /// <summary>
        /// Returns copies, so whatever the library does to these lists leaves the source unchanged.
        /// </summary>
        public List<string> GetPropertyNames() { return new List<string>(m_cols); }
        public int NumProperties { get { return m_cols.Count; } }
        public List<List<string>> GetRows() { return m_rows.Select(r => new List<string>(r)).ToList(); }
        public bool IsReadOnly(string colname) { return false; }
        public bool Next() { return ++m_pos < m_rows.Count; }
        /// <summary>
        /// The name must match a column exactly, including case.
        /// </summary>
        public string this[string index] { get { return m_rows[m_pos][m_cols.IndexOf(index)]; } }
        public string this[int index] { get { return m_rows[m_pos][index]; } }
        public string SheetName { get; }
        /// <summary>
        /// Stays null unless a test sets it. When it is set, the Excel tests show the table being
        /// written under the table's name instead of the rows.
        /// </summary>
        public DataTable DataTable { get; set; }
        public bool IsFlag { get; set; }
    }

    static class Fixtures
    {
        /// <summary>
        /// A fresh folder for one test's files.
        /// </summary>
        public static string Folder()
        {
            // A new GUID for each call keeps the files of different tests apart.
            string folder = Path.Combine(Path.GetTempPath(), "pnp-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Opens the workbook that the library exported to the file.
        /// </summary>
        public static XLWorkbook Exported(string file)
        {
            // The Excel target writes beside the given name with .xlsx, so pumps.dat is opened as
            // pumps.xlsx. The caller must dispose the workbook.
            return new XLWorkbook(Path.ChangeExtension(file, ".xlsx"));
        }

        /// <summary>
        /// Class Pump on sheet Pumps, keyed by Tag; Status maps Open to O and Closed to C.
        /// </summary>
        public static PnPMap PumpMap()
        {
            var statuses = new PnPValueMapCollection();
            statuses.Add(new PnPValueMap("Open", "O"));
            statuses.Add(new PnPValueMap("Closed", "C"));
            var pairs = new PnPPropertyPairCollection();
            pairs.Add(new PnPPropertyPair("Id", "PUMP ID", true, false, new PnPValueMapCollection()));
            pairs.Add(new PnPPropertyPair("Tag", "TAG", true, false, new PnPValueMapCollection()));
            pairs.Add(new PnPPropertyPair("Status", "STATUS", true, false, statuses));
            var classes = new PnPClassMapCollection();
            classes.Add(new PnPClassMap("Pump", "Pumps", pairs, new StringCollection { "Tag" }));
            return new PnPMap(classes, "Pumps", "Pump list", null);
        }
    }
}
