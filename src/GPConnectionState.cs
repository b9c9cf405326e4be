/// <summary>
/// Connection state of the GamesClient
/// </summary>
public enum GPConnectionState
{
	/// <summary>
	/// The default, 0, is STATE_UNCONFIGURED, and the states run to STATE_CONNECTED = 3.
	/// </summary>
	STATE_UNCONFIGURED, 
	STATE_DISCONNECTED, 
	STATE_CONNECTING, 
	STATE_CONNECTED
}
