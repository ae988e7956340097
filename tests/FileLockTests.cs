/*
 * Checks FileLock on lock files in a fixture folder: a waiting lock that blocks until the holder
 * is disposed, how shared and exclusive modes admit or refuse each other, and moving a held lock
 * between the two modes. The boolean constructor form is used both for the blocking wait and, with
 * false, as a lock that refuses and is refused by shared holders.
 */
using System.IO;
using System.Threading;
using Autodesk.ProcessPower.Common;
using Xunit;

namespace PnPCommonMgd.Tests
{
    public class FileLockTests
    {
        [Fact]
        public void WaitingLockWaitsUntilTheHolderIsDisposed()
        {
            string path = Path.Combine(Fixtures.Folder(), "wait.lck");
            var holder = new FileLock(path, true);
            Assert.True(holder.Locked);

            FileLock second = null;
            // The second lock is taken on another thread because its constructor blocks while the
            // first lock is held.
            var waiter = new Thread(() => second = new FileLock(path, true));
            waiter.Start();
            // Still blocked after half a second.
            Assert.False(waiter.Join(500));
            holder.Dispose();
            // Disposing the holder lets the waiting constructor finish.
            Assert.True(waiter.Join(5000));
            Assert.True(second.Locked);
            // DropFile removes the lock file itself.
            second.DropFile();
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void SharedLocksShareAndExclusiveOnesDoNot()
        {
            string path = Path.Combine(Fixtures.Folder(), "share.lck");
            var first = new FileLock(path, LockType.Shared);
            var second = new FileLock(path, LockType.Shared);
            Assert.True(first.Locked && second.Locked);
            // An exclusive request, or the plain form with false, fails at once while shared
            // holders exist.
            Assert.False(new FileLock(path, LockType.Exclusive).Locked);
            Assert.False(new FileLock(path, false).Locked);

            first.Dispose();
            second.Dispose();
            var exclusive = new FileLock(path, LockType.Exclusive);
            Assert.Equal(LockType.Exclusive, exclusive.LockType);
            var refused = new FileLock(path, LockType.Shared);
            Assert.False(refused.Locked);
            // A refused lock reports Undefined as its type.
            Assert.Equal(LockType.Undefined, refused.LockType);
            exclusive.Dispose();

            var plain = new FileLock(path, false);
            Assert.True(plain.Locked);
            Assert.False(new FileLock(path, LockType.Shared).Locked);
            plain.Dispose();
        }

        [Fact]
        public void UpgradeNeedsTheOnlyHolderAndDowngradeLetsOthersIn()
        {
            string path = Path.Combine(Fixtures.Folder(), "grade.lck");
            var mine = new FileLock(path, LockType.Shared);
            var other = new FileLock(path, LockType.Shared);

            // Upgrading fails while another shared holder exists, and the lock stays shared and
            // held.
            Assert.False(mine.UpgradeLock());
            Assert.Equal(LockType.Shared, mine.LockType);
            Assert.True(mine.Locked);

            other.Dispose();
            Assert.True(mine.UpgradeLock());
            Assert.Equal(LockType.Exclusive, mine.LockType);
            Assert.False(new FileLock(path, LockType.Shared).Locked);

            Assert.True(mine.DowngradeLock());
            Assert.Equal(LockType.Shared, mine.LockType);
            Assert.True(new FileLock(path, LockType.Shared).Locked);
            // No .tlck side file is left behind after the upgrade and downgrade.
            Assert.False(File.Exists(path + ".tlck"));
        }
    }
}
