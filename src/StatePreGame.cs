/*
 * Holds a game before it starts. For multiplayer types it shows the players room with joined,
 * invited and placeholder players, and it moves on once the game reports ready. Begin subscribes
 * to the Game's join, leave, ready, state-change, level-failure and invitation-refused signals;
 * End removes all of them, along with button listeners, waiting music and the AI coroutine. When
 * the game is ready, networked games go to "WaitForResync" or report readiness through
 * CatapultGame, while local games set the state type to COUNTDOWN. Invitation problems show a
 * message whose hiding leaves the game, and AI games get an AI player after a one-second delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ObvoVan;

public class StatePreGame : State
{
	/// <summary>
	/// While there is an invited player, Update asks UserDB for that player's status every 5
	/// seconds.
	/// </summary>
	private const float M_INVITED_PLAYER_UPDATE_TIME = 5.0f;
	
	private const float M_AI_PLAYER_WAIT_TIME = 1.0f;

	public DateTime StartTime;
	
	private PlayersRoomUIController m_uiGameController = null;
	
	/// <summary>
	/// True only while the searching-opponent music plays, so it is stopped once and only when it
	/// was started.
	/// </summary>
	private bool m_playWaitingOpponentSound = false;
	
	private List<string> m_invitedPlayerKeys = null;
	private UserDTO m_invitedPlayer = null;
	private float m_currentUpdateTime = 0.0f;

	private Coroutine m_aiPlayerCallLater = null;

	public StatePreGame() : base("PreGame")
	{
	}
	
	public override void Destroy()
	{
		base.Destroy();
		End();
	}
	
	public override void Begin(object arg)
	{
		Main.instance.ManageRaycasts(true);
		
		Game game = Main.instance.Player.CurrGame;
		// Single-player types skip the room UI entirely, leaving m_uiGameController null, which
		// every later UI call checks.
		if (GameTypeExtension.NumPlayers(game.TypeAsGameType) > 1)//If single player dont show the room
		{
			Main.instance.FindPlayersRoomGameObjects(false);
			m_uiGameController = (Main.instance.CurrUIController is PlayersRoomUIController) ? (PlayersRoomUIController) Main.instance.CurrUIController : null;
			if (m_uiGameController == null)
			{
				Debug.LogError("[Begin] We can't load the uiGameController on StatePreGame");
				// Returning here skips every signal subscription below, so the state then waits
				// without reacting to the game.
				return;
			}
			
			m_uiGameController.Init();
			if (m_uiGameController.BtnBack != null)
			{
				// AI games get no back button while the AI player is being created.
				if (GameTypeExtension.IsAI(game.TypeAsGameType))//there is no back button while waiting for ai player
				{
					m_uiGameController.BtnBack.onClick.RemoveAllListeners();
					m_uiGameController.HideBtnBack();
				}
				else
				{
					m_uiGameController.BtnBack.onClick.AddListener(_onClickBack);
					// Back stays available while seats are open or when rejoining, and is hidden
					// for a full new game.
					if (game.IsFull == false || game.IsRejoiningGame)
					{
						m_uiGameController.ShowBtnBack();
					}
					else
					{
						m_uiGameController.HideBtnBack();
					}
				}
			}
			
			if (m_uiGameController.ChatButton != null)
			{
				// The chat button is hidden when rejoining a game.
				m_uiGameController.ChatButton.gameObject.SetActive(!game.IsRejoiningGame);
			}
			
			if (m_uiGameController.CountdownDisplayer != null)
			{
				m_uiGameController.CountdownDisplayer.gameObject.SetActive(false);
			}
			
			_showPlayers(game);
		}
		
		// If we're in an invitation game , the other player has left the game and it shows only one then we mark that the game is refused.
		// Go to finish game state.
		if (game.IsInvitationGame && Gem.FSM.PrevState != null && Gem.FSM.PrevState.Name == "Countdown" && game.NumActivePlayers == 1)
		{
			_setInvitationUIMsg(LocaliseConstants.GAME_MSG_OPPONENT_QUIT, LocaliseConstants.GAME_MSG_OPPONENT_QUIT_TAG_PLAYER_NAME);
			return;
		}
		
		// Players are reset only after the quit check above, which returns without subscribing to
		// anything.
		foreach (GamePlayer gamePlayer in game.Players)
		{
			gamePlayer.ResetForStartGame();
		}
		
		StartTime = DateTime.Now;
		game.SignalOnPlayerLeft += _onGamePlayerLeft;
		game.SignalOnGameStateTypeChange += _onGameStateTypeChange;

		// m_invitedPlayer is only set by _showPlayers, so refusals are handled only for invitation
		// games whose friend was found; a refusal that has already happened is handled at once.
		if (m_invitedPlayer != null)
		{
			game.SignalOnInvitedGameRefused += _onInvitedGameRefused;
			if (game.WasInvitationGameRefused)
			{
				_onInvitedGameRefused();
			}
		}
		
		// A game that is already ready moves on immediately; otherwise joins update the room until
		// SignalOnReady fires.
		if (game.IsReady == false)
		{
			game.SignalOnPlayerJoined += _onPlayerJoined;
			game.SignalOnReady += _onGameReady;
		}
		else
		{
			_onGameReady();
		}
		
		// Same pattern: a failure that already happened quits at once, otherwise it is handled
		// when signalled.
		if (game.CouldntLoadAllLevels == false)
		{
			game.SignalOnCouldntLoadAllLevels += _onGameCouldntLoadAllLevels;
		}
		else
		{
			_onGameCouldntLoadAllLevels();
		}
	}

	public override void End()
	{
		if (m_playWaitingOpponentSound)
		{
			m_playWaitingOpponentSound = false;
			if (Gem.HasInstance && Gem.SoundManager != null)
			{
				Gem.SoundManager.StopMusic();
			}
		}
		
		if (m_invitedPlayer != null)
		{
			// The friend's status handler is removed here because _showPlayers added it.
			m_invitedPlayer.SignalIsConnectedChange -= _onChangeStatus;
			
			if (m_uiGameController != null && m_uiGameController.UIMessageInfo != null)
			{
				m_uiGameController.UIMessageInfo.SignalOnHide -= _leaveGame;
			}
		}
		
		if (m_uiGameController != null)
		{
			if (m_uiGameController.BtnBack != null)
			{
				m_uiGameController.BtnBack.onClick.RemoveAllListeners();
			}

			if (m_uiGameController.UIMessageInfo != null)
			{
				m_uiGameController.UIMessageInfo.SignalOnHide -= _leaveGame;
			}
		}

		// Main or the player may be absent, for example when End runs from Destroy, so the game is
		// looked up with guards.
		Game game = Main.HasInstance && Main.instance.Player != null ? Main.instance.Player.CurrGame : null;
		if (game != null)
		{
			game.SignalOnPlayerJoined -= _onPlayerJoined;
			game.SignalOnPlayerLeft -= _onGamePlayerLeft;
			game.SignalOnGameStateTypeChange -= _onGameStateTypeChange;
			game.SignalOnReady -= _onGameReady;
			game.SignalOnCouldntLoadAllLevels -= _onGameCouldntLoadAllLevels;
			game.SignalOnInvitedGameRefused -= _onInvitedGameRefused;
		}
		
		if (m_aiPlayerCallLater != null && Gem.HasInstance)
		{
			Gem.instance.StopCoroutine(m_aiPlayerCallLater);
		}
		
		m_currentUpdateTime = 0.0f;
		m_aiPlayerCallLater = null;
		
		m_uiGameController = null;
		m_invitedPlayer = null;
		m_invitedPlayerKeys = null;
	}

	public override void Update()
	{
		base.Update();
		
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			_onClickBack();
		}
		
		if (m_invitedPlayer != null)
		{
			// The timer only runs while there is an invited player and is reset to zero after each
			// request.
			m_currentUpdateTime += Time.deltaTime;
			if (m_currentUpdateTime >= M_INVITED_PLAYER_UPDATE_TIME)
			{
				m_currentUpdateTime = 0.0f;
				
				if (m_invitedPlayerKeys != null && m_invitedPlayerKeys.Count > 0)
				{
					Main.instance.UserDB.UpdateUserStatuses(m_invitedPlayerKeys);
				}
			}
		}
	}
	
	private void _onChangeStatus(bool isConnected)
	{
		if (!isConnected)
		{
			// Unsubscribing stops repeated disconnect events from showing the message again.
			m_invitedPlayer.SignalIsConnectedChange -= _onChangeStatus;
			_setInvitationUIMsg(LocaliseConstants.FRIENDS_HAS_DISCONNECTED_INVITATION, LocaliseConstants.FRIENDS_HAS_DISCONNECTED_INVITATION_TAG);
		}
	}
	
	private void _onGameReady()
	{
		if (m_playWaitingOpponentSound)
		{
			m_playWaitingOpponentSound = false;
			Gem.SoundManager.StopMusic();
		}
		
		_moveOn ();
	}

	private void _moveOn()
	{
		if (m_uiGameController != null)
		{
			m_uiGameController.FadingComponentPlayerInvited = null;
		}

		Game game = Main.instance.Player.CurrGame;
		// Network games either resync first when rejoining or report readiness; the move to
		// Countdown comes later through _onGameStateTypeChange.
		if (GameTypeExtension.ShouldUseNetwork(game.TypeAsGameType))
		{
			// Resync game before playing if necessary
			if (game.IsRejoiningGame)
			{
				// From there we move to RESYNC, then to START or SHOOT
				FSM.ChangeState("WaitForResync");
			}
			else
			{
				// From there we move to COUNTDOWN
				Main.instance.CatapultGame.PlayerIsReady(game.Key, GameStateType.PRE_GAME);
			}
		}
		else
		{
			game.StateType = (int)GameStateType.COUNTDOWN;
		}
	}
	
	private void _onGameCouldntLoadAllLevels()
	{
		_quitGame(EndGameReason.CLIENT_ERROR);
	}

	private void _onGameStateTypeChange(GameStateType type)
	{
		Game game = Main.instance.Player.CurrGame;
		// Countdown starts only once COUNTDOWN is reported and every seat is filled.
		if (type == GameStateType.COUNTDOWN && game != null && game.IsFull)
		{
			FSM.ChangeState("Countdown");
		}
	}

	private void _onPlayerJoined(GamePlayer player, int index)
	{
		if (m_uiGameController != null)
		{
			// The invited-player placeholder stops fading as soon as a real player takes a seat.
			if (m_uiGameController.FadingComponentPlayerInvited != null)
			{
				m_uiGameController.FadingComponentPlayerInvited.enabled = false;
				m_uiGameController.FadingComponentPlayerInvited = null;
			}
			
			m_uiGameController.AddPlayer(player, index);
			
			if (Main.instance.Player.CurrGame != null && Main.instance.Player.CurrGame.IsFull == true)
			{
				m_uiGameController.HideBtnBack ();
			}
		}
	}
	
	private void _onGamePlayerLeft(GamePlayer player, int oldIndex)
	{
		// The whole list is rebuilt so the remaining players fill rows from index 0, and back is
		// shown again because a seat is now free.
		_showPlayers(Main.instance.Player.CurrGame);
		if (m_uiGameController != null && m_uiGameController.BtnBack != null)
		{
			m_uiGameController.ShowBtnBack();
		}
	}
	
	private void _showPlayers(Game game)
	{
		if (m_uiGameController == null || game == null)
		{
			return;
		}

		m_uiGameController.Reset();
		m_uiGameController.Game = game;

		int index = 0;
		if (game.Players != null)
		{
			foreach (GamePlayer gamePlayer in game.Players)
			{
				m_uiGameController.AddPlayer(gamePlayer, index++);
			}
		}
		
		if (game.IsInvitationGame)
		{
			// The friend's key is kept for the periodic status refresh in Update.
			m_invitedPlayerKeys = new List<string>();
			m_invitedPlayerKeys.Add(game.FriendKey);
			
			// _showPlayers runs again whenever a player leaves, so the old handler is removed
			// first to avoid subscribing twice.
			if (m_invitedPlayer != null)
			{
				m_invitedPlayer.SignalIsConnectedChange -= _onChangeStatus;
			}
			m_invitedPlayer = Main.instance.UserDB.GetUser(game.FriendKey);
			
			if (m_invitedPlayer != null)
			{
				m_invitedPlayer.SignalIsConnectedChange += _onChangeStatus;
				m_uiGameController.AddInvitedPlayer(m_invitedPlayer, index);
			}
			
			// When the local player is the invited friend and only one player is active, the
			// inviter has gone; the message then names that remaining player from Players[0].
			if (game.FriendKey != null && Main.instance.Player.Key == game.FriendKey && game.NumActivePlayers == 1)
			{
				if (m_invitedPlayer != null)
				{
					m_invitedPlayer.SignalIsConnectedChange -= _onChangeStatus;
				}
				
				m_invitedPlayer = game.Players[0];
				_setInvitationUIMsg(LocaliseConstants.FRIENDS_PLAYER_HAS_LEFT_FROM_INVITATION, LocaliseConstants.FRIENDS_PLAYER_HAS_LEFT_FROM_INVITATION_TAG);
			}
		}
		else
		{
			if (m_uiGameController != null)
			{
				m_uiGameController.FadingComponentPlayerInvited = null;
			}
			
			// Placeholder rows fill the gap from joined players up to the type's count: with 1
			// joined of 2 expected, one random player goes in at index 1.
			int numPreviousPlayers = index;
			int numExpectedPlayers = GameTypeExtension.NumPlayers(game.TypeAsGameType);
			bool addedRandomPlayer = false;
			for (int i = numPreviousPlayers; i < numExpectedPlayers; ++i)
			{
				addedRandomPlayer = true;
				m_uiGameController.AddRandomPlayer(index++);
			}
			
			// The waiting music starts only the first time a placeholder is added.
			if (addedRandomPlayer == true && m_playWaitingOpponentSound == false)
			{
				m_playWaitingOpponentSound = true;
				Gem.SoundManager.PlayMusic(Main.instance.MainSounds.SEARCHING_OPPONENT, 0.6f);
			}
			
			if (GameTypeExtension.IsAI(game.TypeAsGameType))
			{
				// The coroutine runs on Gem's instance, and its handle is kept so End can stop it.
				m_aiPlayerCallLater = Gem.instance.StartCoroutine(_createAIPlayer());
			}
		}
	}

	private void _onClickBack()
	{
		Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1.0f);
		if (m_uiGameController != null && m_uiGameController.BtnBack != null)
		{
			// Back is disabled at once so it cannot be clicked again before the quit goes through.
			m_uiGameController.BtnBack.interactable = false;
		}
		_leaveGame();
	}
	
	private void _leaveGame()
	{
		if (m_uiGameController != null && m_uiGameController.UIMessageInfo != null)
		{
			// The hide handler is removed first so leaving cannot run twice.
			m_uiGameController.UIMessageInfo.SignalOnHide -= _leaveGame;
		}
		
		// Leaving a rejoined game counts as a withdrawal; otherwise the player left before an
		// opponent was found.
		EndGameReason endReason = EndGameReason.LEFT_BEFORE_FIND_PLAYER;
		if (Main.HasInstance && Main.instance.Player != null && Main.instance.Player.CurrGame != null && Main.instance.Player.CurrGame.IsRejoiningGame)
		{
			endReason = EndGameReason.WITHDRAW;
		}
		
		_quitGame(endReason);
	}
	
	private void _quitGame(EndGameReason reason)
	{
		Main.instance.Player.QuitGame(reason);
	}
	
	private void _onInvitedGameRefused()
	{
		_setInvitationUIMsg(LocaliseConstants.FRIENDS_HAS_DECLINED_INVITATION, LocaliseConstants.FRIENDS_HAS_DECLINED_INVITATION_TAG);
	}
	
	private void _setInvitationUIMsg(string tag, string friendNameTag)
	{
		// The message needs both the UI and a named friend; without them the game is left right
		// away, and with them only once the message hides.
		if (m_uiGameController != null && m_uiGameController.UIMessageInfo != null && m_invitedPlayer != null)
		{
			string msg = Gem.Localise.Get(tag);
			msg = msg.Replace(friendNameTag, PlayerNicknameUtil.GetNicknameForDisplay(m_invitedPlayer));
			m_uiGameController.UIMessageInfo.SignalOnHide += _leaveGame;
			m_uiGameController.UIMessageInfo.Show(msg, 2.0f, true);
		}
		else
		{
			_leaveGame();
		}
	}

	private IEnumerator _createAIPlayer()
	{
		yield return new WaitForSeconds(M_AI_PLAYER_WAIT_TIME);
		// The handle is cleared before the join so End will not try to stop a coroutine that has
		// already run.
		m_aiPlayerCallLater = null;
		if (Main.instance.Player.CurrGame != null)
		{
			AIPlayer aiPlayer = AIPlayer.Create();
			aiPlayer.JoinGame(Main.instance.Player.CurrGame);
			Debug.Log ("[StatePreGame] AI player " + aiPlayer + " joined game " + Main.instance.Player.CurrGame);
		}
	}
}
