/// <summary>
/// Facebook app request states; a default value reads as Pending (0).
/// </summary>
public enum FBAppRequestState
{
	Pending, 
	Deleted
}
