using System;
using System.IO;

namespace Autodesk.ProcessPower.Common
{
  /// <summary>
  /// Helper methods for determining common file path info.
  /// </summary>
  public static class PathUtilities
  {
    private const string kDwg = ".DWG";
    private const string kDxf = ".DXF";
    private const string kDwt = ".DWT";

    /// <summary>
    /// Determine if two path components compare equal ignoring case.
    /// </summary>
    /// <param name="lhs">The left hand side.</param>
    /// <param name="rhs">The right hand side</param>
    /// <returns>true if the components are equal ignoring case, false otherwise.</returns>
    public static bool ComponentsEqual(string lhs, string rhs)
    {
      return (String.Compare(lhs, rhs, StringComparison.OrdinalIgnoreCase) == 0);
    }

    /// <summary>
    /// Determine if a path has a .dwg file extension.
    /// </summary>
    /// <param name="path">The file path.</param>
    /// <returns>true if the path specifies a .dwg file, false otherwise.</returns>
    public static bool HasDwgExtension(string path)
    {
      return HasExtensionWorker(path, kDwg);
    }

    /// <summary>
    /// Determine if a path has a .dxf file extension.
    /// </summary>
    /// <param name="path">The file path.</param>
    /// <returns>true if the path specifies a .dxf file, false otherwise.</returns>
    public static bool HasDxfExtension(string path)
    {
      return HasExtensionWorker(path, kDxf);
    }

    /// <summary>
    /// Determine if a path has a .dwt file extension.
    /// </summary>
    /// <param name="path">The file path.</param>
    /// <returns>true if the path specifies a .dwt file, false otherwise.</returns>
    public static bool HasDwtExtension(string path)
    {
      return HasExtensionWorker(path, kDwt);
    }

    private static bool HasExtensionWorker(string path, string extension)
    {
      if (string.IsNullOrEmpty(path))
      {
        return false;
      }

      if (string.IsNullOrEmpty(extension))
      {
        return false;
      }

      bool hasExtension = false;
      try
      {
        // HasExtension() just checks for a '.' within the file name,
        // the extension could still be wrong.
        if (!System.IO.Path.HasExtension(path))
        {
          return false;
        }
        hasExtension = PathUtilities.ComponentsEqual(System.IO.Path.GetExtension(path), extension);
      }
      catch
      {

      }

      return hasExtension;
    }

    /// <summary>
    /// Delete a folder and all of its children recursively.
    /// </summary>
    /// <param name="pFolderPath"></param>
    public static void DeleteFolderRecursive(string pFolderPath)
    {

      foreach (string folder in System.IO.Directory.GetDirectories(pFolderPath))
      {
        DeleteFolderRecursive(folder);
      }

      foreach (string file in System.IO.Directory.GetFiles(pFolderPath))
      {
        System.IO.File.SetAttributes(file, System.IO.FileAttributes.Normal);
        System.IO.File.Delete(file);
      }

      System.IO.File.SetAttributes(pFolderPath, System.IO.FileAttributes.Normal);
      System.IO.Directory.Delete(pFolderPath);
    }
  }
}
