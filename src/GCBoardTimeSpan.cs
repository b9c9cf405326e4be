/// <summary>
/// Leaderboard time spans declared widest first, yet valued from TODAY 0 to ALL_TIME 2.
/// </summary>
public enum GCBoardTimeSpan
{
	ALL_TIME = 2, 
	WEEK = 1, 
	TODAY = 0
}
