/*
 * Shows one player's name, avatar and running total score, and a countdown bar that grows over
 * that player's turn. SetDatas fills the view from a PlayerScoresObject, and LevelIsFinished adds
 * level scores to the shown total. StartTimer or TimeoutStart grow the timer bar, and a coroutine
 * turns on a tint flash five seconds before the end. The bar's tween only advances through this
 * component's Update. The countdown ends when the tween finishes, when the player shoots (once
 * BallIsInited has subscribed to the ball), or when IsCurrentPlayer is set false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObvoVan;
using UnityEngine.UI;

public class PlayerTotalScoreDisplayer : MonoBehaviour
{
    public Image IcnCurrentPlayer;
    public Image ImgAvatar;
    public Image BackgroundPlayer;
    public Image BackgroundTimerPlayer;
    public Text TxtTotalScore;
    public Text TxtPlayerName;
    public TintFlashImage TintFlashImage;

    /// <summary>
    /// Colour set stored by SetDatas; both backgrounds and the flash tint come from it.
    /// </summary>
    private PlayerScoresColoursBase m_playerScoreColours;

    /// <summary>
    /// Non-null while a countdown runs; StartTimer refuses to start another until StopTimer or the
    /// finish callback clears it.
    /// </summary>
    private Tween m_tweenTimer;
    /// <summary>
    /// Countdown length in seconds, 20 by default from Awake; TimeoutStart overwrites it for that
    /// timer and every later StartTimer.
    /// </summary>
    private float m_timerSecs;
    private Coroutine m_hurryUpCoroutine;

    /// <summary>
    /// Total shown in TxtTotalScore, seeded from Player.TotalScore and increased by each
    /// LevelIsFinished.
    /// </summary>
    private int m_currentScore;

    /// <summary>
    /// Gets the player.
    /// </summary>
    /// <value>The player.</value>
    public GamePlayer Player { get; private set; }

    /// <summary>
    /// Gets the color of the player scores.
    /// </summary>
    /// <value>The color of the player scores.</value>
    public PlayerScoresColoursBase PlayerScoresColours { get { return m_playerScoreColours; } }

    /// <summary>
    /// Gets the message displayed.
    /// </summary>
    /// <value>The message displayed.</value>
    public ChatMsgDisplayed ChatMsgDisplayed { get; private set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is current player.
    /// </summary>
    /// <value><c>true</c> if this instance is current player; otherwise, <c>false</c>.</value>
    public bool IsCurrentPlayer
    {
        get { return IcnCurrentPlayer != null ? IcnCurrentPlayer.enabled : false; }
        set
        {
            // Losing the turn ends any running countdown before the current-player icon is hidden.
            if (!value)
            {
                StopTimer();
            }
            IcnCurrentPlayer.enabled = value;
        }
    }

    #region MonoBehaviour
    private void Awake()
    {
        // Deactivate this component at start to avoid showing it in initial position, it will be reset and activate on method Init
        gameObject.SetActive(false);

        ChatMsgDisplayed = new ChatMsgDisplayed();

        m_timerSecs = 20f;
    }

    public void OnDestroy()
    {
        // Listeners are detached so the tween and the ball can no longer call back into this
        // destroyed component.
        if (m_tweenTimer != null)
        {
            m_tweenTimer.SignalOnFinished -= _onTweenTimerIsFinished;
            m_tweenTimer.Destroy();
        }

        if (Player != null && Player.Ball != null)
        {
            Player.Ball.SignalOnShoot -= _onPlayerShoot;
        }

        if (m_hurryUpCoroutine != null && Gem.HasInstance)
        {
            Gem.instance.StopCoroutine(m_hurryUpCoroutine);
        }

        Player = null;
        IcnCurrentPlayer = null;
        ImgAvatar = null;
        BackgroundPlayer = null;
        BackgroundTimerPlayer = null;
        TxtTotalScore = null;
        TxtPlayerName = null;
        m_playerScoreColours = null;
        m_tweenTimer = null;
        TintFlashImage = null;
        m_hurryUpCoroutine = null;
    }
    #endregion

    #region Public methods
    public void Init()
    {
        // A y scale of 0 leaves the timer bar empty until StartTimer grows it.
        BackgroundTimerPlayer.gameObject.transform.localScale = new Vector3(1, 0);

        m_currentScore = 0;

        // Activate this component
        gameObject.SetActive(true);
    }

    public void Update()
    {
        // The tween is not updated elsewhere here; the countdown only advances while this runs
        // each frame.
        if (m_tweenTimer == null)
        {
            return;
        }
        m_tweenTimer.Update();
    }

    public void SetDatas(PlayerScoresObject playerScoresObject)
    {
        Player = playerScoresObject.Player;
        // The avatar loads asynchronously; _onProfileImageLoaded sets the sprite when the texture
        // arrives.
        if (Player.ImageURL != null)
        {
            Player.LoadImageTexture2D(_onProfileImageLoaded);
        }

        m_playerScoreColours = playerScoresObject.PlayerScoreColours;
        IsCurrentPlayer = playerScoresObject.IsCurrentPlayer;

        BackgroundPlayer.color = m_playerScoreColours.COLOR_BACKGROUND_GAME;
        BackgroundTimerPlayer.color = m_playerScoreColours.COLOR_BACKGROUND_TIMER;

        // The hurry-up flash takes the game background as its original colour and the timer colour
        // as its tint.
        TintFlashImage.OriginalColour = BackgroundPlayer.color;
        TintFlashImage.Tint = BackgroundTimerPlayer.color;

        TxtPlayerName.text = PlayerNicknameUtil.GetNicknameForDisplay(Player);
        // Shows the stored total; level scores from LevelIsFinished are added on top of it.
        m_currentScore = Player.TotalScore;
        TxtTotalScore.text = Player.TotalScore + "";

        TintFlashImage.enabled = false;

        // The scores object is destroyed once its values are copied, so no reference to it should
        // be kept.
        playerScoresObject.Destroy();
    }

    public void LevelIsFinished(int playerScore, ScoreStatus scoreStatus)
    {
        // Example: a stored total of 120 and a level score of 30 show 150.
        m_currentScore += playerScore;
        TxtTotalScore.text = m_currentScore + "";
    }

    public void BallIsInited()
    {
        // Must be called after the player's ball exists; a shot then ends the countdown through
        // _onPlayerShoot.
        if (Player.Ball != null)
        {
            Player.Ball.SignalOnShoot += _onPlayerShoot;
        }
    }

    public void StartTimer()
    {
        if (m_tweenTimer != null)
        {
            UnityEngine.Debug.Log("[PlayerTotalScoreDisplayer.StartTimer] the tween timer is maybe played cause it's not null, the timer has to be stopped to start a new one");
            return;
        }

        // The bar restarts empty and is scaled to full height over m_timerSecs seconds.
        BackgroundTimerPlayer.gameObject.transform.localScale = new Vector3(1, 0);
        m_tweenTimer = new Tween(BackgroundTimerPlayer.gameObject);
        m_tweenTimer.SignalOnFinished += _onTweenTimerIsFinished;
        m_tweenTimer.TweenScale(new Vector3(1, 1), "linear", m_timerSecs);

        // Example: with the default 20 seconds the flash is enabled after 15 seconds, leaving 5
        // seconds of warning.
        m_hurryUpCoroutine = Gem.Catapult.StartCoroutine(_waitToHurryUpTime(m_timerSecs - 5));
    }

    public void StopTimer()
    {
        if (m_hurryUpCoroutine != null)
        {
            Gem.instance.StopCoroutine(m_hurryUpCoroutine);
        }
        m_hurryUpCoroutine = null;

        if (TintFlashImage != null)
        {
            TintFlashImage.enabled = false;
        }

        // With no tween running, only the hurry-up state is reset and the bar's scale is left
        // unchanged.
        if (m_tweenTimer == null)
        {
            return;
        }

        if (BackgroundTimerPlayer != null)
        {
            // An x scale of 0 hides the bar sideways after an interrupted countdown.
            BackgroundTimerPlayer.gameObject.transform.localScale = new Vector3(0f, 1);
        }

        m_tweenTimer.SignalOnFinished -= _onTweenTimerIsFinished;
        m_tweenTimer.Destroy();
        m_tweenTimer = null;
    }

    public void TimeoutStart(float secs)
    {
        m_timerSecs = secs;
        StartTimer();
    }
    #endregion

    #region Private methods
    private IEnumerator _waitToHurryUpTime(float sec)
    {
        yield return new WaitForSeconds(sec);
        TintFlashImage.enabled = true;
    }

    #endregion

    #region Callbacks
    private void _onPlayerShoot(Vec3Int dir, int force, int numShots)
    {
        StopTimer();
    }

    private void _onTweenTimerIsFinished(Tween tween)
    {
        // A completed countdown leaves the bar empty again. The tween is cleared first, so the
        // StopTimer call below only cancels the hurry-up coroutine and the flash.
        BackgroundTimerPlayer.gameObject.transform.localScale = new Vector3(1, 0);
        m_tweenTimer.SignalOnFinished -= _onTweenTimerIsFinished;
        m_tweenTimer.Destroy();
        m_tweenTimer = null;
        StopTimer();
    }

    private void _onProfileImageLoaded(Texture2D texture)
    {
        if (texture == null)
        {
            UnityEngine.Debug.LogError("Couldn't load the player's profile image");
            return;
        }

        // The texture can arrive after OnDestroy has cleared the avatar reference.
        if (ImgAvatar == null)
        {
            return;
        }

        // Crops a square from the texture's bottom-left corner using the shorter side. For
        // example, a 200×150 texture gives a 150×150 sprite pivoted at its centre.
        float val = (texture.width < texture.height) ? texture.width : texture.height;
        ImgAvatar.sprite = Sprite.Create(texture, new Rect(0, 0, val, val), new Vector2(0.5f, 0.5f));
    }
    #endregion
}
