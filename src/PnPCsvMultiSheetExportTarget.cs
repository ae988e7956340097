using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;

namespace Autodesk.ProcessPower.Common
{
  /// <summary>
  /// PnPCsvMultiSheetExportTarget - a comma separated text export target.
  /// </summary>
  public class PnPCsvMultiSheetExportTarget : PnPExportTarget, IDisposable
  {
    private System.Collections.Specialized.StringCollection m_sheetNames;
    private System.Collections.Specialized.StringCollection m_targetSheetNames;
    private Dictionary<string, string> m_tempFiles;
    private Dictionary<string, Dictionary<string, bool>> m_columns; //sheetName-<column1, readOnlyFlag>
    private Autodesk.ProcessPower.Common.PnPExportTarget m_target;
    private Autodesk.ProcessPower.Common.PnPMap m_map;

    /// <summary>
    /// Constructs a PnPCsvMultiSheetExportTarget object
    /// </summary>
    /// <param name="fileName">csv file name to write</param>
    /// <param name="sheetNames">target sheet name(s) to use</param>
    public PnPCsvMultiSheetExportTarget(string fileName, System.Collections.Specialized.StringCollection sheetNames)
    {
      m_sheetNames = sheetNames;
      m_targetSheetNames = sheetNames;
      if (sheetNames.Count > 0)
      {
        m_activeSheet = sheetNames[0];
      }
      m_tempFiles = new Dictionary<string, string>();
      m_columns = new Dictionary<string, Dictionary<string, bool>>();
      m_fileName = fileName;
    }

    /// <summary>
    /// Constructs a PnPCsvMultiSheetExportTarget object
    /// </summary>
    /// <param name="fileName">csv file name to write</param>
    /// <param name="sheetName">target sheet name to use as the first</param>
    public PnPCsvMultiSheetExportTarget(string fileName, String sheetName)
    {
      m_activeSheet = sheetName;
      m_sheetNames = new System.Collections.Specialized.StringCollection();
      m_sheetNames.Add(sheetName);
      m_tempFiles = new Dictionary<string, string>();
      m_columns = new Dictionary<string, Dictionary<string, bool>>();
      m_fileName = fileName;
    }

    /// <summary>
    /// Set/Get csv file name to write
    /// </summary>
    public string FilePath
    {
      set
      {
        m_fileName = value;
      }
      get
      {
        return m_fileName;
      }
    }

    /// <summary>
    /// Prepare
    /// </summary>
    /// <param name="map">a PnPMap</param>
    public void Prepare(Autodesk.ProcessPower.Common.PnPMap map)
    {
      m_map = map;

      //now translate
      m_targetSheetNames = new System.Collections.Specialized.StringCollection();
      foreach (String sheetName in m_sheetNames)
      {
        if (m_map != null && m_map.ClassPropertyMaps.Contains(sheetName))
        {
          Autodesk.ProcessPower.Common.PnPClassMap classMap = m_map.ClassPropertyMaps[sheetName];
          m_targetSheetNames.Add(classMap.ExternalObjectName);
        }
        else
        {
          m_targetSheetNames.Add(sheetName);
        }
      }
      if (m_targetSheetNames.Count > 0)
      {
        m_activeSheet = m_targetSheetNames[0];
      }
    }

    /// <summary>
    /// Final
    /// </summary>
    public void Final()
    {
      if (m_target == null) { return; }
      m_target.Final();

      string saveFileName = m_fileName;
      int i = 0;
      foreach (KeyValuePair<string, string> tf in m_tempFiles)
      {
        string tempFile = tf.Value;
        //the first file saves to m_fileName as-is
        saveFileName = m_fileName;
        //the following saves to <m_fileName>-<sheetname>.*
        if (i > 0)
        {
          saveFileName = Path.GetFileNameWithoutExtension(m_fileName);
          saveFileName = saveFileName + "-" + tf.Key + Path.GetExtension(m_fileName);
          Autodesk.ProcessPower.Common.PnPCommonMgdHelper.MakeFileNameValid(ref saveFileName);
          saveFileName = Path.Combine(Path.GetDirectoryName(m_fileName), saveFileName);
        }
        i++;

        File.Copy(tempFile, saveFileName, true);
      }
      //cleanup all temp files
      foreach (KeyValuePair<string, string> tf in m_tempFiles)
      {
        string tempFile = tf.Value;
        File.Delete(tempFile);
      }

    }

    /// <summary>
    /// Dispose all used resources
    /// </summary>
    public void Dispose()
    {

    }

    /// <summary>
    /// ActiveSheet
    /// </summary>
    public string ActiveSheet
    {
      get
      {
        return m_activeSheet;
      }
      set
      {
        m_activeSheet = value;
      }
    }

    /// <summary>
    /// Adds a new column to the target.
    /// </summary>
    /// <param name="name">Column name</param>
    /// <param name="readOnly">denotes a column as read-only</param>
    public void NewCol(string name, bool readOnly)
    {
      if (m_activeSheet != null)
      {
        if (!m_columns.ContainsKey(m_activeSheet))
        {
          m_columns.Add(m_activeSheet, new Dictionary<string, bool>());
        }
        m_columns[m_activeSheet].Add(name, readOnly);

        if (m_openSheet != null && string.Compare(m_activeSheet, m_openSheet) == 0)
        {
          m_target.NewCol(name, false);
        }
        else
        {
          if (m_target != null)
          {
            m_target.Final();
          }
          m_openSheet = m_activeSheet;

          // create temporary output file
          string tempFile = Path.GetTempFileName();
          m_tempFiles.Add(m_openSheet, tempFile);
          m_target = new Autodesk.ProcessPower.Common.PnPCsvExportTarget(tempFile, false);
          m_target.Prepare(m_map);
          m_target.NewCol(name, false);

        }
      }

    }


    /// <summary>
    /// Newrow
    /// </summary>
    public void NewRow()
    {
      if (m_activeSheet != null)
      {
        if (m_openSheet != null && string.Compare(m_activeSheet, m_openSheet) == 0)
        {
          m_target.NewRow();
        }
        else
        {
          if (m_target != null)
          {
            m_target.Final();
          }
          m_openSheet = m_activeSheet;

          // create temporary output file
          string tempFile = Path.GetTempFileName();
          m_tempFiles.Add(m_openSheet, tempFile);
          m_target = new Autodesk.ProcessPower.Common.PnPCsvExportTarget(tempFile, false);
          m_target.Prepare(m_map);
          m_target.NewRow();

        }
      }

    }

    /// <summary>
    /// newValue
    /// </summary>
    public void newValue(string val)
    {
      if (m_target != null)
      {
        m_target.newValue(val);
      }
    }


    private string m_fileName;
    private string m_activeSheet;
    private string m_openSheet;

  }
}
