using System;
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

namespace ObvoVan
{
	/// <summary>
	/// Maps keys to entities and keeps m_numEntities as the number of distinct keys. Type checks
	/// accept T and its subclasses.
	/// </summary>
	public class LocalDBCollection
	{
		// the data stored in the collection
		internal LocalDBCollection RootDB;
		internal string Name;
		
		// map ids to entities
		protected Dictionary<string, CEntity> m_data;
		protected bool m_shouldWarnOnOverwrite;
		
		// number of entities
		protected int m_numEntities = 0;

		public LocalDBCollection(string name, bool shouldWarnOnOverwrite = false)
		{
			Name = name;
			m_data = new Dictionary<string, CEntity>();
			m_shouldWarnOnOverwrite = shouldWarnOnOverwrite;
		}

		//--------------------------------------------------------------------//
		// PROPERTIES                                                         //
		//--------------------------------------------------------------------//
		internal bool IsEmpty
		{
			get
			{
				return m_numEntities == 0;
			}
		}

		//--------------------------------------------------------------------//
		// PUBLIC INTERFACE                                                   //
		//--------------------------------------------------------------------//
		/// <summary>
		/// Cleans this object up.
		/// </summary>
		public virtual void Destroy()
		{
			Clear();
			RootDB = null;
			m_data = null;
		}

		/// <summary>
		/// Clears all the data in the collection
		/// </summary>
		public virtual void Clear()
		{
			// we need to clear our all of our entities
			if (m_data != null)
			{			
				// destroy all our data
				foreach (var kvp in m_data)
				{
					// Clear destroys every stored entity, not just removes it.
					kvp.Value.Destroy();
				}

				// clear the map
				m_data.Clear();
			}

			// reset this bad boy
			m_numEntities = 0;
		}

		/// <summary>
		/// Add the specified entry with the id given. Doesn't assume location structure.
		/// </summary>
		/// <param name="entity">entity to be added</param>
		public virtual T Add<T>(T entity) where T:CEntity
		{
			// make sure we have a good entity to add
			if (entity == null || entity.Key == null)
			{
				Debug.LogError("[LocalDB] Can't add an entity (" + entity + "), as it's null, or its key is null");
				// Returning null lets LocalDB.Add stop before updating any sub-collection.
				return null;
			}

			// check if we're overwritting by doing a key lookup, and if so, warn
			if (m_shouldWarnOnOverwrite)
			{				
				CEntity prevEntity = null;
				// This only warns; the overwrite still happens below.
				m_data.TryGetValue(entity.Key, out prevEntity);

				// display a warning if we're about to overwrite the current entity of the dictionary
				if (prevEntity != null)
				{
					Debug.LogWarning("[LocalDB] Adding entity " + entity + ", which is overwriting existing entity " + prevEntity);
				}
			}

			// only count the entity if it isn't replacing one with the same key
			if (!m_data.ContainsKey(entity.Key))
			{
				// The count goes up only for a new key, so replacing an entity leaves the count
				// unchanged.
				m_numEntities++;
			}

			// add this entity to the map
			m_data[entity.Key] = entity;

			// return the data we added
			return entity;
		}

		/// <summary>
		/// Gets the CEntity for the key given. Assumes location structure.
		/// </summary>
		/// <returns>The entity.</returns>
		/// <param name="key">Key.</param>
		public T Get<T>(string key)  where T:CEntity
		{			
			// get the object for the key passed
			CEntity entity = null;
			// A null key throws from Dictionary.TryGetValue.
			m_data.TryGetValue(key, out entity);

			// make sure theres an entity there and that it's the right type
			Type type1 = entity != null ? entity.GetType() : null;
			Type type2 = typeof(T);
			// Null is returned both for a missing key and for an entity of an unrelated type.
			if (entity != null && (type1 == type2 || type1.IsSubclassOf(type2)))
			{
				return (T)entity;
			}
			// we couldn't find it
			return null;
		}

		/// <summary>
		/// Removes the CEntity at the location given. Assumes location structure.
		/// </summary>
		public virtual T Remove<T>(string key) where T:CEntity
		{
			// get the CEntity at the location
			CEntity entity = null;
			m_data.TryGetValue(key, out entity);

			// make sure theres an entity there and that it's the right type
			Type type1 = entity != null ? entity.GetType() : null;
			Type type2 = typeof(T);
			// An entity of the wrong type is left in place and null is returned, the same result
			// as a missing key.
			if (entity == null || (type1 != type2 && !type1.IsSubclassOf(type2)))
			{
				return null;
			}

			// ok we found the entity, remove it from the map
			m_data.Remove(key);
			m_numEntities--;

			// make sure the number of entities never goes negative
			if (m_numEntities < 0)
			{
				// Counting only happens for new keys, so the clamp keeps IsEmpty meaningful if the
				// count ever drifts.
				m_numEntities = 0;
			}

			// return the entity we removed
			return (T)entity;
		}

		/// <summary>
		/// Builds a string of the collection but prints out the actual element strings of the
		/// CEntities, rather than just going with their regular repr-ToString.
		/// </summary>
		/// <returns>The debug string.</returns>
		public virtual string ToDebugString()
		{
			string str = "[LocalDBCollection name: " + Name + ", numEntities: " + m_numEntities + "]\n";

			// go ahead and get the strings for each of the main data, as they should be all the entitities
			foreach (KeyValuePair<string, CEntity> idDataPair in m_data)
			{
				str += "\t" + idDataPair.Value + "\n";
			}

			return str;
		}

		//--------------------------------------------------------------------//
		// INTERNAL METHODS                                                   //
		//--------------------------------------------------------------------//
		// our internal find all, which we need to call when we give db.finds from the root db;
		// goes through all the entities in our map and adds the ones that are of type T
		internal List<T> internal_findAll<T>(List<T> outList)  where T:CEntity
		{
			// make sure we have a good outList
			if (outList == null)
			{
				outList = new List<T>();
			}

			// go through the objects and see if they're of proper type; if they are add them
			foreach(KeyValuePair<string, CEntity> idObjPair in m_data)
			{
				// get the type
				Type type1 = idObjPair.Value != null ? idObjPair.Value.GetType() : null;
				Type type2 = typeof(T);

				// assumes all these leaves are CEntities
				if (idObjPair.Value != null && (type1 == type2 || type1.IsSubclassOf(type2)))
				{
					// Output order follows Dictionary enumeration, which is not guaranteed to be
					// insertion order.
					outList.Add((T)idObjPair.Value);
				}
			}

			return outList;
		}

		/// <summary>
		/// Returns a list of CEntities matching the given properties.
		/// If no properties are given, all CEntities are returned.
		/// 
		/// At the moment we are not supporting comparison operators ($gt, $lt, etc).
		/// </summary>
		/// <returns>The find.</returns>
		/// <param name="props">Properties.</param>
		internal List<T> internal_find<T>(Dictionary<string, System.Object> props=null,
											List<T> outList=null)  where T:CEntity
		{
			// get the out list if we need to
			if (outList == null)
			{
				outList = new List<T>();
			}

			// if no properties are given, return all CEntities			
			if (props == null || props.Count == 0)
			{
				// An empty props dictionary behaves like no props.
				return internal_findAll(outList);
			}

			// go through all objects and get the ones that fit
			foreach(KeyValuePair<string, CEntity> idObjPair in m_data)
			{				
				// make sure it's a good CEntity for the request
				CEntity entity = idObjPair.Value;
				if (entity == null) // bad entity
				{
					continue;
				}

				// get the type of the CEntity, and see if it is the right one
				Type type1 = entity.GetType();
				Type type2 = typeof(T);
				if (type1 != type2 && !type1.IsSubclassOf(type2)) // wrong type
				{
					continue;
				}

				// move on if the entity doesn't have all the properties of the
				// given find dict
				bool foundAll = true;
				foreach(KeyValuePair<string, System.Object> prop in props)
				{
					// Keys are matched by reflection against public property names,
					// case-sensitively. Fields are not searched, and a missing property rejects
					// the entity.
					PropertyInfo field = type1.GetProperty(prop.Key);
					if (field == null)
					{
						foundAll = false;
						break;
					}

					System.Object obj = field.GetValue(entity, null);
					// Matching uses the property value's Equals, so boxed types must agree: an int
					// 3 does not equal a long 3. A null expected value matches only a null
					// property.
					if (obj != null && !obj.Equals(prop.Value)  || 
						obj == null && prop.Value != null)
					{
						foundAll = false;
						break;
					}
				}

				if (foundAll)
				{
					outList.Add((T)entity);
				}
			}

			return outList;
		}

		/// <summary>
		/// Searches inside the entity collection, returning the first
		/// entry that has all properties in the props.
		/// </summary>
		/// <returns>The one.</returns>
		/// <param name="props">Properties.</param>
		internal T internal_findOne<T>(Dictionary<string, System.Object> props=null)  where T:CEntity
		{
			// go through all objects and get the ones that fit
			foreach(KeyValuePair<string, CEntity> idObjPair in m_data)
			{				
				// check if its a CEntity
				CEntity entity = idObjPair.Value;
				if (entity == null) // bad entity
				{
					continue;
				}

				// check if its the right type
				Type type1 = entity.GetType();
				Type type2 = typeof(T);
				if (type1 != type2 && !type1.IsSubclassOf(type2)) // wrong type
				{
					continue;
				}

				// check for props
				bool isGood = true;
				// Null props, and also empty props, accept any entity of type T.
				if (props != null)
				{
					// check if the current entity has all the right props
					foreach(KeyValuePair<string, System.Object> prop in props)
					{
						PropertyInfo field = type1.GetProperty(prop.Key);
						
						if (field == null)
						{
							isGood = false;
							break;
						}

						System.Object obj = field.GetValue(entity, null);
						if (obj != null && !obj.Equals(prop.Value) ||
							obj == null && prop.Value != null)
						{
							isGood = false;
							break;
						}
					}
				}
				else
				{
					isGood = true;
				}

				// return the first good entity
				if (isGood)
				{
					// Which match counts as "first" depends on Dictionary enumeration order.
					return (T)entity;
				}
			}
			
			return null;
		}
	}
}
