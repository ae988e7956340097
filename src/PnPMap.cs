/*
 * Holds the mapping model and its XML persistence. A PnPMap holds class maps, and each class map
 * pairs a class with an external object, names its key (UID) properties, and holds property pairs
 * linking a class property to an external column. Each pair holds value maps linking an internal
 * value to an external one. Lookups walk the collections in order, compare names ignoring case,
 * and return the first match or all matches. The two hand-written collections keep an ordered list
 * plus a case-insensitive name dictionary, and Add and Remove update both.
 */
namespace Autodesk.ProcessPower.Common
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.IO;
	using System.Xml.Serialization;

	/// <summary>
	/// Root of a saved mapping: its class maps, a description, and the path that the parameterless
	/// ToXmlFile writes to.
	/// </summary>
	[Serializable]
	public class PnPMap : PnPCollectionItem
	{
		private PnPClassMapCollection m_classPropertyMaps;
		private string m_description;
		private string m_xmlFileName;

		/// <summary>
		/// Starts with an empty collection, which XmlSerializer needs when it creates the object
		/// before filling it.
		/// </summary>
		public PnPMap() : base()
		{
			m_classPropertyMaps = new PnPClassMapCollection();
			m_classPropertyMaps.Clear();
		}
		/// <summary>
		/// Keeps the given collection without copying it, so later changes to that collection show
		/// in this map.
		/// </summary>
		public PnPMap( PnPClassMapCollection mapColl, string name, string desc, string fileName ) : base(name)
		{
			m_classPropertyMaps = mapColl;
			m_description = desc;
			m_xmlFileName = fileName;
		}

		/// <summary>
		/// Returns the first class map whose class name and external object name both match
		/// ignoring case, or null when none does.
		/// </summary>
		public PnPClassMap FindClassPropertyMap( string className, string extObjName )
		{
			PnPClassMap retClass = null;
			try
			{
				foreach ( PnPClassMap item in m_classPropertyMaps )
				{
					if( ( String.Compare( item.Name, className, true ) == 0 ) &&
						( String.Compare( item.ExternalObjectName, extObjName, true ) == 0 ) )
					{
						retClass = item;
						break;
					}
				}

				return retClass;
			}
			catch( ArgumentException )
			{
			}

			return retClass;		
		}

		/// <summary>
		/// Matches on class name alone; the import manager calls it with the source sheet name.
		/// Returns null when nothing matches.
		/// </summary>
		public PnPClassMap FindClassPropertyMapByClassName( string name )
		{
			try
			{
				foreach ( PnPClassMap item in m_classPropertyMaps )
				{
					if( String.Compare( item.Name, name, true ) == 0 )
						return item;
				}
			}
			catch( ArgumentException )
			{
			}

			return null;
		}

		/// <summary>
		/// Several class maps can share one external object, so every match is returned in
		/// collection order. The list is empty, never null, when none match.
		/// </summary>
		public List<PnPClassMap> FindClassPropertyMapByExternalObjectName( string extObjName )
		{
			List<PnPClassMap> retClass = new List<PnPClassMap>();
			retClass.Clear();
			try
			{
				foreach ( PnPClassMap item in m_classPropertyMaps )
				{
					if( String.Compare( item.ExternalObjectName, extObjName, true ) == 0 )
						retClass.Add(item);
				}

				return retClass;
			}
			catch( ArgumentException )
			{
			}

			return retClass;
		}

		/// <summary>
		/// Writes to XmlFileName, so that property must be set first.
		/// </summary>
		public void ToXmlFile()
		{
			ToXmlFile(m_xmlFileName);
		}
		/// <summary>
		/// Creates the folder when it is missing, then overwrites any existing file.
		/// </summary>
		public void ToXmlFile( string filename )
		{
			try
			{
				string folder = Path.GetDirectoryName(filename);
				if( !String.IsNullOrEmpty( folder ) && !Directory.Exists( folder ) )
					Directory.CreateDirectory( folder );
				StreamWriter writer = new StreamWriter( filename );
				ToXmlStreamWriter( writer );
				writer.Close();
			}
			catch( SystemException )
			{
				throw;
			}
		}
		/// <summary>
		/// The writer is not closed, so the caller's stream stays open.
		/// </summary>
		public void ToXmlStream( Stream stream )
		{
			StreamWriter writer = new StreamWriter( stream );
			ToXmlStreamWriter( writer );
		}
		/// <summary>
		/// Uses the shared serializer and writes the whole tree, including the nested class,
		/// property and value maps.
		/// </summary>
		public void ToXmlStreamWriter( StreamWriter writer )
		{
			s_serializer.Serialize( writer, this );
		}

		/// <summary>
		/// The reader is closed whether reading succeeds or fails, and any exception is passed on.
		/// </summary>
		public static PnPMap FromXmlFile( string filename )
		{
			StreamReader reader = new StreamReader( filename );
			PnPMap coll = null;
			try
			{
				coll = FromXmlStreamReader( reader );
			}
			catch( Exception )
			{
				reader.Close();
				throw;
			}
			reader.Close();
			return coll;
		}
		/// <summary>
		/// Closing the reader also closes the caller's stream.
		/// </summary>
		public static PnPMap FromXmlStream( Stream stream )
		{
			StreamReader reader = new StreamReader( stream );
			PnPMap coll = null;
			try
			{
				coll = FromXmlStreamReader( reader );
			}
			catch( Exception )
			{
				reader.Close();
				throw;
			}
			reader.Close();
			return coll;
		}
		/// <summary>
		/// XmlSerializer reports malformed XML or a wrong root element as an exception. This method
		/// does not close the reader; its callers do.
		/// </summary>
		public static PnPMap FromXmlStreamReader( StreamReader reader )
		{
			return (PnPMap)s_serializer.Deserialize( reader );
		}

		/// <summary>
		/// The setter replaces the whole collection reference; it does not copy the items.
		/// </summary>
		public PnPClassMapCollection ClassPropertyMaps
		{
			get { return m_classPropertyMaps; }
			set { m_classPropertyMaps = value; }
		}
		public string Description
		{
			get { return m_description; }
			set { m_description = value; }
		}
		public string XmlFileName
		{
			get { return m_xmlFileName; }
			set { m_xmlFileName = value; }
		}

		/// <summary>
		/// Shared by every PnPMap and built once when the class is first used. The collection types
		/// below build a new serializer on each call instead.
		/// </summary>
		static XmlSerializer s_serializer = new XmlSerializer( typeof( PnPMap ) );
	}

	/// <summary>
	/// Ordered class maps with unique names, ignoring case. m_items gives index order and
	/// enumeration, and m_itemMap gives name lookup; Add and Remove keep the two in step.
	/// </summary>
	[Serializable]
	public class PnPClassMapCollection : ICollection<PnPClassMap>
	{
		public PnPClassMapCollection()
		{
			m_items = new ArrayList();
			m_itemMap = new Dictionary<string, PnPClassMap>(StringComparer.InvariantCultureIgnoreCase);
			m_items.Clear();
			m_itemMap.Clear();
		}

		public virtual int Count
		{
			get { return(m_items.Count); }
		}
		/// <summary>
		/// Throws when the name already exists in any letter case, so "Pump" and "PUMP" cannot both
		/// be added. XmlSerializer fills the collection through Add, so such a duplicate in a file
		/// makes reading fail.
		/// </summary>
		public virtual void Add( PnPClassMap item )
		{
			if( m_itemMap.ContainsKey(item.Name) )
				throw( new Exception("Name already exists") );
			m_items.Add(item);
			m_itemMap.Add(item.Name, item);
		}
		public virtual bool IsReadOnly
		{
			get { return(false); }
		}
		/// <summary>
		/// Looks up by object equality in the list, whereas Contains(string) looks up by name.
		/// Remove(item) relies on this overload.
		/// </summary>
		public virtual bool Contains( PnPClassMap item )
		{
			return( m_items.Contains(item) );
		}
		public bool Contains( string name )
		{
			return( m_itemMap.ContainsKey(name) );
		}
		/// <summary>
		/// Keeps removing the first item until the count is zero, which empties both the list and
		/// the dictionary.
		/// </summary>
		public virtual void Clear()
		{
			while( Count>0 )
				Remove( this[0] );
		}
		public virtual bool Remove( PnPClassMap item )
		{
			if( !Contains(item) )
				return(false);
			m_items.Remove(item);
			m_itemMap.Remove(item.Name);
			return(true);
		}
		/// <summary>
		/// Finds the stored object under the name in any case, then removes it by its own Name.
		/// </summary>
		public virtual bool Remove( string name)
		{
			if( !Contains(name) )
				return(false);
			PnPClassMap item = this[name];
			m_items.Remove(item);
			m_itemMap.Remove(item.Name);
			return(true);
		}

		public virtual IEnumerator<PnPClassMap> GetEnumerator()
		{
			return new PnPClassMapEnumerator(this);
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public virtual PnPClassMap this[int index]
		{
			get { return( (PnPClassMap)m_items[index] ); }
		}
		/// <summary>
		/// Throws KeyNotFoundException for an unknown name, so test with Contains(string) first.
		/// </summary>
		public virtual PnPClassMap this[string name]
		{			
			get { return( m_itemMap[name] ); }
		}

		/// <summary>
		/// Needs a one-dimensional array with room for every item from startAt. For example, 3
		/// items at startAt 2 need a length of at least 5. startAt must also be below arr.Length,
		/// even when the collection is empty.
		/// </summary>
		public virtual void CopyTo( PnPClassMap[] arr, int startAt )
		{
			if( arr == null )
				throw( new ArgumentNullException() );
			if( startAt<0 )
				throw( new ArgumentOutOfRangeException() );
			if( (arr.Rank!=1) || (startAt>=arr.Length) || (Count+startAt>arr.Length) )
				throw( new ArgumentException() );
			for( int i=0; i<Count; i++ )
				arr[startAt+i] = this[i];
		}

		/// <summary>
		/// Saves only this collection and overwrites the file.
		/// </summary>
		public void ToXmlFile( string filename )
		{
			StreamWriter writer = new StreamWriter( filename );
			ToXmlStreamWriter( writer );
			writer.Close();
		}
		public void ToXmlStream( Stream stream )
		{
			StreamWriter writer = new StreamWriter( stream );
			ToXmlStreamWriter( writer );
		}
		public void ToXmlStreamWriter( StreamWriter writer )
		{
			XmlSerializer serializer = new XmlSerializer(typeof(PnPClassMapCollection));
			serializer.Serialize( writer, this );
		}

		public static PnPClassMapCollection FromXmlFile( string filename )
		{
			StreamReader reader = new StreamReader( filename );
			PnPClassMapCollection coll = null;
			try
			{
				coll = FromXmlStreamReader( reader );
			}
			catch( Exception )
			{
				reader.Close();
				throw;
			}
			reader.Close();
			return coll;
		}
		public static PnPClassMapCollection FromXmlStream( Stream stream )
		{
			StreamReader reader = new StreamReader( stream );
			PnPClassMapCollection coll = null;
			try
			{
				coll = FromXmlStreamReader( reader );
			}
			catch( Exception )
			{
				reader.Close();
				throw;
			}
			reader.Close();
			return coll;
		}
		public static PnPClassMapCollection FromXmlStreamReader( StreamReader reader )
		{
			XmlSerializer serializer = new XmlSerializer(typeof(PnPClassMapCollection));
			return (PnPClassMapCollection)serializer.Deserialize( reader );
		}

		private ArrayList m_items;
		private Dictionary<string, PnPClassMap> m_itemMap;
	}

	/// <summary>
	/// Reads the collection live by position, starting before the first item. Once MoveNext passes
	/// the end it returns false, and Current then throws. Adding or removing items while
	/// enumerating shifts what it returns.
	/// </summary>
	public class PnPClassMapEnumerator : IEnumerator<PnPClassMap>
	{
		internal PnPClassMapEnumerator(PnPClassMapCollection coll)
		{
			m_collection = coll;
			m_pos = -1;
		}

		public virtual void Dispose()
		{
		}

		public virtual PnPClassMap Current
		{
			get
			{
				if( (m_pos<0) || (m_pos>=m_collection.Count) )
					throw( new System.InvalidOperationException() );
				return( m_collection[m_pos] );
			}
		}
		public virtual bool MoveNext()
		{
			++m_pos;
			if( m_pos>=m_collection.Count )
				return( false );
			return( true );
		}
		public virtual void Reset()
		{
			m_pos = -1;
		}
		object System.Collections.IEnumerator.Current
		{
			get {return(Current);}
		}

		private PnPClassMapCollection m_collection;
		private int m_pos;
	}

	/// <summary>
	/// Maps one class to an external object. UIDPropertyNames lists the class properties that the
	/// import manager uses as key columns, and the property pairs link each class property to an
	/// external column.
	/// </summary>
	[Serializable]
	public class PnPClassMap : PnPCollectionItem
	{
		private string m_externalObjectName;
		private PnPPropertyPairCollection m_propertyPairs;
		private StringCollection m_UIDPropertyNames;
		private bool m_bIsCustom;
		/// <summary>
		/// Defaults to true; both constructors set it to true as well.
		/// </summary>
		private bool m_bEnableSpecDriven = true;

		// for serializing only
		public PnPClassMap() : base()
		{
			m_propertyPairs = new PnPPropertyPairCollection();
			m_UIDPropertyNames = new StringCollection();
			m_propertyPairs.Clear();
			m_UIDPropertyNames.Clear();
			m_bIsCustom = false;
			m_bEnableSpecDriven = true;
		}
		/// <summary>
		/// Stores the given pair and name collections without copying them.
		/// </summary>
		public PnPClassMap( string classPropName, string extertalObjectName, PnPPropertyPairCollection propPairs, 
			StringCollection UIDPropNames ) : base(classPropName)
		{
			// set external object name
			m_externalObjectName = extertalObjectName;
			
			// set property pairs
			m_propertyPairs = propPairs;

			// set property UIDs
			m_UIDPropertyNames = UIDPropNames;

			m_bIsCustom = false;
			m_bEnableSpecDriven = true;
		}

		/// <summary>
		/// Returns the first pair whose class property name matches ignoring case, or null. The
		/// import manager uses it to find the external name of each key column and to map key
		/// values.
		/// </summary>
		public PnPPropertyPair FindPairByClassPropertyName( string classPropertyName )
		{
			PnPPropertyPair retPair = null;

			try
			{
				foreach ( PnPPropertyPair pair in m_propertyPairs )
				{
					if( String.Compare(pair.Name, classPropertyName, true) == 0 )
					{
						retPair = pair;
						break;
					}
				}

				return retPair;
			}
			catch( ArgumentException )
			{
			}

			return retPair;
		}
		/// <summary>
		/// The same search on the external column name; the import manager uses it to find the pair
		/// for a source column.
		/// </summary>
		public PnPPropertyPair FindPairByExternalPropertyName( string externalPropertyName )
		{
			PnPPropertyPair retPair = null;

			try
			{
				foreach ( PnPPropertyPair pair in m_propertyPairs )
				{
					if( String.Compare(pair.ExternalPropertyName, externalPropertyName, true) == 0 )
					{
						retPair = pair;
						break;
					}
				}

				return retPair;
			}
			catch( ArgumentException )
			{
			}

			return retPair;
		}

		public string ExternalObjectName
		{
			get { return m_externalObjectName; }
			set { m_externalObjectName = value; }
		}
		public PnPPropertyPairCollection PropertyPairCollection
		{
			get { return m_propertyPairs; }
			set { m_propertyPairs = value; }
		}
		public StringCollection UIDPropertyNames
		{
			get { return m_UIDPropertyNames; }
			set { m_UIDPropertyNames = value; }
		}
		public bool IsCustom
		{
			get { return m_bIsCustom; }
			set { m_bIsCustom = value; }
		}
		public bool EnableSpecDriven
		{
			get { return m_bEnableSpecDriven; }
			set { m_bEnableSpecDriven = value; }
		}

	}

	[Serializable]
	public class PnPPropertyPairCollection : PnPGenericNamedCollection<PnPPropertyPair>
	{
		public PnPPropertyPairCollection() : base()
		{
		}
	}

	/// <summary>
	/// Links one class property (Name) to one external column. The import manager compares that
	/// column only when Used is true, and it translates the column's values through the value maps.
	/// </summary>
	[Serializable]
	public class PnPPropertyPair : PnPCollectionItem
	{
		private string m_externalPropertyName;
		/// <summary>
		/// False by default, so a pair read without this element is skipped by the import
		/// comparison.
		/// </summary>
		private bool m_bUsed;
		private PnPValueMapCollection m_valueMaps;
		private bool m_bSyncExtProp;
		private bool m_bIsCustom;

		// for serializing only
		public PnPPropertyPair() : base()
		{
			m_externalPropertyName = String.Empty;
			m_bUsed = false;
			m_bSyncExtProp = false;
			m_valueMaps = new PnPValueMapCollection();
			m_valueMaps.Clear();
			m_bIsCustom = false;
		}
		public PnPPropertyPair( string classPropertyName, string externalPropertyName, bool bUsed, bool bSyncExtProp, PnPValueMapCollection propertyMaps ) : base(classPropertyName)
		{
			// set external property name
			m_externalPropertyName = externalPropertyName;

			// set use-attributes
			m_bUsed = bUsed;

			// sync with ext property or not
			m_bSyncExtProp = bSyncExtProp;

			// set property maps
			m_valueMaps = propertyMaps;
			m_bIsCustom = false;
		}

		/// <summary>
		/// Both the internal and the external value must match, ignoring case. Returns null when no
		/// map has both.
		/// </summary>
		public PnPValueMap FindValueMap( string valueName, string extName )
		{
			PnPValueMap retPair = null;

			try
			{
				foreach ( PnPValueMap map in m_valueMaps )
				{
					if( (String.Compare(map.Name, valueName, true) == 0) && 
						(String.Compare(map.ExternalValueName, extName, true) == 0) )
					{
						retPair = map;
						break;
					}
				}
			}
			catch( ArgumentException )
			{
			}
			return retPair;
		}
		/// <summary>
		/// Returns the first map whose internal value matches ignoring case, or null.
		/// </summary>
		public PnPValueMap FindValueMapByName( string name )
		{
			try
			{
				foreach ( PnPValueMap item in m_valueMaps )
				{
					if( String.Compare( item.Name, name, true ) == 0 )
						return item;
				}
			}
			catch( ArgumentException )
			{
			}

			return null;
		}

		/// <summary>
		/// Internal value names are unique within the collection, but external values may repeat,
		/// so all matches are returned. For example, internal "Open" and "Opened" could both map to
		/// external "O", and the caller then chooses one.
		/// </summary>
		public List<PnPValueMap> FindValueMapByExternalName( string extValueName )
		{
			List<PnPValueMap> retPair = new List<PnPValueMap>();
			retPair.Clear();

			try
			{
				foreach ( PnPValueMap map in m_valueMaps )
				{
					if( String.Compare(map.ExternalValueName, extValueName, true) == 0 )
						retPair.Add( map );
				}
			}
			catch( ArgumentException )
			{
			}
			return retPair;
		}

		public string ExternalPropertyName
		{
			get { return m_externalPropertyName; }
			set { m_externalPropertyName = value; }
		}
		public PnPValueMapCollection ValueMaps
		{
			get { return m_valueMaps; }
			set { m_valueMaps = value; }
		}
		public bool Used
		{
			get { return m_bUsed; }
			set { m_bUsed = value; }
		}
		public bool SyncExtProperty
		{
			get { return m_bSyncExtProp; }
			set { m_bSyncExtProp = value; }
		}
		public bool IsCustom
		{
			get { return m_bIsCustom; }
			set { m_bIsCustom = value; }
		}
	}

	/// <summary>
	/// Same list-plus-dictionary design as PnPClassMapCollection, keyed by internal value name. Two
	/// value maps in one pair therefore cannot share a name in any letter case.
	/// </summary>
	[Serializable]
	public class PnPValueMapCollection : ICollection<PnPValueMap>
	{
		public PnPValueMapCollection()
		{
			m_items = new ArrayList();
			m_itemMap = new Dictionary<string, PnPValueMap>(StringComparer.InvariantCultureIgnoreCase);
			m_items.Clear();
			m_itemMap.Clear();
		}

		public virtual int Count
		{
			get { return(m_items.Count); }
		}
		/// <summary>
		/// Throws on a name that already exists in any letter case; a saved file with such a
		/// duplicate fails to load.
		/// </summary>
		public virtual void Add( PnPValueMap item )
		{
			if( m_itemMap.ContainsKey(item.Name) )
				throw( new Exception("Name already exists") );
			m_items.Add(item);
			m_itemMap.Add(item.Name, item);
		}
		public virtual bool IsReadOnly
		{
			get { return(false); }
		}
		public virtual bool Contains( PnPValueMap item )
		{
			return( m_items.Contains(item) );
		}
		public bool Contains( string name )
		{
			return( m_itemMap.ContainsKey(name) );
		}
		public virtual void Clear()
		{
			while( Count>0 )
				Remove( this[0] );
		}
		public virtual bool Remove( PnPValueMap item )
		{
			if( !Contains(item) )
				return(false);
			m_items.Remove(item);
			m_itemMap.Remove(item.Name);
			return(true);
		}
		public virtual bool Remove( string name)
		{
			if( !Contains(name) )
				return(false);
			PnPValueMap item = this[name];
			m_items.Remove(item);
			m_itemMap.Remove(item.Name);
			return(true);
		}

		public virtual IEnumerator<PnPValueMap> GetEnumerator()
		{
			return new PnPValueMapEnumerator(this);
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public virtual PnPValueMap this[int index]
		{
			get { return( (PnPValueMap)m_items[index] ); }
		}
		public virtual PnPValueMap this[string name]
		{			
			get { return( m_itemMap[name] ); }
		}

		public virtual void CopyTo( PnPValueMap[] arr, int startAt )
		{
			if( arr == null )
				throw( new ArgumentNullException() );
			if( startAt<0 )
				throw( new ArgumentOutOfRangeException() );
			if( (arr.Rank!=1) || (startAt>=arr.Length) || (Count+startAt>arr.Length) )
				throw( new ArgumentException() );
			for( int i=0; i<Count; i++ )
				arr[startAt+i] = this[i];
		}

		public void ToXmlFile( string filename )
		{
			StreamWriter writer = new StreamWriter( filename );
			ToXmlStreamWriter( writer );
			writer.Close();
		}
		public void ToXmlStream( Stream stream )
		{
			StreamWriter writer = new StreamWriter( stream );
			ToXmlStreamWriter( writer );
		}
		public void ToXmlStreamWriter( StreamWriter writer )
		{
			XmlSerializer serializer = new XmlSerializer(typeof(PnPValueMapCollection));
			serializer.Serialize( writer, this );
		}

		public static PnPValueMapCollection FromXmlFile( string filename )
		{
			StreamReader reader = new StreamReader( filename );
			PnPValueMapCollection coll = null;
			try
			{
				coll = FromXmlStreamReader( reader );
			}
			catch( Exception )
			{
				reader.Close();
				throw;
			}
			reader.Close();
			return coll;
		}
		public static PnPValueMapCollection FromXmlStream( Stream stream )
		{
			StreamReader reader = new StreamReader( stream );
			PnPValueMapCollection coll = null;
			try
			{
				coll = FromXmlStreamReader( reader );
			}
			catch( Exception )
			{
				reader.Close();
				throw;
			}
			reader.Close();
			return coll;
		}
		public static PnPValueMapCollection FromXmlStreamReader( StreamReader reader )
		{
			XmlSerializer serializer = new XmlSerializer(typeof(PnPValueMapCollection));
			return (PnPValueMapCollection)serializer.Deserialize( reader );
		}

		private ArrayList m_items;
		private Dictionary<string, PnPValueMap> m_itemMap;
	}

	/// <summary>
	/// Walks the value maps live by position, with the same rules as PnPClassMapEnumerator.
	/// </summary>
	public class PnPValueMapEnumerator : IEnumerator<PnPValueMap>
	{
		internal PnPValueMapEnumerator(PnPValueMapCollection coll)
		{
			m_collection = coll;
			m_pos = -1;
		}

		public virtual void Dispose()
		{
		}

		public virtual PnPValueMap Current
		{
			get
			{
				if( (m_pos<0) || (m_pos>=m_collection.Count) )
					throw( new System.InvalidOperationException() );
				return( m_collection[m_pos] );
			}
		}
		public virtual bool MoveNext()
		{
			++m_pos;
			if( m_pos>=m_collection.Count )
				return( false );
			return( true );
		}
		public virtual void Reset()
		{
			m_pos = -1;
		}
		object System.Collections.IEnumerator.Current
		{
			get {return(Current);}
		}

		private PnPValueMapCollection m_collection;
		private int m_pos;
	}

	/// <summary>
	/// Pairs an internal value (Name) with its external value; several maps may share one external
	/// value.
	/// </summary>
	[Serializable]
	public class PnPValueMap : PnPCollectionItem
	{
		private string m_externalValueName;

		// for serializing only
		public PnPValueMap() : base()
		{
			m_externalValueName = String.Empty;
		}
		/// <summary>
		/// The internal value becomes the item Name, which is the key the owning collection uses.
		/// </summary>
		public PnPValueMap( string valueName, string externalValueName ) : base(valueName)
		{
			m_externalValueName = externalValueName;
		}

		public string ExternalValueName
		{
			get { return m_externalValueName; }
			set { m_externalValueName = value; }
		}
	}
}
