// Stand-in for the OneSignal push plug-in: only the names that src/OneSignalPlatform.cs declares
// against (the log levels and the notification handler). Nothing here sends or receives pushes.
using System.Collections.Generic;

public class OneSignal
{
	public enum LOG_LEVEL
	{
		NONE,
		FATAL,
		ERROR,
		WARN,
		INFO,
		DEBUG,
		VERBOSE
	}

	public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);
}
