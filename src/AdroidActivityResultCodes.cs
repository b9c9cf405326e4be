/// <summary>
/// Provide an extended range of resultCodes so 'situational' errors can be communicated to the requesting activity.
/// </summary>
public enum AdroidActivityResultCodes
{
	/// <summary>
	/// RESULT_OK is -1 and RESULT_CANCELED is 0, the same values as Android's Activity result
	/// codes.
	/// </summary>
	RESULT_OK = -1, 
	RESULT_CANCELED = 0, 
	RESULT_FIRST_USER = 1
}
