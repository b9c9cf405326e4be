/*
 * Shows one player's row on a match scoreboard: avatar, name and level, a strip of per-level score
 * cells, a final cell counting victories, and a timer bar that shrinks during the player's turn.
 * SetDatas fills the header and then empties the PlayerScoresObject it was given. CreateScores
 * builds and lays out the cells once and makes the row visible. LevelIsFinished and UpdateShot
 * later restyle single cells by level index. Once BallIsInited subscribes to the ball's shot
 * signal, a shot updates the cell at CurrLevelIndex and stops the timer, whose Tween is advanced
 * from Update.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ObvoVan;
using System.Collections;


public class PlayerScoresDisplayer : MonoBehaviour 
{
    public Image                IcnCurrentPlayer;
    public Image                ImgAvatar;
    public Image                BorderAvatar;
    public Image                BackgroundPlayer;
    public Image                BackgroundTimerPlayer;
    public Text                 TxtPlayerLevel;
    public Text                 TxtPlayerName;
    public GameObject           ObjectLevelScore;
    public GameObject           ObjectFinalLevelScore;
    public TintFlashImage       TintFlashImage;
    public Image                IcnStar;
    public Image                IcnAvatarDisable;
    public Image                BgPlayerDisable;

    /// <summary>
    /// Assigned only through the Player property, which detaches the previous player's shot
    /// handler.
    /// </summary>
    private GamePlayer                      m_player;
    private PlayerScoresColoursBase         m_playerScoreColours;
    /// <summary>
    /// One entry per level, in level order, so a level index addresses its cell directly; stays
    /// null until CreateScores runs.
    /// </summary>
    private List<ScoresDisplayer>           m_scoresDisplayers;
    private ScoresDisplayer                 m_finalScoreDisplayer;
    private Tween                           m_tweenTimer;
    /// <summary>
    /// Counted from WIN statuses in CreateScores and incremented by LevelIsFinished; shown in the
    /// final cell.
    /// </summary>
    private int                             m_numVictories;
    /// <summary>
    /// Turn length in seconds used by StartTimer; 20 from Awake unless TimeoutStart replaces it.
    /// </summary>
    private float                           m_timerSecs;
    /// <summary>
    /// Handle of the hurry-up wait, which runs on Gem rather than on this component.
    /// </summary>
    private Coroutine                       m_hurryUpCoroutine;
    /// <summary>
    /// Static, so every row shares it: the landscape x position before the first centring shift,
    /// captured while it is still 0.
    /// </summary>
    private static float                    m_initialLocalXPos;


    /// <summary>
    /// Layout widths in UI units: the row is centred within SIZE_MAX, the header takes
    /// SIZE_PLAYER_DISPLAYER, and each level cell or the final cell is followed or separated by the
    /// borders.
    /// </summary>
    private static float SIZE_MAX                = 1136f;
    private static float SIZE_PLAYER_DISPLAYER   = 460f;
    private static float SIZE_LEVEL_SCORE        = 62f;
    private static float SIZE_LEVEL_SCORE_FINAL  = 78f;
    private static float BORDER_LEVEL_SCORE_IN   = 2f;
    private static float BORDER_LEVEL_SCORE_OUT  = 12f;

    /// <summary>
    /// Seconds a finished level's cell flashes or fades.
    /// </summary>
    private static float TIMER_ANIM_END_LEVEL    = 4f;

    #region PROPERTIES
    ////////////////////////////////////////////////
    public int CurrLevelIndex
    {
        // Only read by _onPlayerShoot to pick the cell a shot updates.
        private get;
        set;
    }

    public PlayerScoresColoursBase PlayerScoresColours
    {
        get
        {
            return m_playerScoreColours;
        }
    }

    public ChatMsgDisplayed ChatMsgDisplayed
    {
        get;
        private set;
    }

    public GamePlayer Player
    {
        get { return m_player; }
        // Unsubscribing before replacing stops an old player's shots from updating this row.
        private set
        {
            if (m_player != null && m_player.Ball != null)
            {
                m_player.Ball.SignalOnShoot -= _onPlayerShoot;
            }
            m_player = value;
        }
    }

    public bool IsCurrentPlayer
    {
        get
        {
            // Reads false when the icon reference is gone, as after OnDestroy.
            return IcnCurrentPlayer != null ? IcnCurrentPlayer.enabled : false;
        }
        set
        {
            // Losing the turn also stops the timer bar and the hurry-up flash.
            if (value == false)
            {
                StopTimer();
            }

            IcnCurrentPlayer.enabled = value;
        }
    }
    #endregion


    private void    Awake ()
    {
        // The row stays hidden until CreateScores has built and positioned its cells.
        this.gameObject.SetActive (false);
        ChatMsgDisplayed    =   new ChatMsgDisplayed ();
        m_timerSecs         = 20f;

        if (IcnAvatarDisable != null)
        {
            IcnAvatarDisable.gameObject.SetActive (false);
        }

        if (BgPlayerDisable != null)
        {
            BgPlayerDisable.gameObject.SetActive (false);
        }
    }


    /// <summary>
    /// Detaches from the ball, collapses the timer bar and stops the hurry-up wait before clearing
    /// references.
    /// </summary>
    public void OnDestroy()
    {
        if (Player != null && Player.Ball != null)
        {
            Player.Ball.SignalOnShoot -= _onPlayerShoot;
        }

        _stopTimerTween(0f);
        _stopHurryUpCoroutine();

        Player                  = null;
        IcnCurrentPlayer        = null;
        ImgAvatar               = null;
        BorderAvatar            = null;
        BackgroundPlayer        = null;
        BackgroundTimerPlayer   = null;
        TxtPlayerLevel          = null;
        TxtPlayerName           = null;
        ObjectLevelScore        = null;
        ObjectFinalLevelScore   = null;
        IcnStar                 = null;
        IcnAvatarDisable        = null;
        BgPlayerDisable         = null;

        m_playerScoreColours    = null;
        m_scoresDisplayers      = null;
        m_finalScoreDisplayer   = null;
        m_tweenTimer            = null;
        TintFlashImage          = null;
        m_hurryUpCoroutine      = null;
    }

    public void Update()
    {
        if (m_tweenTimer != null)
        {
            // Tween has no driver of its own here; without this call the timer bar would never
            // shrink or finish.
            m_tweenTimer.Update();
        }
    }

    public void SetDatas (PlayerScoresObject playerScoresObject)
    {
        Player  = playerScoresObject.Player;
        // Only requested when an image URL is set; _onProfileImageLoaded puts the result on the
        // avatar.
        if (Player.ImageURL != null)
        {
            Player.LoadImageTexture2D(_onProfileImageLoaded);
        }

        m_playerScoreColours = playerScoresObject.PlayerScoreColours;
        IsCurrentPlayer = playerScoresObject.IsCurrentPlayer;

        IcnStar.color               = m_playerScoreColours.COLOR_BACKGROUND;
        BorderAvatar.color          = m_playerScoreColours.COLOR_BACKGROUND;
        BackgroundPlayer.color      = m_playerScoreColours.COLOR_BACKGROUND_GAME;
        BackgroundTimerPlayer.color = m_playerScoreColours.COLOR_BACKGROUND_TIMER;
        // The flash alternates between the row background and the timer colour; it stays disabled
        // until the hurry-up point.
        TintFlashImage.OriginalColour = BackgroundPlayer.color;
        TintFlashImage.Tint = BackgroundTimerPlayer.color;

        TxtPlayerName.text          = PlayerNicknameUtil.GetNicknameForDisplay (Player);
        TxtPlayerLevel.text         = Player.CurrLevel + string.Empty;
        TintFlashImage.enabled      = false;

        // Nulls the object's references, so callers must read ScoresStatus before calling this.
        playerScoresObject.Destroy();
    }


    public  void    UpdateShot (int levelIndex, int numShots)
    {
        // An index beyond the built cells is silently ignored; only a missing list is logged.
        if (m_scoresDisplayers == null || m_scoresDisplayers.Count <= levelIndex)
        {
            if (m_scoresDisplayers == null)
            {
                Debug.LogError ("Error when trying to udpate the shot for a player, we tryied to updated the levelIndex:" + levelIndex + " but the m_scoresDisplayers is null");
            }
            return;
        }
        if (m_scoresDisplayers [levelIndex].TxtScore != null)
        {
            // Counts of ten or more show "X": 9 shows "9", 10 shows "X".
            m_scoresDisplayers [levelIndex].TxtScore.text  =   numShots < 10 ? numShots + string.Empty : "X";
        }
    }


    public  void    LevelIsFinished (int playerScore, int levelIndex, ScoreStatus scoreStatus)
    {
        if (m_scoresDisplayers == null || m_scoresDisplayers.Count <= levelIndex)
        {
            if (m_scoresDisplayers == null)
            {
                Debug.LogError ("Error when trying to udpate the score displayer a player, we tryied to updated the levelIndex:" + levelIndex + " but the m_scoresDisplayers is null");   
            }
            return;
        }
        ScoresDisplayer scoreDisplayer  = m_scoresDisplayers [levelIndex];

        // change the font
        if (scoreDisplayer.FontLight != null)
        {
            scoreDisplayer.TxtScore.font    =   scoreDisplayer.FontLight;
        }
        if (scoreStatus == ScoreStatus.WIN)
        {
            _playerScoreVictory (playerScore, scoreDisplayer);
            m_numVictories++;
            // Requires CreateScores to have created the final cell.
            m_finalScoreDisplayer.TxtScore.text = m_numVictories + string.Empty;

            scoreDisplayer.TintFlashImage.OriginalColour    = scoreDisplayer.Background.color;
            scoreDisplayer.TintFlashImage.EnableForSeconds  (TIMER_ANIM_END_LEVEL);
        }
        else if (scoreStatus == ScoreStatus.DRAWN)
        {
            _playerScoreDrawn (playerScore, scoreDisplayer);
        }
        else if (scoreStatus == ScoreStatus.NOT_PLAYED)
        {
            _playerScoreNotPlayed (scoreDisplayer);
        }
        else if (scoreStatus == ScoreStatus.LOSE)
        {
            scoreDisplayer.TxtScore.color   = m_playerScoreColours.COLOR_TXT_SCORE_LOSE;
            scoreDisplayer.TxtScore.text    = playerScore + string.Empty;
            scoreDisplayer.TintFlashImage.OriginalColour    = scoreDisplayer.Background.color;
            // Unlike _playerScoreLose, the background is not set directly; the fade carries it to
            // the lose colour over TIMER_ANIM_END_LEVEL seconds.
            scoreDisplayer.TintFlashImage.EnableFadeOnce    (m_playerScoreColours.COLOR_BACKGROUND_SCORE_LOSE, TIMER_ANIM_END_LEVEL);
        }
    }


    public  void    BallIsInited ()
    {
        if (Player != null && Player.Ball != null)
        {
            // Removing first keeps a single subscription however often this is called.
            Player.Ball.SignalOnShoot -= _onPlayerShoot;
            Player.Ball.SignalOnShoot += _onPlayerShoot;
        }
    }


    public void CreateScores (List<ScoreStatus> scoresStatus, bool playerIsWinning)
    {
        // Cells are built only once; later calls keep the existing layout and counts.
        if (m_scoresDisplayers != null)
        {
            return;
        }

        m_scoresDisplayers          = new List<ScoresDisplayer>();
        GameObject  scoreDisplayer;
        ScoresDisplayer     scoreDisp;
        int                 numLevelPlayed  = scoresStatus.Count;
        // Cells run left to right after the header: with three levels they sit at 472, 536 and
        // 600, then 676 for the final cell.
        float               localPosX       = SIZE_PLAYER_DISPLAYER + BORDER_LEVEL_SCORE_OUT;
        m_numVictories                      = 0;
        bool isPortrait                     = Main.instance.IsPortrait;

        for (int i = 0; i < numLevelPlayed; i++)
        {
            scoreDisplayer  = _createLevelScoreGameObject (false);
            scoreDisplayer.transform.SetParent              (this.transform);
            scoreDisplayer.transform.localScale             = Vector3.one;
            scoreDisplayer.transform.localPosition          = new Vector3 (localPosX, 0);

            scoreDisp   = scoreDisplayer.GetComponent<ScoresDisplayer> ();
            if (scoreDisp != null)
            {
                if (scoreDisp.FontNormal != null)
                {
                    scoreDisp.TxtScore.font =   scoreDisp.FontNormal;
                }

                if (scoresStatus [i] == ScoreStatus.WIN)
                {
                    m_numVictories++;
                    _playerScoreVictory (Player.GetScoreForLevel (i), scoreDisp);
                }
                else if (scoresStatus [i] == ScoreStatus.DRAWN)
                {
                    _playerScoreDrawn (Player.GetScoreForLevel (i), scoreDisp);
                }
                else if (scoresStatus [i] == ScoreStatus.NOT_PLAYED)
                {
                    _playerScoreNotPlayed (scoreDisp);
                }
                else if (scoresStatus [i] == ScoreStatus.LOSE)
                {
                    _playerScoreLose (Player.GetScoreForLevel (i), scoreDisp);
                }
            }
            // Added even when the prefab lacks a ScoresDisplayer, keeping list positions aligned
            // with level indexes.
            m_scoresDisplayers.Add (scoreDisp);
            localPosX      += SIZE_LEVEL_SCORE + BORDER_LEVEL_SCORE_IN;
        }

        localPosX      += BORDER_LEVEL_SCORE_OUT;
        scoreDisplayer  = _createLevelScoreGameObject (true);
        scoreDisplayer.transform.SetParent              (this.transform);
        scoreDisplayer.transform.localScale             = Vector3.one;
        scoreDisplayer.transform.localPosition          = new Vector3 (localPosX, 0);
        m_finalScoreDisplayer                           = scoreDisplayer.GetComponent<ScoresDisplayer> ();
        if (playerIsWinning)
        {
            _playerScoreFinalWin (m_finalScoreDisplayer);
        }
        else
        {
            _playerScoreFinalLose (m_finalScoreDisplayer);
        }
        m_finalScoreDisplayer.TxtScore.text             = m_numVictories + string.Empty;

        // Three levels give 460 + 3*62 + 2*2 + 78 + 2*12 = 752.
        float objectWidth   = SIZE_PLAYER_DISPLAYER + numLevelPlayed * SIZE_LEVEL_SCORE + (numLevelPlayed - 1) * BORDER_LEVEL_SCORE_IN + SIZE_LEVEL_SCORE_FINAL + 2 * BORDER_LEVEL_SCORE_OUT;

        if (isPortrait == false)
        {
            if (m_initialLocalXPos == 0f)
            {
                m_initialLocalXPos = this.transform.localPosition.x;
            }
            // Shifts the row right by half the unused width, so 752 gives (1136 - 752) * 0.5 =
            // 192; portrait leaves the position as it is.
            this.transform.localPosition  = new Vector3 (m_initialLocalXPos + (SIZE_MAX - objectWidth) * 0.5f, 
                                                         this.transform.localPosition.y);
        }
        this.gameObject.SetActive (true);
    }


    # region TIMER

    public void     StartTimer  ()
    {
        // A fresh timer starts full; a restarted one keeps its current bar width but again runs
        // the whole m_timerSecs.
        float currScaleX = 1f;
        if (m_tweenTimer != null)
        {
            currScaleX  = m_tweenTimer.CurrVal.x;
            Debug.Log ("[PlayerScoresDisplayer] Stopping current timer in the middle of a tween to start a new tween");
            StopTimer();
        }

        // StopTimer has just collapsed the bar to 0; _startTimerTween restores currScaleX.
        _startTimerTween(currScaleX, m_timerSecs);
        _startHurryUpCoroutine (m_timerSecs);
    }


    public void     StopTimer   ()
    {
        // Reached on a shot, when the tween ends, and when IsCurrentPlayer becomes false; the bar
        // drops to zero width and the flash turns off.
        _stopHurryUpCoroutine();
        if (m_tweenTimer != null)
        {
            _stopTimerTween (0f);
        }

        if (TintFlashImage != null)
        {
            TintFlashImage.enabled   = false;
        }
    }

    #endregion


    // secs is the time that we will be able to play
    public void     TimeoutStart    (float secs)
    {
        // Also becomes the duration of any later StartTimer call.
        m_timerSecs = secs;
        StartTimer();
    }

    public void IsPlayerDisable(bool isDisable)
    {
        if (BgPlayerDisable != null)
        {
            BgPlayerDisable.gameObject.SetActive(isDisable);
        }

        if (IcnAvatarDisable != null)
        {
            IcnAvatarDisable.gameObject.SetActive(isDisable);
        }

        if (m_scoresDisplayers != null && m_scoresDisplayers.Count > 0)
        {
            foreach (ScoresDisplayer scoreDisplay in m_scoresDisplayers)
            {
                // Forwards the disabled state to each level cell as well as the final cell.
                scoreDisplay.IsPlayerDisable(isDisable);
            }
        }

        if (m_finalScoreDisplayer != null)
        {
            m_finalScoreDisplayer.IsPlayerDisable(isDisable);
        }
    }

    #region PRIVATE METHODS

    private void _startHurryUpCoroutine(float secs)
    {
        // The flash starts five seconds before the end: 20 waits 15; 4 flashes at once.
        if (secs > 5)
        {
            // Because the coroutine lives on Gem, it keeps running apart from this component and
            // must be stopped explicitly.
            m_hurryUpCoroutine   = Gem.instance.StartCoroutine (_waitThenHurryUp (secs - 5f));
        }
        else
        {
            _hurryUp();
        }
    }

    private void _stopHurryUpCoroutine () 
    {
        // StopCoroutine is skipped when Gem no longer has an instance, but the handle is cleared
        // either way.
        if (m_hurryUpCoroutine != null && Gem.HasInstance)
        {
            Gem.instance.StopCoroutine (m_hurryUpCoroutine);
        }
        m_hurryUpCoroutine           = null;
    }

    private  IEnumerator    _waitThenHurryUp (float sec)
    {
        yield return new WaitForSeconds (sec);
        _hurryUp ();
    }

    private void    _hurryUp ()
    {
        TintFlashImage.enabled       = true;
        // The wait has ended, so there is nothing left for _stopHurryUpCoroutine to stop.
        m_hurryUpCoroutine           = null;
    }
        
    private GameObject  _createLevelScoreGameObject (bool isFinal)
    {
        if (isFinal)
        {
            // Created at the origin; CreateScores then parents, scales and positions it.
            return Instantiate (ObjectFinalLevelScore, Vector3.zero, Quaternion.identity) as GameObject;
        }
        else
        {
            return Instantiate (ObjectLevelScore, Vector3.zero, Quaternion.identity) as GameObject;
        }
    }

    private void    _playerScoreVictory (int playerScore, ScoresDisplayer scoreDisplayer)
    {
        scoreDisplayer.Background.color = m_playerScoreColours.COLOR_BACKGROUND_SCORE_WIN;
        scoreDisplayer.TxtScore.color   = m_playerScoreColours.COLOR_TXT_SCORE_WIN;
        scoreDisplayer.TxtScore.text    = playerScore + string.Empty;
    }

    private void    _playerScoreLose (int playerScore, ScoresDisplayer scoreDisplayer)
    {
        scoreDisplayer.Background.color = m_playerScoreColours.COLOR_BACKGROUND_SCORE_LOSE;
        scoreDisplayer.TxtScore.color   = m_playerScoreColours.COLOR_TXT_SCORE_LOSE;
        scoreDisplayer.TxtScore.text    = playerScore + string.Empty;
    }

    private void    _playerScoreNotPlayed (ScoresDisplayer scoreDisplayer)
    {
        scoreDisplayer.Background.color = m_playerScoreColours.COLOR_BACKGROUND_SCORE_NOT_PLAYED;
        scoreDisplayer.TxtScore.color   = m_playerScoreColours.COLOR_TXT_SCORE_NOT_PLAYED;
        // Unplayed levels show no number.
        scoreDisplayer.TxtScore.text    = string.Empty;
    }

    private    void    _playerScoreDrawn (int playerScore, ScoresDisplayer scoreDisplayer)
    {
        scoreDisplayer.Background.color = m_playerScoreColours.COLOR_BACKGROUND_SCORE_DRAWN;
        scoreDisplayer.TxtScore.color   = m_playerScoreColours.COLOR_TXT_SCORE_DRAWN;
        scoreDisplayer.TxtScore.text    = playerScore + string.Empty;
    }

    private    void    _playerScoreFinalWin (ScoresDisplayer scoreDisplayer)
    {
        scoreDisplayer.Background.color = m_playerScoreColours.COLOR_BACKGROUND_SCORE_WIN;
        // Text is left to the caller, which writes the victory count.
        scoreDisplayer.TxtScore.color   = m_playerScoreColours.COLOR_TXT_SCORE_FINAL_WIN;
    }

    private void _playerScoreFinalLose(ScoresDisplayer scoreDisplayer)
    {
        scoreDisplayer.Background.color = m_playerScoreColours.COLOR_BACKGROUND_SCORE_LOSE;
        scoreDisplayer.TxtScore.color = m_playerScoreColours.COLOR_TXT_SCORE_FINAL_LOSE;
    }
    #endregion

    #region TIMER_TWEEN
    /// <summary>
    /// Only the shot count is used; direction and force are ignored.
    /// </summary>
    private void    _onPlayerShoot (Vec3Int dir, int force, int numShots)
    {
        UpdateShot (CurrLevelIndex, numShots);
        StopTimer();
    }

    private void    _startTimerTween (float currScaleX, float timeS)
    {
        Vector3 newScale    = new Vector3 (currScaleX, 1f, 1f);
        BackgroundTimerPlayer.gameObject.transform.localScale   = newScale;

        m_tweenTimer  = new Tween (BackgroundTimerPlayer.gameObject);
        m_tweenTimer.SignalOnFinished += _onTweenTimerIsFinished;
        // Shrinks only the x scale, linearly, to 0 over m_timerSecs; completion calls StopTimer
        // through the finished signal.
        m_tweenTimer.TweenScale (new Vector3 (0f, 1f), "linear", m_timerSecs, 0f, false);
    }

    private void    _stopTimerTween (float currScaleX)
    {
        Vector3 newScale    = new Vector3 (currScaleX, 1f, 1f);
        if (BackgroundTimerPlayer != null) 
        {
            BackgroundTimerPlayer.gameObject.transform.localScale   = newScale;
        }
        
        if (m_tweenTimer != null) 
        {
            // The tween is destroyed and dropped so that Update stops advancing it.
            m_tweenTimer.Destroy();
        }
        m_tweenTimer        = null;
    }

    // signal called when the timer is finished
    private void    _onTweenTimerIsFinished (Tween tween)
    {
        StopTimer();
    }
    #endregion
    void _onProfileImageLoaded(Texture2D texture)
    {
        if (texture == null)
        {
            Debug.LogError("Couldn't load the player's profile image");
            return;
        }
        if (ImgAvatar == null)
        {
            return;
        }

        // Crops to a square from the texture's bottom-left corner: a 200x300 image keeps 200x200.
        float size = texture.width < texture.height ? texture.width : texture.height;
        ImgAvatar.sprite = Sprite.Create (texture, new Rect (0f, 0f, size, size), new Vector2 (0.5f, 0.5f) );
    }
}
