/// <summary>
/// States of a room in its lifecycle.
/// </summary>
public enum GP_RTM_RoomStatus
{
	/// <summary>
	/// ROOM_VARIANT_DEFAULT is -1, outside the status range of 0 to 3.
	/// </summary>
	ROOM_VARIANT_DEFAULT = -1, 
	ROOM_STATUS_INVITING = 0, 
	ROOM_STATUS_AUTO_MATCHING = 1, 
	ROOM_STATUS_CONNECTING = 2, 
	ROOM_STATUS_ACTIVE = 3
}
