/// <summary>
/// Ways an invitation ends, implicitly numbered 0 to 2, with no NONE value.
/// </summary>
public enum EndInvitationReason
{
	ACCEPT, 
	DECLINE, 
	RESCIND
}
