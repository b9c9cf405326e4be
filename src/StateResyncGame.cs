using UnityEngine;
using ObvoVan;

// State called ResyncGame to avoid conflicting with ResyncPlayersAndStart, because StartLevel ReadyForNewLevel()
// calls ChangeState("ResyncPlayersAndStart") and if RSPAS happens before ResyncGame() ... bah, so frustrating
public class StateResyncGame : State
{
	public StateResyncGame() : base("ResyncGame")
	{
	}
	
	public override void Begin(object arg)
	{
		Game game = Main.instance.Player.CurrGame;
		
		// Resync the game if applicable
		if (game != null && game.GameResync != null)
		{
			game.ResyncGame(game.GameResync);
			
			// Pass on to individual player resyncs, because DetermineNextState() uses shots remaining to figure out if it's the player's turn
			game.ResyncPlayers(game.GameResync);
			
			game.GameResync = null;
		}
		
		// No longer rejoining
		game.IsRejoiningGame = false;

		GameUIController uiController = Main.instance.CurrUIController as GameUIController;
		if (uiController != null)
		{
			// Every level before the current index is shown as finished; at index 0 none are.
			for (int i = 0; i < game.CurrLevelIndex; i++)
			{
				uiController.LevelIsEnd(i);
			}
		}

		FSM.ChangeState("DetermineNextState");
	}
}
