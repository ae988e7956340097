/*
 * Two implementations of PnPExportTarget. The CSV target buffers one row of strings and writes it
 * when the next NewRow call comes or when Final runs. In the code, column names from NewCol fill
 * the first buffered row, NewRow starts each following row, and newValue appends to it. The Excel
 * multi-sheet target only resolves sheet names in Prepare; its column, row and value methods do
 * nothing.
 */
using System.Collections.Specialized;
using System.Text;

namespace Autodesk.ProcessPower.Common
{
    public class PnPCsvExportTarget : PnPExportTarget
    {
        string m_fileName;
        CsvFileWriter m_writer;
        StringCollection m_current;

        public PnPCsvExportTarget(string fileName)
        {
            m_fileName = fileName;
            m_writer = new CsvFileWriter(fileName, Encoding.Default, ',');
        }

        public PnPCsvExportTarget(string fileName, bool isUnicode)
        {
            m_fileName = fileName;
            if (isUnicode)
            {
                // Unicode output here is UTF-16 with tab delimiters; otherwise the default code
                // page is used with commas.
                m_writer = new CsvFileWriter(fileName, Encoding.Unicode, '\t');
            }
            else
                m_writer = new CsvFileWriter(fileName, Encoding.Default, ',');
        }

        public string FilePath { get => m_fileName; set => m_fileName = value; }

        public void NewCol(string name, bool readOnly)
        {
            if (m_current == null)
                m_current = new StringCollection();
            m_current.Add(name);
        }

        public string ActiveSheet { get => string.Empty; set {} }

        /// <summary>
        /// Only opens or truncates the output file; the class map is not used by this target.
        /// </summary>
        public void Prepare(PnPMap classMap)
        {
            if (m_writer != null)
                m_writer.Open();
        }

        public void Final()
        {
            // Writes the last buffered row, which no later NewRow call will flush.
            if (m_current != null)
                m_writer.WriteProperties(m_current);
            m_writer.Close();
        }

        public void Dispose()
        {
            Final();
        }

        /// <summary>
        /// The first call either starts an empty buffer or, after NewCol calls, writes the buffered
        /// column names as the header line.
        /// </summary>
        public void NewRow()
        {
            if (m_current == null)
                m_current = new StringCollection();
            else
            {
                m_writer.WriteProperties(m_current);
                m_current = new StringCollection();
            }
        }

        public void newValue(string val)
        {
            // Needs a buffer from an earlier NewCol or NewRow; the field is null before either has
            // run.
            m_current.Add(val);
        }
    }

    public class PnPExcelMultiSheetExportTarget : PnPExportTarget
    {
        StringCollection m_sheetNames;
        StringCollection m_targetSheetNames;
        PnPMap m_map;
        string m_fileName;

        public PnPExcelMultiSheetExportTarget(string fileName, StringCollection sheetNames)
        {
            m_fileName = fileName;
            m_sheetNames = sheetNames;
            // Until Prepare runs, the target list is the very collection passed in.
            m_targetSheetNames = sheetNames;
        }

        public PnPExcelMultiSheetExportTarget(string fileName, string sheetName)
        {
            m_fileName = fileName;
            m_sheetNames = new StringCollection();
            // This constructor leaves the target list null until Prepare builds it.
            m_sheetNames.Add(sheetName);
        }

        public string FilePath { get => m_fileName; set => m_fileName = value; }
        public string ActiveSheet { get; set; }

        public void Prepare(PnPMap map)
        {
            m_map = map;
            m_targetSheetNames = new StringCollection();

            foreach (string name in m_sheetNames)
            {
                string targetSheetName = name;
                // A source name that matches a class map is replaced by that map's external object
                // name before sanitizing.
                if (m_map != null && m_map.ClassPropertyMaps.Contains(name))
                {
                    targetSheetName = m_map.ClassPropertyMaps[name].ExternalObjectName;
                }
                // No key set is passed, so names are only sanitized; two sources that resolve to
                // the same name are not made unique.
                targetSheetName = ExcelUtils.NormalizeSheetName(targetSheetName);
                m_targetSheetNames.Add(targetSheetName);
            }
        }

        public void Final()
        {
        }

        public void Dispose()
        {
        }

        public void NewCol(string name, bool readOnly)
        {
            ;
        }

        public void NewRow()
        {
            ;
        }

        public void newValue(string val)
        {
            ;
        }
    }
}
