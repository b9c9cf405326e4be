/*
 * Defines structs that hold vector components as public float fields. They are marked Serializable
 * so that serializers which need that attribute can store them. Implicit conversions in both
 * directions copy the components, so either type can stand where the other is expected.
 */
using System;

using UnityEngine;

/// <summary>
/// Serialisable version of a Vector3.
/// </summary>
[Serializable]
public struct Vector3Serialisable
{
	public float x;
	public float y;
	public float z;

	public Vector3Serialisable( Vector3 v )
	{
		x = v.x;
		y = v.y;
		z = v.z;
	}

	/// <summary>
	/// Because the conversion is implicit, a Vector3 can be assigned here without a cast.
	/// </summary>
	public static implicit operator Vector3Serialisable( Vector3 value )
	{
		return new Vector3Serialisable( value );
	}

	public static implicit operator Vector3( Vector3Serialisable value )
	{
		return new Vector3( value.x, value.y, value.z );
	}
}

/// <summary>
/// Serialisable version of a Vector2.
/// </summary>
[Serializable]
public struct Vector2Serialisable
{
	public float x;
	public float y;

	public Vector2Serialisable( Vector2 v )
	{
		x = v.x;
		y = v.y;
	}

	public static implicit operator Vector2Serialisable( Vector2 value )
	{
		return new Vector2Serialisable( value );
	}

	public static implicit operator Vector2( Vector2Serialisable value )
	{
		return new Vector2( value.x, value.y );
	}
}
