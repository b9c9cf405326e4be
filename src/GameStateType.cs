/// <summary>
/// Match phases in order, from PRE_GAME at 0 to FINISHED at 3.
/// </summary>
public enum GameStateType
{
	PRE_GAME = 0,
	COUNTDOWN, 
	PLAYING, 
	FINISHED
}
