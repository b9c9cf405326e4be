/// <summary>
/// Game results with explicit codes 0 to 6, from WIN to LEFT_BEFORE_FIND_PLAYER.
/// </summary>
public enum ScoreStatus
{
	WIN = 0,
	LOSE = 1,
	DRAWN = 2,
	NOT_PLAYED = 3,
	QUIT = 4,
	ERROR = 5,
	LEFT_BEFORE_FIND_PLAYER = 6
}
