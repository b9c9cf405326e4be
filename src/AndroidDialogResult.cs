/// <summary>
/// Dialog outcomes; 0 to 4 match IOSDialogResult, and CLOSED (5) exists only here.
/// </summary>
public enum AndroidDialogResult
{
	YES = 0, 
	NO = 1, 
	RATED = 2, 
	REMIND = 3, 
	DECLINED = 4, 
	CLOSED = 5
}
