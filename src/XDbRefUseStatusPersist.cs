/*
 * Stores one project part name and the names it uses, saved to and read from XML through
 * XmlSerializer. The part name goes in an attribute, and the names go in a list of
 * UsedReferenceName items. AddRefName adds only names not yet in the list. ToXmlFile and
 * FromXmlFile each open one stream and close it in a finally block. An empty or null file name
 * makes ToXmlFile write nothing and FromXmlFile return null.
 */
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System.Collections.Specialized;

namespace Autodesk.ProcessPower.Common
{
    /// <summary>
    /// The xml definition of a use status file.      
    /// </summary>
    [XmlRoot("XDbReferenceUseStatus", IsNullable = false)]
    public class XDbRefUseStatusPersist
    {
        private string m_prjPartName;
        private StringCollection m_useRefNames;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor; it starts with an empty part name
        /// and an empty list.
        /// </summary>
        public XDbRefUseStatusPersist()
        {
            m_prjPartName = string.Empty;
            m_useRefNames = new StringCollection();
        }

        public XDbRefUseStatusPersist(string sPartName)
        {
            m_prjPartName = sPartName;
            m_useRefNames = new StringCollection();
        }
        [XmlAttribute("ProjectPartName")]
        public string PartName
        {
            get { return m_prjPartName; }
            set { m_prjPartName = value; }
        }
        /// <summary>
        /// Has no setter, so on reading the serializer fills the list through Add, and AddRefName's
        /// duplicate check is skipped.
        /// </summary>
        [XmlArray("UsedReferenceNames")]
        [XmlArrayItem("UsedReferenceName", typeof(string))]
        public StringCollection UsedReferenceNames
        {
            get { return m_useRefNames; }
        }

        /// <summary>
        /// Is left out of the XML, since it is only the list's current length.
        /// </summary>
        [XmlIgnore]
        public int RefCount
        {
            get { return m_useRefNames.Count; }
        }

        public void AddRefName(string sRefName)
        {
            // StringCollection.Contains is case-sensitive, so "Pipe" and "pipe" are both kept.
            if (!m_useRefNames.Contains(sRefName))
            {
                m_useRefNames.Add(sRefName);
            }
        }

        /// <summary>
        /// write out the XML to the given fileName.
        /// </summary>
        /// <param name="fileName"></param>
        public void ToXmlFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return;
            StreamWriter sw = null;
            try
            {
                // StreamWriter creates the file, or overwrites it if it exists.
                sw = new StreamWriter(fileName);
                XmlSerializer xs = new XmlSerializer(typeof(XDbRefUseStatusPersist));
                xs.Serialize(sw, this);
                sw.Close();
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// read in the Xml from a fileName to a object.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static XDbRefUseStatusPersist FromXmlFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return null;
            StreamReader sr = null;
            XDbRefUseStatusPersist refStatus = null;
            try
            {
                sr = new StreamReader(fileName);
                XmlSerializer xs = new XmlSerializer(typeof(XDbRefUseStatusPersist));
                // A missing file or malformed XML throws to the caller; the finally block still
                // closes the reader.
                refStatus = (XDbRefUseStatusPersist)xs.Deserialize(sr);
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }

            return refStatus;
        }
    }
}
