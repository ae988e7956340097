using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;

namespace Autodesk.ProcessPower.Common
{
  /// <summary>
  /// PnPCsvImportSource - a comma separated text import source.
  /// </summary>
  public class PnPCsvImportSource : PnPImportSource, IDisposable
  {
    private StringCollection m_propertyNames;

    /// <summary>
    /// Create a new PnPCsvImportSource.
    /// </summary>
    /// <param name="filename">File name</param>
    public PnPCsvImportSource(string filename, string sheetname)
    {
      m_fileName = filename;
      m_sheetName = sheetname;
    }

    /// <summary>
    /// Create a new PnPCsvImportSource with Encoding.Unicode.
    /// </summary>
    /// <param name="filename">File name</param>
    public PnPCsvImportSource(string filename, string sheetname, Boolean isUnicode)
    {
      m_fileName = filename;
      m_sheetName = sheetname;
      m_unicode = isUnicode;
    }

    /// <summary>
    /// Prepare the PnPCsvImportSource to work according to the map.
    /// </summary>
    /// <param name="map">The PnPMap to provide info about filtering and column name/value mapping.</param>
    public void Prepare(PnPMap map)
    {
      if (m_reader == null)
      {
        if (m_unicode)
        {
          m_reader = new CsvReader(m_fileName, Encoding.Unicode, '\t');
        }
        else
        {
          m_reader = new CsvReader(m_fileName, Encoding.Default, ',');
        }

        m_reader.Open();
        m_propertyNames = m_reader.FieldNames;
      }
    }

    /// <summary>
    /// Close any resources.
    /// </summary>
    public void Dispose()
    {
      if (m_reader != null)
        m_reader.Close();
    }

    /// <summary>
    /// Get the property (column) names.
    /// </summary>
    /// <returns>Property names</returns>
    public StringCollection getPropertyNames()
    {
      return m_propertyNames;
    }

    /// <summary>
    /// Prepare to access the next row.
    /// </summary>
    /// <returns>True if there is a next row, false otherwise.</returns>
    public bool Next()
    {
      return m_reader.Next();
    }

    /// <summary>
    /// Access the current record by field name - may be slower than indexed access.
    /// </summary>
    /// <value>Value of the field at the specified name.</value>
    public string this[string index]
    {
      get
      {
        return m_reader[index];
      }
    }

    /// <summary>
    /// Access the current record by field index.
    /// </summary>
    /// <value>Value of the field at the specified index.</value>
    public string this[int index]
    {
      get
      {
        return m_reader[index];
      }
    }

    /// <summary>
    /// Count of the number of fields in the current record.
    /// </summary>
    /// <value>Field count</value>
    public int Count
    {
      get
      {
        return m_reader.Count;
      }
    }

    /// <summary>
    /// Returns file name only without directory info.
    /// </summary>
    /// <value>File name</value>
    public string FileName
    {
      get
      {
        FileInfo fi = new FileInfo(m_fileName);
        return fi.Name;
      }
    }

    /// <summary>
    /// SheetName
    /// </summary>
    public string SheetName
    {
      get
      {
        return m_sheetName;
      }
    }

    private string m_fileName;
    private bool m_unicode;
    private CsvReader m_reader;
    private string m_sheetName = string.Empty;
  }
}
