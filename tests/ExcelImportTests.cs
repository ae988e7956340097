/*
 * Reads Excel sheets through PnPExcelSheetImportSource in three cases. The first sheet is written
 * by the library's own export, the second is built directly with ClosedXML with a blank row and a
 * repeated header, and the third workbook lacks the wanted sheet. Each source is prepared before
 * any reading and disposed afterwards.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.ProcessPower.Common;
using ClosedXML.Excel;
using Xunit;

namespace PnPCommonMgd.Tests
{
    public class ExcelImportTests
    {
        [Fact]
        public void SheetNamedByTheClassMapIsReadByNameOrIndex()
        {
            string file = Path.Combine(Fixtures.Folder(), "pumps.xlsx");
            var rows = new RowSource("Pumps", new[] { "TAG", "STATUS" }, new[] { "P-101", "O" }, new[] { "P-102", "C" });
            // With a null map the export writes the rows under their own column names, TAG and
            // STATUS.
            new PnPExportManager(null, new PnPExcelMultiSheetExportTarget(file, "Pump"), rows).Export(false);
            Fixtures.Exported(file).Dispose();

            var source = new PnPExcelSheetImportSource(file, "Pump");
            // Given the pump map, the name Pump is taken as a class and read from its sheet,
            // Pumps. With the null map below, the name is used as the sheet name itself.
            source.Prepare(Fixtures.PumpMap());

            Assert.Equal(new[] { "TAG", "STATUS" }, source.getPropertyNames().Cast<string>());
            Assert.True(source.Next());
            Assert.Equal("P-101", source["TAG"]);
            // Integer indexes start at 1 here, so 2 is STATUS; the CSV source counts from 0.
            Assert.Equal("O", source[2]);
            Assert.True(source.Next());
            Assert.Equal("C", source["STATUS"]);
            // A column missing from the header reads as empty text.
            Assert.Equal("", source["SIZE"]);
            Assert.False(source.Next());
            Assert.Equal("pumps.xlsx", source.FileName);
            source.Dispose();

            var bySheet = new PnPExcelSheetImportSource(file, "Pumps");
            bySheet.Prepare(null);
            Assert.True(bySheet.Next());
            Assert.Equal("P-101", bySheet[1]);
            bySheet.Dispose();
        }

        [Fact]
        public void RowsAfterABlankOneAndRepeatedHeadersAreRead()
        {
            string file = Path.Combine(Fixtures.Folder(), "gaps.xlsx");
            using (var wb = new XLWorkbook())
            {
                IXLWorksheet ws = wb.Worksheets.Add("Pumps");
                ws.Cell(1, 1).Value = "TAG";
                ws.Cell(1, 2).Value = "TAG";
                ws.Cell(2, 1).Value = "P-101";
                ws.Cell(4, 1).Value = "P-103";
                ws.Cell(4, 2).Value = "x";
                wb.SaveAs(file);
            }
            var source = new PnPExcelSheetImportSource(file, "Pumps");
            source.Prepare(null);

            Assert.Equal(new[] { "TAG", "TAG" }, source.getPropertyNames().Cast<string>());
            Assert.True(source.Next());
            // The blank row 3 is still returned with empty cells, and reading goes on to row 4.
            Assert.True(source.Next());
            Assert.Equal("", source["TAG"]);
            Assert.True(source.Next());
            // With TAG appearing twice, the name reads the first column.
            Assert.Equal("P-103", source["TAG"]);
            Assert.False(source.Next());
            source.Dispose();
        }

        [Fact]
        public void MissingSheetShowsAWarningAndGivesNoRows()
        {
            string file = Path.Combine(Fixtures.Folder(), "other.xlsx");
            using (var wb = new XLWorkbook())
            {
                wb.Worksheets.Add("Other").Cell(1, 1).Value = "Tag";
                wb.SaveAs(file);
            }
            var source = new PnPExcelSheetImportSource(file, "Pumps");
            // Prepare shows a message box for the missing sheet. Boxes answers it with OK and
            // returns its caption and text.
            var boxes = Boxes.Answer(DialogResult.OK, () => source.Prepare(new PnPMap()));
            Assert.Equal(new[] { "Excel Import Error", "Could not find worksheet with name 'Pumps' in Excel file '" + file + "'." }, Assert.Single(boxes));
            // After the warning there is no header list, and Next returns false at once.
            Assert.Null(source.getPropertyNames());
            Assert.False(source.Next());
            source.Dispose();
        }
    }
}
