/// <summary>
/// Ranking scopes; NONE is 0, then WORLD, FRIENDS, COUNTRY and LEAGUE as 1 to 4.
/// </summary>
public enum RankingType
{
	NONE = 0,
	WORLD, 
	FRIENDS, 
	COUNTRY, 
	LEAGUE
}
