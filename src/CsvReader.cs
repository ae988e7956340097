/*
 * Reads a delimited text file line by line and splits each line into fields with a quote-aware
 * parser. CsvReader.Open reads the first line as the header and maps each non-empty name to its
 * first column index, ignoring case. Each Next call reads one more line and replaces the current
 * row, which the indexers, Count and GetStatus then read. CsvLineParser keeps an in-quote flag
 * across lines, so a quoted field left open at the end of one line makes the next line's first
 * field continue it. Open must be called before Next, and Next before any row accessor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Collections.Specialized;

namespace Autodesk.ProcessPower.Common
{
    /// <summary>
    /// Splits one line into (text, QuotaStatus) pairs. For a field that closes its quote, status is
    /// EndWith; for a quoted field still open at line end, it is BeginWith; for an unquoted field,
    /// it is NA.
    /// </summary>
    class CsvLineParser
    {
        private int m_curpos;
        private string m_line;
        private char m_delimiter;
        /// <summary>
        /// Not reset by Parse, so it carries an unclosed quote from one line into the next.
        /// </summary>
        private bool inQuota;
        QuotaStatus status;

        internal CsvLineParser(char delimiter)
        {
            this.m_line = null;
            this.m_curpos = 0;
            this.m_delimiter = delimiter;
        }

        /// <summary>
        /// A trailing delimiter adds no empty last field: "a," gives one field, and an empty line
        /// gives none.
        /// </summary>
        internal IEnumerable<Tuple<string, QuotaStatus>> Parse(string line)
        {
            Tuple<string, QuotaStatus> pair = null;
            List<Tuple<string, QuotaStatus>> fields = new List<Tuple<string, QuotaStatus>>();
            this.m_curpos = 0;
            this.m_line = line;
            while ((pair = NextField()) != null && pair.Item1 != null)
            {
                fields.Add(pair);
            }
            return fields;
        }

        /// <summary>
        /// char.MaxValue is the end-of-line sentinel used by every scanning loop.
        /// </summary>
        private char NextChar()
        {
            this.m_curpos++;
            return this.CurrentChar();
        }

        private char CurrentChar()
        {
            if (this.m_curpos >= this.m_line.Length)
                return char.MaxValue;
            else
                return this.m_line[this.m_curpos];
        }

        /// <summary>
        /// Called with the opening quote at the current position (initVal null) or with the first
        /// character of a continuation line (initVal holding that character). It collects
        /// characters up to the closing quote, then moves past trailing blanks and one delimiter.
        /// </summary>
        private string HandleQuota(string initVal)
        {
            string sb = initVal;
            for (char ch = NextChar(); ch != char.MaxValue; ch = NextChar())
            {
                if (ch == '\"')
                {
                    // Two quotes in a row stand for one literal quote: "a""b" yields a"b.
                    if ((ch = NextChar()) == '\"')
                    {
                        if (sb == null)
                            sb = "\"";
                        else
                            sb += "\"";
                        continue;
                    }
                    // A lone quote closes the field; the character after it has already been
                    // consumed into ch and is examined by the blank and delimiter checks below.
                    status = QuotaStatus.EndWith;
                    inQuota = false;
                    if (sb == null)
                        sb = string.Empty;
                    break;
                }
                else
                {
                    if (ch != char.MaxValue)
                    {
                        if (sb == null)
                        {
                            sb = ch.ToString();
                            // BeginWith is set only for the first character of a field that
                            // started with a quote. It stays in place if the line ends before the
                            // closing quote.
                            status = QuotaStatus.BeginWith;
                            inQuota = true;
                        }
                        else
                        {
                            sb += ch;
                        }
                    }
                }
            }
            // We need skip "blank" between CLOSING_QUOTA and the delimiter
            while (CurrentChar() == ' ')
            {
                NextChar();
            }
            // Skip the delimiter that follows the field
            if (CurrentChar() == this.m_delimiter)
            {
                NextChar();
            }
            return sb;
        }

        /// <summary>
        /// Returns null once the position reaches the line end, which is what stops Parse.
        /// </summary>
        private Tuple<string, QuotaStatus> NextField()
        {
            if (this.m_curpos >= this.m_line.Length)
                return null;
            status = QuotaStatus.NA;
            String ret = null;
            // The current field is quoted;
            if (CurrentChar() == '"')
            {
                ret = HandleQuota(null);
            }
            else if (inQuota)
            {
                // If the previous line ended inside quotes, this field is treated as the
                // continuation, starting with the current character.
                ret = HandleQuota(CurrentChar().ToString());
            }
            // The current field is not quoted
            else
            {
                // Unquoted fields end at the next delimiter or the line end. The position moves
                // one past the delimiter, so "a,,b" yields a, an empty string, and b.
                int i = this.m_line.IndexOf(this.m_delimiter, this.m_curpos);
                if (i == -1)
                {
                    ret = this.m_line.Substring(this.m_curpos);
                    this.m_curpos = this.m_line.Length;
                }
                else
                {
                    ret = this.m_line.Substring(this.m_curpos, i - this.m_curpos);
                    this.m_curpos = i + 1;
                }
            }
            return new Tuple<string, QuotaStatus>(ret, status);
        }
    }

    public class CsvReader
    {
        private string m_fname;
        private StreamReader m_reader;
        private Encoding m_encoding;
        private StringCollection m_fieldNames;
        private Dictionary<string, int> m_fieldNameToIndex;
        IEnumerable<Tuple<string, QuotaStatus>> m_currentLine;
        CsvLineParser m_parser;
        
        public CsvReader(string fname, Encoding encoding, char delimiter)
        {
            m_fname = fname;
            m_reader = null;
            m_fieldNames = null;
            m_encoding = encoding;
            m_parser = new CsvLineParser(delimiter);
        }

        public CsvReader(string fname, bool isUnicode)
        {
            m_fname = fname;
            m_reader = null;
            m_fieldNames = null;
            // Unicode mode here reads UTF-16 with tab delimiters.
            m_encoding = isUnicode ? Encoding.Unicode : Encoding.Default;
            m_parser = new CsvLineParser(isUnicode ? '\t' : ',');
        }



        public void Open()
        {
            // Closing first lets Open be called again to restart from the header.
            Close();
            m_reader = new StreamReader(new FileStream(m_fname, FileMode.Open, FileAccess.Read), m_encoding);
            string line0 = m_reader.ReadLine();
            // For an empty file, the field names and the name map stay null, so HasField and the
            // name indexer cannot be used.
            if (line0 != null)
            {
                m_fieldNames = new StringCollection();
                m_fieldNames.AddRange(ParseLine(line0).Select(o=>o.Item1).ToArray());
                m_fieldNameToIndex = new Dictionary<string, int>(StringComparer.CurrentCultureIgnoreCase);
                int pos = 0;
                foreach (string s in m_fieldNames)
                {
                    // If a header repeats a name, the first column keeps it; blank header cells
                    // get no map entry but still take up a position.
                    if (!string.IsNullOrEmpty(s) && !m_fieldNameToIndex.ContainsKey(s))
                        m_fieldNameToIndex.Add(s, pos);
                    pos++;
                }
            }
        }

        public void Close()
        {
            if (m_reader != null)
            {
                m_reader.Close();
                m_reader = null;
            }
        }

        /// <summary>
        /// Returns false at end of file and leaves the previous row in place.
        /// </summary>
        public bool Next()
        {
            string data = m_reader.ReadLine();
            if (data == null)
                return false;
            m_currentLine = ParseLine(data);
            return true;
        }

        public StringCollection FieldNames
        {
            get { return m_fieldNames; }
        }

        public bool HasField(string fname)
        {
            return m_fieldNameToIndex.ContainsKey(fname);
        }

        public string this[int idx]
        {
            get
            {
                // If a row is shorter than the header, missing trailing columns read as an empty
                // string rather than throwing.
                if (idx < m_currentLine.Count())
                    return (m_currentLine.ElementAt(idx).Item1);
                return string.Empty;
            }
        }

        public QuotaStatus GetStatus(int idx)
        {
            if (idx < m_currentLine.Count())
                return m_currentLine.ElementAt(idx).Item2;
            return QuotaStatus.NA;
        }

        public string this[string name]
        {
            // An unknown name throws from the dictionary. A known name whose column is missing in
            // this row reads as an empty string.
            get { return this[m_fieldNameToIndex[name]]; }
        }

        public int Count
        {
            get { return m_currentLine.Count(); }
        }

        IEnumerable<Tuple<string, QuotaStatus>> ParseLine(string line)
        {
            return m_parser.Parse(line);
        }

    }

}
