/// <summary>
/// Status codes returned by the App State API.
/// </summary>
public enum GP_AppStateStatusCodes
{
	/// <summary>
	/// Codes are not contiguous: 8 to 13 and 16 to 1999 carry no name, so a cast raw integer may
	/// match no member.
	/// </summary>
	STATUS_OK = 0, 
	STATUS_INTERNAL_ERROR = 1, 
	STATUS_CLIENT_RECONNECT_REQUIRED = 2, 
	STATUS_NETWORK_ERROR_STALE_DATA = 3, 
	STATUS_NETWORK_ERROR_NO_DATA = 4, 
	STATUS_NETWORK_ERROR_OPERATION_DEFERRED = 5, 
	STATUS_NETWORK_ERROR_OPERATION_FAILED = 6, 
	STATUS_DEVELOPER_ERROR = 7, 
	STATUS_INTERRUPTED = 14, 
	STATUS_TIMEOUT = 15, 
	/// <summary>
	/// Write and state-key failures sit in their own block starting at 2000.
	/// </summary>
	STATUS_WRITE_OUT_OF_DATE_VERSION = 2000, 
	STATUS_WRITE_SIZE_EXCEEDED = 2001, 
	STATUS_STATE_KEY_NOT_FOUND = 2002, 
	STATUS_STATE_KEY_LIMIT_EXCEEDED = 2003
}
