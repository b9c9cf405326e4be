/// <summary>
/// Banner sizes numbered from 1, so zero matches no named member.
/// </summary>
public enum GADBannerSize
{
	BANNER = 1,
	SMART_BANNER = 2,
	FULL_BANNER = 3,
	LEADERBOARD = 4,
	MEDIUM_RECTANGLE = 5
}
