using Newtonsoft.Json;
using ObvoVan;
using UnityEngine;

/// <summary>
/// Float vector with no scaling, unlike Vec3Int.
/// </summary>
public class Vec3: CDTOBase
{
	public float X;
	public float Y;
	public float Z;
	
	[JsonConstructor]
	public Vec3()
	{
		ServerClassName = "com.obvovan.microgolfmulti.server.model.math.Vec3";
	}
	
	/// <summary>
	/// These constructors don't set ServerClassName, unlike the JSON constructor.
	/// </summary>
	public Vec3(float x, float y = 0.0f, float z = 0.0f)
	{
		X = x;
		Y = y;
		Z = z;
	}

	/** Copy data from a specified vector */
	public Vec3(Vector3 from)
	{
		From(from);
	}

	/** Copy from specified vector */
	public void From(Vector3 v)
	{
		X = v.x;
		Y = v.y;
		Z = v.z;
	}

	/** Set to the passed-in values [fp reals] */
	public void SetTo(float x = 0.0f, float y = 0.0f, float z = 0.0f)
	{
		X = x;
		Y = y;
		Z = z;
	}

	/** Auto-casts this class into a regular vector3 to save time (e.g. Vec3 -> Vector3) */
	static public implicit operator Vector3(Vec3 value)
	{
		// A null Vec3 converts to Vector3.zero instead of throwing.
		return (value != null) ? new Vector3(value.X, value.Y, value.Z) : Vector3.zero;
	}

	/** Auto-casts a regular vector3 into this class to save time (e.g. Vector3 -> Vec3) */
	static public implicit operator Vec3(Vector3 value)
	{
		return new Vec3(value);
	}
}
