/*
 * Compares imported source rows with target records and returns the cells whose values changed.
 * FindDifferances prepares both sides with the map and picks the key columns: the class map's UID
 * properties and their external names, or the search or primary key when there is no class map. It
 * indexes every target row by its key values. It then walks the source rows, finds the target row
 * with the same key, translates column names and values through the class map, and records each
 * cell that differs. A system exception during the comparison ends it quietly, and the differences
 * found so far are returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.Common
{
	public class PnPImportManager : PnPDataChangeManager
	{
		private PnPImportTarget m_target;
		private PnPImportSource m_source;
		private string m_primaryKey;
		private string m_searchKey;
		/// <summary>
		/// Target property names that are never compared. They are matched with case-sensitive
		/// List.Contains against the mapped target name.
		/// </summary>
		public List<string> IgnoringColumns = new List<string>();

		/// <summary>
		/// The primary key is the fallback key column when the source lacks the search key. It is
		/// never compared itself, and it is passed to MakeDiffKey to identify the changed record.
		/// </summary>
		public PnPImportManager( string primaryKey, string searchKey, PnPImportTarget target, PnPImportSource source, PnPMap map ) : base( map )
		{
			m_target = target;
			m_source = source;
			m_primaryKey = primaryKey;
			m_searchKey = searchKey;
		}

		public PnPDifferances FindDifferances()
		{
			// The class map is looked up with the source sheet name as the class name. Any
			// exception leaves it null, and then source and target columns are matched by
			// identical names.
			PnPClassMap cMap = null;
			try
			{
				if( Map != null )
					cMap = this.Map.FindClassPropertyMapByClassName( m_source.SheetName );
			}
			catch
			{
			}

			m_target.Prepare( Map );
			m_source.Prepare( Map );
			PnPDifferances ret = new PnPDifferances();
			StringCollectionEqualityComparer com = new StringCollectionEqualityComparer();
			StringCollection srcNames = m_source.getPropertyNames();
			if( srcNames == null || srcNames.Count == 0 )
				return ret;

			// Without a class map both key lists end up as the same collection, so source and
			// target must use the same key column name.
			StringCollection tgtPrimary = new StringCollection(), extPrimary = new StringCollection();		
			if( cMap != null )
			{
				tgtPrimary = cMap.UIDPropertyNames;
				foreach( string s in tgtPrimary )
				{
					PnPPropertyPair pair = cMap.FindPairByClassPropertyName( s );
					extPrimary.Add( pair.ExternalPropertyName );
				}
			}
			else
			{
				if( srcNames.Contains(m_searchKey) )
					tgtPrimary.Add( m_searchKey );
				else
					tgtPrimary.Add( m_primaryKey );
				extPrimary = tgtPrimary;
			}

			// Every key column must exist on both sides; otherwise the empty result is returned
			// and no row is compared.
			foreach( string ss in extPrimary )
			{
				if( !srcNames.Contains( ss ) )
					return ret;
			}

			StringCollection tgtNames = m_target.getPropertyNames();
			foreach( string ss in tgtPrimary )
			{
				if( !tgtNames.Contains( ss ) )
					return ret;
			}

			try
			{
				// extToTgtMap goes from external column name to target property name, and
				// tgtToBoundMap goes from target property name to the bound name used to read
				// target rows. Hashtable.Add throws ArgumentException on a repeated name, and
				// the catch at the end turns that into a return of what was collected.
				Hashtable tgtToBoundMap = new Hashtable();
				Hashtable extToTgtMap = new Hashtable();
				string prop;
				foreach( string ss in tgtNames )
				{
					if( cMap == null )
					{
						tgtToBoundMap.Add(ss, ss);
						extToTgtMap.Add(ss, ss);
					}
					else
					{
						PnPPropertyPairCollection pairColl = cMap.PropertyPairCollection;
						if( pairColl.Count == 0 || !pairColl.Contains( ss ) )
							continue;
						PnPPropertyPair pair = pairColl[ss];
						if( pair == null )
							continue;
						// Target rows are read through the bound name the target reports, not
						// through the class property name itself.
						prop = m_target.GetBoundPropertyName( ss );
						tgtToBoundMap.Add( ss, prop );
						extToTgtMap.Add( pair.ExternalPropertyName, ss );
					}
				}

				// Keys are compared as whole collections through StringCollectionEqualityComparer.
				// The stored int is the row's zero-based position in Next() order, which is later
				// used to read that same row by index. When keys repeat, only the first row is
				// kept.
				Dictionary<StringCollection, int> tgtRowMap = new Dictionary<StringCollection,int>( com );
				StringCollection pks = new StringCollection();
				int index = 0;
				int tgtRowIndex;
				while( m_target.Next() )
				{
					foreach( string ss in tgtPrimary )
					{
						string v = m_target[(string)tgtToBoundMap[ss]];
						if( cMap != null )
						{
							// Each target key value is turned into its external value when a value
							// map exists, so it can equal the raw source key. For example, a
							// stored value mapped to external "Y" is keyed as "Y".
							PnPValueMap vMap = cMap.FindPairByClassPropertyName( ss ).FindValueMapByName( v );
							if( vMap != null )
								v = vMap.ExternalValueName;
						}
						pks.Add( v );
					}
					if( !tgtRowMap.ContainsKey(pks) )
						tgtRowMap.Add( pks, index );
					
					pks = new StringCollection();
					++index;
				}
				while( m_source.Next() )
				{
					pks = new StringCollection();
					foreach( string ss in extPrimary )
					{
						string v = m_source[ss];
						// An empty key value stops the loop, so the count check below skips any
						// source row with a blank key cell.
						if( String.IsNullOrEmpty( v ) )
							break;
						pks.Add( v );
					}
					if( pks.Count == extPrimary.Count )
					{
						tgtRowIndex = 0;
						if( tgtRowMap.TryGetValue( pks, out tgtRowIndex ) )
						{
							foreach( string ss in m_source.getPropertyNames() )
							{
								if( !String.IsNullOrEmpty(ss) && !extPrimary.Contains(ss) )
								{
									if( extToTgtMap.ContainsKey( ss ) )
									{
										string tgtName = (string)extToTgtMap[ss];
										// The primary key comparison ignores case, while
										// IgnoringColumns does not.
										if( String.Compare( tgtName, m_primaryKey, true ) == 0 || IgnoringColumns.Contains( tgtName ) )
											continue;
										string v = m_source[ss];
										object tgtValue = null;
										if( v != null )
										{
											// Reads the matched target row by the index stored for
											// its key.
											tgtValue = m_target[(string)tgtToBoundMap[tgtName],tgtRowIndex];
											if( cMap != null )
											{
												PnPPropertyPair pair = cMap.FindPairByExternalPropertyName( ss );
												if( pair == null || !pair.Used )
													continue;
												// One matching value map gives its internal name.
												// With several matches, the current target value
												// wins if it equals one of their names (a
												// case-sensitive compare). With no match, the raw
												// source value is compared as is.
												List<PnPValueMap> valueMaps = pair.FindValueMapByExternalName( v );
												if( valueMaps.Count == 1 )
													v = valueMaps[0].Name;
												else
												{
													foreach( PnPValueMap mapItem in valueMaps )
														if( tgtValue != null && String.Compare( mapItem.Name, tgtValue.ToString() ) == 0 )
														{
															v = tgtValue.ToString();
															break;
														}
												}
											}
											// A change is a string mismatch, a value where the
											// target is null, or a cleared value where the target
											// is not blank. For example, target 10 and source "10"
											// are equal, but target null and source "" count as a
											// change.
											if( ( ( v != null && tgtValue != null && tgtValue.ToString() != v.ToString() ) || ( v != null && tgtValue == null ) || ( v == null && tgtValue != null && tgtValue.ToString().Trim().Length > 0 ) ) )
											{
												MapCellKey mk = m_target.MakeDiffKey( m_primaryKey, tgtName, tgtRowIndex );
												// Only keys with a positive id are recorded. A later
												// source row that hits the same cell replaces the
												// earlier entry.
												if( mk.id > 0 )
												{
													MapCellValue mv;
													mv.cellOldValue = tgtValue == null ? String.Empty : tgtValue.ToString();
													if( v == null )
														mv.cellNewValue = String.Empty;
													else
														mv.cellNewValue = v;
													mv.excelFileName = m_source.FileName;
													if( !ret.Contains( mk ) )
														ret.Add( mk, mv );
													else
														ret[mk] = mv;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch( System.SystemException )
			{
			}

			return ret;
		}
	}
}
