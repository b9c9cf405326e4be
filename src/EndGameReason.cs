public enum EndGameReason
{
	/// <summary>
	/// NONE is -1, so a zeroed field reads as DISCONNECT, not NONE.
	/// </summary>
	NONE = -1, 
	DISCONNECT = 0, 
	WITHDRAW, 
	NORMAL, 
	WITHDRAW_OR_DISCONNECT, 
	STARTING_NEW_GAME, 
	AUTHED, 
	CLIENT_ERROR, 
	SERVER_ERROR, 
	LEFT_BEFORE_FIND_PLAYER, 
	DROPPED_CONNECTION, 
	FAILED_TO_REJOIN, 
	TIE_BREAK, 
	TOTAL, 
	/// <summary>
	/// No reason given (StateEndGame); past TOTAL, so IsValid() rejects it.
	/// </summary>
	INVALID
}
