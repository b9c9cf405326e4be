/// <summary>
/// Possible statuses of participants.
/// </summary>
public enum GP_RTM_ParticipantStatus
{
	/// <summary>
	/// Implicit values 0 to 6; STATUS_NOT_INVITED_YET is the default value.
	/// </summary>
	STATUS_NOT_INVITED_YET, 
	STATUS_INVITED, 
	STATUS_JOINED, 
	STATUS_DECLINED, 
	STATUS_LEFT, 
	STATUS_FINISHED, 
	STATUS_UNRESPONSIVE
}
