using System;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Autodesk.ProcessPower.Common
{
  public class FileLock : IDisposable
  {
    [Flags]
    public enum LockFileOptions : uint
    {
      LOCKFILE_FAIL_IMMEDIATELY = 0x00000001,
      LOCKFILE_EXCLUSIVE_LOCK = 0x00000002,
    }

    private const string kTLockExtension = "tlck";

    /// <summary>
    /// With wait true the file is opened with FileShare.ReadWrite, and LockFile then blocks on a
    /// byte-range lock. With wait false, FileShare.None makes the open fail at once if anyone else
    /// has the file open.
    /// </summary>
    public FileLock(string path, bool wait)
    {
      LockType = LockType.Undefined;
      Locked = false;
      if (string.IsNullOrEmpty(path)) { throw new ArgumentNullException(); }
      IsWaitLock = wait;

      FileShare fshare = IsWaitLock ? FileShare.ReadWrite : FileShare.None;

      try
      {
        // If the open throws, FileStream and LockFileName stay null, so LockFile returns false
        // instead of the constructor throwing.
        FileStream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, fshare);
        LockFileName = path;
      }
      catch
      {

      }

      Locked = LockFile();
    }

    public FileLock(string path, LockType locktype)
    {
      LockType = LockType.Undefined;
      Locked = false;
      OpenStream(path, locktype);
    }

    public void Dispose()
    {
      CloseStream();
    }

    public void DropFile()
    {
      // The handle is closed before the delete because the stream was opened without
      // FileShare.Delete, and an open handle would make the delete fail.
      CloseStream();
      if (!string.IsNullOrEmpty(LockFileName))
      {
        try
        {
          File.Delete(LockFileName);
        }
        catch
        {

        }
      }
    }

    public bool UpgradeLock()
    {
      if (LockType == LockType.Exclusive) { return true; }

      string tlockName = TemporaryLockName();
      FileLock l = null;
      try
      {
        // LockFileName is set only after a successful open, so DropFile in the finally block
        // deletes the .tlck file only if this call created the lock. A failed attempt never
        // removes another holder's file.
        l = new FileLock(tlockName, false);
        if (l.Locked)
        {
          CloseStream();
          OpenStream(LockFileName, LockType.Exclusive);
          // The exclusive open fails while any other handle is open on the file, and then the
          // shared lock is reopened. That reopen can also fail, which leaves Locked false.
          if (!Locked)
          {
            OpenStream(LockFileName, LockType.Shared); //restore the origin lock
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      finally
      {
        if (l != null)
        {
          l.DropFile();
          l.Dispose();
        }
      }
      return Locked;
    }

    public bool DowngradeLock()
    {
      if (LockType == LockType.Shared) { return true; }

      string tlockName = TemporaryLockName();
      FileLock l = null;
      try
      {
        l = new FileLock(tlockName, false);
        if (l.Locked)
        {
          CloseStream();
          // Unlike UpgradeLock, a failed shared reopen is not retried, and the failure shows only
          // through Locked.
          OpenStream(LockFileName, LockType.Shared);
        }
        else
        {
          return false;
        }
      }
      finally
      {
        if (l != null)
        {
          l.DropFile();
          l.Dispose();
        }
      }

      return Locked;
    }

    public bool IsWaitLock { get; private set; }

    public bool Locked { get; private set; }

    public FileStream FileStream { get; private set; }

    public LockType LockType { get; private set; }

    public string LockFileName { get; private set; }

    private string TemporaryLockName()
    {
      // For a LockFileName of C:\data\a.dat this gives C:\data\a.dat.tlck.
      return string.Format("{0}.{1}", LockFileName, kTLockExtension);
    }

    private void OpenStream(string path, LockType locktype)
    {
      if (string.IsNullOrEmpty(path)) { throw new ArgumentNullException(); }
      IsWaitLock = true;

      // Shared uses FileShare.ReadWrite so other shared holders can coexist, while Exclusive uses
      // FileShare.None. Success depends only on whether the open throws.
      FileShare fshare = locktype == LockType.Shared ? FileShare.ReadWrite : FileShare.None;
      Locked = false;
      try
      {
        FileStream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, fshare);
        Locked = true;
        LockType = locktype;
        LockFileName = path;
      }
      catch
      {

      }
    }

    private void CloseStream()
    {
      Locked = false;
      LockType = LockType.Undefined;
      if (FileStream != null)
      {
        FileStream.Close();
        FileStream = null;
      }
    }

    private bool LockFile()
    {
      if (FileStream == null) { return false; }
      // A non-wait lock already holds the file through FileShare.None, so success only needs a
      // readable stream.
      if (!IsWaitLock) { return FileStream != null && FileStream.CanRead; }
      // The range covers the current file length and starts at offset 0 because the
      // NativeOverlapped is zeroed. An empty file still locks one byte. On little-endian hardware
      // a length of 5,000,000,000 splits into hi 1 and lo 705,032,704.
      byte[] bytes = BitConverter.GetBytes(FileStream.Length == 0 ? (long)1 : FileStream.Length);
      _lockedBytesLo = BitConverter.ToUInt32(bytes, 0);
      _lockedBytesHi = BitConverter.ToUInt32(bytes, 4);

      NativeOverlapped overlapped = new NativeOverlapped();
      // Because LOCKFILE_FAIL_IMMEDIATELY is not passed, the call waits until no conflicting lock
      // is held on the range.
      return LockFileEx(
          FileStream.SafeFileHandle,
          LockFileOptions.LOCKFILE_EXCLUSIVE_LOCK,
          0,
          _lockedBytesLo,
          _lockedBytesHi,
          ref overlapped);
    }

    private bool UnlockFile()
    {
      if (FileStream == null) { return true; }
      if (!IsWaitLock) { return true; }
      // For an unreadable stream the native call is skipped and only the stored size is cleared.
      if (!FileStream.CanRead) { _lockedBytesLo = _lockedBytesHi = 0; return true; }

      NativeOverlapped overlapped = new NativeOverlapped();
      bool rtn = UnlockFileEx(
                    FileStream.SafeFileHandle,
                    0,
                    _lockedBytesLo,
                    _lockedBytesHi,
                    ref overlapped);
      // The stored range is cleared whether or not the unlock succeeded.
      _lockedBytesLo = _lockedBytesHi = 0;
      return rtn;
    }

    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    public static extern bool LockFileEx(
        [In] SafeFileHandle hFile,
        [In] LockFileOptions dwFlags,
        [In] uint dwReserved,
        [In] uint nNumberOfBytesToLockLow,
        [In] uint nNumberOfBytesToLockHigh,
        [In] ref NativeOverlapped lpOverlapped);

    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    public static extern bool UnlockFileEx(
        [In] SafeFileHandle hFile,
        [In] uint dwReserved,
        [In] uint nNumberOfBytesToLockLow,
        [In] uint nNumberOfBytesToLockHigh,
        [In] ref NativeOverlapped lpOverlapped);

    /// <summary>
    /// These hold the byte count locked by LockFile, kept so that the unlock covers the same range.
    /// </summary>
    private uint _lockedBytesHi;
    private uint _lockedBytesLo;
  }
}
