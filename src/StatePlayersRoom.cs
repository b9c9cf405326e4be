/*
 * Runs the players room screen by wiring its back and new-game buttons and, for the end-game room,
 * filling in the results and the XP animation. Both buttons and Escape go to "CleanUpGame", with
 * BackToHome recording which was chosen. The caller must set PlayersRoomParams before the state
 * begins; End destroys those params and removes every button listener.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvoVan;

public class StatePlayersRoom : State
{
	public PlayersRoomParams PlayersRoomParams = null;
	/// <summary>
	/// Set by the button handlers just before leaving for CleanUpGame; End does not reset it, so it
	/// can still be read after this state ends.
	/// </summary>
	public bool BackToHome = false;
	
	private PlayersRoomUIController m_uiPlayersRoomController = null;
	
	private Coroutine m_aiChatCallLater = null;

	public StatePlayersRoom() : base("PlayersRoom")
	{
	}

	public override void Destroy()
	{
		base.Destroy();
		End();
	}
	
	public override void Begin(object arg)
	{
		m_uiPlayersRoomController = (Main.instance.CurrUIController is PlayersRoomUIController) ? (PlayersRoomUIController) Main.instance.CurrUIController : null;
		// Both the params and a PlayersRoomUIController are required; without either the machine
		// goes to Error before any button is wired.
		if (PlayersRoomParams == null || m_uiPlayersRoomController == null)
		{
			FSM.ChangeState("Error", "[StatePlayersRoom] Params are not setted:" + (PlayersRoomParams == null) + " or the ui controller is null:" + (m_uiPlayersRoomController == null) + " , we can't do anything in this state");
			return;
		}

		m_uiPlayersRoomController.Init();
		if (m_uiPlayersRoomController.BtnBack != null)
		{
			m_uiPlayersRoomController.BtnBack.onClick.AddListener(_onClickBtnBack);
			m_uiPlayersRoomController.BtnBack.interactable = true;
		}
		
		if (m_uiPlayersRoomController.BtnNewGame != null)
		{
			m_uiPlayersRoomController.BtnNewGame.onClick.AddListener(_onClickBtnNewGame);
			m_uiPlayersRoomController.BtnNewGame.interactable = true;
		}
		
		if (m_uiPlayersRoomController.TxtNewGame != null)
		{
			m_uiPlayersRoomController.TxtNewGame.text = Gem.Localise.Get(LocaliseConstants.END_LEVEL_NEW_GAME);
		}

		// Results are shown only for the end-game room and only when the finished-game data is
		// present.
		if (PlayersRoomParams.PlayersRoomState == PlayersRoomState.END_GAME_ROOM && PlayersRoomParams.NotifyGameFinishedDTO != null)
		{
			_onEndGame();
			return;
		}
	}
	
	public override void End()
	{
		if (PlayersRoomParams != null)
		{
			PlayersRoomParams.Destroy();
		}

		if (m_uiPlayersRoomController != null)
		{
			if (m_uiPlayersRoomController.BtnBack != null)
			{
				m_uiPlayersRoomController.BtnBack.onClick.RemoveAllListeners();
			}

			if (m_uiPlayersRoomController.BtnNewGame != null)
			{
				m_uiPlayersRoomController.BtnNewGame.onClick.RemoveAllListeners();
			}
		}

		if (Gem.HasInstance && m_aiChatCallLater != null)
		{
			Gem.instance.StopCoroutine(m_aiChatCallLater);
		}
		
		m_uiPlayersRoomController = null;
		PlayersRoomParams = null;
		m_aiChatCallLater = null;
	}

	public override void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			_onClickBtnBack();
		}
	}
	
	private void _onEndGame()
	{
		m_uiPlayersRoomController.Game = PlayersRoomParams.Game;
		int index = 0;
		if (PlayersRoomParams.Game != null && PlayersRoomParams.Game.Players != null)
		{
			foreach (GamePlayer gamePlayer in PlayersRoomParams.Game.Players)
			{
				// A player is flagged as winner when the game is not a draw and their
				// FinalPosition is 0.
				m_uiPlayersRoomController.AddPlayerToEndLevel(gamePlayer, index, (!PlayersRoomParams.NotifyGameFinishedDTO.IsDraw && gamePlayer.FinalPosition == 0));
				++index;
			}
		}

		Player player = Main.instance.Player;
		float xpCurrPercent = 0;
		// The level before this game is worked out from XP minus what was won: with 1200 XP and
		// 300 won, it is the level for 900 XP, and xpCurrPercent receives the progress within it.
		int oldLvl = PlayerXPLevelUtil.GetLevel(player.CurrXP - PlayersRoomParams.NotifyGameFinishedDTO.XPWon, out xpCurrPercent);
		// The third value is levels gained plus CurrXPPC, so going from level 3 to 4 gives 1 +
		// CurrXPPC; the position passed is -5 for a draw, otherwise the local player's
		// FinalPosition.
		m_uiPlayersRoomController.InitEndLevel(oldLvl, xpCurrPercent, player.CurrLevel - oldLvl + player.CurrXPPC, PlayersRoomParams.NotifyGameFinishedDTO.IsDraw ? -5 : PlayersRoomParams.Game.GetPlayerByKey(player.Key).FinalPosition, PlayersRoomParams.NotifyGameFinishedDTO.MoneyWon);
		m_uiPlayersRoomController.PlayEndGameAnim(0.5f);
	}

	private void _onClickBtnBack()
	{
		Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1.0f);
		BackToHome = true;
		FSM.ChangeState("CleanUpGame");
	}
	
	private void _onClickBtnNewGame()
	{
		Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1.0f);
		BackToHome = false;
		FSM.ChangeState("CleanUpGame");
	}
}
