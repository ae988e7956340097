/*
 * Checks whether a file or directory path exists without waiting longer than a time limit. The
 * static helpers build an instance, and ObjectExists runs CheckFile or CheckDirectory on a task
 * through the delegate, then waits for either that task or a delay of m_timeout milliseconds. The
 * worker writes m_bExists, and the method returns that flag as it stands when the wait ends.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Autodesk.ProcessPower.Common
{
  public class FileExistsChecker
  {
    private string m_file;
    private bool m_bExists;
    private int m_timeout;

    public FileExistsChecker(string fname, int timeout)
    {
      m_file = fname;
      m_timeout = timeout;
      m_bExists = false;
    }
    public static bool FileExists(string fname, int timeout = 3000)
    {
      FileExistsChecker fe = new FileExistsChecker(fname, timeout);
      return fe.FileExists();
    }

    public bool FileExists()
    {
      return ObjectExists(new ObjectChecker(CheckFile));
    }

    public static bool DirectoryExists(string dirname, int timeout = 3000)
    {
      FileExistsChecker fe = new FileExistsChecker(dirname, timeout);
      return fe.DirectoryExists();
    }

    public bool DirectoryExists()
    {
      return ObjectExists(new ObjectChecker(CheckDirectory));
    }

    private bool ObjectExists(ObjectChecker chk)
    {
      // A null or empty path is reported as missing without starting a task.
      if (String.IsNullOrEmpty(m_file)) { return false; }

      try
      {
        // If the delay finishes first, the check keeps running in the background, and the flag
        // read below is still false unless the check has already written it.
        Task.WhenAny(Task.Factory.StartNew(() => { chk(); }),
                   Task.Delay(m_timeout)).Wait();
      }
      catch
      {
      }

      return m_bExists;
    }
    private void CheckFile() 
    {
      try
      { 
        m_bExists = File.Exists(m_file);
      }
      catch
      {
      }
    }
    private void CheckDirectory()
    {
      try
      {
        m_bExists = Directory.Exists(m_file);
      }
      catch
      {
      }
    }
  }
}
