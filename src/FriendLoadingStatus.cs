/// <summary>
/// Friend-list load progress, ordered NOT_LOADED, LOADING, LOADED as 0, 1, 2.
/// </summary>
public enum FriendLoadingStatus
{
	NOT_LOADED = 0,
	LOADING = 1,
	LOADED = 2
}
