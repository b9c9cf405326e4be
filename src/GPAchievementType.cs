/// <summary>
/// The type of a particular achievement (standard or incremental).
/// </summary>
public enum GPAchievementType
{
	/// <summary>
	/// TYPE_STANDARD is 0 and TYPE_INCREMENTAL is 1, so an unset value means standard.
	/// </summary>
	TYPE_STANDARD, 
	TYPE_INCREMENTAL
}
