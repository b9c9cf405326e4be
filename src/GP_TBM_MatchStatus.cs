/// <summary>
/// States of a match in its lifecycle.
/// </summary>
public enum GP_TBM_MatchStatus
{
	/// <summary>
	/// Implicit values 0 to 4; auto-matching is 0 and therefore the default.
	/// </summary>
	MATCH_STATUS_AUTO_MATCHING, 
	MATCH_STATUS_ACTIVE, 
	MATCH_STATUS_COMPLETE, 
	MATCH_STATUS_EXPIRED, 
	MATCH_STATUS_CANCELED
}
