namespace ObvoVan
{
using UnityEngine;
using ObvoVan;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/**
 * Simple util class to help convert JObject / JArray instances into C# objects
 */
public class CConvertUtil
{
	/**
	 * Constructor
	 */
	public CConvertUtil()
	{
	}




	/**
	 * Convert JObject or JArray instances into their typed C# values
	 */
	public static object Convert(object obj)
	{
		// check type
		if (obj is JArray)
		{
			return ConvertFromJArray((JArray)obj);
		}
		else if (obj is JObject)
		{
			return ConvertFromJObject((JObject)obj);
		}

		// no match
		return obj;
	}

	/**
	 * Convert JObject or JArray instances into their typed C# values
	 */
	public static T Convert<T>(object obj, bool forceType = false)
	{
		// check type
		if (obj is JArray)
		{
			return ConvertFromJArray<T>((JArray)obj, forceType);
		}
		else if (obj is JObject)
		{
			// Unlike the untyped overload, input that is not JSON gives default(T) rather than the
			// input.
			return ConvertFromJObject<T>((JObject)obj, forceType);
		}

		// no match
		return default (T);
	}




	/**
	 * Convert a JObject into a strongly typed C# object, using the class name defined in the 'class' tag of the object
	 * JObject = JSON object
	 */
	public static object ConvertFromJObject(JObject jObj)
	{
		// find type
		Type type = GetTypeFromJObject(jObj);

		// convert, if possible
		var obj = jObj as object;
		if (type != null)
		{
			try
			{
				// ToObject<T> needs its type at compile time, so the parameterless overload is
				// bound to the runtime type.
				MethodInfo generic = typeof(JObject).GetMethod("ToObject", System.Type.EmptyTypes).MakeGenericMethod(new[] { type });
				obj = generic.Invoke(jObj, null);
			}
			catch (System.Exception e)
			{
				// On failure the original JObject is returned unchanged.
				Debug.LogError("[CConvertUtil] Error when trying to convert JObject to found type " + type + ": " + e);
			}
		}

		// all done
		return obj;
	}


	/**
	 * Convert a JObject into a strongly typed C# object, using the defined type passed into the function (or the 'class' tag of the object)
	 * JObject = JSON object
	 */
	public static T ConvertFromJObject<T>(JObject jObj, bool forceType = false)
	{
		// find type - see if we can get it from the defined T type first, and then if that's no good, try and work out the type from the update jObj
		Type type = (forceType) ? typeof(T) : GetTypeFromJObject(jObj, typeof(T));

		// convert, if possible
		T obj = default (T);
		// Without forceType, a missing, unregistered or mismatched 'class' tag leaves type null
		// and default(T) is returned.
		if (type != null)
		{
			try
			{
				obj = jObj.ToObject<T>();
			}
			catch (System.Exception e)
			{
				Debug.LogError("[CConvertUtil] Error when trying to convert JObject to set type " + typeof(T).GetSimpleClassname() + ": " + e);
			}
		}

		// all done
		return obj;
	}



	/**
	 * Convert a JSON string into typed C# object
	 * This is a general util function - it's not aware of any special Catapult message encoding, and might not work in all instances
	 */
	public static object ConvertFromJObject(JsonReader reader, JsonSerializer serializer)
	{
		// Signature matches a JsonConverter read path; the reader is consumed by this load.
		JObject jObj = JObject.Load(reader);

		// convert object data - need to work backwards and create object before deserializing object data
		Type type = GetTypeFromJObject(jObj);
		if (type != null)
		{
			// The resolved type needs a parameterless constructor for this call.
			var obj = Activator.CreateInstance(type);
			// Populating with the same serializer keeps its converters working for nested values.
			serializer.Populate(jObj.CreateReader(), obj);

			// all done
			return obj;
		}

		// no conversion possible
		return jObj;
	}




	/**
	 * Convert a JArray into a strongly typed C# array, using the 'class' tag contained in the children objects
	 * JArray = JSON array
	 */
	public static object ConvertFromJArray(JArray jArr)
	{
		// first, see if we can work out type of objects in JArray
		Type type = GetTypeFromJArray(jArr);

		var obj = jArr as object;
		if (type != null)
		{
			try
			{
				// use reflection to convert JArray to strongly typed object
				Type listType = ClassUtil.GetListType(type);
				// The list type is only known at runtime, so ToObject is bound through reflection.
				MethodInfo generic = typeof(JArray).GetMethod("ToObject", System.Type.EmptyTypes).MakeGenericMethod(listType);
				obj = generic.Invoke(jArr, null);
			}
			catch (System.Exception e)
			{
				Debug.LogError("[CConvertUtil] Error when trying to convert JArray to found type " + type + ": " + e);
			}
		}

		// all done
		return obj;
	}


	/**
	 * Convert a JArray into a strongly typed C# array, using the defined type passed into the function
	 * JArray = JSON array
	 */
	public static T ConvertFromJArray<T>(JArray jArr, bool forceType = false)
	{
		// check type (as casting to a non-list type will fail)
		Type type = typeof(T);
		// T must be generic, e.g. List<CUser>; its first generic argument is checked against the
		// element type.
		if (!type.IsGenericType)
		{
			Debug.LogError("[CConvertUtil] Can't convert from array using set type " + type.GetSimpleClassname() + ", as it needs to be a generic type - try List<" + type.GetSimpleClassname() + "> instead");
			return default (T);
		}

		// check that items in arrz are supposed to be in typed list: e.g. check if JArr actually contains objects with correct 'class' value, as otherwise casting will fail
		if (!forceType)
		{
			Type arrayType = GetTypeFromJArray(jArr);
			// An empty array gives a null arrayType, so the Count check lets empty arrays through.
			if (type.GetGenericArguments()[0] != arrayType && jArr.Count > 0)
			{
				Debug.LogError("[CConvertUtil] Can't convert from JArray using set type " + type.GetSimpleClassname() + ", as our objects have a type of " + arrayType.GetSimpleClassname());
				return default (T);
			}
		}

		// convert, if possible
		T obj = default (T);
		try
		{
			obj = jArr.ToObject<T>();
		}
		catch (System.Exception e)
		{
			Debug.LogError("[CConvertUtil] Error when trying to convert JArray to set type " + type.GetSimpleClassname() + ": " + e);
		}

		// all done
		return obj;
	}



	/**
	 * Convert a JSON array string into typed C# object
	 * This is a general util function - it's not aware of any special Catapult message encoding, and might not work in all instances
	 */
	public static object ConvertFromJArray(JsonReader reader)
	{
		// check if it's a Java array first: java arrays are converted by Catapult into an array with two items: [0] = java.util.ArrayList, and [1] = array content
		// if we don't remove this, we may end up with a big header error as the strings get converted to types that can't be found .. )
		JArray jArr = JArray.Load(reader);
		// The Java list form is exactly two items: the class name string, then the contents array.
		if (jArr.Count == 2)
		{
			// try and get first item as a string
			try
			{
				// A first item that is not a string value throws and is ignored, leaving the array
				// as loaded.
				string firstItem = ((JValue)jArr[0]).Value<string>();
				if (firstItem == "java.util.ArrayList")
				{
					// valid Java array: use contents instead
					jArr = (JArray)jArr[1];
				}
			}
			catch
			{
			}
		}

		return ConvertFromJArray(jArr);
	}




	/**
	 * Get the type of items stored in a JArray instance
	 */
	public static Type GetTypeFromJArray(JArray jArr, Type compareType=null)
	{
		// check if there is anything to convert
		if (jArr.Count == 0)
		{
			// Only the first item is inspected, so the whole array is assumed to share its type.
			return null;
		}

		// try to get first object
		var firstToken = jArr[0];
		if (firstToken.Type != JTokenType.Object)
		{
			return null;
		}

		// ask a JSON object instance to convert the JToken into an actual type - this will handle case where instance is wrapped inside extra tag (e.g. the 'item' tag)
		JObject jObj = firstToken.Value<JObject>();

		// all done
		return GetTypeFromJObject(jObj, compareType);
	}


	/**
	 * Get the type of the C# class represented by the JObject
	 */
	public static Type GetTypeFromJObject(JObject jObj, Type compareType=null)
	{
		// see if we can find type
		string className = (string)jObj["class"];
		// A missing key gives a null token, which converts to a null string.
		if (className == null)
		{
			Debug.LogWarning("[CConvertUtil] Can't convert the JObject " + jObj + ", as there's no 'class' property");
			return null;
		}

		// try to get type
		Type type = ClassUtil.GetType(className);
		if (type == null)
		{
			Debug.LogWarning("[CConvertUtil] Can't convert the JObject '" + className + "' as the C# class wasn't registered using ClassUtils.RegisterClass()");
			return null;
		}

		// check that type matches compareType
		if (compareType != null && type != compareType)
		{
			Debug.LogWarning("[CConvertUtil] The type passed (" + compareType.GetSimpleClassname() + ") isn't the type registered using ClassUtils.RegisterClass(): " + type.GetSimpleClassname());
			return null;
		}

		// all done
		return type;
	}
}

}
