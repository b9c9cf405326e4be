/// <summary>
/// Menu screens; NONE is 0, then START, COURSES and GAME as 1 to 3.
/// </summary>
public enum MenuType
{
	NONE = 0,
	START, 
	COURSES, 
	GAME
}
