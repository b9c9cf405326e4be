/// <summary>
/// Obstacle kinds: EMPTY 0, full pieces 1 to 4, HALF_ variants 5 to 15, then markers 16 and 17.
/// </summary>
public enum ObstacleType
{
	EMPTY = 0,
	WALL, 
	BREAK_WALL, 
	ROUND_WALL, 
	HOLE, 
	HALF_WATER, 
	HALF_SAND, 
	HALF_WALL, 
	HALF_BREAK_WALL, 
	HALF_ROUND_WALL, 
	HALF_LAVA, 
	HALF_ICE, 
	HALF_GLUE, 
	HALF_ACCEL, 
	HALF_ACCEL_DIAG, 
	HALF_FLOWERS,
	DEFAULT_START_POS, 
	TIE_BREAK_TARGET
}
