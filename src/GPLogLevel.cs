/// <summary>
/// Log levels.
/// </summary>
public enum GPLogLevel
{
	/// <summary>
	/// Values rise with severity, from VERBOSE = 0 to ERROR = 3.
	/// </summary>
	VERBOSE, 
	INFO, 
	WARNING, 
	ERROR
}
