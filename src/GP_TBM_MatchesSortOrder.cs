/// <summary>
/// Possible sort orders for turn-based matches.
/// </summary>
public enum GP_TBM_MatchesSortOrder
{
	/// <summary>
	/// Most recent first is 0, the sort order when the value is unset.
	/// </summary>
	SORT_ORDER_MOST_RECENT_FIRST, 
	SORT_ORDER_SOCIAL_AGGREGATION
}
