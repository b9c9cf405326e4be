/// <summary>
/// Turn actions; NONE is 0, TIMEOUT is 4, and TOTAL (5) bounds the list.
/// </summary>
public enum PlayerActionType
{
	NONE = 0,
	PLACE_BALL, 
	AIM_BALL, 
	SHOOT_BALL,
	TIMEOUT, 
	TOTAL
}
