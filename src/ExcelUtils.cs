/*
 * Wraps ClosedXML to open workbooks, list their sheets and turn a worksheet's data into a
 * System.Data.DataTable. It also has helpers that make sheet names valid and unique. The
 * GetDataTable overloads chain from file path to workbook to worksheet. Each level returns null on
 * empty input and swallows exceptions, so any failure surfaces as a null table. The worksheet
 * level picks or builds a table with the auto filter turned off during the read, and
 * AsNativeDataTable copies its fields and rows into typed columns.
 */
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Autodesk.ProcessPower.Common
{
    public class ExcelUtils
    {
        /// <summary>
        /// Excel's limit on sheet name length; used for both truncation and suffix fitting.
        /// </summary>
        private static int MAXSHEETNAMELENGTH = 31;

        /// <summary>
        /// Returns null for an empty path or when the workbook cannot be opened. The caller owns
        /// the returned workbook and must dispose it.
        /// </summary>
        public static XLWorkbook GetWorkbook(string filePath, bool bWithEventTracking = false)
        {
            if(string.IsNullOrEmpty(filePath))
                return null;

            XLWorkbook wb = null;

            try
            {
                wb = new XLWorkbook(filePath);
            }
            catch { }

            return wb;
        }

        /// <summary>
        /// Null for a null workbook; an empty list when there are no sheets.
        /// </summary>
        public static List<string> GetSheets(XLWorkbook wb)
        {
            if(wb == null)
                return null;

            List<string> sheets = new List<string>();

            if (wb.Worksheets != null)
            {
                foreach (IXLWorksheet ws in wb.Worksheets)
                {
                    sheets.Add(ws.Name);
                }
            }

            return sheets;
        }

        /// <summary>
        /// Opens the file only long enough to read the names and disposes it again; returns null if
        /// opening fails.
        /// </summary>
        public static List<string> GetSheets(string filePath)
        {
            if(string.IsNullOrEmpty(filePath))
                return null;

            List<string> sheets = null;
            try
            {
            using (XLWorkbook wb = new XLWorkbook(filePath))
            {
                sheets = GetSheets(wb);
            }
            }
            catch { }


            return sheets;
        }

        /// <summary>
        /// List.Contains compares names exactly, so "Sheet1" does not match "sheet1".
        /// </summary>
        public static bool HasSheet(List<string> sheets, string sheet)
        {
            if (sheets == null || sheets.Count == 0 || string.IsNullOrEmpty(sheet))
                return false;

            if (sheets.Contains(sheet))
                return true;

            return false;
        }
		
		public static DataTable GetDataTable(IXLWorksheet ws, string tableName)
        {
			if (ws == null)
				return null;
			
			DataTable dataTable = null;
			
			// Records whether this call turned the filter off, so the finally block restores only
			// a filter it disabled, even after an exception.
			bool enabledAutoFilter = false;

			try
            {
                // Temporarily disable Auto Filter
                var autofilter = ws.AutoFilter;

                if (autofilter.IsEnabled)
                {
                   autofilter.IsEnabled = false;
                   enabledAutoFilter = true;
                }	

				
				// Null when the sheet has no cells with contents or a data type. The early return
				// still passes through the finally block.
				IXLRange range = ws.RangeUsed(XLCellsUsedOptions.Contents | XLCellsUsedOptions.DataType);
                if(range == null)
                    return dataTable;

                IXLTable table = null;

                // Use the table with the given name if it exists
                var tables = ws.Tables;
                // A table whose name matches tableName is used directly, wherever it sits on the
                // sheet.
                if (tables != null && tables.Contains(tableName))
                {
                    table = tables.Table(tableName);
                }
                else
                {
                    // Use the first table has intersection with the range which has value
                    var intersectionTable = ws.Tables.FirstOrDefault(t => t.RangeUsed().Intersects(range));

                    // No such tables
                    if(intersectionTable == null)
                    {
                        // With no overlapping table, a new table named tableName is built over the
                        // whole used range.
                        table = range.AsTable(tableName);
                    }
                    else
                    {
                        table = intersectionTable;
                        table.Name = tableName;        
                    }
                }

				dataTable = AsNativeDataTable(table);
			}
			catch {}
            finally
            {
			    if(enabledAutoFilter)
                {
				    // Enable Auto Filter
                    if(ws.AutoFilter != null)
				        ws.AutoFilter.IsEnabled = true;
				}
            }
			
			return dataTable;
		}
		
        /// <summary>
        /// Column types come from the first data cell of each field, but only when ClosedXML
        /// reports the field as consistently typed. For example, a column of all numbers becomes
        /// double, while mixed text and numbers stays object.
        /// </summary>
        static DataTable AsNativeDataTable(IXLTable table)
        {
            if (table == null)
                return null;

            DataTable tbl = new DataTable(table.Name);
            foreach (IXLTableField column in table.Fields)
            {
                Type colType = typeof(Object);

                if (column.IsConsistentDataType())
                {
                    // Skips the header cell when the table shows one, so the header text does not
                    // decide the column type.
                    switch (column.Column.Cells().Skip(table.ShowHeaderRow ? 1 : 0).First().DataType)
                    {
                        case XLDataType.Text:
                            colType = typeof(string);
                            break;
                        case XLDataType.Number:
                            colType = typeof(double);
                            break;
                        case XLDataType.Boolean:
                            colType = typeof(bool);
                            break;
                        case XLDataType.DateTime:
                            colType = typeof(DateTime);
                            break;
                        case XLDataType.TimeSpan:
                            colType = typeof(TimeSpan);
                            break;
                    }
                }

                tbl.Columns.Add(column.Name, colType);
            }

            foreach (IXLTableRow row in table.DataRange.Rows())
            {
                DataRow dataRow= tbl.NewRow();

                foreach (IXLTableField column in table.Fields)
                {
                    Object value = null;

                    try
                    {
                        // Field indexes are zero-based while row cells are one-based, hence the
                        // +1.
                        var cell = row.Cell(column.Index + 1);
                        // Cells of any other data type leave the value null.
                        if (cell.DataType == XLDataType.Number)
                        {
                            value = cell.GetDouble();
                        }
                        else if (cell.DataType == XLDataType.Text)
                        {
                            value = cell.GetString();
                        }
                        else if (cell.DataType == XLDataType.Boolean)
                        {
                            value = cell.GetBoolean();
                        }
                        else if (cell.DataType == XLDataType.DateTime)
                        {
                            value = cell.GetDateTime();
                        }
                        else if (cell.DataType == XLDataType.TimeSpan)
                        {
                            value = cell.GetTimeSpan();
                        }
                    }
                    catch {}

                    dataRow[column.Name] = value;
                }
                tbl.Rows.Add(dataRow);
            }

            return tbl;
        }

        public static DataTable GetDataTable(XLWorkbook wb, string sheetName, string tableName)
        {
			if(wb == null || string.IsNullOrEmpty(sheetName))
				return null;
            
			DataTable dataTable = null;
			
			try
            {
				// Worksheet throws for an unknown sheet name; that exception is caught here and
				// yields null.
				dataTable = GetDataTable(wb.Worksheets.Worksheet(sheetName), tableName);               
			}
			catch {}
	
			return dataTable;
		}
		
        public static DataTable GetDataTable(string excelFilePath, string sheetName, string tableName)
        {
            if (string.IsNullOrEmpty(excelFilePath) || string.IsNullOrEmpty(sheetName))
                return null;
			
			XLWorkbook wb = null;
			DataTable dataTable = null;
			
			try
            {
				// The workbook is opened and disposed within this call, so the returned DataTable
				// holds copies of the values, independent of the file.
				wb = GetWorkbook(excelFilePath, false);
                dataTable = GetDataTable(wb, sheetName, tableName);
			}
			catch {}
			finally
            {
                if(wb != null)
                {
				    wb.Dispose();
				    GC.Collect();
                }
			}
			
			return dataTable;
        }

        /// <summary>
        /// Truncation happens before invalid characters are removed, so the result can be shorter
        /// than 31. "a:b" becomes "ab"; a name made only of invalid characters falls back to
        /// "Sheet1".
        /// </summary>
        static string SanitizeSheetName(string sheetName)
        {
            if (string.IsNullOrEmpty(sheetName))
                return "Sheet1";

            // Max 31 characher for all excel file formats,..
            if (sheetName.Length > MAXSHEETNAMELENGTH)
                sheetName = sheetName.Substring(0, MAXSHEETNAMELENGTH);

            // Remove invalid chars
            string inValidChars = @"[:\\/\?\*\[\]]";
            string outputName = Regex.Replace(sheetName, inValidChars, "");

            if (string.IsNullOrEmpty(outputName))
                return "Sheet1";

            return outputName;
        }

        /// <summary>
        /// Recurses until the name is not among keys. Example with "Pipe" taken: there is no
        /// underscore, so suffix becomes 1 and "Pipe_1" is tried; if that is taken too, the "1"
        /// after the last underscore is parsed and "Pipe_2" follows.
        /// </summary>
        public static string NormalizeSheetName(string srcSheetName, Dictionary<string, ISheetDescription>.KeyCollection keys = null, int suffix = 0)
        {
            srcSheetName = SanitizeSheetName(srcSheetName);

            if (keys == null || !keys.Contains(srcSheetName))
                return srcSheetName;

            char sep = '_';
            int pos = srcSheetName.LastIndexOf(sep);
            if (pos > 0)
            {
                // A failed TryParse still sets suffix to 0 through the out argument: when "Line_A"
                // is taken, the next try is "Line_A_0", and then "Line_A_1".
                if (int.TryParse(srcSheetName.Substring(pos + 1), out suffix))
                {
                    suffix++;
                    srcSheetName = srcSheetName.Substring(0, pos);
                }
            }
            else
                suffix++;

            string suffixStr = sep + suffix.ToString();
            // The base is cut so that base plus suffix stays within 31 characters, and the suffix
            // survives intact.
            if (srcSheetName.Length + suffixStr.Length > MAXSHEETNAMELENGTH)
                srcSheetName = srcSheetName.Substring(0, MAXSHEETNAMELENGTH - suffixStr.Length);
            srcSheetName = srcSheetName + suffixStr;
            return NormalizeSheetName(srcSheetName, keys, suffix);
        }
    }
}
