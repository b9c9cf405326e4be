/*
 * Carries a room state, a game and a game-finished notification; Destroy resets them to NONE and
 * null.
 */
using UnityEngine;

public class PlayersRoomParams {
    public PlayersRoomState PlayersRoomState;
    public Game Game;
    public NotifyGameFinishedDTO NotifyGameFinishedDTO;

    public void Destroy() {
        PlayersRoomState = global::PlayersRoomState.NONE;
        Game = null;
        NotifyGameFinishedDTO = null;
    }
}
