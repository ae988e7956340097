/*
 * Runs PnPImportManager.FindDifferances between a RowTarget of caller rows and a CSV file written
 * for each test, and checks which cells come out as changed. Compare writes the text and builds
 * the manager with Id as the primary key and Tag as the search key, optionally ignoring some
 * columns. Changes flattens the result into "id column: old -> new" lines ordered by id. The cases
 * cover value maps, a shared external value, ignored and unused columns, rows without a usable key
 * and a missing key column.
 */
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.Common;
using Xunit;

namespace PnPCommonMgd.Tests
{
    public class DifferencesTests
    {
        static readonly string[] Cols = { "Id", "Tag", "Status" };

        static RowTarget Pumps()
        {
            return new RowTarget(Cols, new[] { "1", "P-101", "Open" }, new[] { "2", "P-102", "Closed" }, new[] { "3", "P-103", "Open" });
        }

        static PnPDifferances Compare(string csv, PnPImportTarget target, PnPMap map, params string[] ignoring)
        {
            string file = Path.Combine(Fixtures.Folder(), "pumps.csv");
            File.WriteAllText(file, csv);
            // RowTarget.MakeDiffKey parses the Id cell of the matched row into each difference's
            // id.
            var manager = new PnPImportManager("Id", "Tag", target, new PnPCsvImportSource(file, "Pump"), map);
            manager.IgnoringColumns.AddRange(ignoring);
            return manager.FindDifferances();
        }

        static string[] Changes(PnPDifferances diffs)
        {
            // Only the id sets the order. That is enough because no test expects more than one
            // change per pump.
            return diffs.Keys().OrderBy(k => k.id).Select(k => k.id + " " + k.colName + ": " + diffs[k].cellOldValue + " -> " + diffs[k].cellNewValue).ToArray();
        }

        [Fact]
        public void ChangedCellIsListedByKeys()
        {
            var target = new RowTarget(Cols, new[] { "1", "P-1", "Open" }, new[] { "2", "P-2", "Closed" });
            PnPDifferances diffs = Compare("Id,Tag,Status\n1,P-1,Open\n2,P-2,Shut\n", target, null);

            MapCellKey key = Assert.Single(diffs.Keys());
            Assert.Equal(2, key.id);
            Assert.Equal("Status", key.colName);
            Assert.True(diffs.Contains(key));
            Assert.Equal("Closed", diffs[key].cellOldValue);
            Assert.Equal("Shut", diffs.FindCellValue(key).cellNewValue);
            Assert.Equal("pumps.csv", diffs.FindCellValue(key).excelFileName);
            // HashTable returns the same object on each call and holds one entry per changed cell.
            Assert.Same(diffs.HashTable, diffs.HashTable);
            Assert.Single(diffs.HashTable);
        }

        [Fact]
        public void ValueMapsTranslateKeysOutwardAndValuesInward()
        {
            PnPMap map = Fixtures.PumpMap();
            // The Tag value map lets the file write P-101 as 101. The row 9,101,O then matches
            // pump 1 and is not reported: O maps back to Open, and PUMP ID is the primary key,
            // which is not compared.
            map.ClassPropertyMaps["Pump"].PropertyPairCollection["Tag"].ValueMaps.Add(new PnPValueMap("P-101", "101"));

            const string csv = "PUMP ID,TAG,STATUS\n9,101,O\n2,P-102,O\n3,P-103,X\n";
            RowTarget bound = Pumps();
            // With a prefix the target answers only to names such as Pump.Status, so this second
            // run checks that the comparison goes through GetBoundPropertyName.
            bound.BoundPrefix = "Pump.";

            Assert.Equal(new[] { "2 Status: Closed -> Open", "3 Status: Open -> X" }, Changes(Compare(csv, Pumps(), map)));
            Assert.Equal(new[] { "2 Status: Closed -> Open", "3 Status: Open -> X" }, Changes(Compare(csv, bound, map)));
        }

        [Fact]
        public void SharedExternalValueKeepsATargetValueThatIsOneOfItsNames()
        {
            PnPMap map = Fixtures.PumpMap();
            // O now stands for both Opened and Open. Pump 1 holds Opened, one of O's names, so it
            // is kept. Pump 2 (Closed) and pump 3 (null, shown as empty) are reported with the raw
            // O.
            map.ClassPropertyMaps["Pump"].PropertyPairCollection["Status"].ValueMaps.Add(new PnPValueMap("Opened", "O"));
            var target = new RowTarget(Cols, new[] { "1", "P-101", "Opened" }, new[] { "2", "P-102", "Closed" }, new[] { "3", "P-103", null });

            // The file lists P-103 before P-102, so the rows are matched by tag, not by position.
            PnPDifferances diffs = Compare("TAG,STATUS\nP-101,O\nP-103,O\nP-102,O\n", target, map);

            Assert.Equal(new[] { "2 Status: Closed -> O", "3 Status:  -> O" }, Changes(diffs));
        }

        [Fact]
        public void IgnoredColumnsUnusedPairsAndThePrimaryKeyAreNotCompared()
        {
            PnPMap map = Fixtures.PumpMap();
            var target = new RowTarget(new[] { "Id", "Tag", "Status", "Size" }, new[] { "1", "P-101", "Open", "4" }, new[] { "2", "P-102", "Open", "6" });
            // Size is added with false as its third argument and is not compared, although the
            // target's 4 and 6 differ from the file's 5. NOTE has no pair at all, and the changed
            // PUMP IDs 7 and 8 are not reported.
            map.ClassPropertyMaps["Pump"].PropertyPairCollection.Add(new PnPPropertyPair("Size", "SIZE", false, false, new PnPValueMapCollection()));
            const string csv = "PUMP ID,TAG,STATUS,SIZE,NOTE\n7,P-101,C,5,x\n8,P-102,C,5,x\n";

            Assert.Equal(new[] { "1 Status: Open -> Closed", "2 Status: Open -> Closed" }, Changes(Compare(csv, target, map)));
            // Ignoring Status drops both changes, while a lowercase status ignores nothing, so
            // pump 1's change is still there.
            Assert.Empty(Compare(csv, target, map, "Status").Keys());
            Assert.Single(Compare(csv, target, map, "status").Keys(), k => k.id == 1);
        }

        [Fact]
        public void RowsWithoutAUsableKeyAreSkipped()
        {
            var target = new RowTarget(Cols, new[] { "0", "P-100", "Open" }, new[] { "1", "P-101", "Open" }, new[] { "5", "", "Open" });
            // Only pump 1 is reported. The empty-tag row and P-999 match no pump, P-100 matches
            // the pump whose id is 0 yet gives no difference, and the pump with an empty tag finds
            // nothing.
            PnPDifferances diffs = Compare("TAG,STATUS\n,C\nP-100,C\nP-999,C\nP-101,C\n", target, Fixtures.PumpMap());

            Assert.Equal(new[] { "1 Status: Open -> Closed" }, Changes(diffs));
        }

        [Fact]
        public void MissingKeyColumnGivesNoDifferences()
        {
            // With the map, a file without TAG gives nothing even though PUMP ID is there. Without
            // a map, a target that lacks Id gives nothing either.
            Assert.Empty(Compare("PUMP ID,STATUS\n1,C\n", Pumps(), Fixtures.PumpMap()).Keys());
            Assert.Empty(Compare("Id,Status\n1,Closed\n", new RowTarget(new[] { "Tag", "Status" }, new[] { "P-101", "Open" }), null).Keys());
        }

        [Fact]
        public void WithoutAMapTheSearchKeyElseThePrimaryKeyMatchesRows()
        {
            // The file has no Tag column, so rows match on Id: pump 2 changes from Closed to Open,
            // and pump 3 stays Open.
            PnPDifferances diffs = Compare("Id,Status\n2,Open\n3,Open\n", Pumps(), null);

            Assert.Equal(new[] { "2 Status: Closed -> Open" }, Changes(diffs));
        }
    }
}
