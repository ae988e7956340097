/*
 * Tests AppStringTableReader, which looks up localized names in a translation file and a
 * customization file and can edit them. Reader writes Main as the translation file and, when given
 * entries, a customization file around them. It then sets Override before assigning both file
 * names. Find wraps FindLocalizedString and returns null when nothing is found. Entry ids are a
 * $$dn- or $$pl- prefix, then a key, then an optional sub key, joined by hyphens.
 */
using System.Collections.Specialized;
using System.IO;
using Autodesk.ProcessPower.Common;
using Xunit;
using Table = Autodesk.ProcessPower.Common.AppStringTableReader.StringTableType;

namespace PnPCommonMgd.Tests
{
    public class StringTableTests
    {
        /// <summary>
        /// Translation file: class and property names under $$dn-, one pick-list name under $$pl-,
        /// one empty entry, and an override block for the DIN standard.
        /// </summary>
        const string Main = "<MsgList><Tables>" +
            "<data id=\"$$dn-Pump\">Pumpe</data><data id=\"$$dn-Pump-Size\">Größe</data>" +
            "<data id=\"$$dn-Equipment-Weight\">Gewicht</data><data id=\"$$dn-Pump-PnPId\">Nummer</data>" +
            "<data id=\"$$dn-Blank\"></data><data id=\"$$pl-Status\">Zustand</data></Tables>" +
            "<Overrides><Override standard=\"DIN\"><Tables><data id=\"$$dn-Pump\">Kreiselpumpe</data></Tables></Override></Overrides>" +
            "</MsgList>";

        /// <summary>
        /// Answers every base-table request with Vessel and Equipment, so property lookups for Pump
        /// can also try entries stored under those names.
        /// </summary>
        class BaseTables : AppStringTableReader.BaseTablesCallback
        {
            public StringCollection GetBaseTables(Table type, string table, string column)
            {
                return new StringCollection { "Vessel", "Equipment" };
            }
        }

        static AppStringTableReader Reader(string custom = null, string standard = null)
        {
            string folder = Fixtures.Folder();
            File.WriteAllText(Path.Combine(folder, "main.xml"), Main);
            if (custom != null)
                File.WriteAllText(Path.Combine(folder, "custom.xml"), "<MsgList><Tables>" + custom + "</Tables></MsgList>");
            var reader = new AppStringTableReader();
            if (standard != null)
                reader.Override = standard;
            reader.TranslationFile = Path.Combine(folder, "main.xml");
            reader.CustomizationFile = Path.Combine(folder, "custom.xml");
            return reader;
        }

        static string Find(AppStringTableReader reader, Table type, string key, string subKey = null)
        {
            string found = null;
            return reader.FindLocalizedString(type, key, subKey, ref found) ? found : null;
        }

        [Fact]
        public void StringsAreFoundAddedAndRemoved()
        {
            AppStringTableReader reader = Reader();
            // With no customization file written, CustomModified starts true; when one is written,
            // it starts false.
            Assert.True(reader.CustomModified);

            Assert.Equal("Pumpe", Find(reader, Table.ClassNameOrProperty, "Pump"));
            Assert.Equal("Größe", Find(reader, Table.ClassNameOrProperty, "Pump", "Size"));
            Assert.Equal("Zustand", Find(reader, Table.PickListName, "Status"));
            // The pick-list name table does not answer pick-list value lookups.
            Assert.Null(Find(reader, Table.PickListValue, "Status"));
            // An empty translation counts as not found.
            Assert.Null(Find(reader, Table.ClassNameOrProperty, "Blank"));
            string english = null;
            // The reverse lookup matches the translated text without regard to case and gives back
            // the key.
            Assert.True(reader.FindGlobalString(Table.ClassNameOrProperty, "PUMPE", ref english));
            Assert.Equal("Pump", english);

            Assert.True(reader.AddLocalizedString(Table.ClassNameOrProperty, "Valve", "Ventil"));
            Assert.Equal("Ventil", Find(reader, Table.ClassNameOrProperty, "Valve"));
            Assert.True(reader.RemoveLocalizedString(Table.ClassNameOrProperty, "Valve"));
            Assert.Null(Find(reader, Table.ClassNameOrProperty, "Valve"));
        }

        [Fact]
        public void CustomizationFileComesBeforeTheTranslation()
        {
            AppStringTableReader reader = Reader("<data id=\"$$dn-Pump\">Meine Pumpe</data>");
            Assert.False(reader.CustomModified);

            // Customization entries win over the translation file, and the reverse lookup finds
            // them too.
            Assert.Equal("Meine Pumpe", Find(reader, Table.ClassNameOrProperty, "Pump"));
            string english = null;
            Assert.True(reader.FindGlobalString(Table.ClassNameOrProperty, "meine pumpe", ref english));
            Assert.Equal("Pump", english);

            // Pointing at another customization file drops the earlier entries, so the plain
            // translation shows again.
            reader.CustomizationFile = Path.Combine(Fixtures.Folder(), "other.xml");
            Assert.Equal("Pumpe", Find(reader, Table.ClassNameOrProperty, "Pump"));
        }

        [Fact]
        public void OverrideStandardReplacesClassNames()
        {
            // Only the named standard's override applies; any other standard keeps the plain
            // entry.
            Assert.Equal("Kreiselpumpe", Find(Reader(null, "DIN"), Table.ClassNameOrProperty, "Pump"));
            Assert.Equal("Pumpe", Find(Reader(null, "ANSI"), Table.ClassNameOrProperty, "Pump"));
        }

        [Fact]
        public void BaseTablesAreTriedForClassPropertiesOnly()
        {
            AppStringTableReader reader = Reader("<data id=\"$$dn-Vessel-Height\">Höhe</data>");
            // Without a callback, Weight under Pump is not found, because it is stored under
            // Equipment.
            Assert.Null(Find(reader, Table.ClassNameOrProperty, "Pump", "Weight"));

            reader.RepoCallback = new BaseTables();
            Assert.Equal("Gewicht", Find(reader, Table.ClassNameOrProperty, "Pump", "Weight"));
            // Base-table lookups reach the customization file too: Height is only stored there,
            // under Vessel.
            Assert.Equal("Höhe", Find(reader, Table.ClassNameOrProperty, "Pump", "Height"));
            // Pick-list lookups do not use the base tables.
            Assert.Null(Find(reader, Table.PickListName, "Pump", "Weight"));
        }

        [Fact]
        public void SystemSubKeyOfAnOrdinaryKeyIsNotLookedUp()
        {
            AppStringTableReader reader = Reader("<data id=\"$$dn-PnPClass-PnPId\">Klasse</data>");
            // PnPId under an ordinary class is not looked up, even though the translation file has
            // a Pump-PnPId entry; only under PnPClass is it found.
            Assert.Null(Find(reader, Table.ClassNameOrProperty, "Pump", "PnPId"));
            Assert.Equal("Klasse", Find(reader, Table.ClassNameOrProperty, "PnPClass", "PnPId"));
            // An empty key finds nothing.
            Assert.Null(Find(reader, Table.ClassNameOrProperty, ""));
        }

        [Fact]
        public void SetThenCancelRestoresTheLoadedStrings()
        {
            AppStringTableReader reader = Reader("<data id=\"$$dn-Pump-Size\">Baugröße</data>");
            Assert.True(reader.SetLocalizedString(Table.ClassNameOrProperty, "Pump", "Size", "Nennweite"));
            // A null sub key sets the class name itself.
            Assert.True(reader.SetLocalizedString(Table.ClassNameOrProperty, "Pump", null, "Meine Pumpe"));
            Assert.True(reader.CustomModified);
            Assert.Equal("Nennweite", Find(reader, Table.ClassNameOrProperty, "Pump", "Size"));
            Assert.Equal("Meine Pumpe", Find(reader, Table.ClassNameOrProperty, "Pump"));

            // Cancel drops both edits, brings back the values loaded from both files, and clears
            // CustomModified.
            Assert.True(reader.CancelStringTablesEdit());
            Assert.False(reader.CustomModified);
            Assert.Equal("Baugröße", Find(reader, Table.ClassNameOrProperty, "Pump", "Size"));
            Assert.Equal("Pumpe", Find(reader, Table.ClassNameOrProperty, "Pump"));
        }
    }
}
