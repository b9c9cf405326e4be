using System;
using UnityEngine;

using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace ObvoVan 
{
	public class LocalStorage
	{
		//--------------------------------------------------------------------//
		// CORE VARIABLES                                                     //
		//--------------------------------------------------------------------//
		private string m_persistentDataPath = string.Empty;

		//--------------------------------------------------------------------//
		// CONSTRUCTOR/DESTRUCTOR                                             //
		//--------------------------------------------------------------------//
		/// <summary>
		/// Creates an instance of the LocalStorage class
		/// </summary>		
		public LocalStorage(string persistentDataPath = null)
		{
			PersistentDataPath = persistentDataPath;		
		}

		//--------------------------------------------------------------------//
		// PROPERTIES                                                         //
		//--------------------------------------------------------------------//
		/// <summary>
		/// Gets or sets the persistent data path. You should set this to null, and it'll default to Unity's persistent data path
		/// </summary>
		public string PersistentDataPath
		{
			get 
			{
				return m_persistentDataPath;
			}
			set
			{
				// if we set it to a bad value, default to unity's
				m_persistentDataPath = value == null || value.Length == 0 ? 
									   Application.persistentDataPath : 
									   value;

				// add a directory slash if it doesn't exist
				int length = m_persistentDataPath.Length;
				if (length > 0 && m_persistentDataPath[length - 1] != Path.DirectorySeparatorChar) 
				{
					m_persistentDataPath += Path.DirectorySeparatorChar;
				}
			}
		}
		
		//--------------------------------------------------------------------//
		// PUBLIC INTERFACE                                                   //
		//--------------------------------------------------------------------//
		public bool DoesFileExist(string filename)
		{
			return File.Exists(m_persistentDataPath + filename);
		}

		/// <summary>
		/// Attempts to save the given object to a file, using the object's ToString() method to create the name
		/// if none is given. Returns whetehr or not it was successfully written to disk
		/// </summary>		
		public bool SaveObject<T>(T obj, string fileName)
		{
			if (obj == null) 
			{
				Debug.LogWarning("[LocalStorage] Can't save object as null was passed");
				return false;
			}

			if (fileName == null) 
			{
				fileName = obj + ".dat";
			}

			FileStream file = null;
			try 
			{
				//  Save the file in binary file so that it less vulnerable to malicious searching
				//  See http://docs.unity3d.com/Documentation/ScriptReference/PlayerPrefs.html
				BinaryFormatter bf = new BinaryFormatter();
				file = File.Open(m_persistentDataPath + fileName, FileMode.OpenOrCreate);
				bf.Serialize(file, obj);
			}
			catch (Exception e)
			{
				Debug.LogError("[LocalStorage] There was a problem saving the file " + fileName + ": " + e);
				return false;
			}
			finally
			{
				if (file != null) 
				{
					file.Close();
				}
			}
			
			Debug.Log("[LocalStorage] Data saved to " + m_persistentDataPath + fileName);
			return true;
		}

		/// <summary>
		/// Loads an object of the given type using the file location and name given
		/// </summary>
		public T LoadObject<T>(string filename)
		{
			//  Ensure the file name is not null
			if (filename == null) 
			{
				Debug.LogWarning("[LocalStorage] Can't load object as null was passed for the filename");
				return default(T);
			}

			//  Check that file exists
			if (!File.Exists(m_persistentDataPath + filename)) 
			{
				Debug.LogWarning("[LocalStorage] Can't load object as the file '" + filename + "' doesn't exist");
				return default(T);
			}

			//  Load the object
			T obj = default(T);
			FileStream file = null;
			try
			{
				//  Load the game state
				BinaryFormatter bf = new BinaryFormatter();
				bf.Binder = new SavedTypesBinder(typeof(T));
				file = File.Open(m_persistentDataPath + filename, FileMode.Open);
				obj = (T)bf.Deserialize(file);
			}
			catch (Exception e)
			{
				Debug.LogError("[LocalStorage] There was a problem loading the file '" + filename + "': " + e);
				return default(T);
			}
			finally
			{
				if (file != null) 
				{
					file.Close();
				}
			}

			if (obj == null) 
			{
				Debug.LogError("[LocalStorage] Couldn't deserialize file: '" + filename + "'; are you sure the type is right?");
				return default(T);
			}

			return obj;
		}

		/// <summary>
		/// Lets the formatter build only the loaded type and the types its fields hold, so a changed file can't
		/// make it create any other type
		/// </summary>
		private class SavedTypesBinder : SerializationBinder
		{
			private HashSet<Type> m_types = new HashSet<Type>();

			public SavedTypesBinder(Type type)
			{
				_add(type);
			}

			private void _add(Type type)
			{
				if (type == null || !m_types.Add(type))
				{
					return;
				}

				_add(type.BaseType);
				_add(type.GetElementType());
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					_add(field.FieldType);
				}
			}

			public override Type BindToType(string assemblyName, string typeName)
			{
				Type type = Type.GetType(typeName + ", " + assemblyName);
				if (type == null || !m_types.Contains(type))
				{
					throw new SerializationException("The type '" + typeName + "' isn't one the loaded object holds");
				}
				return type;
			}
		}
	}
}
