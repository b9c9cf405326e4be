/*
 * Drives the in-game HUD for a two-player match, binding one Game instance to two
 * PlayerScoresDisplayer slots, the menu and chat toggles, a feedback text and a sound/FX system.
 * Assigning Game subscribes to that game's level, player, chat and connection signals, and then
 * replays the current level and player so the displayers match the game's state right away.
 * Players are bound through PlayerJoined, which hooks each GamePlayer's timeout-start signal; a
 * timeout start then adds that player's timeout and grace-period handlers. Update ticks the play
 * objects, the feedback scale tween and the chat bubbles each frame. Init must run before
 * PlayerJoined or chat handling, because it creates the chat list and wires the buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

using ObvoVan;
using static ObvoVan.Gem;

public class GameUIController : UIControllerBase
{ 
    #region constants
    /// <summary>
    /// Shared by every instance and captured only once, on the first Init where it is still 0;
    /// ShowFeedbackText scales its fontScale argument from this base.
    /// </summary>
    private static int m_txtFeedbackDefaultFontSize = 0;
    /// <summary>
    /// Resting local position of TxtFeedback, captured alongside the default font size;
    /// ShowFeedbackText adds its yOffset to this value instead of to the current position, so
    /// offsets never build up.
    /// </summary>
    private static Vector3 m_txtFeedbackDefaultPos = Vector3.zero;
    #endregion //constants

    #region public fields and properties
    public bool IsInited { get; private set; }
    public bool IsSetUpForStart { get; private set; }
    /// <summary>
    /// Write-only binding. It detaches every handler from the previous game before attaching to the
    /// new one, so swapping games or assigning null never leaves duplicate or stale subscriptions.
    /// </summary>
    public Game Game
    {
        set
        {
            if (m_game != null)
            {
                m_game.SignalOnCurrLevelChange -= _onCurrLevelChange;
                m_game.SignalOnCurrPlayerChange -= _onCurrPlayerChange;
                m_game.SignalOnAddChatMsg -= _onAddChatMsg;
                m_game.SignalOnPlayerLeft -= _onPlayerLeft;
                m_game.SignalOnPlayerRejoining -= _onPlayerRejoining;
            }

            m_game = value;
            if (m_game != null)
            {
                m_game.SignalOnCurrLevelChange += _onCurrLevelChange;
                m_game.SignalOnCurrPlayerChange += _onCurrPlayerChange;
                m_game.SignalOnAddChatMsg += _onAddChatMsg;
                m_game.SignalOnPlayerLeft += _onPlayerLeft;
                m_game.SignalOnPlayerRejoining += _onPlayerRejoining;

                // Course is optional; without one, the level name and jackpot labels are cleared
                // rather than keeping the previous game's text.
                TxtLevelName.text = (m_game.Course != null) ? m_game.Course.GetNameForDisplay() : String.Empty;
                TxtMoneyToWin.text = (m_game.Course != null) ? m_game.Course.Jackpot + String.Empty : String.Empty;

                // Replays the current state through the same handlers the signals use, because a
                // game assigned mid-match will not raise a change event for a level or player that
                // is already current.
                if (m_game.CurrLevel != null)
                {
                    _onCurrLevelChange(m_game.CurrLevel);
                }
                if (m_game.CurrPlayer != null)
                {
                    _onCurrPlayerChange(m_game.CurrPlayer);
                }

                // Every visibility toggle below calls SetActive only when the state differs from
                // useGui, so reassigning the same kind of game leaves the objects untouched.
                bool useGui = m_game.TypeAsGameType.ShouldUseGUI();

                // hide game gui on training
                if (MenusContainer != null && MenusContainer.activeSelf != useGui)
                {
                    MenusContainer.SetActive(useGui);
                }
                if (ChatToggle != null && ChatToggle.gameObject.activeSelf != useGui)
                {
                    ChatToggle.gameObject.SetActive(useGui);
                }
                if (TxtMoneyToWin != null && TxtMoneyToWin.gameObject.activeSelf != useGui)
                {
                    TxtMoneyToWin.gameObject.SetActive(useGui);
                }
                if (IcnMoneyToWin != null && IcnMoneyToWin.gameObject.activeSelf != useGui)
                {
                    IcnMoneyToWin.gameObject.SetActive(useGui);
                }
                if (TxtLevelName != null && TxtLevelName.gameObject.activeSelf != useGui)
                {
                    TxtLevelName.gameObject.SetActive(useGui);
                }

                // init train gui
                if (m_game.TypeAsGameType.IsTraining() && TrainingUIController != null)
                {
                    TrainingUIController.gameObject.SetActive(true);
                }
            }
        }
    }
    #endregion //public fields and properties

    #region inspector public fields and properties
    [Header("Top menu bar")]
    public PlayerScoresDisplayer Player1;
    public PlayerScoresDisplayer Player2;
    public Menu Menu; 
    public ChatBoxDisplayer Chat;
    public GameObject ChatMsgDisplayer;
    public Text TxtLevelName;
    public Text TxtMoneyToWin;
    public Image IcnMoneyToWin;
    public Button MenuButton;
    public MenuToggleButton MenuToggle;
    public Button ChatButton;
    public ChatToggleButton ChatToggle;
    public GameObject MenusContainer;
    public GameObject BgTop;

    [Header("In-game feedback")]
    public Text TxtFeedback;
    public InGamePlayerMsg PlayerUIMsg;
    public ShootFromCenterDisplayer ShootFromCenterDisplayer;
    public EndGameScore EndGameScore;

    [Header("Sub-UI controllers")]
    public TutoUIController TutoUIController;
    public TrainingUIController TrainingUIController;
    public TieBreakUIController TieBreakUI;
    public PlayersRoomUIController PlayersRoomUIController;

    [Header("Misc")]
    public GameSFXSystem GameSFXSystem;
    public GameObject ChatsContainer;
    #endregion //inspector public fields and properties

    #region delegates
    /// <summary>
    /// Event cleared in OnDestroy; nothing in this class raises it.
    /// </summary>
    public delegate void SignalOnEndLevelHiddenHander();
    public event SignalOnEndLevelHiddenHander SignalOnEndLevelHidden;
    #endregion //delegates

    #region private fields and properties
    private Game m_game = null;
    /// <summary>
    /// One ChatMsgDisplayed slot per joined player displayer, with duplicates kept out in
    /// PlayerJoined. Update ticks these slots and _onAddChatMsg hands each new bubble to the
    /// sender's slot.
    /// </summary>
    private List<ChatMsgDisplayed> m_chatMsgDisplayed = null;
    /// <summary>
    /// Created lazily on the first scaled feedback text and reused afterwards; it is ticked
    /// manually in Update rather than running by itself.
    /// </summary>
    private Tween m_tween;
    /// <summary>
    /// Handles for pending coroutines, kept so a newer call can stop the older wait before it
    /// fires.
    /// </summary>
    private Coroutine m_hideTextFeedbackCoroutine = null;
    private Coroutine m_yourTurnFeedbackCoroutine = null;
    /// <summary>
    /// Timestamp of the last collision that actually played an effect, compared against
    /// m_collisionDelay to throttle hit effects.
    /// </summary>
    private long m_lastCollisionTime;
    private long m_collisionDelay = 10; // 10ms
    private FadingComponent m_txtFeedbackFC;
    #endregion //private fields and properties

    #region public methods 
    /// <summary>
    /// Runs only once per instance because of IsInited. The else branch applies only if the list
    /// already exists without Init having run; it destroys and forgets any displayed bubbles.
    /// </summary>
    public override void Init()
    {
        if (IsInited)
        {
            return;
        }
        IsInited = true;

        base.Init();

        if (m_chatMsgDisplayed == null)
        {
            m_chatMsgDisplayed = new List<ChatMsgDisplayed>();
        }
        else
        {
            CleanChats();
            m_chatMsgDisplayed.Clear();
        }


        // Listeners are removed before being added, so each button and the chat box end up with
        // exactly one handler from this class.
        MenuButton.onClick.RemoveAllListeners();
        ChatButton.onClick.RemoveAllListeners();
        Chat.SignalOnClickBtn -= _onPlayerSendChat;
        MenuButton.onClick.AddListener(_onClickOnMenu);
        ChatButton.onClick.AddListener(_onClickOnChat);
        Chat.SignalOnClickBtn += _onPlayerSendChat;

        if (m_txtFeedbackDefaultFontSize == 0)
        {
            // Falls back to a 100 base size when no feedback text is assigned, which keeps later
            // size scaling from collapsing to zero.
            m_txtFeedbackDefaultFontSize = TxtFeedback != null ? TxtFeedback.fontSize : 100;
            m_txtFeedbackDefaultPos = TxtFeedback != null ? TxtFeedback.transform.localPosition : Vector3.zero;
        }
    }

    public override void OnDestroy() 
    {
        // Teardown runs in order: stop coroutines, detach from the chat box, the players' timeout
        // signals, the buttons, the tween and the fade component, and only then null out the
        // references those steps read.
        base.OnDestroy();

        StopAllCoroutines();
        SignalOnEndLevelHidden = null;

        if (Chat != null)
        {
            Chat.SignalOnClickBtn -= _onPlayerSendChat;
        }

        // Must run while Player1 and Player2 are still assigned, because with no argument it
        // unsubscribes through their Player fields.
        _clearPlayerSignals();

        if (MenuButton != null)
        {
            MenuButton.onClick.RemoveAllListeners();
        }

        if (ChatButton != null)
        {
            ChatButton.onClick.RemoveAllListeners();
        }

        if (m_tween != null)
        {
            m_tween.Destroy();
        }

        if (m_chatMsgDisplayed != null)
        {
            CleanChats();
            m_chatMsgDisplayed.Clear();
        }

        if (m_txtFeedbackFC != null)
        {
            m_txtFeedbackFC.SignalOnFinished -= _onTxtFeedbackFaded;
        }

        // nullify fields
        Game = null;
        SignalOnEndLevelHidden = null;
        Player1 = null;
        Player2 = null;
        Menu = null;
        Chat = null;
        ChatMsgDisplayer = null;
        TxtLevelName = null;
        TxtMoneyToWin = null;
        IcnMoneyToWin = null;
        MenuButton = null;
        MenuToggle = null;
        ChatButton = null;
        ChatToggle = null;
        MenusContainer = null;
        BgTop = null;
        TxtFeedback = null;
        PlayerUIMsg = null;
        ShootFromCenterDisplayer = null;
        EndGameScore = null;
        TutoUIController = null;
        TrainingUIController = null;
        TieBreakUI = null;
        PlayersRoomUIController = null;
        GameSFXSystem = null;
        ChatsContainer = null;

        m_game = null;
        m_chatMsgDisplayed = null;
        m_tween = null;
        m_hideTextFeedbackCoroutine = null;
        m_yourTurnFeedbackCoroutine = null;
        m_txtFeedbackFC = null;
    }

    /// <summary>
    /// Drops a collision that comes within m_collisionDelay timestamp units of the last one that
    /// played. For example, with the last at 1000 and a delay of 10, a call at 1005 is ignored
    /// (1005 &lt; 1010) and a call at 1010 plays.
    /// </summary>
    public void HasCollision(Vector3 position)
    {
        long currentTime = DateTime.Now.GetLocalFlashTimestamp();
        if (currentTime < m_lastCollisionTime + m_collisionDelay)
        {
            return;
        }
        // Forces a fixed depth of 8 for the hit effect; the caller's z value is discarded.
        position.z = 8.0f;
        m_lastCollisionTime = currentTime;
        GameSFXSystem.PlayFX("hit", position, Vector3.zero);
    }

    /// <summary>
    /// Each FX helper passes an effect key and a rotation to GameSFXSystem.PlayFX; only the water
    /// and black-hole effects are rotated by 180 degrees.
    /// </summary>
    public void PlayFallInWaterFX(Vector3 position)
    {
        GameSFXSystem.PlayFX("fallInWater", position, new Vector3(0, 180.0f));
    }

    public void PlayFallInBlackHoleFX(Vector3 position)
    {
        GameSFXSystem.PlayFX("fallInBlackHole", position, new Vector3(0, 0, 180.0f));
    }

    public void PlayPositionBallFX(Vector3 position)
    {
        GameSFXSystem.PlayFX("positionStart", position, Vector3.zero);
    }

    public void PlayWallBrokenFX(Vector3 position)
    {
        GameSFXSystem.PlayFX("wallBroken", position, Vector3.zero);
    }

    /// <summary>
    /// Reuses the black-hole effect key and rotation, so a killed ball looks the same as a ball
    /// falling into a black hole.
    /// </summary>
    public void PlayKillBallFX(Vector3 position)
    {
        GameSFXSystem.PlayFX("fallInBlackHole", position, new Vector3(0, 0, 180.0f));
    }

    /// <summary>
    /// Per-frame tick for objects that have no update loop of their own: the shared play objects,
    /// the feedback scale tween and the chat bubble timers.
    /// </summary>
    public void Update()
    {
        if (Main.instance.PlayGameObjs != null)
        {
            Main.instance.PlayGameObjs.Update();
        }

        if (m_tween != null && !m_tween.IsFinished)
        {
            m_tween.Update();
        }

        // Holding the primary mouse button cancels a pending "your turn" prompt, so a player who
        // has already started acting is not shown it.
        if (m_yourTurnFeedbackCoroutine != null && Input.GetMouseButton(0))
        {
            StopCoroutine(m_yourTurnFeedbackCoroutine);
            m_yourTurnFeedbackCoroutine = null;
        }

        if (m_chatMsgDisplayed == null || m_chatMsgDisplayed.Count == 0)
        { // no msg displayed, nothing to do
            return;
        }
        // Timed-out slots are only destroyed, not removed; the slots stay in the list so later
        // chat messages from the same player can reuse them.
        List<ChatMsgDisplayed> toDestroy = new List<ChatMsgDisplayed>();
        foreach (ChatMsgDisplayed msg in m_chatMsgDisplayed)
        {
            msg.Update();
            if (msg.IsTimeOut)
            {
                toDestroy.Add(msg);
            }            
        }

        if (toDestroy.Count > 0)
        {
            foreach (ChatMsgDisplayed msg in toDestroy)
            { // can't remove from list inside foreach
                msg.DestroyChatMsg();
            }
        }
    }

    /// <summary>
    /// Shows msg at default size times fontScale, moved vertically by yOffset. For example, a
    /// default of 100 with a fontScale of 1.5 gives 150. With the tween, the text pops from double
    /// size to normal over 0.2s. An autoHideSeconds of 0 or less keeps the text until
    /// HideFeedbackText is called.
    /// </summary>
    public void ShowFeedbackText(string msg, float fontScale = 1.0f, float autoHideSeconds = 0, bool useScaleTween = true, float yOffset = 0)
    {
        // A new message cancels the previous auto-hide, so an older timer cannot hide this text
        // early.
        if (m_hideTextFeedbackCoroutine != null)
        {
            StopCoroutine(m_hideTextFeedbackCoroutine);
            m_hideTextFeedbackCoroutine = null;
        }

        int newFontSize = (int)(m_txtFeedbackDefaultFontSize * fontScale);
        if (TxtFeedback.fontSize != newFontSize)
        {
            TxtFeedback.fontSize = newFontSize;
        }
        Vector3 newPos = m_txtFeedbackDefaultPos;
        newPos.y += yOffset;
        TxtFeedback.transform.localPosition = newPos;
        TxtFeedback.text = msg;
        float tweenTime = 0;
        if (useScaleTween)
        {
            if (m_tween == null)
            {
                m_tween = new Tween(TxtFeedback);
            }
            tweenTime = 0.2f;
            // Scale is reset to 2 before each tween, so repeated calls restart the pop-in from the
            // same point.
            TxtFeedback.transform.localScale = Vector3.one * 2.0f;
            m_tween.TweenScale(Vector3.one, "easeOut", tweenTime,0, true);
        }
        else
        {
            TxtFeedback.transform.localScale = Vector3.one;
        }

        if (m_txtFeedbackFC == null)
        {
            m_txtFeedbackFC = TxtFeedback.GetComponent<FadingComponent>();
        }
        // Disabling the fade component stops any fade left over from an earlier hide, so the new
        // text stays fully shown.
        m_txtFeedbackFC.enabled = false;
        TxtFeedback.gameObject.SetActive(true);
        if (autoHideSeconds > 0)
        {
            // The wait includes the tween time, so the text stays readable for the full requested
            // time after the pop-in. For example, 2s of auto-hide waits 2.2s.
            m_hideTextFeedbackCoroutine = StartCoroutine(_waitThenHideTextFeedback(autoHideSeconds + tweenTime));
        }
    }

    /// <summary>
    /// Starts a fade rather than hiding at once; _onTxtFeedbackFaded deactivates the text when the
    /// fade component reports it is finished.
    /// </summary>
    public void HideFeedbackText()
    {
        if (TxtFeedback != null && TxtFeedback.gameObject != null)
        {
            if (m_txtFeedbackFC == null)
            {
                m_txtFeedbackFC = TxtFeedback.GetComponent<FadingComponent>();
            }
            // Subscribed on every hide and removed in _onTxtFeedbackFaded, so each completed fade
            // cleans up its own handler.
            m_txtFeedbackFC.SignalOnFinished += _onTxtFeedbackFaded;
            m_txtFeedbackFC.enabled = true;
        }

        if (m_tween != null)
        {
            // Jumps the scale tween to its end, so a text hidden during its pop-in fades at normal
            // scale.
            m_tween.AdvanceToFinish();
        }
    }

    /// <summary>
    /// Stops both players' timers and detaches their timeout handlers, so signals from the previous
    /// match cannot reach the displayers.
    /// </summary>
    public void ResetForStartGame()
    {
        Player1.StopTimer();
        Player2.StopTimer();
        _clearPlayerSignals();

        IsSetUpForStart = true;
    }

    /// <summary>
    /// Marks the finished level for both displayers by comparing the two players' scores for that
    /// level. For example, scores of 3 and 5 give LOSE for Player1 and WIN for Player2, and equal
    /// scores give DRAWN to both.
    /// </summary>
    public void LevelIsEnd(int levelEndIndex)
    {
        if (levelEndIndex < 0 || levelEndIndex > m_game.Levels.Count)
        {
            Debug.Log("[GameUIController.LevelIsEnd] can't update the score of last level cause the levelEndIndex (" + levelEndIndex + ") is out of bound (num levels:" + m_game.Levels.Count + ")");
            return;
        }
        int p1Level = Player1.Player.GetScoreForLevel(levelEndIndex);
        int p2Level = Player2.Player.GetScoreForLevel(levelEndIndex);

        if (p1Level == p2Level)
        {
            Player1.LevelIsFinished(p1Level, levelEndIndex, ScoreStatus.DRAWN);
            Player2.LevelIsFinished(p2Level, levelEndIndex, ScoreStatus.DRAWN);
        }
        else if (p1Level > p2Level)
        {
            Player1.LevelIsFinished(p1Level, levelEndIndex, ScoreStatus.WIN);
            Player2.LevelIsFinished(p2Level, levelEndIndex, ScoreStatus.LOSE);
        }
        else
        {
            Player1.LevelIsFinished(p1Level, levelEndIndex, ScoreStatus.LOSE);
            Player2.LevelIsFinished(p2Level, levelEndIndex, ScoreStatus.WIN);
        }
    }

    /// <summary>
    /// Syncs both displayers to the game's current level index before telling them the balls exist.
    /// </summary>
    public void BallsInited()
    {
        Player1.CurrLevelIndex = m_game.CurrLevelIndex;
        Player2.CurrLevelIndex = m_game.CurrLevelIndex;
        Player1.BallIsInited();
        Player2.BallIsInited();
    }

    /// <summary>
    /// Builds one NOT_PLAYED status per level in the game, so 3 levels give three entries. The same
    /// list instance is passed to both displayers.
    /// </summary>
    public void ActivePlayerDisplayers()
    {
        List<ScoreStatus> levelsStatus = new List<ScoreStatus>();
        for (int i = 0, count = m_game.Levels.Count; i < count; ++i)
        {
            levelsStatus.Add(ScoreStatus.NOT_PLAYED);
        }
        Player1.CreateScores(levelsStatus, false);
        Player2.CreateScores(levelsStatus, false);
    }

    /// <summary>
    /// Index 0 binds the player to Player1 and marks it current; any other index goes to Player2.
    /// The old timeout-start handler is removed first, so a player who joins again is not
    /// subscribed twice.
    /// </summary>
    public void PlayerJoined(GamePlayer player, int index)
    {
        if (player == null)
        {
            return;
        }
        _clearPlayerSignals(player);
        PlayerScoresObject pso = new PlayerScoresObject();
        pso.Player = player;
        pso.Player.SignalOnTimeoutStart += _onTimeoutStart;
        pso.PlayerScoreColours = player.CurrentPlayerColour;

        if (pso.PlayerScoreColours == null)
        {
            Debug.LogWarning("[GameUIController.PlayerJoined] the CurrentPlayerColour of player:" + player.Key + " is null so we setted a red colour");
            pso.PlayerScoreColours = new PlayerScoresColoursRed();
        }

        if (index == 0)
        {
            pso.IsCurrentPlayer = true;
            Player1.SetDatas(pso);
            // The list needs Init to have run; the IndexOf check keeps each displayer's chat slot
            // in the list only once.
            if (m_chatMsgDisplayed.IndexOf(Player1.ChatMsgDisplayed) == -1)
            {
                m_chatMsgDisplayed.Add(Player1.ChatMsgDisplayed);
            }
        }
        else
        {
            pso.IsCurrentPlayer = false;
            Player2.SetDatas(pso);
            if (m_chatMsgDisplayed.IndexOf(Player2.ChatMsgDisplayed) == -1)
            {
                m_chatMsgDisplayed.Add(Player2.ChatMsgDisplayed);
            }
        }
    }

    public void CleanPopupGame()
    {
        if (UIMessageInfo != null && UIMessageInfo.IsShowing)
        {
            UIMessageInfo.Hide(true, true);
        }
    }
    #endregion //public methods

    #region private methods
    /// <summary>
    /// Clears its own handle before hiding, so ShowFeedbackText does not try to stop a coroutine
    /// that has already finished.
    /// </summary>
    private IEnumerator _waitThenHideTextFeedback(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        m_hideTextFeedbackCoroutine = null;
        HideFeedbackText();
    }

    /// <summary>
    /// Play objects are told about every player change, including training; the displayer highlight
    /// below applies only to games that use the GUI.
    /// </summary>
    private void _onCurrPlayerChange(GamePlayer currPlayer)
    {
        if (Main.instance.PlayGameObjs != null && currPlayer != null)
        {
            Main.instance.PlayGameObjs.CurrPlayerChange(currPlayer.IsMainPlayer);
        }

        if (m_game == null || !m_game.TypeAsGameType.ShouldUseGUI())
        { // only update this in real games
            return;
        }


        if (Player1 != null && Player2 != null)
        {
            // Player2 takes the opposite of Player1, so a currPlayer that matches neither
            // displayer marks Player2 as current.
            Player1.IsCurrentPlayer = Player1.Player == currPlayer;
            Player2.IsCurrentPlayer = !Player1.IsCurrentPlayer;
        }
    }

    private void _onCurrLevelChange(Level currLevel)
    {
        if (m_game == null || !m_game.TypeAsGameType.ShouldUseGUI())
        { // only update this in real games
            return;
        }

        if (currLevel == null)
        {
            Debug.Log("[_onCurrLevelChange] the level setted is null ");
            return;
        }

        if (Player1 != null && Player2 != null)
        {
            Player1.CurrLevelIndex = m_game.CurrLevelIndex;
            Player2.CurrLevelIndex = m_game.CurrLevelIndex;
        }
    }

    /// <summary>
    /// Unlike the signal handlers, this proceeds when no game is assigned and clears both
    /// current-player flags.
    /// </summary>
    public void ResetCurrentPlayerScores()
    {
        if (m_game != null && !m_game.TypeAsGameType.ShouldUseGUI())
        { // only update this in real games
            return;
        }

        if (Player1 != null)
        {
            Player1.IsCurrentPlayer =false;
        }
        if (Player2 != null)
        {
            Player2.IsCurrentPlayer = false;
        }
    }

    public void CleanChats()
    {
        if (m_chatMsgDisplayed == null)
        {
            return;
        }
        foreach (ChatMsgDisplayed msg in m_chatMsgDisplayed)
        {
            msg.DestroyChatMsg();
        }
    }

    /// <summary>
    /// Ignores the message when the local player's chat setting is off or when either displayer has
    /// no player. The bubble is created under ChatsContainer, placed last so it draws on top, and
    /// given unit scale after being parented.
    /// </summary>
    private void _onAddChatMsg(ChatMsgType chatMsgType, long golfUid)
    {
        if ((Main.instance != null) && (Main.instance.Player != null) && (!Main.instance.Player.ChatSetting))
        { // disable in settings
            return;
        }
        if (Player1 == null || Player1.Player == null || Player2 == null || Player2.Player == null)
        { // we should have something but we don't
            return;
        }
        GameObject chatMsg = (GameObject)Instantiate(ChatMsgDisplayer, Vector3.zero, Quaternion.identity);
        chatMsg.transform.SetParent(ChatsContainer.transform);
        chatMsg.transform.SetAsLastSibling();
        chatMsg.transform.localScale = Vector3.one;
        PlayerScoresDisplayer psd = Player1;
        int playerIndex = 0;
        // Any golfUid that does not match Player2 is treated as Player1, including IDs that match
        // neither player.
        if (golfUid == Player2.Player.GolfUID)
        {
            psd = Player2;
            playerIndex = 1;
        }

        ChatMsgDisplayer cmd = chatMsg.GetComponent<ChatMsgDisplayer>();
        cmd.Text = chatMsgType.Translate();
        cmd.PositionForBall(psd.Player.Ball, playerIndex);
        cmd.SetColour(psd.PlayerScoresColours.COLOR_BACKGROUND);
        psd.ChatMsgDisplayed.ChatMsgDisplayer = cmd;

        // Plays the chat sound only for messages from the player who is not the main player.
        if (!psd.Player.IsMainPlayer)
        {
            Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CHAT_MSG, 1);
        }
    }

    /// <summary>
    /// Starts the countdown on the matching displayer, found by GolfUID, and hooks that player's
    /// timeout handlers. It then picks a prompt: a main player with no shots yet or a dead ball
    /// gets "you start" at once, any other main-player turn gets "your turn" after 2s, and an
    /// opponent gets "opponent start" only on its first shot as the starting player.
    /// </summary>
    private void _onTimeoutStart(GamePlayer gamePlayer, float secs)
    {
        // A new turn cancels any delayed prompt from the previous turn, so only the latest one can
        // appear.
        if (m_yourTurnFeedbackCoroutine != null)
        {
            StopCoroutine(m_yourTurnFeedbackCoroutine);
            m_yourTurnFeedbackCoroutine = null;
        }

        if (Player1 != null && Player1.Player.GolfUID == gamePlayer.GolfUID)
        {
            Player1.TimeoutStart(secs);
            _addTimeoutSignals(Player1.Player);
        }
        else if (Player2 != null && Player2.Player.GolfUID == gamePlayer.GolfUID)
        {
            Player2.TimeoutStart(secs);
            _addTimeoutSignals(Player2.Player);
        }

        if (gamePlayer.IsMainPlayer)
        {
            if (gamePlayer.Ball != null && (gamePlayer.Ball.CurrNumShots == 0 || gamePlayer.Ball.IsDead))
            { // is a new turn from the beguining, we show a yout do start
                if (PlayerUIMsg != null)
                {
                    PlayerUIMsg.SetMessage(gamePlayer, Localise.Get(LocaliseConstants.GAME_MSG_YOU_START));
                    PlayerUIMsg.ShowAndAutoHide(1.0f, true);
                }
            }
            else
            {
                m_yourTurnFeedbackCoroutine = StartCoroutine(_waitThenShowMainPlayerYourTurn(2));
            }
        }
        else
        {
            if (gamePlayer.Ball != null && gamePlayer.Ball.CurrNumShots == 0 && m_game.StartingPlayerIndex == m_game.GetPlayerIndex(gamePlayer))
            {
                if (PlayerUIMsg != null)
                { // the other player start this level
                    PlayerUIMsg.SetMessage(gamePlayer, Localise.Get(LocaliseConstants.GAME_MSG_OPPONENT_START));
                    PlayerUIMsg.ShowAndAutoHide(1.0f, true);
                }
            }
        }
    }

    /// <summary>
    /// Shows the prompt for Main.instance.Player rather than for the player whose turn started;
    /// this runs only on the main player's path.
    /// </summary>
    private IEnumerator _waitThenShowMainPlayerYourTurn(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        m_yourTurnFeedbackCoroutine = null;
        if (PlayerUIMsg != null)
        {
            PlayerUIMsg.SetMessage(Main.instance.Player, Localise.Get(LocaliseConstants.GAME_MSG_YOUR_TURN));
            PlayerUIMsg.ShowAndAutoHide(0.5f, true);
        }
    }
        
    /// <summary>
    /// Keeps the menu and the chat panel from being open at the same time. On opening, BgTop is
    /// moved to the last sibling and an open chat panel is closed; on closing, BgTop goes back to
    /// the first sibling.
    /// </summary>
    private void _onClickOnMenu()
    {
        Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1);

        if (!Menu.IsVisible)
        {
            BgTop.transform.SetAsLastSibling();
            if (Chat.IsVisible)
            {
                ChatToggle.ToggleMenu();
            }
        }
        else
        {
            BgTop.transform.SetAsFirstSibling();
        }
        MenuToggle.ToggleMenu();
    }

    /// <summary>
    /// Mirror of _onClickOnMenu: opening the chat closes an open menu and raises BgTop, and closing
    /// the chat lowers BgTop.
    /// </summary>
    private void _onClickOnChat()
    { 
        Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1);

        if (!Chat.IsVisible)
        {
            BgTop.transform.SetAsLastSibling();
            if (Menu.IsVisible)
            {
                MenuToggle.ToggleMenu();
            }
        }
        else
        {
            BgTop.transform.SetAsFirstSibling();
        }
        ChatToggle.ToggleMenu();
    }

    /// <summary>
    /// Handles both the timeout and the grace-period signals, which are wired together in
    /// _addTimeoutSignals.
    /// </summary>
    private void _onTimeout(GamePlayer gamePlayer)
    {
        if (gamePlayer.IsMainPlayer && PlayerUIMsg != null)
        { // only show msg for main player
            PlayerUIMsg.SetMessage(gamePlayer, Localise.Get(LocaliseConstants.GAME_MSG_TIMEOUT));
            PlayerUIMsg.ShowAndAutoHide(0.5f, false);
        }
    }

    private void _onPlayerSendChat(ChatMsgType type)
    {
        // An empty slot list means no player has joined yet, so sending is refused before reaching
        // the game service.
        if (m_chatMsgDisplayed.Count <= 0)
        {
            Debug.LogWarning("Player try to send a chat but chat msg displayed isn't inited");
            return;
        }
        if (Main.instance.CatapultGame != null && Main.instance.Player.CurrGame != null)
        {
            Main.instance.CatapultGame.PlayerSendChatMsg(Main.instance.Player.CurrGame.Key, Main.instance.Player.CurrGame.TypeAsGameType, type);
        }
        else
        {
            Debug.Log("[ChatButton.OnClickButton] can't send the chat msg cause the Main is may null (" + Main.instance + ") or it's the CatapultGame");
        }
    }

    /// <summary>
    /// Detaches itself and disables the fade, leaving the component ready for the next
    /// ShowFeedbackText.
    /// </summary>
    private void _onTxtFeedbackFaded()
    {
        if (m_txtFeedbackFC != null)
        {
            m_txtFeedbackFC.SignalOnFinished -= _onTxtFeedbackFaded;
            m_txtFeedbackFC.enabled = false;
        }

        TxtFeedback.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only a dropped connection greys out the player's displayer and shows the prompt; other leave
    /// reasons change nothing here.
    /// </summary>
    private void _onPlayerLeft(GamePlayer gamePlayer, int oldPlayerIndex)
    {
        if (gamePlayer.PlayerHasDroppedConnection)
        {
            if (Player1 != null && Player1.Player == gamePlayer)
            {
                Player1.IsPlayerDisable(true);
            }
            else if (Player2 != null && Player2.Player == gamePlayer)
            {
                Player2.IsPlayerDisable(true);
            }
       
            if (PlayerUIMsg != null)
            {
                PlayerUIMsg.SetMessage(gamePlayer, Localise.Get(LocaliseConstants.GAME_MSG_OPPONENT_DROPPED_CONNECTION));
                PlayerUIMsg.ShowAndAutoHide(1.5f, true);
            }
        }
    }

    /// <summary>
    /// Re-enables whichever displayer holds this player. The reconnecting prompt is shown even when
    /// neither displayer matches.
    /// </summary>
    private void _onPlayerRejoining(GamePlayer gamePlayer)
    {
        if (Player1 != null && Player1.Player == gamePlayer)
        {
            Player1.IsPlayerDisable(false);
        }
        else if (Player2 != null && Player2.Player == gamePlayer)
        {
            Player2.IsPlayerDisable(false);
        }

        if (PlayerUIMsg != null)
        {
            PlayerUIMsg.SetMessage(gamePlayer, Localise.Get(LocaliseConstants.GAME_MSG_OPPONENT_RECONNECTING));
            PlayerUIMsg.ShowAndAutoHide(1.5f, true);
        }
    }

    /// <summary>
    /// With an argument, detaches only that player's handlers; with no argument, detaches the
    /// handlers of both players currently held by the displayers.
    /// </summary>
    private void _clearPlayerSignals(GamePlayer gamePlayer = null)
    {
        if (gamePlayer != null)
        {
            gamePlayer.SignalOnTimeoutStart -= _onTimeoutStart;
            gamePlayer.SignalOnTimeout -= _onTimeout;
            gamePlayer.SignalOnTimeoutGracePeriod -= _onTimeout;
        }
        else
        {
            if (Player1 != null && Player1.Player != null)
            {
                Player1.Player.SignalOnTimeoutStart -= _onTimeoutStart;
                Player1.Player.SignalOnTimeout -= _onTimeout;
                Player1.Player.SignalOnTimeoutGracePeriod -= _onTimeout;
            }
            if (Player2 != null && Player2.Player != null)
            {
                Player2.Player.SignalOnTimeoutStart -= _onTimeoutStart;
                Player2.Player.SignalOnTimeout -= _onTimeout;
                Player2.Player.SignalOnTimeoutGracePeriod -= _onTimeout;
            }
        }
    }

    /// <summary>
    /// Routes both the timeout and the grace-period signals to _onTimeout; the removals before the
    /// additions keep repeated timeout starts from stacking handlers.
    /// </summary>
    private void _addTimeoutSignals(GamePlayer gamePlayer)
    {
        if(gamePlayer == null)
        {
            return;
        }
        gamePlayer.SignalOnTimeout -= _onTimeout; // never allow multiple signals
        gamePlayer.SignalOnTimeoutGracePeriod -= _onTimeout; // never allow multiple signals
        gamePlayer.SignalOnTimeout += _onTimeout;
        gamePlayer.SignalOnTimeoutGracePeriod += _onTimeout;
    }

    #endregion //private methods
}
