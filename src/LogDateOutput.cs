/// <summary>
/// Date detail for log output: 0 none, 1 time only, 2 full.
/// </summary>
public enum LogDateOutput
{
	NONE = 0, 
	TIME_ONLY = 1, 
	FULL = 2
}
