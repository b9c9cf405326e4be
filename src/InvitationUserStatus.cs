/// <summary>
/// Two blanket responses to invitations; ACCEPT_ALL is 0 and the default.
/// </summary>
public enum InvitationUserStatus
{
	ACCEPT_ALL, 
	REFUSE_ALL
}
