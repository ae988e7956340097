using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ClosedXML.Excel;

namespace Autodesk.ProcessPower.Common
{
  /// <summary>
  /// PnPExcelSheetImportSource - an Excel worksheet import source.
  /// </summary>
  public class PnPExcelSheetImportSource : PnPImportSource, IDisposable
  {
    private StringCollection m_propertyNames;
    private IXLWorksheet m_sheet;
    private XLWorkbook m_workbook;
    private int m_rowCount;
    private string m_fileName;
    private string m_sheetName;
    private Boolean m_bNeedToDisposeWorkbook;
    private bool m_unicode = true;
    private int m_curRowIndex = 1;
    private System.Collections.Generic.Dictionary<string, int> m_prop2ColNumberDic = new System.Collections.Generic.Dictionary<string, int>();

    /// <summary>
    /// Create a new PnPExcelSheetImportSource.
    /// </summary>
    /// <param name="filename">File name</param>
    public PnPExcelSheetImportSource(string filename, string sheetname)
    {
      m_fileName = filename;
      m_sheetName = sheetname;
    }

    /// <summary>
    /// Create a new PnPExcelSheetImportSource with a unicode flag.
    /// </summary>
    /// <param name="filename">File name</param>
    public PnPExcelSheetImportSource(string filename, string sheetname, Boolean isUnicode)
    {
      m_fileName = filename;
      m_sheetName = sheetname;
      m_unicode = isUnicode;
    }

    /// <summary>
    /// Create a new PnPExcelSheetImportSource with Excel workbook.
    /// </summary>
    /// <param name="filename">File name</param>
    public PnPExcelSheetImportSource(string filename, string sheetname, XLWorkbook wb)
    {
      m_fileName = filename;
      m_sheetName = sheetname;
      m_workbook = wb;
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
    /// Prepare the PnPExcelSheetImportSource to work according to the map.
    /// </summary>
    /// <param name="map">The PnPMap to provide info about filtering and column name/value mapping.</param>
    public void Prepare(PnPMap map)
    {
      if (m_sheet == null)
      {
        PnPClassMap classMap = null;
        try
        {
          classMap = map.FindClassPropertyMapByClassName(m_sheetName);
        }
        catch
        {

        }
        string oSheetName = m_sheetName;
        // try to get external object map
        if (classMap != null)
        {
          oSheetName = classMap.ExternalObjectName;
        }

        // skip a potential CSV file, so that we do not double process ...
        if (String.Compare(Path.GetExtension(m_fileName), ".csv", true) != 0)
        {
          m_propertyNames = this.PrepareSheet(m_fileName, oSheetName);
        }

      }
    }

    /// <summary>
    /// Close any resources.
    /// </summary>
    public void Dispose()
    {
      m_sheet = null;
      if (m_propertyNames != null)
      {
        m_propertyNames.Clear();
      }
      if (m_prop2ColNumberDic != null)
      {
        m_prop2ColNumberDic.Clear();
      }
      if (m_bNeedToDisposeWorkbook && m_workbook != null)
      {
        m_workbook.Dispose();
        GC.Collect();
      }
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
    /// Opens the worksheet and reads the column names from its header row.
    /// </summary>
    /// <param name="fileName">Excel file name</param>
    /// <param name="sheetName">Sheet name</param>
    private StringCollection PrepareSheet(string fileName, string sheetName)
    {
      if (String.IsNullOrEmpty(fileName) || String.IsNullOrEmpty(sheetName))
      {
        return null;
      }

      if (m_workbook == null)
      {
        m_workbook = new XLWorkbook(fileName);
        m_bNeedToDisposeWorkbook = true;
      }

      if (m_workbook == null)
      { return null; }

      try
      {
        m_sheet = m_workbook.Worksheet(sheetName);
      }
      catch
      {
        
      }
      if (m_sheet == null)
      {
        MessageBox.Show(String.Format(LocalResources.IDS_EXCEL_NOSHEETERROR, sheetName, m_fileName),
          LocalResources.IDS_EXCEL_NOSHEETERROR_CAPTION,
          MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return null;
      }

      try
      {
        m_rowCount = m_sheet.LastRowUsed(XLCellsUsedOptions.Contents).RowNumber();
      }
      catch
      {

      }
      StringCollection props = new StringCollection();
      IXLColumns cols = m_sheet.ColumnsUsed(XLCellsUsedOptions.AllContents);
      if (cols == null)
      {
        return props;
      }
      System.Collections.Generic.List<IXLColumn> cs = cols.ToList<IXLColumn>();
      cs?.ForEach(c =>
      {
        string name = c.Cell(1).GetString();
        if (!this.m_prop2ColNumberDic.ContainsKey(name))
          this.m_prop2ColNumberDic.Add(name, c.ColumnNumber());
        props.Add(name);
      });
      return props;
    }

    /// <summary>
    /// Prepare to access the next row.
    /// </summary>
    /// <returns>True if there is a next row, false otherwise.</returns>
    public bool Next()
    {
      if (m_sheet == null || m_rowCount == 0)
      {
        return false;
      }

      if (m_curRowIndex < m_rowCount)
      {
        //skip the first row,which is the header
        m_curRowIndex++;
        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Access the current record by field name - may be slower than indexed access.
    /// </summary>
    /// <value>Value of the field at the specified name.</value>
    public string this[string col]
    {
      get
      {
        if (m_sheet == null) { return null; }
        string retVal = string.Empty;
        try
        {
          IXLCell cell = m_sheet.Cell(m_curRowIndex, (this.m_prop2ColNumberDic[col]));
          retVal = cell?.CachedValue.ToString(); //for we want the computed value of user's formula
          if (string.IsNullOrEmpty(retVal))
          {
            retVal = cell?.Value.ToString();
          }
        }
        catch
        {

        }
        return retVal;
      }
    }

    /// <summary>
    /// Access the current record by field index.
    /// </summary>
    /// <value>Value of the field at the specified index.</value>
    public string this[int colIndex]
    {
      get
      {
        if (m_sheet == null) { return null; }
        string retVal = string.Empty;
        try
        {
          IXLCell cell = m_sheet.Cell(m_curRowIndex, colIndex);
          retVal = cell?.CachedValue.ToString();
          if (string.IsNullOrEmpty(retVal))
          {
            retVal = cell?.Value.ToString();
          }
        }
        catch
        {

        }
        return retVal;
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
        if (m_sheet == null) { return 0; }

        return m_sheet.ColumnsUsed(XLCellsUsedOptions.AllContents).Count();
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
  }
}
