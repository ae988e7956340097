using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml;
using System.IO;
using System.Windows;
using System.Xml.XPath;
using System.ComponentModel;
namespace Autodesk.ProcessPower.Common

{
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
    public class AppStringTableReader
    {
		public enum StringTableType
		{
			// 1.0 table types
			ClassNameOrProperty,
			PickListName,
			PickListValue,
			PickListDescription,
			ProjectCategory,
			ProjectProperty,
			ProjectReport,
			DrawingCategoryOrProperty,
			TagFormatName,
			AnnotationStyleName,
			GraphicalStyleName,
			DrawingWorkHistory,
			DrawingAutogenName,
			DrawingAutogenDescription,
			ProjectAutogenName,
			ProjectAutogenDescription,
			// 3.0 table types
			Tables3d,
			TagFormatName3d,
			PickListName3d,
			PickListValue3d,
			PickListDescription3d,
			JointDescription3d
		};

        // PnPMgd types must implment this interface so that AppStringTableReader
        // can attempt to translate to base project's localized strings before 
        // using english string as table lookup key.
        public interface BaseTablesCallback
        {
            StringCollection GetBaseTables(StringTableType type, string table, string column);
        }

		// Indicates whether the customization string table has been modified. Set when
		// AddLocalizedString, RemoveLocalizedString or SetLocalizedString is called and
		// reset after a successful SaveStringTables.
		public bool	CustomModified { get; set; } = true;

		const string	EXT_XML			= ".xml";
		const string	PNP_SYS_PREFIX	= "PnP";

		public string TranslationFile
		{
			get {return(m_mainFile);}
			set {m_mainFile = value;Load(true);}
		}

		public string CustomizationFile
		{
			get {return(m_customFile);}
			set	{m_customFile=value;
				/*
				If we cannot load the file then we start an empty document ...
				*/
				if(!Load(false))
				{
					if(xmlDocCust.DocumentElement==null)
					{
						XmlNode item=xmlDocCust.CreateElement("MsgList");
						xmlDocCust.AppendChild(item);
						CustomModified = true;
					}
				}
				else
				{
					CustomModified = false;
				}
			}
		}
		
		public string Override
		{
			get { return(m_override); }
			set { m_override = value; }
		}

		static readonly string[] IdAttributePrefixes = new string[]
        {
            "$$dn-",						// StringTableType.ClassNameOrProperty
            "$$pl-",						// StringTableType.PickListName
            "$$plv-",						// StringTableType.PickListValue
            "$$pld-",						// StringTableType.PickListDescription
            "$$pdetails-",				// StringTableType.ProjectCategory
            "$$pprops-",					// StringTableType.ProjectProperty
            "$$preports-",				// StringTableType.ProjectReport
            "$$dwg-",						// StringTableType.DrawingCategoryOrProperty
            "$$tfn-",						// StringTableType.TagFormatName
            "$$as-",						// StringTableType.AnnotationStyleName
            "$$gs-",						// StringTableType.GraphicalStyleName
            "$$dhist-",					// StringTableType.DrawingWorkHistory
            "$$dag-",						// StringTableType.DrawingAutogenName
            "$$dagd-",					// StringTableType.DrawingAutogenDescription
            "$$pag-",						// StringTableType.ProjectAutogenName
            "$$pagd-",					// StringTableType.ProjectAutogenDescription
            // 1.0 Message File 3D execelptions to 2D counterparts (a few are shared with 2D)
            "$$dn-",			            // StringTableType.Tables3d,
            "$$tfn-",			            // StringTableType.TagFormatName3d,

			"$$pl-",						// StringTableType.PickListName3d
			"$$plv-",						// StringTableType.PickListValue3d
			"$$pld-",						// StringTableType.PickListDescription3d
			"$$jd-"							// StringTableType.JointDescription3d
		};

		static readonly string[] XmlElementNames = new string[]
        {
            "Tables",							// StringTableType.ClassNameOrProperty
            "Tables",							// StringTableType.PickListName
            "Tables",							// StringTableType.PickListValue
            "Tables",							// StringTableType.PickListDescription
            "PnPProjectDetails",				// StringTableType.ProjectCategory
            "PnPProjectProperties",			// StringTableType.ProjectProperty
            "PnPProjectReports",				// StringTableType.ProjectReport
            "PnPDrawings",						// StringTableType.DrawingCategoryOrProperty
            "PnPTagFormats",					// StringTableType.TagFormatName
            "PnPStyles",						// StringTableType.AnnotationStyleName
            "PnPStyles",						// StringTableType.GraphicalStyleName
            "PnPDwgHistoryStatus",			// StringTableType.DrawingWorkHistory
            "PnPAutogen",						// StringTableType.DrawingAutogenName
            "PnPAutogen",						// StringTableType.DrawingAutogenDescription
            "PnPAutogen",						// StringTableType.ProjectAutogenName
            "PnPAutogen",						// StringTableType.ProjectAutogenDescription
            // 1.0 Message File 3D execelptions to 2D counterparts (a few are shared with 2D)
            "Tables3d",							// StringTableType.Tables3d,
			"PnPTagFormats3d",					// StringTableType.TagFormatName3d,
			"Tables3d",							// StringTableType.PickListName3d,
			"Tables3d",							// StringTableType.PickListValue3d,
			"Tables3d",							// StringTableType.PickListDescription3d
			"Tables3d"							// StringTableType.JointDescription3d
		};

        // Save the customization string table and clear the modified state.
        public bool SaveStringTables()
		{
			if (!CustomModified)
				return true;

			string message = string.Format("{0} {1}", m_customFile, PnPCommonMgdRes.IS_READONLY);
			try
			{
				if(!isFileReadOnly(m_customFile))	// we only check for read-only CustomizationFile
				{
					xmlDocCust.Save(m_customFile);
					m_timeStampCust = File.GetLastWriteTime(m_customFile);
					CustomModified = false;
				}
				else
				{
					MessageBox.Show(message, PnPCommonMgdRes.UNSAVED_DATA, MessageBoxButton.OK, MessageBoxImage.Warning);
					return(false);
				}
				for (int i = 0; i<m_stringTablesCustTemp.Count; ++i)
				{
					// to clear all the "altered" states, we just copy the changed table to it's temp table.
					m_stringTablesCustTemp[i] = new Dictionary<string, string>(m_stringTablesCust[i]);
				}
			}
			catch 
			{
				return(false);
			}
			return(true);
		}

		public bool CancelStringTablesEdit()
		{
			for (int i = 0; i<m_stringTablesCust.Count; ++i)
			{
				// to cancel changes we just copy the current table to the changed table from the temp table.
				m_stringTablesCust[i] = new Dictionary<string, string>(m_stringTablesCustTemp[i]);
			}
			// the document and the tables are then read again from the customization file.
			CustomizationFile = m_customFile;
			return(true);
		}

		// Get the localized string from within each file given an English language symbol string.
		public bool FindLocalizedString(StringTableType type, string enKeyString, ref string locString)
        {
            return (FindLocalizedString(type, enKeyString, null, ref locString));
        }

        // Get the localized string from within each file given an English language symbol string andKey/subkey.
        public bool FindLocalizedString(StringTableType type, string enKeyString, string enSubKeyString, ref string locString)
        {
            // if the key is empty, we should return false.
			if (string.IsNullOrEmpty(enKeyString))
			{
				return false;
			}
			// if only the sub key starts with "PnP", we should just return false.
			if (!enKeyString.StartsWith(PNP_SYS_PREFIX, StringComparison.InvariantCultureIgnoreCase)
				&& !string.IsNullOrEmpty(enSubKeyString) && enSubKeyString.StartsWith(PNP_SYS_PREFIX, StringComparison.InvariantCultureIgnoreCase))
				return false;

			// compose the key string.
			string keyString = string.IsNullOrEmpty(enSubKeyString)? enKeyString:string.Format("{0}-{1}", enKeyString, enSubKeyString);

			int indx = (int)type;
			if (indx>=m_stringTablesCust.Count || indx>=m_stringTablesMain.Count)
				return(false);
			Dictionary<string, string> cust = m_stringTablesCust[indx];
			Dictionary<string, string> main = m_stringTablesMain[indx];

			if (cust==null && main==null)
				return(false);

            // 4.0 Base Tables Support.  First we try to look up the base tables "value"
            // from main.xml and cust.xml.  If not found, then we do the original "symbol-symbol" comparison.
            StringCollection baseTables = null;

			if (cust!=null)
			{
                if (cust.TryGetValue(keyString, out locString))
                    return (!String.IsNullOrEmpty(locString));

                // Try base tables only for classnames.
                if ( type == StringTableType.ClassNameOrProperty 
                     || type == StringTableType.Tables3d)
                {
                    if (!String.IsNullOrEmpty(enSubKeyString)
                        && (RepoCallback != null))
                    {
                        baseTables = RepoCallback.GetBaseTables(type, enKeyString, enSubKeyString);
                    }
                }

                // try localized base classname
                if (baseTables != null)
                {
                    foreach (string baseClassName in baseTables)
                    {
                        if (cust.TryGetValue(string.Format("{0}-{1}", baseClassName, enSubKeyString), out locString))
                            return (!String.IsNullOrEmpty(locString));
                    }
                }
			}
			if (main!=null)
			{
                if (main.TryGetValue(keyString, out locString))
                    return (!String.IsNullOrEmpty(locString));

                // try localized base classname
                if (baseTables != null)
                {
                    foreach(string baseClassName in baseTables)
                    {
                        if (main.TryGetValue(string.Format("{0}-{1}", baseClassName, enSubKeyString), out locString))
                        return(!String.IsNullOrEmpty(locString));
                    }
                }
			}

             return(false);
        }

        // Get the corresponding English language symbol string of the given localized string.
        public bool FindGlobalString(StringTableType type, string locString, ref string enString)
        {
			if(string.IsNullOrEmpty(locString))
				return false;
			int indx = (int)type;
			if (indx>=m_stringTablesCust.Count || indx>=m_stringTablesMain.Count)
				return(false);
			Dictionary<string, string> cust = m_stringTablesCust[indx];
			Dictionary<string, string> main = m_stringTablesMain[indx];
			
			if(cust==null && main==null)
				return false;
			
			try
			{
				bool	found = false;
				if (cust!=null)
				{
					foreach (KeyValuePair<string, string> entry in cust)
					{	
						if (locString.Equals(entry.Value, StringComparison.InvariantCultureIgnoreCase)) 
						{
							enString		= entry.Key;
							found				= true;
							break;
						}
					}
				}
				if (!found && main!=null)
				{
					foreach (KeyValuePair<string, string> entry in main)
					{
						if (locString.Equals(entry.Value, StringComparison.InvariantCultureIgnoreCase))
						{
							enString		= entry.Key;
							found				= true;
							break;
						}
					}
				}
				if (!found)
					return(false);
			}
			catch 
			{
				return(false);
			}

			if(string.IsNullOrEmpty(enString))
				return(false);

			return(true);
        }

        // Update string element value in the customization string table.
		public bool SetLocalizedString(StringTableType type, string enKeyString, string enSubKeyString, string locString)
        {
			// compose the key string.
			string keyString = string.IsNullOrEmpty(enSubKeyString)? enKeyString:string.Format("{0}-{1}", enKeyString, enSubKeyString);

			string id = IdAttributePrefixes[(int)type];
			SetStringTableData(type, keyString, locString);
			removeExistingNodeFromAllFiles(type, id, keyString);
			writeToAllFiles(type, id+keyString, locString);
			return(true);
        }

        // Add a new string element to the customization string table.
		public bool AddLocalizedString(StringTableType type, string name, string value)
        {
			assertLatestXmlState();
			CustomModified = true;
			if(!AddStringTableData(type, name, value, m_customFile, m_stringTablesCust, xmlDocCust))
				return(false);
			return(true);
        }

        // Remove a string element from the customization string table.
		public bool RemoveLocalizedString(StringTableType type, string name)
        {
			assertLatestXmlState();
			CustomModified = true;
			if (!RemoveStringTableData(type, name, m_customFile, m_stringTablesCust, xmlDocCust))
				return(false);
			return(true);
        }

        //
        //
        //  utility functions
        //
        //

        // Remove given element from the customization document if it exists.
        private bool removeExistingNodeFromAllFiles(StringTableType type, string id, string enKeyString)
        {
            // Make sure our in-memory information is up-to-date with all the files.
            assertLatestXmlState();

			XmlNode		item;
            string name = XmlElementNames[(int)type];

            // Compile target name of data element.
            string target = string.Format("{0}{1}", id, enKeyString);

            // Remove from the customization document
            try
            {
                item = xmlDocCust.DocumentElement.SelectSingleNode(name);
                if (item != null)
                {
                    XmlNode delete = item.SelectSingleNode("data[@id=\"" + target + "\"]");
                    if (delete != null)
                    {
						CustomModified = true;
                        item.RemoveChild(delete);
                    }
                }
            }
            catch { }

            return true;
        }

        // Write a data element to the customization document.
        private bool writeToAllFiles(StringTableType type, string keyString, string innerTextStr)
        {
            // Make sure our in-memory information is up-to-date with all the files.
            assertLatestXmlState();

            try
            {
                CustomModified = true;
                string name = XmlElementNames[(int)type];
                XmlNode item = xmlDocCust.DocumentElement.SelectSingleNode(name);
                if (item == null)
                {
                    item = xmlDocCust.CreateElement(name);
                    xmlDocCust.DocumentElement.AppendChild(item);
                }

                XmlElement data = xmlDocCust.CreateElement("data");
                data.SetAttribute("id", keyString);
                data.InnerText = innerTextStr;
                item.AppendChild(data);
            }
            catch { }

            return true;
        }

        // Looks at the file's timestamp to determine if the data needs to be reloaded in the string
        // tables.  
        private bool assertLatestXmlState()
        {
            bool result = true;

            // check main string file 
            if (File.Exists(m_mainFile) && File.GetLastWriteTime(m_mainFile)!=m_timeStampMain)
            {
                result = Load(true);
            }

            // check customization string file
            if (File.Exists(m_customFile) && File.GetLastWriteTime(m_customFile)!=m_timeStampCust)
            {
                result = Load(false);
                if(result)
                {
                    CustomModified = false;
                }
            }

            return result;
        }

        // this method tries to open the specified file to see if it's read-only.
        // we're not trying to use the system wide read-only attribute, instead,
        // we use the share mode trick to do so.
        private bool isFileReadOnly(string strFileName)
        {
            bool bReadOnly = true;

            try
            {
                if (File.Exists(strFileName))
                {
                    FileStream fs = new FileStream(strFileName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
                    fs.Close();
                    bReadOnly = false;
                }
                else
                {
                    // the object is a new one, so it's certainly not read only.
                    bReadOnly = false;
                }
            }
            catch
            {
            }

            return bReadOnly;
        }

        // Routine to load XML file data into memory.  
        // loads one xmldoc part into memory names ... xmldoc -> tables
        private bool LoadStringTableXml(     string filename,					// xml file name
                                             XmlDocument xmldoc,                // xml doc obj (xmlDocMain or xmlDocCust)
                                      List<Dictionary<string, string>> tables,	// string table list (m_stringTablesMain or m_stringTablesCust)
                                             out DateTime timestamp)            // filetime of string table file
		{
			timestamp = DateTime.MinValue;
            if (string.IsNullOrEmpty(filename) || xmldoc == null || tables == null)
				return(false);
			// Forget what an earlier load gave, so only this file's strings are left.
			xmldoc.RemoveAll();
			foreach (Dictionary<string, string> table in tables)
				table.Clear();
			try
			{
				if(!File.Exists(filename))
					return (false);
				xmldoc.Load(filename);
                StringTableType[] stringtables = (StringTableType[])Enum.GetValues(typeof(StringTableType));

                // Quick lookup table built from constant tables that relates xml element names with stringtable types.
                // All Autodesk meta-language 2.0 element names map to single type, old xml files can create conflicts
                // here. (a name will be assigned to one table type).  Since all tables look for all symbol types,
                // an unclaimed symbol will be mapped to "null" (not loaded).
                Dictionary<string, List<int>> xmlRel = new Dictionary<string, List<int>>();
                foreach (StringTableType xmlTag in stringtables)
                {
                    int xmlId = (int)xmlTag;
                    string xmlStr = XmlElementNames[xmlId];
                    if (!xmlRel.ContainsKey(xmlStr))
                        xmlRel.Add(xmlStr, new List<int>());
                    xmlRel[xmlStr].Add(xmlId);
                }
               
                // Loop through xml file by element name, look up in table / create the corresponding table.
                foreach (string nodeName in xmlRel.Keys)
                {
                    List<int> typeId = xmlRel[nodeName];

                    XmlNodeList node_org = null;
					// get localized string table overrides before 
					if (String.Compare(nodeName, XmlElementNames[(int)StringTableType.ClassNameOrProperty], StringComparison.InvariantCultureIgnoreCase) == 0
						&& !string.IsNullOrEmpty(m_override))
					{
						string	xpath = string.Format("Overrides/Override[@standard=\"{0}\"]/{1}/data", m_override, nodeName);
						node_org = xmldoc.DocumentElement.SelectNodes(xpath);
					}
                    
                    // Select all the "data" elements (2.0)
                    foreach (XmlNode item in xmldoc.DocumentElement.SelectNodes(nodeName + "/data"))
					{
                        // Test for an attribute...
                        XmlAttribute attrib = (XmlAttribute)(item.Attributes.GetNamedItem("id")); 
						       
                        // ... de-refference the attribute
                        if (attrib != null && attrib.Value != null)
                        {
                            // attribue doesn't work if it's a "name" attribute of "id" attributes are there
                            string idValue = attrib.Value;

                            // loop through id-breakdown list until we find a unique match
                            foreach(int typeIndex in typeId)
							{
                                string id = IdAttributePrefixes[typeIndex];
                                if (idValue.StartsWith(id))
                                {
                                    string key = idValue.Substring(id.Length);
                                    tables[typeIndex][key] = item.InnerText;
                                    break;
                                }
                            }
                        }
                    } // for each "data" element in element name

					// "Overrides"
					if(node_org != null)
					{
						foreach(XmlNode item_org in  node_org)
						{
							// Test for an attribute...
							XmlAttribute attrib_org = (XmlAttribute)(item_org.Attributes.GetNamedItem("id")); 
							// ... de-refference the attribute
							if (attrib_org != null && attrib_org.Value != null)
							{
								// attribue doesn't work if it's a "name" attribute of "id" attributes are there
								string idValue = attrib_org.Value;
								// loop through id-breakdown list until we find a unique match
								foreach(int typeIndex in typeId)
								{
									string id = IdAttributePrefixes[typeIndex];
									if (idValue.StartsWith(id))
									{
										string key = idValue.Substring(id.Length);
										tables[typeIndex][key] = item_org.InnerText;
										break;
									}
								}
							}
						}
					}
                } // for each element name
				timestamp = File.GetLastWriteTime(filename);
				return(true);
			}
			catch (System.Exception)
			{
				return(false);
			}
		}

        // load one xml file (main or custom)
        // make a copy of the string in containers.
		private bool Load(bool loadMain)
		{
            // Load one of the two string files, the main table or the custom string table.
			string filename = loadMain? m_mainFile : m_customFile;
			XmlDocument doc = loadMain? xmlDocMain : xmlDocCust;
            List<Dictionary<string, string>> tables = loadMain? m_stringTablesMain : m_stringTablesCust;
            List<Dictionary<string, string>> tablesTemp = loadMain ? null : m_stringTablesCustTemp;

            DateTime updateTime = DateTime.MinValue;
            bool success = LoadStringTableXml(filename, doc, tables, out updateTime);

            // if the load was successful, update time stamps and "temp" table
            if (success)
            {
                if (tablesTemp != null)
                {
                    for (int i = 0; i < tablesTemp.Count; ++i )
                    {
                        tablesTemp[i] = new Dictionary<string, string>(tables[i]);
                    }
                }

                if (loadMain)
                {
                    m_timeStampMain = updateTime;
                }
                else
                {
                    m_timeStampCust = updateTime;
                }
            }

            return success;
		}

        // Add named xml element to tables
        // Addition of new elements must take place in customization tables
		static private bool AddStringTableData(StringTableType type, string name, string value,string filename, List<Dictionary<string, string>> tables, XmlDocument xmldoc)
		{
			if(xmldoc==null)
				return(false);

			int indx = (int)type;
            string id = IdAttributePrefixes[indx];
            string table = XmlElementNames[indx];

			try
			{
				XmlNode item = xmldoc.DocumentElement.SelectSingleNode(table);
				if(item==null)
				{
					item = xmldoc.CreateElement(table);
					xmldoc.DocumentElement.AppendChild(item);
				}

				XmlElement data = xmldoc.CreateElement("data");

				data.SetAttribute("id", id+name);
				data.InnerText=value;

				item.AppendChild(data);

				tables[indx][name] = value;

				return(true);
			}
			catch (System.Exception)
			{
				return(false);
			}
		}

        // remove specified xml element from string tables.
		static private bool RemoveStringTableData(StringTableType type, string name, string filename, List<Dictionary<string, string>> tables, XmlDocument xmldoc )
		{
			if(xmldoc==null)
				return(false);

			int indx = (int)type;
            string id = IdAttributePrefixes[indx];
            string table = XmlElementNames[indx];
            string fullname = id + name;

			try
			{
				XmlNode item = xmldoc.DocumentElement.SelectSingleNode(table);				
				if(item==null)
					return(true);

				XmlNode delete = item.SelectSingleNode("data[@id=\"" + fullname +"\"]");
				if(delete!=null)
					item.RemoveChild(delete);

                if(tables[indx].ContainsKey(name))
					tables[indx].Remove(name);
				
				return(true);
			}
			catch (System.Exception)
			{
				return(false);
			}
		}

        // Set the localized value of an english language key in the customization table.
        private bool SetStringTableData(StringTableType type, string enKeyString, string locString)
		{
			int indx = (int)type;
			if(indx>=m_stringTablesCust.Count)
				return(false);
            Dictionary<string, string> cust = m_stringTablesCust[indx];
			if (cust==null)
				return(false);
            cust[enKeyString] = locString;
			return(true);
		}
		
		// Main string table document instance.  (Read-Only).
		private List<Dictionary<string, string>> m_stringTablesMain = new List<Dictionary<string, string>>();

        // Customization string table document instance.  (Read-Write).
		private List<Dictionary<string, string>> m_stringTablesCust = new List<Dictionary<string, string>>();
        private List<Dictionary<string, string>> m_stringTablesCustTemp = new List<Dictionary<string, string>>();

        // XmlDocument for customization string tables.
		private XmlDocument xmlDocCust = new XmlDocument();

        // XmlDocument for main (read-only) string tables.
		private XmlDocument xmlDocMain = new XmlDocument();

        // Main string table filename.
		private string	m_mainFile		= string.Empty;

        // Customization string table filename.
		private string	m_customFile	= string.Empty;

        // Main string table file timestamp
		private DateTime	m_timeStampMain;

        // Customization string table file timestamp.
		private DateTime	m_timeStampCust;

        // Standard name whose override entries replace the class name strings when loading.
		private string	m_override	= string.Empty;
		
		// Constructor initializes the number of string tables in memory.
		public AppStringTableReader()
		{
			try
			{
				int nTables = Enum.GetValues(typeof(StringTableType)).Length;
				for (int i = 0; i < nTables; i++)
				{
					m_stringTablesMain.Add(new Dictionary<string, string>());
					m_stringTablesCust.Add(new Dictionary<string, string>());
					m_stringTablesCustTemp.Add(new Dictionary<string, string>());
				}
			}
			catch (System.Exception)
			{
			}
		}
        public BaseTablesCallback RepoCallback { get; set; }
	}
}
