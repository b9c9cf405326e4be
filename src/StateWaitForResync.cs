/*
 * Holds a rejoining client while it waits for the game state from the other players. Begin shows
 * the reconnecting message and back button, then subscribes to the game's resync, player-left and
 * game-finished signals and to the end-game error signal. If a resync has already arrived, it is
 * applied at once. An applied resync leads to LoadLevel, and a finished game or end-game error
 * leads to EndGame. The back button or Escape withdraws from the game. When no other player is
 * present, a quit message is shown and the game is quit once the message hides.
 */
using static ObvoVan.Gem;
using UnityEngine;
using UnityEngine.UI;

public class StateWaitForResync : ObvoVan.State {
	//================================================================================
	// INSTANCE VARIABLES
	//================================================================================
	private PlayersRoomUIController m_playerUI;
	
	//================================================================================
	// CONSTRUCTOR
	//================================================================================
    public StateWaitForResync() : base("WaitForResync") {
	}
	
	//================================================================================
	// STATE FUNCTIONS
	//================================================================================
	public override void Destroy() {
		base.Destroy();
		End();
	}
    public override void Begin(object arg) {
		Main.instance.ManageRaycasts(true);

		Game game = Main.instance.Player.CurrGame;
        m_playerUI = Main.instance.CurrUIController as PlayersRoomUIController;
        if (m_playerUI != null && m_playerUI.BtnBack != null) {
        	m_playerUI.BtnBack.onClick.AddListener(_onClickBack);
            m_playerUI.ShowBtnBack();
        }
        if (m_playerUI != null && m_playerUI.UIMessageInfo != null) {
        	m_playerUI.UIMessageInfo.Show(Localise.Get(LocaliseConstants.GAME_MSG_RECONNECTING));
        }

		// Subscribing before checking game.GameResync means a later resync is caught by the
		// signal, while one already stored is applied directly.
		game.SignalOnPlayerLeft += _onGamePlayerLeft;
        game.SignalOnNotifyGameFinished += _onGameFinished;
		Main.instance.CatapultGame.SignalOnEndGameError += _onEndGameError;
		if (game.GameResync == null) {
			game.SignalOnGameResync += _onGameResync;
		} else {
			_onGameResync(game.GameResync);
		}
		// Players are scanned only when the present count differs from the game type's player
		// count. The first absent non-main player starts the quit path and ends the scan.
		if (game.TypeAsGameType.NumPlayers() != game.NumPresentPlayers) { // Make sure none of the players have left as we've entered this state (highly unlikely, but whatever...)
			for (int i = 0, size = game.Players == null ? 0 : game.Players.Count; i < size; i++) {
				if (!game.Players[i].IsMainPlayer && !game.Players[i].IsPresent) {
					_onGamePlayerLeft(game.Players[i], i);
					return;
				}
			}
		}
    }
	public override void End() {
		// The game is looked up again rather than stored, and each reference is guarded because
		// End also runs from Destroy, when Main or the player may no longer exist.
		Game game = Main.HasInstance && Main.instance.Player != null ? Main.instance.Player.CurrGame : null;
		if (game != null) {
			game.SignalOnGameResync -= _onGameResync;
			game.SignalOnPlayerLeft -= _onGamePlayerLeft;
			game.SignalOnNotifyGameFinished -= _onGameFinished;
		}

		if (m_playerUI != null) {
			if (m_playerUI.UIMessageInfo != null) {
				// The quit handler is detached before hiding the message, so hiding it while
				// leaving this state can't trigger _quitGame.
				m_playerUI.UIMessageInfo.SignalOnHide -= _quitGame;
				if (m_playerUI.UIMessageInfo.IsShowing) {
					m_playerUI.UIMessageInfo.HideImmediately();
				}
			}
        	if (m_playerUI.BtnBack != null) {
        		// RemoveAllListeners clears every listener on the back button, not only
        		// _onClickBack.
        		m_playerUI.BtnBack.onClick.RemoveAllListeners();
			}
		}
        if (Main.HasInstance && Main.instance.CatapultGame != null) {
        	Main.instance.CatapultGame.SignalOnEndGameError -= _onEndGameError;
        }
        m_playerUI = null;
	}

	public override void Update() {
        base.Update();
        if (Input.GetKeyDown(KeyCode.Escape)) {
            _onClickBack();
        }
	}
	
	//================================================================================
	// INTERNAL METHODS
	//================================================================================
	private void _onClickBack() {
        SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK);
		if (m_playerUI != null && m_playerUI.BtnBack != null) {
            // The button is disabled before quitting so it can't be clicked a second time.
            m_playerUI.BtnBack.interactable = false;
        }
		Main.instance.Player.QuitGame(EndGameReason.WITHDRAW);
	}
	
	//================================================================================
	// LISTENERS
	//================================================================================
	private void _onGameResync(GameResync resync) {
		// ResyncGame is skipped when there is no current game, but the state still moves on to
		// LoadLevel.
		Game game = Main.HasInstance && Main.instance.Player != null ? Main.instance.Player.CurrGame : null;
		if (game != null) {
			game.ResyncGame(resync);
		}
		_moveOn();
	}
	private void _onGamePlayerLeft(GamePlayer gamePlayer, int oldIndex) {
		Game game = Main.HasInstance && Main.instance.Player != null ? Main.instance.Player.CurrGame : null;
		if (game != null) {
			// Any other player who is still present can supply the resync, so the wait continues;
			// the main player never counts.
			foreach (GamePlayer player in game.Players) {
				if (!player.IsMainPlayer && player.IsPresent) {
					return;
				}
			}
		}

		Debug.LogError("[StateWaitForResync] Quitting out of the game, as there are no other present players to send us the state of the game");

		// Show a message saying we'll be quitting the game
		string quitMessage = Localise.Get(LocaliseConstants.GAME_MSG_OPPONENT_QUIT);
		// The player-name tag in the localised text is replaced with the display nickname of the
		// player who left.
		quitMessage = quitMessage.Replace(LocaliseConstants.GAME_MSG_OPPONENT_QUIT_TAG_PLAYER_NAME, PlayerNicknameUtil.GetNicknameForDisplay(gamePlayer));

		// With a message view, quitting waits until the message hides, with a single subscription
		// kept by remove-then-add. Without a message view, the game is quit immediately.
		if (m_playerUI != null && m_playerUI.UIMessageInfo != null) {
			m_playerUI.UIMessageInfo.SignalOnHide -= _quitGame;
			m_playerUI.UIMessageInfo.SignalOnHide += _quitGame;
			m_playerUI.UIMessageInfo.Show(quitMessage, 2);
		} else {
			_quitGame();
		}
		if (m_playerUI != null && m_playerUI.BtnBack!= null) {
			m_playerUI.BtnBack.interactable = false;
		}
	}
	private void _onGameFinished(NotifyGameFinishedDTO gameFinishedDTO) {
        Debug.Log("[StateWaitForResync] Waiting for the resync, but the game has finished");
		FSM.ChangeState("EndGame", EndGameReason.FAILED_TO_REJOIN);	// We'll receive another message saying we won/lost
	}
	private void _onEndGameError() {
		Debug.Log("[StateWaitForResync] Waiting for the resync, but there was a problem with the end game; in any case, the game has finished");
		FSM.ChangeState("EndGame", EndGameReason.FAILED_TO_REJOIN);
	}

	private void _quitGame() {
		// Guarded because this runs from the message's hide signal, possibly after the state's
		// objects are gone.
		if (Main.HasInstance && Main.instance.Player != null) {
			Main.instance.Player.QuitGame(EndGameReason.FAILED_TO_REJOIN);
		}
	}
	private void _moveOn() {
		FSM.ChangeState("LoadLevel");
	}
}
