/// <summary>
/// Dialog outcomes 0 to 4, matching the first five AndroidDialogResult values.
/// </summary>
public enum IOSDialogResult
{
	YES = 0, 
	NO = 1, 
	RATED = 2, 
	REMIND = 3, 
	DECLINED = 4
}
