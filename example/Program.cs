/*
 * The library's example: a caller with a few pumps of its own. Given a file that does not exist yet
 * (.xlsx or .csv), it exports its pumps there through the map; given that file after a person has
 * edited it, it prints each cell that was changed.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;

namespace Autodesk.ProcessPower.Common.Example
{
    class Program
    {
        // The caller's own rows: a numeric id, a tag and a status.
        static readonly string[] s_columns = { "Id", "Tag", "Status" };
        /// <summary>
        /// Each row follows s_columns and holds internal values. PumpSource and PumpTarget both
        /// read this one array, so an export and a later compare see the same three pumps.
        /// </summary>
        static readonly string[][] s_pumps =
        {
            new[] { "1", "P-101", "Open" },
            new[] { "2", "P-102", "Closed" },
            new[] { "3", "P-103", "Open" },
        };

        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("usage: PnPCommonMgdExample FILE.xlsx|FILE.csv");
                return 1;
            }
            string file = Path.GetFullPath(args[0]);
            // The extension test ignores case, so .CSV also picks the comma files. Any other
            // extension, not only .xlsx, takes the Excel path.
            bool csv = String.Compare(Path.GetExtension(file), ".csv", true) == 0;
            PnPMap map = BuildMap();

            // A missing file means export and an existing one means compare, so a second run on
            // the same path reports what was edited.
            if (!File.Exists(file))
            {
                PnPExportTarget target = csv
                    ? (PnPExportTarget)new PnPCsvMultiSheetExportTarget(file, "Pump")
                    : new PnPExcelMultiSheetExportTarget(file, "Pump");
                new PnPExportManager(map, target, new PumpSource()).Export(true);
                // The Excel target writes beside the given name with an .xlsx extension, so the
                // message shows that path; pumps.dat becomes pumps.xlsx. A CSV target writes its
                // first sheet to the given file itself.
                Console.WriteLine("Exported {0} pumps to {1}", s_pumps.Length, csv ? file : Path.ChangeExtension(file, ".xlsx"));
                return 0;
            }

            PnPImportSource source = csv
                ? (PnPImportSource)new PnPCsvImportSource(file, "Pump")
                : new PnPExcelSheetImportSource(file, "Pump");
            // Id supplies each difference's numeric id through MakeDiffKey, and with this map rows
            // are matched on the tag. For example, a row 9,P-101,O matches pump 1, and the changed
            // PUMP ID is not reported.
            PnPDifferances diffs = new PnPImportManager("Id", "Tag", new PumpTarget(), source, map).FindDifferances();
            source.Dispose();

            MapCellKey[] keys = diffs.Keys();
            if (keys.Length == 0)
                Console.WriteLine("Nothing changed in {0}", source.FileName);
            // Sorting by id, then by column name, gives a fixed print order: any change to pump 2
            // comes before one to pump 3.
            foreach (MapCellKey key in keys.OrderBy(k => k.id).ThenBy(k => k.colName))
            {
                // The old value comes from s_pumps and the new one from the file. In the tests an
                // O typed in the sheet is compared as Open, while an unmapped X is reported as X.
                MapCellValue cell = diffs[key];
                Console.WriteLine("Pump {0}, {1}: '{2}' -> '{3}' in {4}",
                    key.id, key.colName, cell.cellOldValue, cell.cellNewValue, cell.excelFileName);
            }
            return 0;
        }

        // Class Pump goes to sheet Pumps, keyed by its tag; its status is written as a letter.
        static PnPMap BuildMap()
        {
            PnPValueMapCollection statuses = new PnPValueMapCollection();
            statuses.Add(new PnPValueMap("Open", "O"));
            statuses.Add(new PnPValueMap("Closed", "C"));

            PnPPropertyPairCollection pairs = new PnPPropertyPairCollection();
            // All three pairs pass true as the third argument. In the differences tests, a pair
            // given false there (Size) is left out of the comparison.
            pairs.Add(new PnPPropertyPair("Id", "PUMP ID", true, false, new PnPValueMapCollection()));
            pairs.Add(new PnPPropertyPair("Tag", "TAG", true, false, new PnPValueMapCollection()));
            pairs.Add(new PnPPropertyPair("Status", "STATUS", true, false, statuses));

            PnPClassMapCollection classes = new PnPClassMapCollection();
            classes.Add(new PnPClassMap("Pump", "Pumps", pairs, new StringCollection { "Tag" }));
            return new PnPMap(classes, "Pumps", "Pump list exchange", null);
        }

        // The pumps as the library exports them: external column names and values.
        class PumpSource : PnPExportSource
        {
            /// <summary>
            /// Prepare sets this field. GetPropertyNames, GetRows, the indexers and SheetName read
            /// it, so Prepare must run before any of them.
            /// </summary>
            PnPClassMap m_classMap;
            int m_row = -1;

            public void Prepare(PnPMap map)
            {
                m_classMap = map.FindClassPropertyMapByClassName("Pump");
                m_row = -1;
            }
            public void Close() { }
            public void Dispose() { }

            public List<string> GetPropertyNames()
            {
                return s_columns.Select(c => m_classMap.FindPairByClassPropertyName(c).ExternalPropertyName).ToList();
            }
            public int NumProperties { get { return s_columns.Length; } }
            public List<List<string>> GetRows()
            {
                return s_pumps.Select(row => row.Select((value, col) => External(col, value)).ToList()).ToList();
            }
            public bool IsReadOnly(string colname) { return false; }

            public bool Next() { return ++m_row < s_pumps.Length; }
            /// <summary>
            /// Takes an external name such as STATUS and finds its position through
            /// GetPropertyNames. A class name such as Status is not in that list.
            /// </summary>
            public string this[string index] { get { return this[GetPropertyNames().IndexOf(index)]; } }
            public string this[int index] { get { return External(index, s_pumps[m_row][index]); } }

            public string SheetName { get { return m_classMap.ExternalObjectName; } }
            public DataTable DataTable { get; set; }
            public bool IsFlag { get; set; }

            /// <summary>
            /// Looks the value up in the value maps of the column's pair. With no match it returns
            /// the value as it is, so Id and Tag, whose collections are empty, pass through.
            /// </summary>
            string External(int col, string value)
            {
                PnPValueMap valueMap = m_classMap.FindPairByClassPropertyName(s_columns[col]).FindValueMapByName(value);
                return valueMap == null ? value : valueMap.ExternalValueName;
            }
        }

        // The pumps as the library compares them: class property names and internal values.
        class PumpTarget : PnPImportTarget
        {
            int m_row = -1;

            public void Prepare(PnPMap map) { m_row = -1; }
            public void Finish() { }
            public StringCollection getPropertyNames()
            {
                StringCollection names = new StringCollection();
                names.AddRange(s_columns);
                return names;
            }
            /// <summary>
            /// The bound name is the property name itself, so the string indexers take Id, Tag and
            /// Status directly. RowTarget in the tests puts a prefix in front here instead.
            /// </summary>
            public string GetBoundPropertyName(string propName) { return propName; }
            public void Reset() { m_row = -1; }
            public bool Next() { return ++m_row < s_pumps.Length; }
            public string this[int xindex, int yindex] { get { return s_pumps[yindex][xindex]; } }
            public string this[string col, int row] { get { return s_pumps[row][Array.IndexOf(s_columns, col)]; } }
            public string this[string index] { get { return this[index, m_row]; } }
            public string this[int index] { get { return s_pumps[m_row][index]; } }
            public MapCellKey MakeDiffKey(string keyCol, string colName, int rowIdx)
            {
                // The key column must hold an integer: for row 1 and keyCol Id the cell "2" gives
                // id 2.
                return new MapCellKey { id = int.Parse(this[keyCol, rowIdx]), colName = colName };
            }
        }
    }
}
