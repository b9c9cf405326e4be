/*
 * Runs while another player has the turn, replaying that player's queued network actions from the
 * game's ActionQueue. Begin first decides whether waiting is needed at all. Update then reads one
 * action per frame through m_shouldCheckForAction, and when the queue is empty it subscribes to
 * SignalOnAction to resume on the next arrival. Place and aim actions keep the state waiting,
 * while shoot and timeout actions leave for BallMoving or DetermineNextState. If the current
 * player leaves with a dropped connection, their timeout is sped up and, on the proxy client,
 * reported to the server.
 */
using static ObvoVan.Gem;
using UnityEngine;

public class StateWaitForAction : ObvoVan.State {
	//================================================================================
	// INSTANCE VARIABLES
	//================================================================================
	private Game m_game;
	/// <summary>
	/// Set whenever another action should be read. Update clears it before calling _checkForAction,
	/// so each time it is set yields at most one read per frame.
	/// </summary>
	private bool m_shouldCheckForAction = false;
	
	//================================================================================
	// CONSTRUCTOR
	//================================================================================
    public StateWaitForAction() : base("WaitForAction") {
	}
	
	//================================================================================
	// STATE FUNCTIONS
	//================================================================================
	public override void Destroy() {
		base.Destroy();
		End();
	}
    public override void Begin(object arg) {
		m_game = Main.instance.Player.CurrGame;
		if (m_game == null) {
			FSM.ChangeState("Error", "[StateWaitForAction] Can't wait for an action, as we can't find the current game");
			return;
		}

		m_game.SignalOnPlayerLeft += _onPlayerLeft;
		// An absent current player is handled first, as if they had just left. Otherwise, with one
		// active player or a game type of fewer than two players, there is nothing to wait for.
		if (m_game.CurrPlayer != null && !m_game.CurrPlayer.IsPresent) {
			_onPlayerLeft(m_game.CurrPlayer, m_game.CurrPlayerIndex);
		} else if (m_game.NumActivePlayers == 1) {
			FSM.ChangeState("DetermineNextState");
		} else if (m_game.TypeAsGameType.NumPlayers() < 2) {	// This means it's a tuto game or one vs ai (this means we should only move on)
			FSM.ChangeState("DetermineNextState");
		} else {
			m_shouldCheckForAction = true;
		}
    }
	/// <summary>
	/// Detaches everything Begin and the listeners may have attached. The proxy timeout handler is
	/// removed from every player because the code doesn't record which players received it.
	/// </summary>
	public override void End() {
		if (m_game != null) {
			m_game.SignalOnPlayerLeft -= _onPlayerLeft;
			if (m_game.ActionQueue != null) {
				m_game.ActionQueue.SignalOnAction -= _onQueueAction;
			}
			if (m_game.Players != null) {
				foreach (GamePlayer player in m_game.Players) {
					if (player != null) {
						player.SignalOnTimeout -= _onProxyPlayerTimeout;
					}
				}
			}
		}
		m_game = null;
	}
	public override void Update() {
		if (m_shouldCheckForAction) {
			m_shouldCheckForAction = false;
			_checkForAction();
		}
	}

	//================================================================================
	// INTERNAL METHODS
	//================================================================================
	private void _checkForAction() {
		QueueAction action = m_game.ActionQueue.GetNext();
		if (action != null) {
			_treatAction(action);
		} else {
			// Removing before adding leaves exactly one subscription, even if this runs again
			// while the queue is still empty.
			m_game.ActionQueue.SignalOnAction -= _onQueueAction;
			m_game.ActionQueue.SignalOnAction += _onQueueAction;
		}
	}

	//================================================================================
	// LISTENERS
	//================================================================================
	private void _onQueueAction() {
		// The handler detaches itself first so one signal causes one read; later actions are
		// picked up through m_shouldCheckForAction.
		m_game.ActionQueue.SignalOnAction -= _onQueueAction;
		_treatAction(m_game.ActionQueue.GetNext());
	}
	
	//================================================================================
	// TREAT ACTIO
	//================================================================================
	private void _treatAction(QueueAction action) {
		// A null action or an unknown player key leads to the Error state, and the message checks
		// the action for null while building the key text.
		GamePlayer gamePlayer = m_game != null && action != null ? m_game.GetPlayerByKey(action.GamePlayerKey) : null;
		if (gamePlayer == null) {
			FSM.ChangeState("Error", "[StateWaitForAction] Can't get the GamePlayer " + (action != null ? action.GamePlayerKey : null) + " to treat action " + action + " (action is null: " + (action == null) + ")");
			return;
		}
		Debug.Log("[StateWaitForAction] Treating " + action.ActionType + " action from " + gamePlayer);
		if (action.ActionType == PlayerActionType.PLACE_BALL) {			// Place ball action
			_treatPlaceBallAction(gamePlayer, (PlaceBallAction)action);
		} else if (action.ActionType == PlayerActionType.AIM_BALL) {	// Aim ball action
			_treatAimBallAction(gamePlayer, (AimBallAction)action);
		} else if (action.ActionType == PlayerActionType.SHOOT_BALL) {	// Shoot ball action
			_treatShootBallAction(gamePlayer, (ShootBallAction)action);
		} else if (action.ActionType == PlayerActionType.TIMEOUT) {		// Timeout action
			_treatTimeoutAction(gamePlayer, (TimeoutAction)action);
		} else {
			Debug.LogError("[StateWaitForAction] Got an action (" + action + "), but the ActionType (" + action.ActionType + ") is unsupported");
			// An unsupported type is logged and skipped, and the next action is read on the
			// following frame.
			m_shouldCheckForAction = true;
		}
		// Every action is handed back to the queue after its handler runs, including ones whose
		// handler already changed state.
		m_game.ActionQueue.ReturnAction(action);
	}
	private void _treatPlaceBallAction(GamePlayer gamePlayer, PlaceBallAction action) {
		gamePlayer.Ball.PlaceBall(action.BallPos);
		m_shouldCheckForAction = true;
	}
	private void _treatAimBallAction(GamePlayer gamePlayer, AimBallAction action) {
		gamePlayer.Ball.ShowAim(action.Dir, action.Force);		// Let all the other players know that I'm aiming the ball
		m_shouldCheckForAction = true;
	}
	private void _treatShootBallAction(GamePlayer gamePlayer, ShootBallAction action) {
		// Server ball states are applied before the shot, so the shot starts from the server's
		// ball positions.
		m_game.UpdateBallStatesFromServer(action.BallStates);

		gamePlayer.Ball.Shoot(action.Dir, action.Force);
		FSM.ChangeState("BallMoving");
	}
	private void _treatTimeoutAction(GamePlayer gamePlayer, TimeoutAction action) {
		bool movesOn = true;
		bool updatesPlayer = true;						// Since we're treating this action on the client, this should never timeout
		bool wasAiming = action.WasAiming;
		gamePlayer.Timeout(movesOn, updatesPlayer, wasAiming);
		m_game.UpdateCurrPlayerIndex();
		FSM.ChangeState("DetermineNextState");
	}
	private void _onPlayerLeft(GamePlayer gamePlayer, int oldIndex) {
		// Only the player whose turn it is matters here; another player leaving doesn't interrupt
		// the wait.
		if (m_game == null || m_game.CurrPlayer != gamePlayer) { return; }

		if (gamePlayer.PlayerHasDroppedConnection) {
			gamePlayer.SpeedUpTimeoutFromDroppedConnection();
			// Only the proxy client reports the timeout. Remove-then-add keeps a single
			// subscription, and a player who has already timed out is reported at once instead of
			// waiting for the signal.
			if (Main.HasInstance && Main.instance.Player != null && Main.instance.Player.IsDroppedPlayersProxy) {	// If this is the player's proxy client, notify the server when the dropped player times out
				gamePlayer.SignalOnTimeout -= _onProxyPlayerTimeout;
				gamePlayer.SignalOnTimeout += _onProxyPlayerTimeout;

				if (gamePlayer.HasTimedOut) {	// If he timed out, call
					_onProxyPlayerTimeout(gamePlayer);
				}
			}
			// The state keeps reading the queue while the dropped player's shortened timeout runs.
			m_shouldCheckForAction = true;
		} else {
			// A player who left without a dropped connection is timed out locally right away, and
			// the turn passes on.
			bool movesOn = true;		// Move the game on
			bool updatesPlayer = true;	// Since we're timing out on the client, this should never timeout
			bool wasAiming = false;		
			gamePlayer.Timeout(movesOn, updatesPlayer, wasAiming);
			m_game.UpdateCurrPlayerIndex();

			FSM.ChangeState("DetermineNextState");
		}
	}
	private void _onProxyPlayerTimeout(GamePlayer gamePlayer) {
		// Detaches first so each subscription reports at most one timeout. The server receives the
		// game key, the timed-out player's key and the current number of present players.
		gamePlayer.SignalOnTimeout -= _onProxyPlayerTimeout;
		if (Main.HasInstance && Main.instance.CatapultGame != null && m_game != null) {
			Main.instance.CatapultGame.PlayerTimeoutProxy(m_game.Key, gamePlayer.Key, m_game.NumPresentPlayers);
		}
	}
}
