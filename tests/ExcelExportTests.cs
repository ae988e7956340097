/*
 * Exports RowSource doubles to Excel through PnPExcelMultiSheetExportTarget, then reads the
 * workbook back with ClosedXML to check its sheets, header row, style and protection. Most tests
 * go through the Export helper, which runs a TitledExportManager. That subclass overrides
 * DecorateSheet to push the sheet down one row and write a title above it. The cases cover flag
 * sources, rowless sources with and without headers, DataTable sources and decorated sheets.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Autodesk.ProcessPower.Common;
using ClosedXML.Excel;
using Xunit;

namespace PnPCommonMgd.Tests
{
    public class ExcelExportTests
    {
        static readonly string[] Cols = { "TAG", "STATUS" };

        /// <summary>
        /// Its SheetName holds the title text, not the name of the sheet it decorates.
        /// </summary>
        class Title : ISheetDescription
        {
            public string SheetName { get; set; }
        }

        // A caller's manager that puts a title row above each decorated sheet.
        class TitledExportManager : PnPExportManager
        {
            public TitledExportManager(PnPMap map, PnPExportTarget target, ArrayList sources) : base(map, target, sources) { }

            public override void DecorateSheet(IXLWorksheet ws, ISheetDescription data)
            {
                if (data == null)
                    return;
                // Inserting a row above moves the header to row 2 and frees cell (1,1) for the
                // title. The last test checks that row 2 is still bold afterwards.
                ws.Row(1).InsertRowsAbove(1);
                ws.Cell(1, 1).Value = data.SheetName;
            }
        }

        static XLWorkbook Export(bool withEmptySheets, Dictionary<string, ISheetDescription> decorations, params PnPExportSource[] sources)
        {
            // The .dat name shows that the target writes beside it as .xlsx, which
            // Fixtures.Exported then opens.
            string file = Path.Combine(Fixtures.Folder(), "pumps.dat");
            var target = new PnPExcelMultiSheetExportTarget(file, "Pump");
            new TitledExportManager(Fixtures.PumpMap(), target, new ArrayList(sources)).Export(withEmptySheets, decorations);
            return Fixtures.Exported(file);
        }

        static DataTable Table(string name, int rows)
        {
            var table = new DataTable(name);
            // Column 0 is the primary key. The exported sheet begins with Tag, so this id column
            // is not written.
            table.Columns.Add("__PnPDataTableRowId", typeof(int));
            table.Columns.Add("Tag", typeof(string));
            table.PrimaryKey = new[] { table.Columns[0] };
            for (int i = 1; i <= rows; i++)
                table.Rows.Add(i, "V-" + i);
            return table;
        }

        [Fact]
        public void RowsBecomeAProtectedSheetWithABoldHeader()
        {
            string file = Path.Combine(Fixtures.Folder(), "pumps.dat");
            var source = new RowSource("Pumps", Cols, new[] { "P-101", "O" }, new[] { "P-102", "C" });
            new PnPExportManager(Fixtures.PumpMap(), new PnPExcelMultiSheetExportTarget(file, "Pump"), source).Export(false);

            // GetSheets reads the .xlsx written beside pumps.dat, and the file holds only the
            // source's Pumps sheet.
            Assert.Equal(new[] { "Pumps" }, ExcelUtils.GetSheets(Path.ChangeExtension(file, ".xlsx")));
            using (XLWorkbook wb = Fixtures.Exported(file))
            {
                IXLWorksheet ws = wb.Worksheet("Pumps");
                Assert.Equal("TAG", ws.Cell(1, 1).GetString());
                // Row 3 holds the second pump, written as C, because the header takes row 1.
                Assert.Equal("C", ws.Cell(3, 2).GetString());
                Assert.True(ws.Row(1).Style.Font.Bold);
                Assert.False(ws.Row(2).Style.Font.Bold);
                Assert.True(ws.IsProtected);
            }
        }

        [Fact]
        public void FlagSourceGivesAHiddenEmptySheet()
        {
            // Although the flag source has a row, its sheet is hidden and left empty.
            var flag = new RowSource("Settings", Cols, new[] { "P-101", "O" }) { IsFlag = true };
            using (XLWorkbook wb = Export(true, null, flag, new RowSource("Pumps", Cols)))
            {
                Assert.Equal(XLWorksheetVisibility.Visible, wb.Worksheet("Pumps").Visibility);
                IXLWorksheet ws = wb.Worksheet("Settings");
                Assert.Equal(XLWorksheetVisibility.Hidden, ws.Visibility);
                Assert.True(ws.Cell(1, 1).IsEmpty());
            }
        }

        [Fact]
        public void EmptySourceKeepsItsHeaderOnlyWhenAsked()
        {
            using (XLWorkbook wb = Export(true, null, new RowSource("Pumps", Cols)))
                Assert.Equal("STATUS", wb.Worksheet("Pumps").Cell(1, 2).GetString());
            using (XLWorkbook wb = Export(false, null, new RowSource("Pumps", Cols)))
                Assert.True(wb.Worksheet("Pumps").Cell(1, 1).IsEmpty());
        }

        [Fact]
        public void DataTableBecomesATableOnASheetOfAFreeName()
        {
            var rows = new RowSource("Valves", Cols, new[] { "P-101", "O" });
            // A DataTable source's sheet is named after the table, not after SheetName. Because
            // the rows source also uses Valves, the table lands on the free name Valves_1.
            var tableSource = new RowSource("ignored", Cols) { DataTable = Table("Valves", 2) };
            var emptyTable = new RowSource("ignored", Cols) { DataTable = Table("Empty", 0) };

            using (XLWorkbook wb = Export(false, null, emptyTable, tableSource, rows))
            {
                IXLWorksheet ws = wb.Worksheet("Valves_1");
                Assert.Equal("Tag", ws.Cell(1, 1).GetString());
                Assert.Equal("V-2", ws.Cell(3, 1).GetString());
                Assert.Single(ws.Tables);
                Assert.True(ws.IsProtected);
                // An empty table under Export(false) leaves its sheet blank. The export with true
                // below writes its Tag header.
                Assert.True(wb.Worksheet("Empty").Cell(1, 1).IsEmpty());
            }
            using (XLWorkbook wb = Export(true, null, new RowSource("x", Cols) { DataTable = Table("Empty", 0) }))
                Assert.Equal("Tag", wb.Worksheet("Empty").Cell(1, 1).GetString());
        }

        [Fact]
        public void DecoratedSheetGetsItsHeaderBoldBelowTheDecoration()
        {
            // The dictionary is keyed by sheet name, so only Pumps gets a title, and Valves keeps
            // its header in row 1.
            var decorations = new Dictionary<string, ISheetDescription> { { "Pumps", new Title { SheetName = "Pump list" } } };
            var pumps = new RowSource("Pumps", Cols, new[] { "P-101", "O" });
            var valves = new RowSource("Valves", Cols, new[] { "V-1", "C" });

            using (XLWorkbook wb = Export(false, decorations, pumps, valves))
            {
                IXLWorksheet ws = wb.Worksheet("Pumps");
                Assert.Equal("Pump list", ws.Cell(1, 1).GetString());
                Assert.Equal("TAG", ws.Cell(2, 1).GetString());
                Assert.True(ws.Row(2).Style.Font.Bold);
                Assert.Equal("TAG", wb.Worksheet("Valves").Cell(1, 1).GetString());
            }
        }
    }
}
