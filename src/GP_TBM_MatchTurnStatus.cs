/// <summary>
/// My Turn / Their Turn  status of turn-based match.
/// </summary>
public enum GP_TBM_MatchTurnStatus
{
	/// <summary>
	/// Implicit values 0 to 3, so an unset value reads as invited.
	/// </summary>
	MATCH_TURN_STATUS_INVITED, 
	MATCH_TURN_STATUS_MY_TURN, 
	MATCH_TURN_STATUS_THEIR_TURN, 
	MATCH_TURN_STATUS_COMPLETE
}
