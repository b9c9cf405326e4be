using Newtonsoft.Json;
using ObvoVan;
using UnityEngine;

/// <summary>
/// Vector stored as ints in thousandths (see ToServerInt), giving 3 decimal places over the wire.
/// </summary>
public class Vec3Int: CDTOBase
{
	public int X;
	public int Y;
	public int Z;

	/** A special zero object - if we've set this to zero, don't send it to the server */
	static public Vec3Int zero = new Vec3Int();
	[JsonIgnore] public bool IsZero
	{
		get { return (X == 0) && (Y == 0) && (Z == 0); }
	}
	
	[JsonConstructor]
	public Vec3Int()
	{
		ServerClassName = "com.obvovan.microgolfmulti.server.model.math.Vec3Int";
	}
	
	public Vec3Int(int x, int y = 0, int z = 0)
	{
		ServerClassName = "com.obvovan.microgolfmulti.server.model.math.Vec3Int";
		SetTo(x, y, z);
	}

	/** Copy data from a Vector3 */
	public Vec3Int(Vector3 from)
	{
		ServerClassName = "com.obvovan.microgolfmulti.server.model.math.Vec3Int";
		SetTo(from.x, from.y, from.z);
	}

	/** Copy from specified vector */
	public void From(Vector3 v)
	{
		SetTo(v.x, v.y, v.z);
	}

	/** Copy from specified vector */
	public void From(Vec3Int v)
	{
		SetTo(v.X, v.Y, v.Z);
	}

	/** Set using ints */
	public void SetTo(int x = 0, int y = 0, int z = 0)
	{
		X = x;
		Y = y;
		Z = z;
	}

	/** Set using floats */
	public void SetTo(float x = 0.0f, float y = 0.0f, float z = 0.0f)
	{
		// Example: 1.5f is stored as 1500.
		X = x.ToServerInt();
		Y = y.ToServerInt();
		Z = z.ToServerInt();
	}

	/** Auto-casts this class into a regular vector3 to save time (e.g. Vec3Int -> Vector3) */
	static public implicit operator Vector3(Vec3Int value)
	{
		// A null value converts to Vector3.zero; others are scaled back, so 1500 becomes 1.5.
		return (value != null) ? new Vector3(value.X.ToClientFloat(), value.Y.ToClientFloat(), value.Z.ToClientFloat()) : Vector3.zero;
	}

	/** Auto-casts a regular vector3 into this class to save time (e.g. Vector3 -> Vec3Int) */
	static public implicit operator Vec3Int(Vector3 value)
	{
		return new Vec3Int(value);
	}
}
