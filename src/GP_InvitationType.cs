/// <summary>
/// Types of invitations sent by Play Games.
/// </summary>
public enum GP_InvitationType
{
	/// <summary>
	/// Real-time is 0 and turn-based is 1; neither has an explicit value.
	/// </summary>
	INVITATION_TYPE_REAL_TIME, 
	INVITATION_TYPE_TURN_BASED
}
