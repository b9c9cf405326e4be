/// <summary>
/// State of a quest.
/// </summary>
public enum GP_QuestState
{
	/// <summary>
	/// Numbering starts at 1, so a zeroed value matches no quest state.
	/// </summary>
	STATE_UPCOMING = 1, 
	STATE_OPEN = 2, 
	STATE_ACCEPTED = 3, 
	STATE_COMPLETED = 4, 
	STATE_EXPIRED = 5, 
	STATE_FAILED = 6
}
