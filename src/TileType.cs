/// <summary>
/// Ground tile kinds; EMPTY is 0 and ACCEL_DIAG is the last, at 10.
/// </summary>
public enum TileType
{
	EMPTY = 0,
	GRASS, 
	START_AREA, 
	WATER, 
	FLOWERS, 
	SAND, 
	GLUE, 
	LAVA, 
	ICE, 
	ACCEL, 
	ACCEL_DIAG
}
