/// <summary>
/// The different log severity levels
/// </summary>
public enum LogLevel
{
	/// <summary>
	/// Values rise with severity, from DEBUG = 0 to ERROR = 3.
	/// </summary>
	DEBUG = 0, 
	INFO, 
	WARN, 
	ERROR
}
