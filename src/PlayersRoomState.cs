/// <summary>
/// Room a player waits in: none 0, waiting 1, end-game 2.
/// </summary>
public enum PlayersRoomState
{
	NONE = 0,
	WAITING_ROOM, 
	END_GAME_ROOM
}
