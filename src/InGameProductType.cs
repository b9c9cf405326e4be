/// <summary>
/// Upgradable product kinds; NONE is 0 and TOTAL (4) is one past BALL_SKIN.
/// </summary>
public enum InGameProductType
{
	NONE = 0, 
	BALL_POWER, 
	BALL_PRECISION, 
	BALL_SKIN, 
	TOTAL
}
