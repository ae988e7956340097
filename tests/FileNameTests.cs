/*
 * Tests CheckFullFileName and the file-name helpers of PnPCommonMgdHelper. Check runs the check
 * inside Boxes.Answer, which supplies the given dialog answer and returns the message boxes shown.
 * It passes back the strings of the single box, if any, and the possibly changed name through the
 * ref argument.
 */
using System.IO;
using System.Windows.Forms;
using Autodesk.ProcessPower.Common;
using Xunit;
using Result = Autodesk.ProcessPower.Common.PnPCommonMgdHelper.CheckFileResult;

namespace PnPCommonMgd.Tests
{
    public class FileNameTests
    {
        /// <summary>
        /// The name is copied into a local because a ref parameter cannot be captured by the
        /// lambda; it is written back after the check.
        /// </summary>
        static Result Check(ref string name, DialogResult answer, out string[] box)
        {
            string checkedName = name;
            // 0 is only a starting value that the lambda overwrites.
            Result result = 0;
            var boxes = Boxes.Answer(answer, () => result = PnPCommonMgdHelper.CheckFullFileName(ref checkedName));
            // Assert.Single fails the test if more than one box appeared.
            box = boxes.Count == 0 ? null : Assert.Single(boxes);
            name = checkedName;
            return result;
        }

        static string Existing()
        {
            string name = Path.Combine(Fixtures.Folder(), "pumps.xlsx");
            File.WriteAllText(name, "old");
            return name;
        }

        [Fact]
        public void ExistingFileIsKeptUnderANewNameWhenTheAnswerIsNo()
        {
            string name = Existing();
            string folder = Path.GetDirectoryName(name);
            // With pumps (2) also taken, the new name skips to pumps (3).
            File.WriteAllText(Path.Combine(folder, "pumps (2).xlsx"), "older");
            string[] box;
            Assert.Equal(Result.eOk, Check(ref name, DialogResult.No, out box));
            Assert.Equal("Replace File", box[0]);
            Assert.StartsWith(folder + "/pumps.xlsx already exists.", box[1].Replace('\\', '/'));
            // Answering No keeps the existing file and picks the first free numbered name.
            Assert.Equal(folder + "/pumps (3).xlsx", name.Replace('\\', '/'));
        }

        [Fact]
        public void ExistingFileIsReplacedOnYesAndTheCheckStopsOnCancel()
        {
            string name = Existing();
            string[] box;
            Assert.Equal(Result.eOk, Check(ref name, DialogResult.Yes, out box));
            Assert.EndsWith("pumps.xlsx", name);
            // Cancel ends the check with eCancel after the box was shown.
            Assert.Equal(Result.eCancel, Check(ref name, DialogResult.Cancel, out box));
            Assert.NotNull(box);
        }

        [Fact]
        public void NewNameGetsTheExcelExtensionWithoutAQuestion()
        {
            string name = Path.Combine(Fixtures.Folder(), "report");
            string[] box;
            // A name without an extension gets .xlsx, and since no such file exists no box is
            // shown.
            Assert.Equal(Result.eOk, Check(ref name, DialogResult.OK, out box));
            Assert.Null(box);
            Assert.EndsWith("report.xlsx", name);
        }

        [Fact]
        public void MissingFolderReservedNameAndFileInUseAreRefused()
        {
            string name = Path.Combine(Path.GetTempPath(), "no-such-folder-here", "out.xlsx");
            string[] box;
            Assert.Equal(Result.eError, Check(ref name, DialogResult.OK, out box));
            Assert.Equal(new[] { "Export Error", "The folder does not exist. Please enter a valid folder." }, box);

            // The reserved-name test is made after the extension is added, as the message shows.
            name = Path.Combine(Fixtures.Folder(), "con");
            Assert.Equal(Result.eError, Check(ref name, DialogResult.OK, out box));
            Assert.Equal("'con.xlsx' is a reserved name. Please enter another file name.", box[1]);

            name = Existing();
            // Opening the file with FileShare.None makes the check see it as in use.
            using (new FileStream(name, FileMode.Open, FileAccess.Read, FileShare.None))
                Assert.Equal(Result.eError, Check(ref name, DialogResult.OK, out box));
            Assert.StartsWith("The file is read-only or in use", box[1]);
        }

        [Fact]
        public void NamesAreCheckedMadeValidAndTagged()
        {
            Assert.True(PnPCommonMgdHelper.IsReservedNames("com1"));
            // com1 counts as reserved in lower case, while COM10 does not count.
            Assert.False(PnPCommonMgdHelper.IsReservedNames("COM10"));
            Assert.True(PnPCommonMgdHelper.IsFullNameValid("/tmp/pumps.xlsx"));
            Assert.False(PnPCommonMgdHelper.IsFullNameValid("/tmp/pumps[1].xlsx"));
            Assert.False(PnPCommonMgdHelper.IsFullNameValid(""));
            // A full path longer than 260 characters is invalid.
            Assert.False(PnPCommonMgdHelper.IsFullNameValid("/tmp/" + new string('a', 260)));

            string name = "/tmp/" + new string('a', 300) + ".csv";
            PnPCommonMgdHelper.MakeFileNameValid(ref name);
            // An over-long name is cut back to 260 characters and keeps its extension.
            Assert.Equal(260, name.Length);
            Assert.EndsWith("a.csv", name);
            name = "/tmp/pu\0mps.csv";
            PnPCommonMgdHelper.MakeFileNameValid(ref name);
            // Null characters are removed from the name.
            Assert.Equal("/tmp/pumps.csv", name);

            // Nozzle tags join the name and the number with an underscore.
            Assert.Equal("N1_42", PnPCommonMgdHelper.BuildNozzleTag("N1", 42));
        }
    }
}
