/*
 * Exports one or more sources to an Excel workbook or a CSV-style target, chosen by the runtime
 * type of the target; other target types are only prepared. Export prepares the target with the
 * shared map, then each source is prepared, read and closed in turn. For Excel, sources are turned
 * into worksheets from either a DataTable or rows of strings, visible sheets are locked with
 * Protect, and the workbook is saved as .xlsx at the target's path. For CSV, the target gets
 * sheet, column and value calls and is finished with Final. Subclasses can override saving,
 * row-based sheet building and decoration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;

namespace Autodesk.ProcessPower.Common
{
    public class PnPExportManager : PnPDataChangeManager
    {
        private PnPExportTarget m_target;
        /// <summary>
        /// Holds PnPExportSource items; the Excel path skips entries of any other type.
        /// </summary>
        private ArrayList m_sources;

        /// <summary>
        /// Column name that SanitizeTable removes, so this row-id column never reaches a worksheet.
        /// </summary>
        private const string DataTableRowId = "__PnPDataTableRowId";

        public PnPExportManager(PnPMap map, PnPExportTarget target, PnPExportSource source)
            : base(map)
        {
            m_target = target;
            m_sources = new ArrayList();
            m_sources.Add(source);
        }
        /// <summary>
        /// The caller's list is stored by reference, not copied, so later changes to it affect the
        /// export.
        /// </summary>
        public PnPExportManager(PnPMap map, PnPExportTarget target, ArrayList sources)
            : base(map)
        {
            m_target = target;
            m_sources = sources;
        }

        /// <summary>
        /// decorations maps sheet names to the ISheetDescription passed to DecorateSheet. With
        /// bWriteSheetsWithNoData false, sources without rows get no header, though the Excel path
        /// still adds an empty named sheet for them.
        /// </summary>
        public void Export(bool bWriteSheetsWithNoData, Dictionary<string, ISheetDescription> decorations = null)
        {
            m_target.Prepare(Map);
            if (m_target is PnPExcelMultiSheetExportTarget)
            {
                ExportExcel(m_target as PnPExcelMultiSheetExportTarget, bWriteSheetsWithNoData, decorations);
            }
            else if (m_target is PnPCsvMultiSheetExportTarget)
            {
                ExportCSV(bWriteSheetsWithNoData);
            }
        }

        private void ExportExcel(PnPExcelMultiSheetExportTarget target, bool bWriteSheetsWithNoData, Dictionary<string, ISheetDescription> decorations = null)
        {
            if (target == null)
            {
                return;
            }
            using (var wb = new XLWorkbook())
            {
                // Sources are visited from last to first, so their sheets are added to the
                // workbook in reverse list order.
                for (int nSource = m_sources.Count - 1; nSource >= 0; --nSource)
                {
                    PnPExportSource source = m_sources[nSource] as PnPExportSource;
                    if (source != null)
                    {
                        // Prepare has to run before the DataTable or rows are read; Close follows
                        // once the source's sheet is built.
                        source.Prepare(Map);
                        ISheetDescription data = null;
                        if (decorations != null && decorations.ContainsKey(source.SheetName))
                        {
                            data = decorations[source.SheetName];
                        }
                        // A source without a DataTable is written cell by cell from GetRows;
                        // otherwise its DataTable is added as a whole table.
                        if (source.DataTable == null)
                        {
                            ExportFromRowAndColumns(wb, source, bWriteSheetsWithNoData, data);
                        }
                        else
                        {
                            ExportFromDataTable(wb, source.DataTable, bWriteSheetsWithNoData, data);
                        }
                        source.Close();
                    }
                }

                string filePath = target.FilePath;
                if (!String.IsNullOrEmpty(filePath))
                {
                    // The extension is forced, so "out.csv" is saved as "out.xlsx"; with an empty
                    // path the workbook is built but nothing is saved.
                    filePath = Path.ChangeExtension(filePath, ".xlsx");
                    SaveAs(wb, filePath);
                }
            }
        }

        /// <summary>
        /// Saves the workbook to the given path by way of an in-memory OpenXml package.
        /// </summary>
        /// <param name="wb">The workbook to save.</param>
        /// <param name="filePath">The target file path.</param>
        public virtual void SaveAs(IXLWorkbook wb, string filePath)
        {
            if (wb == null || String.IsNullOrEmpty(filePath))
                return;

            // ClosedXML writes into memory, the stream is reopened as an editable OpenXml package,
            // and the package's SaveAs copies it to filePath; the returned copy is disposed at
            // once and the in-memory package closed.
            using (MemoryStream stream = new MemoryStream())
            {
                wb.SaveAs(stream);
                SpreadsheetDocument doc = SpreadsheetDocument.Open(stream, true);
                doc.SaveAs(filePath).Dispose();
                doc.Close();
            }
        }
        /// <summary>
        /// Adds a sheet named after the source even when it has no rows. A flag source's sheet is
        /// hidden and left empty and unprotected. Otherwise the property names form row 1 above the
        /// data rows, or stand alone when there are no rows and bWriteSheetsWithNoData is set;
        /// values go into 1-based cell positions as strings.
        /// </summary>
        public virtual void ExportFromRowAndColumns(IXLWorkbook wb, PnPExportSource source, bool bWriteSheetsWithNoData, ISheetDescription data)
        {
            if (wb == null || source == null || String.IsNullOrEmpty(source.SheetName))
            {
                return;
            }
            var xlWorksheet = wb.Worksheets.Add(source.SheetName);

            if (source.IsFlag && xlWorksheet != null)
            {
                xlWorksheet.Visibility = XLWorksheetVisibility.Hidden;
                return;
            }

            List<List<string>> table = source.GetRows();
            if (table == null)
            {
                table = new List<List<string>>();
            }
            List<string> propertyNames = source.GetPropertyNames();
            if (table.Count > 0)
            {
                if (propertyNames != null && propertyNames.Count > 0)
                {
                    // Inserting the names changes the list GetRows returned, so header and data
                    // share one write loop.
                    table.Insert(0, propertyNames);
                }
                int rowNumber = 1;
                // Trace: with names [Tag, Size] and one row [P-1, 50], cells A1:B1 hold Tag and
                // Size and A2:B2 hold P-1 and 50; rows may differ in length.
                table.ForEach(values =>
                {
                    int colNumber = 1;
                    values.ForEach(v =>
                    {
                        xlWorksheet.Row(rowNumber).Cell(colNumber).Value = v;
                        colNumber++;
                    });
                    rowNumber++;
                });
            }
            else if (propertyNames != null && propertyNames.Count > 0 && bWriteSheetsWithNoData)
            {
                int colNumber = 1;
                propertyNames.ForEach(col =>
                {
                    xlWorksheet.Row(1).Cell(colNumber).Value = col;
                    colNumber++;
               });
            }

            // The bolded row depends only on whether a decoration exists: row 2 with one, row 1
            // without.
            if (data != null)
            {
                DecorateSheet(xlWorksheet, data);
                xlWorksheet.Row(2).Style.Font.Bold = true;
            }
            else
            {
                xlWorksheet.Row(1).Style.Font.Bold = true;
            }
            xlWorksheet.Protect();
        }

        /// <summary>
        /// Existing sheet names are passed to SanitizeTable for naming. With rows, or with none but
        /// bWriteSheetsWithNoData set, the whole table becomes a sheet with its columns as headers;
        /// otherwise only an empty sheet with the table's name is added. A table with no columns
        /// makes SanitizeTable return null, and that exception, like any other here, is swallowed,
        /// so the source produces no sheet.
        /// </summary>
        private void ExportFromDataTable(IXLWorkbook wb, DataTable dt, bool bWriteSheetsWithNoData, ISheetDescription data)
        {
            if (wb == null || dt == null)
            {
                return;
            }
            List<string> sheetNames = wb.Worksheets?.Select(ws => ws.Name)?.ToList();
            DataTable sanitizedTable = SanitizeTable(dt, sheetNames);
            try
            {
                IXLWorksheet xlWorksheet = null;
                if (sanitizedTable.Rows == null || sanitizedTable.Rows.Count == 0)
                {
                    if (bWriteSheetsWithNoData)
                    {
                        xlWorksheet = wb.Worksheets.Add(sanitizedTable);
                    }
                    else
                    {
                        xlWorksheet = wb.Worksheets.Add(sanitizedTable.TableName);
                    }
                }
                else
                {
                    xlWorksheet = wb.Worksheets.Add(sanitizedTable);
                }

                if (xlWorksheet != null)
                {
                    // Unlike the row-based path, DecorateSheet is called even when data is null,
                    // and no row is bolded.
                    DecorateSheet(xlWorksheet, data);
                    xlWorksheet.Protect();
                }
            }
            catch
            {
                // ignore table name exception
            }
        }

        public virtual void DecorateSheet(IXLWorksheet ws, ISheetDescription data)
        {
        }

        /// <summary>
        /// Changes and returns the same DataTable, so the source's own table is altered: the row-id
        /// column is first taken out of the primary key, because DataTable will not remove a key
        /// column, and then removed. TableName is replaced by ExcelUtils.NormalizeSheetName given
        /// the existing names. Returns null for a null table or one with no columns.
        /// </summary>
        private DataTable SanitizeTable(DataTable tb, List<string> existingSheetNames)
        {
            if (tb == null || tb.Columns == null || tb.Columns.Count <= 0)
            {
                return null;
            }

            if (tb.Columns.Contains(DataTableRowId))
            {
                DataColumn col = tb.Columns[DataTableRowId];
                if (tb.PrimaryKey != null && tb.PrimaryKey.Contains(col))
                {
                    tb.PrimaryKey = tb.PrimaryKey.Where(k => k != col).ToArray();
                }
                tb.Columns.Remove(DataTableRowId);
            }

            // The sheet names are loaded as dictionary keys only to hand NormalizeSheetName a key
            // collection.
            Dictionary<string, ISheetDescription> dic = new Dictionary<string, ISheetDescription>();
            existingSheetNames?.ForEach(s =>
            {
                dic.Add(s, null);
            });
            var newName = ExcelUtils.NormalizeSheetName(tb.TableName, dic?.Keys);
            tb.TableName = newName;

            return tb;
        }

        /// <summary>
        /// Writes each source as one sheet. The header is written on the first row, so a source
        /// without rows gets no columns unless bWriteSheetsWithNoData is set. Values follow the
        /// order of GetPropertyNames, and Final runs once after all sources.
        /// </summary>
        private void ExportCSV(bool bWriteSheetsWithNoData)
        {
            m_target.Prepare(Map);
            foreach (PnPExportSource source in m_sources)
            {
                bool bSheetHasData = false;
                source.Prepare(Map);
                List<string> properties = source.GetPropertyNames();
                // Next advances the source one row at a time, and source[prop] reads that row's
                // value.
                while (source.Next())
                {
                    if (!bSheetHasData)
                    {
                        this.WriteHeader(source);
                        bSheetHasData = true;
                    }

                    m_target.NewRow();
                    foreach (string prop in properties)
                    {
                        m_target.newValue(source[prop]);
                    }
                }

                if (!bSheetHasData && bWriteSheetsWithNoData)
                {
                    this.WriteHeader(source);
                }
                source.Close();
            }
            m_target.Final();
        }

        /// <summary>
        /// ActiveSheet is set before any NewCol, so the columns are declared for this source's
        /// sheet, each with that property's read-only flag.
        /// </summary>
        private void WriteHeader(PnPExportSource source)
        {
            List<string> properties = source.GetPropertyNames();
            m_target.ActiveSheet = source.SheetName;
            foreach (string prop in properties)
            {
                bool bReadOnly = source.IsReadOnly(prop);
                m_target.NewCol(prop, bReadOnly);
            }
        }

    }
}
