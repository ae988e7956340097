/*
 * Exercises the spreadsheet helpers against workbooks built with ClosedXML: listing and finding
 * sheets, turning a sheet's used range or one of its tables into a typed DataTable, and cleaning
 * sheet names. Workbook saves a fixed two-sheet file that the first two tests open by path. The
 * table test builds its own workbook in memory and never saves it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.Common;
using ClosedXML.Excel;
using Xunit;

namespace PnPCommonMgd.Tests
{
    public class ExcelUtilsTests
    {
        /// <summary>
        /// Writes a header row and two data rows whose five columns hold text, numbers, booleans,
        /// dates, and a mix of text and a number, so the typed-table test can check the type
        /// inferred for each column; the second sheet stays empty.
        /// </summary>
        static string Workbook()
        {
            string file = Path.Combine(Fixtures.Folder(), "book.xlsx");
            using (var wb = new XLWorkbook())
            {
                IXLWorksheet ws = wb.Worksheets.Add("Pumps");
                ws.Cell(1, 1).Value = "Tag";
                ws.Cell(1, 2).Value = "Size";
                ws.Cell(1, 3).Value = "Spare";
                ws.Cell(1, 4).Value = "Bought";
                ws.Cell(1, 5).Value = "Note";
                ws.Cell(2, 1).Value = "P-101";
                ws.Cell(2, 2).Value = 4.5;
                ws.Cell(2, 3).Value = true;
                ws.Cell(2, 4).Value = new DateTime(2020, 5, 1);
                ws.Cell(2, 5).Value = "new";
                ws.Cell(3, 1).Value = "P-102";
                ws.Cell(3, 2).Value = 6;
                ws.Cell(3, 3).Value = false;
                ws.Cell(3, 4).Value = new DateTime(2021, 6, 2);
                // A number under a column whose first value is text makes that column come back as
                // object, with this cell read as 7.0.
                ws.Cell(3, 5).Value = 7;
                // The typed-table test checks that the autofilter is still enabled after the sheet
                // has been read.
                ws.Range(1, 1, 3, 5).SetAutoFilter();
                wb.Worksheets.Add("Valves");
                wb.SaveAs(file);
            }
            return file;
        }

        [Fact]
        public void SheetsAreListedAndFound()
        {
            string file = Workbook();
            using (XLWorkbook wb = ExcelUtils.GetWorkbook(file))
                Assert.Equal(new[] { "Pumps", "Valves" }, ExcelUtils.GetSheets(wb));
            List<string> sheets = ExcelUtils.GetSheets(file);
            Assert.True(ExcelUtils.HasSheet(sheets, "Valves"));
            // Sheet lookup by name is case sensitive.
            Assert.False(ExcelUtils.HasSheet(sheets, "valves"));
            Assert.True(PnPCommonMgdHelper.ExcelContains(file, "Pumps"));
            // A missing path yields false, and the following calls yield null, rather than an
            // exception.
            Assert.False(PnPCommonMgdHelper.ExcelContains(file + ".missing", "Pumps"));
            Assert.Null(ExcelUtils.GetWorkbook(file + ".missing"));
            Assert.Null(ExcelUtils.GetSheets((XLWorkbook)null));
        }

        [Fact]
        public void UsedRangeBecomesATypedDataTable()
        {
            string file = Workbook();
            DataTable table = ExcelUtils.GetDataTable(file, "Pumps", "PumpTable");

            Assert.Equal("PumpTable", table.TableName);
            // Column types follow the data rows: 4.5 and 6 together give double, while Note,
            // holding text and then a number, falls back to object.
            Assert.Equal(new[] { typeof(string), typeof(double), typeof(bool), typeof(DateTime), typeof(object) },
                table.Columns.Cast<DataColumn>().Select(c => c.DataType));
            Assert.Equal(2, table.Rows.Count);
            // 6 was stored as an integer but reads back as the double 6.0.
            Assert.Equal(6.0, table.Rows[1]["Size"]);
            Assert.Equal(new DateTime(2020, 5, 1), table.Rows[0]["Bought"]);
            Assert.Equal(7.0, table.Rows[1]["Note"]);
            // An unknown sheet name gives null.
            Assert.Null(ExcelUtils.GetDataTable(file, "Missing", "PumpTable"));
            using (var wb = new XLWorkbook(file))
            {
                IXLWorksheet ws = wb.Worksheet("Pumps");
                Assert.Equal(2, ExcelUtils.GetDataTable(ws, "PumpTable").Rows.Count);
                Assert.True(ws.AutoFilter.IsEnabled);
            }
        }

        [Fact]
        public void NamedTableIsUsedElseTheFirstTableInTheRangeIsRenamed()
        {
            using (var wb = new XLWorkbook())
            {
                IXLWorksheet ws = wb.Worksheets.Add("Items");
                ws.Cell(1, 1).Value = "Tag";
                ws.Cell(2, 1).Value = "P-101";
                ws.Cell(1, 4).Value = "Valve";
                ws.Cell(2, 4).Value = "V-1";
                // Two one-column tables on one sheet, with blank columns between them.
                ws.Range(1, 1, 2, 1).CreateTable("First");
                ws.Range(1, 4, 2, 4).CreateTable("Second");

                // Asking for a table by its own name returns that table's rows.
                Assert.Equal("V-1", ExcelUtils.GetDataTable(wb, "Items", "Second").Rows[0]["Valve"]);
                // With no table of that name, the first table in the range is used and renamed to
                // the requested name, as the next assertions check through ws.Tables.
                DataTable other = ExcelUtils.GetDataTable(ws, "Other");
                Assert.Equal("P-101", other.Rows[0]["Tag"]);
                Assert.True(ws.Tables.Contains("Other"));
                // A new sheet with no used range gives null.
                Assert.Null(ExcelUtils.GetDataTable(wb.Worksheets.Add("Empty"), "None"));
            }
        }

        [Fact]
        public void SheetNamesAreCleanedShortenedAndMadeUnique()
        {
            // Names already taken: a base name, its first suffix, and a name of the full 31
            // characters.
            var taken = new Dictionary<string, ISheetDescription> { { "Pumps", null }, { "Pumps_1", null }, { new string('x', 31), null } };

            // Brackets and colons are removed.
            Assert.Equal("Pumps", ExcelUtils.NormalizeSheetName("Pu[m]p:s"));
            // A name that is empty after cleaning, or null, becomes Sheet1.
            Assert.Equal("Sheet1", ExcelUtils.NormalizeSheetName("[]"));
            Assert.Equal("Sheet1", ExcelUtils.NormalizeSheetName(null));
            // Names are cut to 31 characters.
            Assert.Equal(new string('a', 31), ExcelUtils.NormalizeSheetName(new string('a', 40)));
            // Pumps and Pumps_1 are both taken, so the suffix counts up to _2.
            Assert.Equal("Pumps_2", ExcelUtils.NormalizeSheetName("Pumps", taken.Keys));
            Assert.Equal("Valves", ExcelUtils.NormalizeSheetName("Valves", taken.Keys));
            // The 35-character name is cut to 31 and collides with the taken x name, so it is cut
            // to 29 to let _1 fit within 31.
            Assert.Equal(new string('x', 29) + "_1", ExcelUtils.NormalizeSheetName(new string('x', 35), taken.Keys));
        }
    }
}
