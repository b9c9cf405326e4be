/// <summary>
/// Permission load progress, using the same 0 to 2 scheme as FriendLoadingStatus.
/// </summary>
public enum PermissionsLoadingStatus
{
	NOT_LOADED = 0,
	LOADING = 1,
	LOADED = 2
}
