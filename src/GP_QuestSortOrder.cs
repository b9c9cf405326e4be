/// <summary>
/// Possible sort orders for Quests.
/// </summary>
public enum GP_QuestSortOrder
{
	/// <summary>
	/// Implicit values 0 and 1; recently updated first is the default.
	/// </summary>
	SORT_ORDER_RECENTLY_UPDATED_FIRST, 
	SORT_ORDER_ENDING_SOON_FIRST
}
