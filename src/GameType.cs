/// <summary>
/// Game modes; UNKNOWN is -1, and TOTAL (5) counts the five real modes.
/// </summary>
public enum GameType
{
	UNKNOWN = -1, 
	ONE_V_ONE = 0, 
	ONE_V_THREE = 1,
	TUTORIAL = 2,
	TRAINING = 3,
	AI = 4, 
	TOTAL = 5
}
