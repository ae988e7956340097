using System.IO;
using System.Threading.Tasks;
using Autodesk.ProcessPower.Common;
using Xunit;

namespace PnPCommonMgd.Tests
{
    public class FileLockTests
    {
        static string LockPath(string name)
        {
            string path = Path.Combine(Path.GetTempPath(), name);
            File.Delete(path);
            return path;
        }

        [Fact]
        public void WaitingLockWaitsUntilTheHolderIsDisposed()
        {
            string path = LockPath("pnp-wait.lck");
            var holder = new FileLock(path, true);
            Assert.True(holder.Locked);

            Task<FileLock> waiter = Task.Run(() => new FileLock(path, true));
            Assert.False(waiter.Wait(500));
            holder.Dispose();
            Assert.True(waiter.Wait(5000));
            Assert.True(waiter.Result.Locked);
            waiter.Result.DropFile();
            Assert.False(File.Exists(path));
        }
    }
}
