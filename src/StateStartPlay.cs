/*
 * Entry state for a game: it points the game UI controller, if there is one, at the current game
 * and stops the music. It then sends a rejoining game to PreGame and any other game to LoadLevel.
 */
using static ObvoVan.Gem;
using UnityEngine;

public class StateStartPlay : ObvoVan.State {
	//================================================================================
	// CONSTRUCTOR
	//================================================================================
    public StateStartPlay() : base("StartPlay") {
	}
	
	//================================================================================
	// STATE FUNCTIONS
	//================================================================================
    public override void Begin(object arg) {
		GameUIController gameUIController = Main.instance.CurrUIController as GameUIController;
		if (gameUIController != null && Main.instance.Player.CurrGame != null) {
            gameUIController.Game = Main.instance.Player.CurrGame;
        }
		SoundManager.StopMusic();

		// A rejoining game goes through PreGame instead of loading the level directly.
		if (Main.instance.Player.CurrGame.IsRejoiningGame) {
			FSM.ChangeState("PreGame");
		} else {
			FSM.ChangeState("LoadLevel");
		}
    }
}
