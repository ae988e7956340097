/*
 * Checks the comma-separated export and import classes against files in a fresh temporary folder
 * for each test. Export runs through PnPExportManager with RowSource doubles and is checked by
 * reading the written lines back. Those tests cover quoting, the file names of later sheets,
 * headers of empty sources and a path that cannot be written. The import tests write the file text
 * first, call Prepare before Next and the indexers, and call Dispose at the end.
 */
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.ProcessPower.Common;
using Xunit;

namespace PnPCommonMgd.Tests
{
    public class CsvTests
    {
        static readonly string[] Cols = { "TAG", "NOTE" };

        [Fact]
        public void FirstSheetGoesToTheFileAndEachLaterOneBesideIt()
        {
            string file = Path.Combine(Fixtures.Folder(), "pumps.csv");
            // The quote and the comma in these notes force quoting. A quote inside a cell is
            // doubled and the whole cell is enclosed, as the first assertion spells out.
            var pumps = new RowSource("Pumps", Cols, new[] { "P-101", "say \"hi\"" }, new[] { "P-102", "a,b" });
            var valves = new RowSource("Valves", Cols, new[] { "V-1", "" });
            // The second source's file is named after the first file plus its own SheetName,
            // Valves, not the second name given here.
            var target = new PnPCsvMultiSheetExportTarget(file, new StringCollection { "Pump", "Valve" });

            new PnPExportManager(Fixtures.PumpMap(), target, new ArrayList { pumps, valves }).Export(false);

            Assert.Equal(new[] { "TAG,NOTE", "P-101,\"say \"\"hi\"\"\"", "P-102,\"a,b\"" }, File.ReadAllLines(file));
            Assert.Equal(new[] { "TAG,NOTE", "V-1," }, File.ReadAllLines(Path.Combine(Path.GetDirectoryName(file), "pumps-Valves.csv")));
        }

        [Fact]
        public void EmptySourceWritesItsHeaderOnlyWhenAsked()
        {
            string folder = Fixtures.Folder();
            var sources = new ArrayList { new RowSource("Pumps", Cols, new[] { "P-101", "" }), new RowSource("Valves", Cols) };
            // The same two sources go to a.csv with Export(true) and to b.csv with Export(false).
            // Only the first writes a header-only file for the rowless Valves source.
            new PnPExportManager(null, new PnPCsvMultiSheetExportTarget(Path.Combine(folder, "a.csv"), "Pumps"), sources).Export(true);
            new PnPExportManager(null, new PnPCsvMultiSheetExportTarget(Path.Combine(folder, "b.csv"), "Pumps"), sources).Export(false);

            Assert.Equal(new[] { "TAG,NOTE" }, File.ReadAllLines(Path.Combine(folder, "a-Valves.csv")));
            Assert.False(File.Exists(Path.Combine(folder, "b-Valves.csv")));
        }

        [Fact]
        public void FileThatCannotBeWrittenFailsTheExport()
        {
            // The target does not create the missing subfolder, so the export throws.
            string file = Path.Combine(Fixtures.Folder(), "missing", "pumps.csv");
            var manager = new PnPExportManager(null, new PnPCsvMultiSheetExportTarget(file, "Pumps"), new RowSource("Pumps", Cols, new[] { "P-101", "" }));
            Assert.Throws<DirectoryNotFoundException>(() => manager.Export(false));
        }

        [Fact]
        public void SingleFileTargetAndWriterWriteCommaOrUnicodeTabFiles()
        {
            string folder = Fixtures.Folder();
            string tabs = Path.Combine(folder, "tabs.txt");
            // true selects tab separators and Unicode text, which is why the file is read back
            // with Encoding.Unicode. The file is complete once the using block disposes the
            // target.
            using (var target = new PnPCsvExportTarget(tabs, true))
            {
                target.Prepare(null);
                target.NewCol("TAG", false);
                target.NewCol("NOTE", true);
                target.NewRow();
                target.newValue("P-101");
                target.newValue("a\tb,c");
            }
            Assert.Equal("TAG\tNOTE\r\nP-101\t\"a\tb,c\"\r\n".Replace("\r\n", System.Environment.NewLine), File.ReadAllText(tabs, Encoding.Unicode));

            string commas = Path.Combine(folder, "commas.csv");
            var writer = new CsvFileWriter(commas, false);
            writer.Open();
            // WriteProperties quotes the value that holds a comma and WritePropertiesAsIs writes
            // it bare, so the second line reads as three fields.
            writer.WriteProperties(new StringCollection { "a,b", "c" });
            writer.WritePropertiesAsIs(new StringCollection { "a,b", "c" });
            writer.Close();
            Assert.Equal(new[] { "\"a,b\",c", "a,b,c" }, File.ReadAllLines(commas));
        }

        [Fact]
        public void ImportSourceReadsHeaderAndRowsByNameOrIndex()
        {
            string file = Path.Combine(Fixtures.Folder(), "pumps.csv");
            // TAG and tag differ only in case. The first row has a quoted comma, doubled quotes
            // and a space after the closing quote, and only three fields. The second row has an
            // empty quoted cell, an empty SIZE and a fourth field.
            File.WriteAllText(file, "TAG,NOTE,SIZE,tag\nP-101,\"a, \"\"b\"\"\" ,4\nP-102,\"\",,x\n");
            var source = new PnPCsvImportSource(file, "Pump");
            source.Prepare(null);
            new CsvReader(file, true);

            Assert.Equal(new[] { "TAG", "NOTE", "SIZE", "tag" }, source.getPropertyNames().Cast<string>());
            Assert.True(source.Next());
            // The lookup "note" finds NOTE, so names match regardless of case. The space after the
            // closing quote is not kept.
            Assert.Equal("a, \"b\"", source["note"]);
            Assert.Equal("4", source[2]);
            // Count is 3 for a row of three fields under four header names.
            Assert.Equal(3, source.Count);
            Assert.True(source.Next());
            Assert.Equal("P-102", source["TAG"]);
            Assert.Equal("", source["NOTE"]);
            Assert.Equal("", source["SIZE"]);
            Assert.Equal("x", source[3]);
            Assert.False(source.Next());
            Assert.Equal("pumps.csv", source.FileName);
            Assert.Equal("Pump", source.SheetName);
            source.Dispose();
        }

        [Fact]
        public void ImportSourceReadsUnicodeTabFiles()
        {
            string file = Path.Combine(Fixtures.Folder(), "pumps.txt");
            File.WriteAllText(file, "TAG\tNOTE\nP-101\t\"Größe\ta\"\n", Encoding.Unicode);
            var source = new PnPCsvImportSource(file, "Pump", true);
            source.Prepare(null);

            Assert.True(source.Next());
            Assert.Equal("Größe\ta", source["NOTE"]);
            Assert.Equal("P-101", source[0]);
            source.Dispose();
        }
    }
}
