/// <summary>
/// Disconnect causes; NONE is 0 and the rest count up from 1 to 7.
/// </summary>
public enum CDisconnectReason
{
	NONE = 0,
	FROM_CLIENT, 
	FROM_SERVER, 
	CLIENT_CONFLICT, 
	MAINTENANCE, 
	RECONNECTING, 
	LOST_SERVER, 
	BACKGROUND_DURING_GAME
}
