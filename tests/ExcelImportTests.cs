using System.IO;
using System.Windows.Forms;
using Autodesk.ProcessPower.Common;
using ClosedXML.Excel;
using Xunit;

namespace PnPCommonMgd.Tests
{
    public class ExcelImportTests
    {
        [Fact]
        public void MissingSheetShowsAWarningAndGivesNoRows()
        {
            string file = Path.Combine(Path.GetTempPath(), "pnp-nosheet.xlsx");
            using (var wb = new XLWorkbook())
            {
                wb.Worksheets.Add("Other").Cell(1, 1).Value = "Tag";
                wb.SaveAs(file);
            }
            var source = new PnPExcelSheetImportSource(file, "Pumps");
            var boxes = Boxes.Answer(DialogResult.OK, () => source.Prepare(new PnPMap()));
            Assert.Equal(new[] { "Excel Import Error", "Could not find worksheet with name 'Pumps' in Excel file '" + file + "'." }, Assert.Single(boxes));
            Assert.Null(source.getPropertyNames());
            Assert.False(source.Next());
            source.Dispose();
        }
    }
}
