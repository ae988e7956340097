/*
 * Covers the mapping model: a PnPMap holding class maps, each holding property pairs that hold
 * value maps, with lookups by name that ignore case. Most tests start from Fixtures.PumpMap, whose
 * Pump class (external Pumps) has the pairs Id, Tag and Status, and whose Status values Open and
 * Closed map to O and C. The tests then check lookups, the duplicate-name and removal rules of the
 * collections, CopyTo bounds, and round trips through XML files and streams.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using Autodesk.ProcessPower.Common;
using Xunit;

namespace PnPCommonMgd.Tests
{
    public class MapModelTests
    {
        [Fact]
        public void ClassMapsAreFoundByClassAndExternalNameAndPairsByEitherName()
        {
            PnPMap map = Fixtures.PumpMap();

            // Lookups ignore case on both class names and external names.
            PnPClassMap pump = map.FindClassPropertyMapByClassName("PUMP");
            Assert.Same(pump, map.FindClassPropertyMap("pump", "pumps"));
            // The external-name lookup returns a list, because several classes may share one
            // external name.
            Assert.Same(pump, Assert.Single(map.FindClassPropertyMapByExternalObjectName("PUMPS")));
            Assert.Same(pump.PropertyPairCollection["Status"], pump.FindPairByExternalPropertyName("status"));
            PnPPropertyPair status = pump.FindPairByClassPropertyName("STATUS");
            Assert.Equal("O", status.FindValueMapByName("open").ExternalValueName);
            Assert.Equal("Open", Assert.Single(status.FindValueMapByExternalName("o")).Name);
            Assert.NotNull(status.FindValueMap("OPEN", "o"));
            // FindValueMap needs both names to belong to the same value map; Open pairs with O,
            // not with C.
            Assert.Null(status.FindValueMap("Open", "C"));
            // The right class name with the wrong external name finds nothing.
            Assert.Null(map.FindClassPropertyMap("Pump", "Valves"));
            Assert.Null(map.FindClassPropertyMapByClassName("Valve"));
            // An unknown external name gives an empty list rather than null.
            Assert.Empty(map.FindClassPropertyMapByExternalObjectName("Valves"));
        }

        [Fact]
        public void SharedExternalNamesGiveEveryMatch()
        {
            PnPMap map = Fixtures.PumpMap();
            // A second class that shares the external name PUMPS.
            map.ClassPropertyMaps.Add(new PnPClassMap("Spare", "PUMPS", new PnPPropertyPairCollection(), new StringCollection()));
            PnPPropertyPair status = map.ClassPropertyMaps["Pump"].FindPairByClassPropertyName("Status");
            status.ValueMaps.Add(new PnPValueMap("Opened", "o"));

            Assert.Equal(2, map.FindClassPropertyMapByExternalObjectName("Pumps").Count);
            // Matches come back in the order they were added.
            Assert.Equal(new[] { "Open", "Opened" }, status.FindValueMapByExternalName("O").ConvertAll(v => v.Name));
        }

        [Fact]
        public void CollectionsRefuseNamesThatDifferOnlyInCase()
        {
            var classes = new PnPClassMapCollection();
            classes.Add(new PnPClassMap("Pump", "Pumps", new PnPPropertyPairCollection(), new StringCollection()));
            var values = new PnPValueMapCollection();
            values.Add(new PnPValueMap("Open", "O"));
            var pairs = new PnPPropertyPairCollection();
            pairs.Add(new PnPPropertyPair("Tag", "TAG", true, false, values));

            // Adding a name that differs only in case throws, and each collection keeps its single
            // item.
            Assert.Throws<Exception>(() => classes.Add(new PnPClassMap("PUMP", "Other", null, null)));
            Assert.Throws<Exception>(() => values.Add(new PnPValueMap("open", "X")));
            Assert.Throws<Exception>(() => pairs.Add(new PnPPropertyPair("tag", "X", true, false, null)));
            Assert.Single(classes);
            Assert.Single(values);
            Assert.Single(pairs);
            // Adding a pair sets its Owner to the collection.
            Assert.Same(pairs, pairs["TAG"].Owner);
        }

        [Fact]
        public void RemoveByNameOrItemKeepsListAndNamesInStep()
        {
            PnPClassMapCollection classes = Fixtures.PumpMap().ClassPropertyMaps;
            PnPPropertyPairCollection pairs = classes["Pump"].PropertyPairCollection;
            PnPValueMapCollection values = pairs["Status"].ValueMaps;
            PnPPropertyPair tag = pairs["Tag"];

            // Removing by name also ignores case and clears the removed pair's Owner.
            Assert.True(pairs.Remove("TAG"));
            Assert.Null(tag.Owner);
            // Removing the same item a second time returns false.
            Assert.False(pairs.Remove(tag));
            Assert.True(pairs.Remove(pairs["Id"]));
            Assert.Equal("Status", Assert.Single(pairs).Name);
            Assert.True(values.Remove("open"));
            Assert.False(values.Contains("Open"));
            // After removal the name is free again, so a value in another case can be added; it
            // goes to the end.
            values.Add(new PnPValueMap("OPEN", "O"));
            Assert.True(classes.Remove(classes[0]));
            // Pump was the only class, so nothing is left to remove by name.
            Assert.False(classes.Remove("Pump"));
            classes.Add(new PnPClassMap("pump", "Pumps", null, null));
            // Closed moved to the front, and the re-added OPEN follows it.
            Assert.Equal(new[] { "Closed", "OPEN" }, new[] { values[0].Name, values[1].Name });
        }

        [Fact]
        public void CopyToNeedsRoomFromItsStart()
        {
            PnPMap map = Fixtures.PumpMap();
            PnPPropertyPairCollection pairs = map.ClassPropertyMaps["Pump"].PropertyPairCollection;
            PnPValueMapCollection values = pairs["Status"].ValueMaps;

            var pairArray = new PnPPropertyPair[4];
            pairs.CopyTo(pairArray, 1);
            // Copying from index 1 leaves the first slot null and keeps the insertion order Id,
            // Tag, Status.
            Assert.Equal(new[] { null, "Id", "Tag", "Status" }, Array.ConvertAll(pairArray, p => p?.Name));
            var valueArray = new PnPValueMap[2];
            values.CopyTo(valueArray, 0);
            Assert.Equal("Closed", valueArray[1].Name);
            var classArray = new PnPClassMap[1];
            map.ClassPropertyMaps.CopyTo(classArray, 0);
            Assert.Equal("Pump", classArray[0].Name);

            // Three items from index 1 need four slots, so a three-slot array is refused.
            Assert.Throws<ArgumentException>(() => pairs.CopyTo(new PnPPropertyPair[3], 1));
            Assert.Throws<ArgumentOutOfRangeException>(() => values.CopyTo(valueArray, -1));
            Assert.Throws<ArgumentNullException>(() => map.ClassPropertyMaps.CopyTo(null, 0));
            // Even an empty collection refuses a start index at the end of the array.
            Assert.Throws<ArgumentException>(() => new PnPClassMapCollection().CopyTo(classArray, 1));
        }

        [Fact]
        public void MapIsSavedAndReadAsXml()
        {
            PnPMap map = Fixtures.PumpMap();
            // The folder does not exist yet, so saving creates it.
            map.XmlFileName = Path.Combine(Fixtures.Folder(), "new folder", "pumps.xml");
            map.ToXmlFile();

            PnPMap read = PnPMap.FromXmlFile(map.XmlFileName);

            Assert.Equal("Pumps", read.Name);
            Assert.Equal("Pump list", read.Description);
            PnPClassMap pump = read.FindClassPropertyMap("Pump", "Pumps");
            // The UID property names survive the round trip.
            Assert.Equal("Tag", Assert.Single(pump.UIDPropertyNames));
            PnPPropertyPair status = pump.FindPairByExternalPropertyName("STATUS");
            Assert.True(status.Used);
            Assert.Equal("C", status.FindValueMapByName("Closed").ExternalValueName);
            Assert.Equal(3, pump.PropertyPairCollection.Count);

            string current = Directory.GetCurrentDirectory();
            // The current directory is switched so that a bare file name is written there, and it
            // is restored in finally so later tests are not affected.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(map.XmlFileName));
            try { map.ToXmlFile("plain.xml"); }
            finally { Directory.SetCurrentDirectory(current); }
            Assert.Equal("Pumps", PnPMap.FromXmlFile(Path.Combine(Path.GetDirectoryName(map.XmlFileName), "plain.xml")).Name);
        }

        [Fact]
        public void MapAndCollectionsRoundTripThroughStreamsAndFiles()
        {
            PnPMap map = Fixtures.PumpMap();
            var stream = new MemoryStream();
            map.ToXmlStream(stream);
            stream.Position = 0;
            Assert.Equal("PUMP ID", PnPMap.FromXmlStream(stream).ClassPropertyMaps["Pump"].PropertyPairCollection["Id"].ExternalPropertyName);
            // Reading closes the stream, so setting Position afterwards throws.
            Assert.Throws<ObjectDisposedException>(() => stream.Position = 0);

            string folder = Fixtures.Folder();
            map.ToXmlFile(Path.Combine(folder, "map.xml"));
            Assert.Equal("Pumps", PnPMap.FromXmlFile(Path.Combine(folder, "map.xml")).ClassPropertyMaps[0].ExternalObjectName);

            map.ClassPropertyMaps.ToXmlFile(Path.Combine(folder, "classes.xml"));
            // The class collection can be saved and read on its own, and its indexer ignores case
            // as well.
            Assert.Equal("Pumps", PnPClassMapCollection.FromXmlFile(Path.Combine(folder, "classes.xml"))["pump"].ExternalObjectName);
            stream = new MemoryStream();
            map.ClassPropertyMaps.ToXmlStream(stream);
            stream.Position = 0;
            Assert.Single(PnPClassMapCollection.FromXmlStream(stream));

            PnPValueMapCollection values = map.ClassPropertyMaps["Pump"].PropertyPairCollection["Status"].ValueMaps;
            values.ToXmlFile(Path.Combine(folder, "values.xml"));
            Assert.Equal("O", PnPValueMapCollection.FromXmlFile(Path.Combine(folder, "values.xml"))["OPEN"].ExternalValueName);
            stream = new MemoryStream();
            values.ToXmlStream(stream);
            stream.Position = 0;
            Assert.Equal("C", PnPValueMapCollection.FromXmlStream(stream)[1].ExternalValueName);
        }

        [Fact]
        public void FileWithADuplicateNameFailsToLoad()
        {
            var values = new PnPValueMapCollection();
            values.Add(new PnPValueMap("Open", "O"));
            values.Add(new PnPValueMap("Shut", "X"));
            string file = Path.Combine(Fixtures.Folder(), "values.xml");
            values.ToXmlFile(file);
            Assert.Equal(2, PnPValueMapCollection.FromXmlFile(file).Count);

            // Renaming Shut to OPEN in the saved XML leaves two names that differ only in case, so
            // loading throws InvalidOperationException, not the Exception that Add throws.
            File.WriteAllText(file, File.ReadAllText(file).Replace(">Shut<", ">OPEN<"));
            Assert.Throws<InvalidOperationException>(() => PnPValueMapCollection.FromXmlFile(file));
        }
    }
}
