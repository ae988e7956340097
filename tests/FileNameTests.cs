using System.IO;
using System.Windows.Forms;
using Autodesk.ProcessPower.Common;
using Xunit;

namespace PnPCommonMgd.Tests
{
    public class FileNameTests
    {
        [Fact]
        public void MissingFolderIsRefusedWithAWarning()
        {
            string name = Path.Combine(Path.GetTempPath(), "no-such-folder-here", "out.xlsx");
            PnPCommonMgdHelper.CheckFileResult result = 0;
            var boxes = Boxes.Answer(DialogResult.OK, () => result = PnPCommonMgdHelper.CheckFullFileName(ref name));
            Assert.Equal(PnPCommonMgdHelper.CheckFileResult.eError, result);
            Assert.Equal(new[] { "Export Error", "The folder does not exist. Please enter a valid folder." }, Assert.Single(boxes));
        }
    }
}
