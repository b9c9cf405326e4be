using UnityEngine;
using System.Collections.Generic;

namespace ObvoVan
{
	/// <summary>
	/// The root map holds every entity by key. Sub-collections are named by a dotted prefix ending
	/// in '.', are created on first lookup, and hold the same references as the root entries whose
	/// key starts with that prefix.
	/// </summary>
	public class LocalDB : LocalDBCollection
	{
		//--------------------------------------------------------------------//
		// CORE VARIABLES                                                     //
		//--------------------------------------------------------------------//
		// data collections are the maps that associate the db location to the entities in the db;
		// when you add values to the LocalDB, it will go through all the collections in our collection
		// map to see if the added entity should be added to that collection (based off the startsWith)
		private List<LocalDBCollection> m_collections;

		//--------------------------------------------------------------------//
		// CONSTRUCTOR/DESTRUCTOR                                             //
		//--------------------------------------------------------------------//
		/// <summary>
		/// Constructor
		/// </summary>
		public LocalDB(bool shouldWarnOnOverwrite = false)
			: base("Main", shouldWarnOnOverwrite)
		{
			m_collections = new List<LocalDBCollection>();
		}		

		//--------------------------------------------------------------------//
		// PUBLIC INTERFACE                                                   //
		//--------------------------------------------------------------------//
		/// <summary>
		/// We need to clear the entity collections as well
		/// </summary>
		public override void Destroy()
		{
			Clear();
			// After this, m_collections is null, so Clear, Add, Remove and lookups would throw.
			m_collections = null;
		}

		/// <summary>
		/// Clear this whole collection, calling clear on all the CEntityCollections as well
		/// </summary>
		public override void Clear()
		{
			// clear all data
			base.Clear();

			// NOTE:
			// we don't need to clear the data objects, as they have the same
			// references as our main collection, since they map to the same things
			
			// clear our collections
			foreach (LocalDBCollection collection in m_collections)
			{
				collection.Clear();
			}

			// The list is emptied, so later lookups rebuild collections from the root map.
			m_collections.Clear();
		}

		/// <summary>
		/// We override add to go through each collection in our data maps, and try
		/// and put the entity in that collection if it should be in it
		/// </summary>
		/// <returns>The entity if it was added, or null if it wasn't cause of duplication</returns>
		/// <param name="entity">Entity.</param>
		public override T Add<T>(T entity)
		{
			// This ordering of things is important, as the the LocalDBCollection.Add can modify the entity,
			// so if we want to add to the collections maps, we need to do it after that, so that we have
			// the same reference - that's why we store the return of 'RootDB.Add(entity);' rather than use
			// 'entity' as the reference (1/12/14)

			// first thing, add the entity to the main collection map first
			entity = base.Add(entity);
			// Null comes back for a null entity or a null key, and in that case no sub-collection
			// is touched.
			if (entity == null)
			{
				return null;
			}

			// go through each data collection to figure out if this sucker should be added to it based off the locaiton
			// -- NOTE: at some point we could add support for subtrees, then we'd need to Add() with the key we'd have
			// for it in the subtree (28/12/13)
			foreach (LocalDBCollection collection in m_collections)
			{
				// IndexOf(...) == 0 means the key begins with the collection name. For example,
				// "items.sword" joins "items." but not "item."; the trailing '.' keeps "itemsbag"
				// out of "items.".
				if (entity.Key.IndexOf(collection.Name) == 0)
				{
					// The same reference is stored in the root and in every matching collection.
					collection.Add(entity);
				}
			}

			// return the entity we added
			return entity;
		}

		/// <summary>
		/// Adds all the CEntities to this LocalDB; we have a unique method to
		/// properly call the overriden virtual Add method
		/// </summary>
		public void AddAll<T>(List<T> entities) where T:CEntity
		{
			// A null or empty list logs a warning and adds nothing.
			if (entities == null || entities.Count == 0)
			{
				Debug.LogWarning("[LocalDB] Can't add all the elements of type " + typeof(T) 
								+ " from a list, as there are none to add");
				return;
			}

			foreach (var entity in entities)
			{
				if (entity == null)
				{
					Debug.LogError("[LocalDB] When adding all the entities of an array (" + entities + "), we found a "
								 + "null object");
					continue;
				}

				// Going through this class's Add keeps matching sub-collections in step with the
				// root.
				Add(entity);
			}
		}

		/// <summary>
		/// Gets all of the CEntities at the location given
		/// </summary>
		/// <returns>The map.</returns>
		/// <param name="location">Location.</param>
		public List<T> GetByLocation<T>(string location, List<T> outList = null) where T:CEntity
		{
			// go ahead at make the out list if need be
			if (outList == null)
			{
				outList = new List<T>();
			}

			// raise warning and get out early if the path is bad
			if (location == null || location == string.Empty)
			{
				Debug.LogWarning("[LocalDB] The location (" + location + ") passed wasn't good; can't find any entities by "
								+ "this location");
				// A bad location returns outList untouched, which may be a caller-supplied list.
				return outList;
			}
			
			// get the collection corresponding to the location
			LocalDBCollection collection = _getCollection(location);

			// return the CEntities in that collection
			return collection.internal_findAll(outList);
		}

		/// <summary>
		/// We override remove to make sure to remove it from any collection is's referenced to
		/// </summary>
		public override T Remove<T>(string key)
		{
			// go through each data collection to remove the entity from it if need be,
			// if we get rid of all the entities of the collection in doing so, then remove
			// the collection as well
			for(int i=m_collections.Count-1; i>=0; i--)
			{
				// The loop runs backwards so RemoveAt(i) doesn't skip the next collection.
				LocalDBCollection collection = m_collections[i];
				collection.Remove<T>(key);

				// get rid of the collection if it's empty of entities now
				if (collection.IsEmpty)
				{
					// Emptied collections are dropped and are rebuilt on the next lookup. This
					// includes any collection that was already empty, such as one created by
					// querying a location with no entities.
					m_collections.RemoveAt(i);
				}
			}

			// remove the data from this collection
			return base.Remove<T>(key);
		}

		/// <summary>
		/// Finds CEntities in the specified location with the specified properties
		/// </summary>
		/// <returns>The find.</returns>
		/// <param name="location">Location.</param>
		/// <param name="props">Properties.</param>
		public List<T> Find<T>(string location, Dictionary<string, System.Object> props=null,
										List<T> outList=null) where T:CEntity
		{
			// go ahead at make the out list if need be
			if (outList == null)
			{
				outList = new List<T>();
			}

			// raise warning and get out early if the path is bad						
			if (location == null || location == string.Empty)
			{
				Debug.LogWarning("[LocalDB] The location (" + location + ") passed wasn't good. "
								+ "Can't find any CEntities");
				return outList;
			}
			
			// get the collection corresponding to the location
			LocalDBCollection collection = _getCollection(location);

			// if no properties were passed, then just return the complete collection list
			if (props != null)
			{
				// An empty but non-null props dictionary also returns everything of type T.
				return collection.internal_find(props, outList);
			}
			else
			{
				return collection.internal_findAll(outList);
			}
		}

		/// <summary>
		/// Finds one CEntity inthe specified location with the specified properties
		/// </summary>
		/// <returns>The one.</returns>
		/// <param name="location">Location.</param>
		public T FindOne<T>(string location, Dictionary<string, System.Object> props=null) where T:CEntity
		{
			// make sure the key is good						
			if (location == null || location == string.Empty)
			{
				Debug.LogWarning("[LocalDB] The location (" + location + ") passed wasn't good. "
								+ "Can't findOne");
				return null;
			}

			// get the collection corresponding to the location
			LocalDBCollection collection = _getCollection(location);

			// Null props returns the first entity of type T in that collection.
			return collection.internal_findOne<T>(props);
		}
		
		// stringify this bad boy
		public override string ToString()
		{
			return "[LocalDB numEntities: " + m_numEntities + "]";
		}

		// Helper function to produce a string full of all the CEntities
		public override string ToDebugString()
		{
			string str = "[LocalDB numEntities: " + m_numEntities + "]\n";

			// go ahead and get the strings for each of the main data, as they should be all the entitities
			foreach (KeyValuePair<string, CEntity> idDataPair in m_data)
			{
				str += "\t" + idDataPair.Value + "\n";
			}

			// add the debug strings for each of the subcollections as well
			foreach (LocalDBCollection collection in m_collections)
			{
				// Each sub-collection lists its entities again, so an entity appears once at the
				// root and once per matching collection.
				str += "\n" + collection.ToDebugString();
			}

			return str;
		}
		
		//--------------------------------------------------------------------//
		// INTERNAL FUNCTIONS                                                 //
		//--------------------------------------------------------------------//
		// Gets the CEntity map for the location given, creating it in the process.
		// We always must be able to return a collection, so we'll create a collection
		// for a bad location as well, but we won't add it to our collections array
		private LocalDBCollection _getCollection(string location)
		{	
			// make sure the location path ends in a '.' character so our string comparison
			// algorithm works correctly (1/12/14)
			if (location[location.Length-1] != '.')
			{
				// For example, "items" becomes "items.". location must be non-empty, because the
				// last-character index would be -1; every caller checks this first.
				location += ".";
			}

			// search for the proper collection
			foreach (LocalDBCollection collection in m_collections)
			{
				if (collection.Name == location)
				{
					return collection;
				}
			}

			// make the collection since we couldn't find it
			LocalDBCollection newCollection = new LocalDBCollection(location, m_shouldWarnOnOverwrite);
			newCollection.RootDB = this;
			// Every new collection is registered, so a location queried once stays listed until
			// Remove empties it or Clear runs.
			m_collections.Add(newCollection);

			// make sure the new collection has all the entities in it that it should based off if
			// they start with the location path argument
			foreach (KeyValuePair<string, CEntity> idEntityPair in m_data)
			{
				if (idEntityPair.Key.IndexOf(location) == 0)
				{
					// Backfilling from the root lets a collection created late match entities
					// added before it existed.
					newCollection.Add(idEntityPair.Value);
				}
			}

			// return the map we made
			return newCollection;
		}
	}
}
