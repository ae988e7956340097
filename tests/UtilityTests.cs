/*
 * Tests several helpers: reading the spreadsheet program's version from the registry,
 * feet-and-inch formatting, strict number parsing, path checks and recursive deletion, timed
 * existence checks, and the reference-use record saved as XML. The registry test writes keys under
 * HKEY_LOCAL_MACHINE and deletes both trees in finally, so it needs write access there.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using Autodesk.ProcessPower.Common;
using Microsoft.Win32;
using Xunit;

namespace PnPCommonMgd.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void OfficeVersionIsReadFromTheRegistry()
        {
            // One key tree in the native view and one under Wow6432Node.
            const string office = @"Software\Microsoft\Office\16.0", wow = @"Software\Wow6432Node\Microsoft\Office\15.0";
            string folder = Fixtures.Folder() + Path.DirectorySeparatorChar;
            // An empty EXCEL.EXE in the folder makes an install path that points to an existing
            // file.
            File.WriteAllText(folder + "EXCEL.EXE", "");
            try
            {
                // With no keys present, the version is -1.
                Assert.Equal(-1.0M, PnPCommonMgdHelper.OfficeProductVersion);
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(wow + @"\Excel\InstallRoot"))
                    key.SetValue("Path", folder);
                // An install path that has the file but no ProductVersion key gives 12.
                Assert.Equal(12.0M, PnPCommonMgdHelper.OfficeProductVersion);
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(wow + @"\Common\ProductVersion"))
                    key.SetValue("LastProduct", "15.0.4420.1017");
                // LastProduct supplies the major version.
                Assert.Equal(15.0M, PnPCommonMgdHelper.OfficeProductVersion);
                CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                // The version parses the same under a culture that uses a decimal comma.
                try { Assert.Equal(15.0M, PnPCommonMgdHelper.OfficeProductVersion); }
                finally { Thread.CurrentThread.CurrentCulture = culture; }

                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(office + @"\Excel\InstallRoot"))
                    key.SetValue("Path", folder + "missing" + Path.DirectorySeparatorChar);
                // An install path whose file is missing is passed over, so the older tree still
                // gives 15.
                Assert.Equal(15.0M, PnPCommonMgdHelper.OfficeProductVersion);
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(office + @"\Excel\InstallRoot"))
                    key.SetValue("Path", folder);
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(office + @"\Common\ProductVersion"))
                    key.SetValue("LastProduct", "16.0.1.2");
                // Once the newer tree has both an existing file and a version, its version is
                // returned.
                Assert.Equal(16.0M, PnPCommonMgdHelper.OfficeProductVersion);
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(office, false);
                Registry.LocalMachine.DeleteSubKeyTree(wow, false);
            }
        }

        [Fact]
        public void FeetInchesFormsPositiveNegativeAndZero()
        {
            // 14 inches at precision 4 is one foot two inches.
            Assert.Equal("1'-2\"", FeetInches.FeetInchesFromDouble(14, 4));
            Assert.Equal("-1'-2\"", FeetInches.FeetInchesFromDouble(-14, 4));
            // Below a foot no foot part is written, and the sign goes before the fraction.
            Assert.Equal("-1/2\"", FeetInches.FeetInchesFromDouble(-0.5, 4));
            // 38.0625 is 3 feet and 2 inches, with the 0.0625 shown as 1/16.
            Assert.Equal("3'-2 1/16\"", FeetInches.FeetInchesFromDouble(38.0625, 4));
            // A zero inch count is written when a fraction follows it.
            Assert.Equal("1'-0 1/2\"", FeetInches.FeetInchesFromDouble(12.5, 4));
            // 11.99 rounds up to a whole foot, shown with no inch part.
            Assert.Equal("1'", FeetInches.FeetInchesFromDouble(11.99, 4));
            // A tiny negative value rounds to zero and loses its sign.
            Assert.Equal("0\"", FeetInches.FeetInchesFromDouble(-1e-9, 4));
        }

        [Fact]
        public void NumbersAreReadOnlyFromPlainDecimals()
        {
            double value;
            // Spaces around the number are allowed.
            Assert.True(NumberExtractor.GetDoubleValue(out value, " 12 "));
            Assert.Equal(12, value);
            Assert.True(NumberExtractor.GetDoubleValue(out value, "5."));
            Assert.Equal(5, value);
            Assert.True(NumberExtractor.GetDoubleValue(out value, ".25"));
            Assert.Equal(0.25, value);
            // A sign, trailing text, a lone point and null are all rejected.
            Assert.False(NumberExtractor.GetDoubleValue(out value, "-3"));
            Assert.False(NumberExtractor.GetDoubleValue(out value, "12 mm"));
            Assert.False(NumberExtractor.GetDoubleValue(out value, "."));
            Assert.False(NumberExtractor.GetDoubleValue(out value, null));
        }

        [Fact]
        public void PathsAreComparedByExtensionAndFoldersDeletedWithTheirContents()
        {
            Assert.True(PathUtilities.ComponentsEqual("Plant", "PLANT"));
            Assert.True(PathUtilities.HasDwgExtension("/p/a.DWG"));
            // The extension has to match in full, though not in case, so .dwgx does not count.
            Assert.False(PathUtilities.HasDwgExtension("/p/a.dwgx"));
            Assert.False(PathUtilities.HasDwgExtension(null));
            Assert.True(PathUtilities.HasDxfExtension("a.dxf"));
            // A bare dxf with no dot is not taken as an extension.
            Assert.False(PathUtilities.HasDxfExtension("dxf"));
            Assert.True(PathUtilities.HasDwtExtension("a.Dwt"));

            string folder = Fixtures.Folder();
            Directory.CreateDirectory(Path.Combine(folder, "a", "b"));
            File.WriteAllText(Path.Combine(folder, "a", "b", "c.dwg"), "");
            File.WriteAllText(Path.Combine(folder, "d.dwg"), "");
            // A read-only file in the tree does not stop the delete.
            File.SetAttributes(Path.Combine(folder, "d.dwg"), FileAttributes.ReadOnly);
            PathUtilities.DeleteFolderRecursive(folder);
            Assert.False(Directory.Exists(folder));
        }

        [Fact]
        public void FilesAndFoldersAreFoundWithinTheTimeout()
        {
            string folder = Fixtures.Folder();
            string file = Path.Combine(folder, "a.txt");
            File.WriteAllText(file, "");

            Assert.True(FileExistsChecker.FileExists(file));
            // FileExists is false for a folder, and DirectoryExists below is false for a file.
            Assert.False(FileExistsChecker.FileExists(folder));
            Assert.True(FileExistsChecker.DirectoryExists(folder, 3000));
            Assert.False(new FileExistsChecker(file, 3000).DirectoryExists());
            Assert.True(new FileExistsChecker(file, 3000).FileExists());
            // An empty path is not found.
            Assert.False(new FileExistsChecker("", 3000).FileExists());
        }

        [Fact]
        public void UseStatusKeepsEachReferenceOnceAndRoundTrips()
        {
            var status = new XDbRefUseStatusPersist("Piping");
            status.AddRefName("Pumps.dwg");
            status.AddRefName("Valves.dwg");
            // Adding a name a second time keeps a single entry.
            status.AddRefName("Pumps.dwg");
            string file = Path.Combine(Fixtures.Folder(), "status.xml");
            status.ToXmlFile(file);

            XDbRefUseStatusPersist read = XDbRefUseStatusPersist.FromXmlFile(file);
            Assert.Equal("Piping", read.PartName);
            Assert.Equal(2, read.RefCount);
            // Names keep the order in which they were first added.
            Assert.Equal("Valves.dwg", read.UsedReferenceNames[1]);
            // The part name is written as the ProjectPartName attribute.
            Assert.Contains("ProjectPartName=\"Piping\"", File.ReadAllText(file));
            // An empty file name gives null rather than an exception.
            Assert.Null(XDbRefUseStatusPersist.FromXmlFile(""));
        }
    }
}
