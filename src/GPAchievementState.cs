/// <summary>
/// The state of a particular achievement (unlocked, revealed, or hidden).
/// </summary>
public enum GPAchievementState
{
	/// <summary>
	/// Implicit values 0 to 2; STATE_UNLOCKED is 0 and therefore the default.
	/// </summary>
	STATE_UNLOCKED, 
	STATE_REVEALED, 
	STATE_HIDDEN
}
