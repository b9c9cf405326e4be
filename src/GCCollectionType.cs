/// <summary>
/// Leaderboard scopes where FRIENDS is 0 and GLOBAL is 1, despite declaration order.
/// </summary>
public enum GCCollectionType
{
	GLOBAL = 1, 
	FRIENDS = 0
}
