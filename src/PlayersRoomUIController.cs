/*
 * Drives the players-room screen around a match: it fills the per-player panels before a game,
 * shows countdowns, feedback text and chat bubbles during it, and runs the end-of-game sequence
 * after it. The end sequence runs in a fixed order: AddPlayerToEndLevel fills the panels and picks
 * the winner's status text, InitEndLevel stores the XP, position and money values, and
 * PlayEndGameAnim starts a delayed coroutine. That coroutine scales the status text in; when the
 * shared tween finishes, _continueAnim runs UpdateLevelXp, and when the XP bar tween finishes,
 * _onXpUpdateFinished plays the coin animations. Update drives the shared tween, times out the
 * fireworks and expires chat bubbles each frame.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using ObvoVan;
using UnityEngine.UI;

public class PlayersRoomUIController : UIControllerBase
{
	public Button BtnBack = null;
	public Button BtnNewGame = null;
	public Text TxtNewGame = null;
	public ChatBoxDisplayer Chat = null;
	public Button ChatButton = null;
	public ChatToggleButton ChatToggle = null;
	public CourseDisplayer CourseDisplayer = null;
	public GameObject ChatMsgDisplayer = null;
	public Text TextScoreSeparator = null;
	public Text TextVersus = null;
	public PlayerImageNameDisplayer[] PlayersDisplayer = null;
	public Text TxtFeedback = null;
	public GameObject FXContener = null;
	public FireworkSystem FireworkSystem = null;
	public List<AnimationsContener> Animations = null;
	public FadingComponent FadingComponentPlayerInvited = null;
	public CountdownDisplayer CountdownDisplayer = null;
	public FadingComponent BtnBackFadingComponent = null;

	/// <summary>
	/// Final-position value that skips the defeat sound and, when money was won, plays the coin
	/// animation on every entry of Animations.
	/// </summary>
	private const int FINAL_POSITION_PLAYER_LEFT = -5;
	/// <summary>
	/// Seconds between the victory sound and the fireworks becoming active.
	/// </summary>
	private const float FIREWORK_DELAY = 4.2f;

	/// <summary>
	/// -1 until AddPlayer or AddPlayerToEndLevel sees the main player; InitEndLevel refuses to run
	/// while it is out of range.
	/// </summary>
	private int m_mainPlayerIndex = -1;

	private Game m_game = null;

	/// <summary>
	/// Seconds of accumulated frame time after which Update hides the fireworks and switches back
	/// to the home music.
	/// </summary>
	private static float M_MAX_TIME_FIREWORK = 5f;

	private int m_moneyWon = 0;
	/// <summary>
	/// True while this controller is subscribed to the main player's XP tween signal, so OnDestroy
	/// knows to unsubscribe.
	/// </summary>
	private bool m_tweenXpTweening = false;
	private PlayerImageNameDisplayer m_mainPlayer;
	private float m_xpPcAfterUpdate = 0f;

	/// <summary>
	/// One slot per player of the current game, indexed like the non-random player panels; rebuilt
	/// by the Game setter and cleared by Reset.
	/// </summary>
	private ChatMsgDisplayed[] m_chatMsgDisplayed = null;
	private int m_txtFeedbackDefaultFontSize;
	private Coroutine m_hideTextFeedbackCoroutine;

	/// <summary>
	/// Single tween shared by the countdown and the end-game status text; it is created on first
	/// use, so its target object is whichever one the creating method passed.
	/// </summary>
	private Tween m_tween = null;

	private bool m_isWaitingOpponent = false;

	private List<float> m_positionYPlayers = null;

	private Text m_txtEndGameStatus = null;
	private int m_finalPosition = 0;
	private Coroutine m_startAnimEndGame;

	private float m_currentTimeFireWork = 0f;

	private string m_opponentPlayerKey = null;
	private Button m_btnInviteFriend = null;
	private Coroutine m_startFireworksWithDelay;

	public Game Game
	{
		set
		{
			// Assigning a game shows its course and replaces any existing chat slots with empty
			// ones, one per player of the game type; a null game only logs a warning.
			m_game = value;
			if(m_game != null)
			{
				if(this.CourseDisplayer != null)
				{
					this.CourseDisplayer.gameObject.SetActive(true);
					this.CourseDisplayer.Course = m_game.Course;
				}
				// Existing bubbles are destroyed before the array is replaced, otherwise they
				// would stay on screen with no slot left to expire them.
				if(m_chatMsgDisplayed != null)
				{
					foreach(var chat in m_chatMsgDisplayed)
						chat.DestroyChatMsg();
					m_chatMsgDisplayed = null;
				}
				var countPlayers = m_game.TypeAsGameType.NumPlayers();
				m_chatMsgDisplayed = new ChatMsgDisplayed[countPlayers];
				for(var i = 0; i < countPlayers; ++i)
					m_chatMsgDisplayed[i] = new ChatMsgDisplayed();
			}
			else
				UnityEngine.Debug.LogWarning("the game is null");
		}
	}

	#region MonoBehaviour
	/// <summary>
	/// Hides every panel, the score separator, course, fireworks, countdown and versus text, and
	/// disables the back button; later calls reveal only what the current phase needs.
	/// </summary>
	public void Awake()
	{
		if(this.PlayersDisplayer != null)
		{
			foreach(var player in this.PlayersDisplayer)
				player.gameObject.SetActive(false);
		}

		if(TextScoreSeparator != null)
			TextScoreSeparator.gameObject.SetActive(false);

		if(CourseDisplayer != null)
			CourseDisplayer.gameObject.SetActive(false);

		if(FireworkSystem != null)
			FireworkSystem.gameObject.SetActive(false);

		if(CountdownDisplayer != null)
			CountdownDisplayer.gameObject.SetActive(false);

		// hide VS
		if(TextVersus != null)
			TextVersus.gameObject.SetActive(false);

		if(BtnBack != null)
			BtnBack.interactable = false;
	}	
	public override void Init()
	{
		// Waiting for an opponent means the state machine is not yet in the players-room state;
		// this choice decides between the versus text and recording panel positions.
		m_isWaitingOpponent = !(ObvoVan.Gem.FSM.CurrState is StatePlayersRoom);

		// Removing the listeners before adding them keeps repeated Init calls from registering the
		// chat handlers twice.
		this.ChatButton.onClick.RemoveAllListeners();
		Chat.SignalOnClickBtn -= _onPlayerSendChat;

		this.ChatButton.onClick.AddListener(_onClickOnChat);
		Chat.SignalOnClickBtn += _onPlayerSendChat;
		Chat.Type = MenuType.GAME;

		// Remembered as the base that ShowFeedbackText scales; 100 is used when there is no
		// feedback text.
		m_txtFeedbackDefaultFontSize = TxtFeedback != null ? TxtFeedback.fontSize : 100;
	
		if(m_isWaitingOpponent)
		{
			// display VS
			if(TextVersus != null)
			{
				TextVersus.text = ObvoVan.Gem.Localise.Get(LocaliseConstants.GAME_MSG_VERSUS);
				TextVersus.gameObject.SetActive(true);
			}
		}
		else
		{
			// Records each player panel's starting local Y position, in panel order.
			m_positionYPlayers = new List<float>();
			if(this.PlayersDisplayer != null)
			{
				PlayerImageNameDisplayer player;
				var size = this.PlayersDisplayer.Count();
				for(var i = 0; i < size; i++)
				{
					player = this.PlayersDisplayer[i];
					m_positionYPlayers.Add(player.transform.localPosition.y);
				}
			}

		}
	}
	public void Update()
	{
		// The tween is advanced manually here rather than by itself, so it only moves while this
		// component updates.
		if(m_tween != null && !m_tween.IsFinished)
			m_tween.Update(); 

		if(Input.GetKeyDown(KeyCode.Space))
			PlayersDisplayer[m_mainPlayerIndex].XPBarDisplayer.UpdateLevelTest();

		// check if firework is active
		if(FireworkSystem != null && FireworkSystem.isActiveAndEnabled)
		{
			// The elapsed time grows only while the firework object is active; once it is hidden,
			// this branch stops running.
			m_currentTimeFireWork += Time.deltaTime;

			if(m_currentTimeFireWork >= M_MAX_TIME_FIREWORK)
			{
				FireworkSystem.gameObject.SetActive(false);
				ObvoVan.Gem.SoundManager.PlayMusic(Main.instance.MainSounds.MUSIC_HOME, 0.8f);
			}
		}

		if(m_chatMsgDisplayed == null || m_chatMsgDisplayed.Length == 0)
			return;

		// Expired bubbles are collected first and destroyed after the loop, so the array is not
		// changed while it is iterated.
		List<ChatMsgDisplayed> timeOuts = new List<ChatMsgDisplayed>();
		foreach(var chat in m_chatMsgDisplayed)
		{
			chat.Update();
			if(chat.IsTimeOut)
				timeOuts.Add(chat);
		}
		
		if(timeOuts.Count > 0)
		{
			foreach(var timeOut in timeOuts)
				timeOut.DestroyChatMsg();
		}
	}
	/// <summary>
	/// Unsubscribes every signal and listener this controller added, stops pending end-game
	/// coroutines and drops all references.
	/// </summary>
	public override void OnDestroy()
	{
		base.OnDestroy();

		BtnBack.onClick.RemoveAllListeners();
		this.ChatButton.onClick.RemoveAllListeners();
		if(Chat != null)
			Chat.SignalOnClickBtn -= _onPlayerSendChat;

		// Only unsubscribes while the XP tween subscription is still flagged as active.
		if(m_tweenXpTweening && m_mainPlayer != null)
			m_mainPlayer.XPBarDisplayer.SignalOnTweenXPFinished -= this._onXpUpdateFinished;

		if(m_tween != null)
		{
			m_tween.SignalOnFinished -= _continueAnim;
			m_tween.Destroy();
		}

        if (ObvoVan.Gem.HasInstance)
        {
            ObvoVan.Gem.SoundManager.StopSFX();
        }
		
		if(m_startAnimEndGame != null)
			StopCoroutine(m_startAnimEndGame);
		
		if(m_startFireworksWithDelay != null)
			StopCoroutine(m_startFireworksWithDelay);

		if(m_btnInviteFriend != null)
			m_btnInviteFriend.onClick.RemoveAllListeners();

		if(Main.HasInstance && Main.instance.Player != null && Main.instance.Player.Friends != null)
			Main.instance.Player.Friends.SignalOnAddFriend -= this._onCheckAddFriend;

		BtnBack = null;
		BtnNewGame = null;
		TxtNewGame = null;
		Chat = null;
		ChatButton = null;
		ChatToggle = null;
		CourseDisplayer = null;
		ChatMsgDisplayer = null;
		TextScoreSeparator = null;
		TextVersus = null;
		PlayersDisplayer = null;
		TxtFeedback = null;
		FXContener = null;
		FireworkSystem = null;
		Animations = null;
		FadingComponentPlayerInvited = null;
		CountdownDisplayer = null;
		BtnBackFadingComponent = null;
		m_game = null;
		m_mainPlayer = null;
		m_chatMsgDisplayed = null;
		m_tween = null;
		m_hideTextFeedbackCoroutine = null;
		m_positionYPlayers = null;
		m_txtEndGameStatus = null;
		m_startAnimEndGame = null;
		m_opponentPlayerKey = null;
		m_startFireworksWithDelay = null;
	}
	#endregion

	/// <summary>
	/// Hides all player panels, destroys chat bubbles and forgets the main player index; the Game
	/// setter has to run again before chat can be shown.
	/// </summary>
	public void Reset()
	{
		if(PlayersDisplayer != null)
		{
			var size = PlayersDisplayer.Length;
			for(var i = 0; i < size; i++)
		 	    this.PlayersDisplayer[i].gameObject.SetActive(false);
		}

		if(m_chatMsgDisplayed != null)
		{
			foreach(var chat in m_chatMsgDisplayed)
				chat.DestroyChatMsg();
			m_chatMsgDisplayed = null;
		}
		m_mainPlayerIndex = -1;
	}
	/// <summary>
	/// Fills panel index with a player; indexes past the array and missing panels are ignored. For
	/// the main player, it also records the index and panel for the XP and chat steps.
	/// </summary>
	public void AddPlayer(GamePlayer player, int index)
	{
		if(PlayersDisplayer == null || index >= PlayersDisplayer.Length)
			return;

		var playerDisplayer = PlayersDisplayer[index];
		if(playerDisplayer == null)
			return;

		playerDisplayer.SetPlayer(player);
		if(playerDisplayer.XPBarDisplayer != null)
			playerDisplayer.XPBarDisplayer.UpdateLevel(player.CurrLevel);
		
		playerDisplayer.gameObject.SetActive(true);

		if(!player.IsMainPlayer)
		{
			// here we should use only the ball but when we come from a game the playerBall isn't really set volontary (because display players stuff here for various reason)
			var mainPlayerBall = Main.instance.Player.PlayerBall != null ? Main.instance.Player.PlayerBall.GetBallGraphicsForMainPlayer() : PlayerBall.DEFAULT_GRAPHICS;

			var opponentBall =  player.PlayerBall != null ? player.PlayerBall.GetBallGraphicsForOpponent(mainPlayerBall) : PlayerBall.DEFAULT_GRAPHICS_OPPONENT;
			player.CurrentPlayerColour = new PlayerScoresColoursCustom(opponentBall.SpriteColour);
		}

		playerDisplayer.PlayerColour(player.CurrentPlayerColour);
		
		if(player.IsMainPlayer)
		{
			m_mainPlayerIndex = index;
			m_mainPlayer = PlayersDisplayer[index];
		}
	}
	/// <summary>
	/// Shows an invited user in green and makes the invited-player fader loop over 2 seconds
	/// between alpha 1 and 0.4, keeping its alpha when disabled.
	/// </summary>
	public void AddInvitedPlayer(UserDTO player, int index)
	{
		if(PlayersDisplayer == null || index >= PlayersDisplayer.Length)
			return;

		var playerDisplayer = PlayersDisplayer[index];
		if(playerDisplayer == null)
			return;
		
		playerDisplayer.SetPlayer(player);
		if(playerDisplayer.XPBarDisplayer != null)
			playerDisplayer.XPBarDisplayer.UpdateLevel(player.CurrLevel);
		
		playerDisplayer.gameObject.SetActive(true);
		playerDisplayer.PlayerColour(new PlayerScoresColoursGreen());

		if(FadingComponentPlayerInvited != null)
		{
			FadingComponentPlayerInvited.FadingDuration = 2f;
			FadingComponentPlayerInvited.MinAlpha = 0.4f;
			FadingComponentPlayerInvited.Alpha = 1f;
			FadingComponentPlayerInvited.Repeat = true;
			FadingComponentPlayerInvited.ResetAlphaOnDisable = false;
			FadingComponentPlayerInvited.enabled = true;
		}
	}
	/// <summary>
	/// Fills an end-of-game panel; unlike AddPlayer, it does not check index against the array
	/// length.
	/// </summary>
	public void AddPlayerToEndLevel(GamePlayer player, int index, bool hasWin)
	{
		if(PlayersDisplayer != null)
		{
			var playerDisplayer = this.PlayersDisplayer[index];
			playerDisplayer.SetPlayer(player);
			playerDisplayer.PlayerColour(player.CurrentPlayerColour);
	
			playerDisplayer.gameObject.SetActive(true);
			// A player who left shows "X" instead of a score.
			if(player.PlayerHasLeft)
				playerDisplayer.PlayerEndLevelDisplayer.TextScore.text = "X";
			else
				playerDisplayer.PlayerEndLevelDisplayer.TextScore.text = player.TotalScore + string.Empty;

			playerDisplayer.PlayerEndLevelDisplayer.TextScore.gameObject.SetActive(true);
			if(hasWin)
			{
				playerDisplayer.PlayerEndLevelDisplayer.TextVictoryState.text = ObvoVan.Gem.Localise.Get(LocaliseConstants.GAME_VICTORY);
				// The winner's victory text is kept for _playEndGameStatusTween; with no winner,
				// the end animation and XP update never start.
				m_txtEndGameStatus = playerDisplayer.PlayerEndLevelDisplayer.TextVictoryState;
			}

			if(player.IsMainPlayer)
			{
				playerDisplayer.PlayerEndLevelDisplayer.BarXP.SetActive(true);
				playerDisplayer.XPBarDisplayer.Player = Main.instance.Player;
				// the xp update
				m_mainPlayerIndex = index;
				m_mainPlayer = playerDisplayer;
				playerDisplayer.XPBarDisplayer.UpdateLevel(player.CurrLevel);
			}
			else
			{
				playerDisplayer.XPBarDisplayer.StarContener.gameObject.SetActive(false);
				playerDisplayer.PlayerEndLevelDisplayer.TxtOpponentLevel.text = player.CurrLevel + string.Empty;
				playerDisplayer.PlayerEndLevelDisplayer.GoStar.SetActive(true);
				playerDisplayer.PlayerEndLevelDisplayer.TxtOpponentLevel.gameObject.SetActive(true);

				// Records the opponent and its add-friend button only for non-AI games where the
				// opponent is not already a friend by key, golf id or Facebook id.
				if(!m_game.TypeAsGameType.IsAI() && !Main.instance.Player.Friends.HasFriend(player.Key, player.GolfUID, player.FacebookID))
				{
					m_opponentPlayerKey = player.Key;
					m_btnInviteFriend = playerDisplayer.PlayerEndLevelDisplayer.BtnAddFriends;
				}
			}
		}
	}
	/// <summary>
	/// Shows a random placeholder player in green; AddChatMsg skips such panels when counting
	/// slots.
	/// </summary>
	public void AddRandomPlayer(int index)
	{
		if(PlayersDisplayer == null || index >= PlayersDisplayer.Length)
			return;

		var playerDisplayer = PlayersDisplayer[index];
		if(playerDisplayer == null)
			return;
		playerDisplayer.SetRandomPlayer();
		playerDisplayer.PlayerColour(new PlayerScoresColoursGreen()); // set the green colour
		playerDisplayer.gameObject.SetActive(true);
	}

	/// <summary>
	/// Sets the main bar to the previous level and pre-game XP, and stores the values used by the
	/// later steps. Here InitPlayerXp gets false, while UpdateLevelXp passes true and then waits
	/// for the tween-finished signal.
	/// </summary>
	public void InitEndLevel(int previousLevel, float xpPCBeforeUpdate, float xpPCAfterUpdate, int finalPosition, int moneyWon)
	{
		if(m_mainPlayerIndex <= -1 || m_mainPlayerIndex >= PlayersDisplayer.Count())
		{
			UnityEngine.Debug.LogError("[Init] the mainPlayerIndex:"+ m_mainPlayerIndex+" is out of range of playersDisplayer ("+PlayersDisplayer.Count()+") array we can't update their infos for end course");
			return;
		}

		if(TextScoreSeparator != null)
			TextScoreSeparator.gameObject.SetActive(true);

		PlayerImageNameDisplayer playerDisplayer = PlayersDisplayer[m_mainPlayerIndex];
		playerDisplayer.XPBarDisplayer.UpdateLevel(previousLevel);
		playerDisplayer.XPBarDisplayer.InitPlayerXp(xpPCBeforeUpdate, false);	

		m_moneyWon = moneyWon;
		m_xpPcAfterUpdate = xpPCAfterUpdate;
		m_finalPosition = finalPosition;
	}
	/// <summary>
	/// Subscribes to the XP bar's finished signal before starting the bar, so _onXpUpdateFinished
	/// runs when it ends; the XP sound plays only for a positive gain.
	/// </summary>
	public void UpdateLevelXp()
	{
		if(m_mainPlayer == null)
		{
			UnityEngine.Debug.LogError("[UpdateLevelXp] try to update the lvl of the main player but the player displayer is null");
		}
		m_tweenXpTweening = true;
		m_mainPlayer.XPBarDisplayer.SignalOnTweenXPFinished += this._onXpUpdateFinished;
		
    	if(m_xpPcAfterUpdate > 0f)
	        ObvoVan.Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_WINNING_XP, 1f);

		m_mainPlayer.XPBarDisplayer.InitPlayerXp(m_xpPcAfterUpdate, true);
	}

	/// <summary>
	/// Shows a chat bubble above the sender's panel unless the local player turned chat off. The
	/// slot index counts non-random panels before the sender: for panels [random, B, sender], index
	/// is 1.
	/// </summary>
	public void AddChatMsg(ChatMsgType chatMsgType, long golfUid)
	{
		if(Main.instance != null && Main.instance.Player != null && !Main.instance.Player.ChatSetting)
			return;

		PlayerImageNameDisplayer nameDisplayer = null;
		var index = 0;
		foreach(var display in this.PlayersDisplayer)
		{
			if(display.IsRandom)
				continue;
			if(display.Player.GolfUID == golfUid)
				nameDisplayer = display;
			if(nameDisplayer != null)
				continue;

			++index;
		}

		// When no panel matches, index equals the number of non-random panels, so this bounds
		// check may return before the not-found error below.
		if(m_chatMsgDisplayed.Length <= 0 || index >= m_chatMsgDisplayed.Length)
		{
			UnityEngine.Debug.LogWarning("Player try to send a chat but chat msg displayed out of bound, index:"+index+" bound:"+m_chatMsgDisplayed.Length);
			return;
		}

		if(nameDisplayer == null)
		{
			UnityEngine.Debug.LogError("[AddChatMsg] impossible to display the chat cause we don't find the player who send it golfUID:"+golfUid);
			return;
		}

		// create the chat here
		GameObject chatGo = UnityEngine.Object.Instantiate(this.ChatMsgDisplayer, Vector3.zero, Quaternion.identity) as GameObject;
		// The bubble is parented three levels above the avatar's parent, so it sits outside the
		// avatar's own container.
		chatGo.transform.SetParent(nameDisplayer.PlayerAvatar.gameObject.transform.parent.transform.parent.transform.parent.transform);
		chatGo.transform.SetAsLastSibling();
		chatGo.transform.localScale = Vector3.one;

		var chatMsg = chatGo.GetComponent<ChatMsgDisplayer>();
		chatMsg.Text = chatMsgType.Translate();
		
		// move to have the chat on top of the player name and avatar
		Vector3 positionOffset = Vector3.zero;
		var sizeMsg = chatMsg.gameObject.GetComponent<RectTransform>();
		var sizePlayerContener = nameDisplayer.PlayerAvatar.transform.parent.transform.parent.gameObject.GetComponent<RectTransform>();
		// Places the bubble just above the player container: with container height 200, bubble
		// height 80 and container local Y 10, y is 100 + 40 + 10 = 150.
		positionOffset.y += sizePlayerContener.rect.height * 0.5f + sizeMsg.rect.height * 0.5f + nameDisplayer.PlayerAvatar.transform.parent.transform.parent.gameObject.transform.localPosition.y;
		positionOffset.x = nameDisplayer.PlayerAvatar.transform.parent.transform.parent.gameObject.transform.localPosition.x;
		chatMsg.PositionDisplayerInPlayersRoom(positionOffset, Main.instance.IsPortrait && index == 0);
		chatMsg.SetColour(nameDisplayer.BackgroundColourPlayer.color);

		// Filling the slot lets Update time the bubble out.
		m_chatMsgDisplayed[index].ChatMsgDisplayer = chatMsg;

		if(!nameDisplayer.Player.IsMainPlayer)
			ObvoVan.Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CHAT_MSG, 1f);
	}

	/// <summary>
	/// Shows the number at font scale 1 and scales it from 2 down to 1 over one second.
	/// </summary>
	public void ShowCountdownSeconds(int seconds)
	{
		this.ShowFeedbackText(seconds+string.Empty, 1f);

		if(m_tween == null)
			m_tween = new Tween(this.TxtFeedback.gameObject);

		this.TxtFeedback.transform.localScale = Vector3.one * 2;
		m_tween.TweenScale(Vector3.one, "easeOut", 1, 0, true);
	}

	public void HideFeedbackText()
	{
		this.TxtFeedback.gameObject.SetActive(false);
		// Finishing the tween leaves the text at its target scale instead of midway.
		if(m_tween != null)
			m_tween.AdvanceToFinish();
	}
	/// <summary>
	/// Any pending auto-hide is cancelled first, so an older timer cannot hide a newer message. The
	/// font size is the default times fontScale, truncated: 100 × 1.5 gives 150.
	/// </summary>
	public void ShowFeedbackText(string msg, float fontScale = 1f, float autoHideSeconds = 0f)
	{
	    if (m_hideTextFeedbackCoroutine != null)
	    {
	        StopCoroutine(m_hideTextFeedbackCoroutine);
	        m_hideTextFeedbackCoroutine = null;
	    }

		int scaledFontSize = (int)(m_txtFeedbackDefaultFontSize * fontScale);
		if(this.TxtFeedback.fontSize != scaledFontSize)
			this.TxtFeedback.fontSize = scaledFontSize;


		this.TxtFeedback.text = msg;
		this.TxtFeedback.gameObject.SetActive(true);
	    // Zero or negative autoHideSeconds leaves the text shown until HideFeedbackText is called.
	    if (autoHideSeconds > 0)
	        m_hideTextFeedbackCoroutine = StartCoroutine(_waitThenHideTextFeedback(autoHideSeconds));
	}

	public void PlayEndGameAnim(float seconds)
	{
		// The coroutine runs on Main.instance, not on this component.
		m_startAnimEndGame = Main.instance.StartCoroutine(_playEndGameStatusTween(seconds));
	}

	/// <summary>
	/// Without a fader, only the button object is toggled. With a fader, the button becomes
	/// clickable, and the fader restarts from alpha 0 unless it is already at 1.
	/// </summary>
	public void ShowBtnBack()
	{
		if(BtnBackFadingComponent == null && BtnBack == null)
			return;

		if(BtnBackFadingComponent == null)
		{
			BtnBack.gameObject.SetActive(true);
		 	return;
		}

		BtnBack.interactable = true;

		if(BtnBackFadingComponent.Alpha == 1f)
			return;

		UnityEngine.Debug.LogWarning("ShowBtnBack");
		BtnBackFadingComponent.Alpha = 0f;
		BtnBackFadingComponent.enabled = true;
	}
	/// <summary>
	/// Mirror of ShowBtnBack: the button stops being clickable, and the fader restarts from alpha 1
	/// unless it is already at 0.
	/// </summary>
	public void HideBtnBack()
	{
		if(BtnBackFadingComponent == null && BtnBack == null)
			return;

		if(BtnBackFadingComponent == null)
		{
			BtnBack.gameObject.SetActive(false);
		 	return;
		}

		BtnBack.interactable = false;

		if(BtnBackFadingComponent.Alpha == 0f)
			return;

		BtnBackFadingComponent.Alpha = 1f;
		BtnBackFadingComponent.enabled = true;
	}

	#region private
	private IEnumerator _playEndGameStatusTween(float seconds)
	{
		yield return new WaitForSeconds(seconds);

		if(this.m_txtEndGameStatus != null)
		{
			if(m_tween == null)
				m_tween = new Tween(this.m_txtEndGameStatus);

			this.m_txtEndGameStatus.transform.localScale = Vector3.one * 2;
			// When the scale tween finishes, _continueAnim starts the XP step.
			m_tween.SignalOnFinished += _continueAnim;
			m_tween.TweenScale(Vector3.one, "easeOut", 0.7f, 0, true);

			this.m_txtEndGameStatus.gameObject.SetActive(true);

			// Position 0 gets the victory sound and delayed fireworks; every other position except
			// FINAL_POSITION_PLAYER_LEFT gets the defeat sound.
			if(m_finalPosition == 0)
			{
				ObvoVan.Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_VICTORY, 1f);
				m_startFireworksWithDelay = Main.instance.StartCoroutine(_activeFirework(FIREWORK_DELAY));
			}
			else if(m_finalPosition != FINAL_POSITION_PLAYER_LEFT)
			{
				// player loose
				ObvoVan.Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_DEFEAT, 1f);
			}
		}
	}
	/// <summary>
	/// Unsubscribes itself first so later uses of the shared tween do not start the XP update
	/// again.
	/// </summary>
	private void _continueAnim(Tween tween)
	{
		if(tween != null)
			tween.SignalOnFinished -= _continueAnim;

		UpdateLevelXp();
	}


	private IEnumerator _waitThenHideTextFeedback(float seconds)
	{
	    yield return new WaitForSeconds(seconds);
	    // The handle is cleared before hiding, so ShowFeedbackText does not try to stop a finished
	    // coroutine.
	    m_hideTextFeedbackCoroutine = null;
		HideFeedbackText();
	}

	// event
	private void _onXpUpdateFinished()
	{
        // With no money won, it returns before clearing the flag or unsubscribing, so OnDestroy
        // still removes the handler.
        if(m_moneyWon <= 0)
            return;

		m_tweenXpTweening = false;
		m_mainPlayer.XPBarDisplayer.SignalOnTweenXPFinished -= this._onXpUpdateFinished;
		
		if(m_finalPosition == 0)
		{
			// Position 0 plays the coin and player animations only on the main player's entry.
			if(m_moneyWon > 0 && Animations != null && Animations[m_mainPlayerIndex] != null)
			{
				Animations[m_mainPlayerIndex].PlayCoinsAnimation();
				Animations[m_mainPlayerIndex].PlayPlayerAnimation();
				ObvoVan.Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_WINNING_COINS, 1f);
			}
		}
		else if(m_finalPosition == FINAL_POSITION_PLAYER_LEFT)
		{
			if(m_moneyWon > 0 && Animations != null)
			{
				for(var i = 0; i < Animations.Count; ++i)
				{
					Animations[i].PlayCoinsAnimation();
					if(m_mainPlayerIndex == i)
						Animations[i].PlayPlayerAnimation();
				}
				ObvoVan.Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_WINNING_COINS, 1f);
			}
		}
	}

	private void _onClickOnChat()
	{
		ObvoVan.Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1f);
		ChatToggle.ToggleMenu();
	}

	/// <summary>
	/// Sends the chosen chat message for this game to every player key in it, through the catapult
	/// game service when one exists.
	/// </summary>
	private void _onPlayerSendChat(ChatMsgType type)
	{
		// seems to not be inited yet
		if(m_chatMsgDisplayed.Length <= 0)
		{
			UnityEngine.Debug.LogWarning("Player try to send a chat but chat msg displayed isn't inited");
			return;
		}

		// send chat msg
		if(Main.instance.CatapultGame != null)
		{
			List<string> listPlayers = new List<string>();
			foreach(var player in m_game.Players)
				listPlayers.Add(player.Key);

			Main.instance.CatapultGame.PlayerSendChatMsg(m_game.Key, m_game.TypeAsGameType, type, listPlayers, false);
		}
		else
			UnityEngine.Debug.Log("[ChatButton.OnClickButton] can't send the chat msg cause the Main is may null (" + Main.instance + ") or it's the CatapultGame");
	}

	/// <summary>
	/// Activates the fireworks under FXContener after the delay and clears the stored handle;
	/// Update then hides them after M_MAX_TIME_FIREWORK.
	/// </summary>
	private IEnumerator _activeFirework(float delay = 0)
	{
		yield return new WaitForSeconds(delay);
		if(Main.HasInstance && m_startFireworksWithDelay != null)
			Main.instance.StopCoroutine(m_startFireworksWithDelay);

		m_startFireworksWithDelay = null;

		if(FireworkSystem == null)
		{
			UnityEngine.Debug.LogError("[ActiveFirework] Try to active the firework but the FireworkSystem is null, maybe forget to add it ?");
			yield break;
		}

		FireworkSystem.Contener = FXContener;
		FireworkSystem.gameObject.SetActive(true);
	}

	private void _addOpponentToFriendsList()
	{
		// Listeners are removed first, so the button cannot start a second request.
		m_btnInviteFriend.onClick.RemoveAllListeners();

		// if fb user we call server otherwise we need to do the call only when the user signs in to make it a real account
		if(!Main.instance.Player.IsFacebookUser)
		{
			// add this friend key into the player_save so we will proper send the message to the server when the player will verify his account first time
			var playerSave = PlayerSave.Get();
			playerSave.FriendKeyToAdd = m_opponentPlayerKey;
			playerSave.Save();

			ObvoVan.Gem.Scene.ChangeScene("Friends", false);
		}
		else
		{
			// Facebook players subscribe before the request, so the answer reaches
			// _onCheckAddFriend.
			Main.instance.Player.Friends.SignalOnAddFriend += this._onCheckAddFriend;
			Main.instance.Player.Friends.AddFriend(m_opponentPlayerKey);
		}
	}

	private void _onCheckAddFriend(UserDTO friend)
	{		
		// Unsubscribes on every answer, so each AddFriend request is handled once.
		Main.instance.Player.Friends.SignalOnAddFriend -= this._onCheckAddFriend;
		
		if(friend != null)
		{
			m_btnInviteFriend.gameObject.SetActive(false);

			string textFormat = ObvoVan.Gem.Localise.Get(LocaliseConstants.PLAYER_ROOM_FRIEND_IS_ADDED);
			// The localised text's tag is replaced by the friend's display nickname.
			string finalText = textFormat.Replace(LocaliseConstants.PLAYER_ROOM_FRIEND_IS_ADDED_TAG, PlayerNicknameUtil.GetNicknameForDisplay(friend));
			UIMessageInfo.Show(finalText, 0.5f, true);
			
		}
		else
			UnityEngine.Debug.LogError("[PlayersRoomUIController._onCheckAddFriend] There is a problem when we tried to add the player:"+m_opponentPlayerKey +" to the friend list");
	}

	#endregion
}
