using System.IO;
using Autodesk.ProcessPower.Common;
using Xunit;

namespace PnPCommonMgd.Tests
{
    public class DifferencesTests
    {
        static readonly string[] Cols = { "Id", "Tag", "Status" };

        static string Csv(string name, string text)
        {
            string file = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllText(file, text);
            return file;
        }

        [Fact]
        public void ChangedCellIsListedByKeys()
        {
            string file = Csv("pnp-diff.csv", "Id,Tag,Status\n1,P-1,Open\n2,P-2,Shut\n");
            var target = new RowTarget(Cols, new[] { "1", "P-1", "Open" }, new[] { "2", "P-2", "Closed" });
            var manager = new PnPImportManager("Id", "Tag", target, new PnPCsvImportSource(file, "Pumps"), null);

            PnPDifferances diffs = manager.FindDifferances();

            MapCellKey key = Assert.Single(diffs.Keys());
            Assert.Equal(2, key.id);
            Assert.Equal("Status", key.colName);
            Assert.True(diffs.Contains(key));
            Assert.Equal("Closed", diffs[key].cellOldValue);
            Assert.Equal("Shut", diffs.FindCellValue(key).cellNewValue);
            Assert.Equal("pnp-diff.csv", diffs.FindCellValue(key).excelFileName);
        }
    }
}
