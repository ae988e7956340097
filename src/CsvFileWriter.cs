/*
 * Writes delimited text rows to a file. A constructor fixes the file name, encoding and delimiter,
 * and Open creates or truncates the file. Each WriteProperties or WritePropertiesAsIs call then
 * emits one line of fields joined by the delimiter, and Close releases the stream. Open must come
 * before any write, because writes go straight to the stream field, which stays null until Open
 * runs.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Specialized;

namespace Autodesk.ProcessPower.Common
{
    public class CsvFileWriter
    {
        private string m_fname;
        private StreamWriter m_fstream;
        private Encoding m_encoding;
        private string m_delimiter;

        public CsvFileWriter(string fname, Encoding encoding, char delimiter)
        {
            m_fname = fname;
            m_encoding = encoding;
            // Kept as a one-character string so it can be passed to string overloads of Write and
            // Contains.
            m_delimiter = new string(delimiter, 1);
        }

        public CsvFileWriter(string fname, bool isUnicode)
        {
            m_fname = fname;
            m_encoding = isUnicode ? Encoding.UTF8 : Encoding.Default;
            // Unicode mode pairs UTF-8 with a tab delimiter; otherwise the system default code
            // page is paired with a comma.
            m_delimiter = isUnicode ? "\t" : ",";
        }

        public void Open()
        {
            // A second Open while the stream is live does nothing; FileMode.Create truncates any
            // existing file.
            if (m_fstream != null)
                return;
            m_fstream = new StreamWriter(new FileStream(m_fname, FileMode.Create, FileAccess.Write), m_encoding);
        }

        public void Close()
        {
            if (m_fstream != null)
                m_fstream.Close();
            // Clearing the field lets a later Open recreate the file.
            m_fstream = null;
        }

        public void WriteProperties(StringCollection props)
        {
            int pos = 0;
            foreach (string s in props)
            {
                // The delimiter goes before every field but the first, so n fields give n-1
                // delimiters; an empty collection writes only a line break.
                if (pos > 0)
                    m_fstream.Write(m_delimiter);
                m_fstream.Write(PrepareString(s));
                pos++;
            }
            m_fstream.Write(m_fstream.NewLine);
        }

        /// <summary>
        /// Fields are written exactly as given, so a field holding the delimiter or a quote would
        /// split or corrupt the row.
        /// </summary>
        public void WritePropertiesAsIs(StringCollection props)
        {
            int pos = 0;
            foreach (string s in props)
            {
                if (pos > 0)
                    m_fstream.Write(m_delimiter);
                m_fstream.Write(s);
                pos++;
            }
            m_fstream.Write(m_fstream.NewLine);
        }

        public string PrepareString(string s)
        {
            // Only fields containing a quote or the delimiter get quoted, with inner quotes
            // doubled: a"b becomes "a""b".
            if (!s.Contains("\"") && !s.Contains(m_delimiter))
                return s;
            else
            {
                s = s.Replace("\"", "\"\"");
                return "\"" + s + "\"";
            }
        }
    }
}
