/*
 * Moves dropped players back into the game after they rejoin. It clears their dropped and left
 * flags. When this client is the dropped players' proxy, it also sends each rejoining player a
 * game resync through CatapultGame. Either way it then removes the handled keys from
 * RejoiningPlayerKeys. Once no player is still flagged as dropped, it clears IsDroppedPlayersProxy
 * on every player and hands control to DetermineNextState.
 */
using UnityEngine;

public class StateSendResync : ObvoVan.State {
	//================================================================================
	// CONSTRUCTOR
	//================================================================================
    public StateSendResync() : base("SendResync") {
	}
	
	//================================================================================
	// STATE FUNCTIONS
	//================================================================================
    public override void Begin(object arg) {
		Game game = Main.instance.Player.CurrGame;
		if (game == null) {
			FSM.ChangeState("Error", "[StateSendResync] We're coming into this state, but there's no current game");
			return;
		}

		// The count is taken before any work so that _moveOn removes exactly this many keys from
		// the front of the list, and any key past them stays queued.
		int numPlayersRejoining = game.RejoiningPlayerKeys.Count;
		_resetPlayers(game, numPlayersRejoining);

		if (!Main.instance.Player.IsDroppedPlayersProxy) { _moveOn(game, numPlayersRejoining); return; } // If the current player is not the player's proxy, don't do anything
		for (int i = 0; i < numPlayersRejoining; i++) {
			Main.instance.CatapultGame.SendGameResync(game, game.RejoiningPlayerKeys[i]);
		}

		_moveOn(game, numPlayersRejoining);
    }

	//================================================================================
	// INTERNAL METHODS
	//================================================================================
	private void _resetPlayers(Game game, int numPlayersRejoining) {
		for (int i = 0; i < numPlayersRejoining; i++) {
			// A key with no matching player is skipped here, but _moveOn still removes it from the
			// list.
			GamePlayer player = game.GetPlayerByKey(game.RejoiningPlayerKeys[i]);
            if (player != null) {
                player.PlayerHasDroppedConnection = false;
                player.PlayerHasLeft = false;
                player.HasPlayedLastShot = true;
            }
		}
	}
	private void _moveOn(Game game, int numPlayersRejoined) {
		game.RejoiningPlayerKeys.RemoveRange(0, numPlayersRejoined);

		// If all players have rejoined the game, remove the "isDroppedPlayersProxy" flag on the players
		bool allPlayersAreBackInTheGame = true;
		// One player still flagged as dropped keeps every proxy flag set. For example, if two
		// rejoiners were cleared above but a third player is still dropped, no flag is cleared.
		foreach (GamePlayer player in game.Players) {
			if (player.PlayerHasDroppedConnection) {
                allPlayersAreBackInTheGame = false;
                break;
            }
		}
		if (allPlayersAreBackInTheGame) {
			foreach (GamePlayer player in game.Players) {
				player.IsDroppedPlayersProxy = false;
			}
		}

		FSM.ChangeState("DetermineNextState");
	}
}
