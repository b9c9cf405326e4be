/*
 * Plays the tie-break result as a popup. Two player panels fade in, and their gauges grow to each
 * player's TieBreakDistPC, with the smaller value winning. Flags then mark the gauge ends, the
 * panels merge, and a winner message is shown before the popup hides. Steps run in order through
 * m_actionsIndex: each step starts tweens, and one of them (or the winner message's shown signal)
 * calls _onTweenAnimFinished, which advances the index and plays the next step. All tweens live in
 * m_tweens and are ticked by Update, which also skips the whole popup on a mouse release. Clear,
 * hooked to SignalOnHide, resets the index and the panels so the sequence can play again.
 */
using ObvoVan;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupTieBreakScores : GamePopup
{
    #region Public attributes
    public PlayerTieBreakDisplayer Player1;
    public PlayerTieBreakDisplayer Player2;
    /// <summary>
    /// Message panel that shows the winner's text at the end of the sequence.
    /// </summary>
    public InGamePlayerMsg WinningPlayer;
    #endregion
    #region Private attributes
    /// <summary>
    /// Every running tween; Update drives them and drops the finished ones.
    /// </summary>
    private List<Tween> m_tweens;
    /// <summary>
    /// Step of the sequence that _playNextAnimation plays next, from 0 to 8.
    /// </summary>
    private int m_actionsIndex;
    /// <summary>
    /// Gauge length of the losing player, set in step 2 and reached in step 4.
    /// </summary>
    private float m_loserScale;

    private static float M_ANIM_SHOW_PLAYERS = 0.5f;
    private static float M_ANIM_TARGET_DURATION = 0.5f;
    private static float M_ANIM_JAUGE_DURATION = 1.5f;
    private static float M_ANIM_JAUGE_LOOSER_DURATION = 0.25f;
    private static float M_ANIM_MERGE_JAUGE_DURATION = 0.75f;
    private static float M_ANIM_MERGE_WAIT_DURATION = 0.1f;
    private static float M_SHOW_WINNER_TWEEN_DURATION = 0.5f;
    private static float M_SHOW_WINNER_WAIT_DURATION = 3f;
    private static float M_ANIM_FLAG = 0.5f;
    /// <summary>
    /// Smallest gap kept between the two gauge lengths, so the loser's gauge always reaches past
    /// the winner's.
    /// </summary>
    private static float M_MIN_X_DIFFERENCE = 0.01f;
    #endregion
    #region Properties

    public List<GamePlayer> Players
    {
        set
        {
            // A list without exactly two players is ignored, and the panels keep their previous
            // players.
            if (value == null || value.Count != 2)
            {
                return;
            }
            Player1.Player = value[0];
            Player2.Player = value[1];
        }
    }
    #endregion
    #region MonoBehaviour functions
    public override void Awake()
    {
        base.Awake();
        m_tweens = new List<Tween>();
        // The base flag is set false; this popup's Update calls Skip itself on a mouse release.
        m_canBeSkipped = false;
        WinningPlayer.gameObject.SetActive(false);
        Player1.gameObject.SetActive(false);
        Player2.gameObject.SetActive(false);

        if (WinningPlayer.TxtMsg != null && Main.instance.Lang == "de")
        {
            WinningPlayer.TxtMsg.fontSize = 45;
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        if (m_tweens != null)
        {
            foreach (Tween t in m_tweens)
            {
                t.SignalOnFinished -= _onTweenAnimFinished;
            }
        }
        if (WinningPlayer != null)
        {
            WinningPlayer.SignalOnShown -= _onShownWinnerContainer;
        }
        Player1 = null;
        Player2 = null;
        WinningPlayer = null;
        m_tweens = null;
    }

    public override void Update()
    {
        base.Update();

        if (IsShowing && Input.GetMouseButtonUp(0))
        {
            Skip();
        }

        if (m_tweens == null)
        {
            return;
        }

        int length = m_tweens.Count;
        // Walking backwards lets finished tweens be removed without shifting the entries still to
        // be visited.
        for (int i = length - 1; i >= 0; i--)
        {
            if (m_tweens[i] != null && !m_tweens[i].IsFinished)
            {
                m_tweens[i].Update();
            }
            else
            {
                m_tweens[i].Destroy();
                m_tweens.RemoveAt(i);
            }
        }
    }
    #endregion
    #region GamePopup functions

    public override void Hide(bool shouldDeactivateGO = true, bool shouldDispatchSignal = true)
    {
        // Clear runs when SignalOnHide fires and then unsubscribes itself, so repeated hides don't
        // stack handlers.
        SignalOnHide += Clear;
        base.Hide(shouldDeactivateGO, shouldDispatchSignal);
    }

    public override void HideImmediately(bool shouldDeactiveGO, bool shouldDispatchSignal)
    {
        SignalOnHide += Clear;
        base.HideImmediately(shouldDeactiveGO, shouldDispatchSignal);
        
    }
    #endregion
    #region Public functions
    public void Clear()
    {
        SignalOnHide -= Clear;
        // Back to step 0, so the next show starts again from _showPlayers.
        m_actionsIndex = 0;
        _killAllTweens();
        Player1.gameObject.SetActive(false);
        Player2.gameObject.SetActive(false);
        WinningPlayer.gameObject.SetActive(false);
        WinningPlayer.SignalOnShown -= _onShownWinnerContainer;
        Player1.Clear();
        Player2.Clear();
    }

    public void Skip()
    {
        // The tweens are dropped from m_tweens first, so Update no longer ticks any of them while
        // the popup hides.
        _killAllTweens();
        HideImmediately(true, true);
    }
    #endregion
    #region Private functions
    private void _killAllTweens()
    {
        if (m_tweens != null && m_tweens.Count > 0)
        {
            foreach (Tween t in m_tweens)
            {
                t.Destroy();
            }
            m_tweens.Clear();
        }
    }

    private void _playNextAnimation()
    {
        // _showPlayers advances the index to 1 and starts the target step itself, so the target's
        // finish moves straight on to step 2.
        switch (m_actionsIndex)
        {
            case 0:
                _showPlayers();
                break;
            case 1:
                _playAnimationTarget();
                break;
            case 2:
                _playAnimationJauge();
                break;
            case 3:
                // The winner's flag, for the smaller TieBreakDistPC, is placed at the end of the
                // shared gauge length.
                _showFlag(Player1.TieBreakDistPC < Player2.TieBreakDistPC ? Player1 : Player2);
                break;
            case 4:
                _playAnimationJaugeLooser();
                break;
            case 5:
                // The loser's flag goes at the end of its longer gauge, which grew in step 4.
                _showFlag(Player1.TieBreakDistPC > Player2.TieBreakDistPC ? Player1 : Player2);
                break;
            case 6:
                _playAnimationMergeJauge();
                break;
            case 7:
                _showWinnerContainer();
                break;
            case 8:
                // Step 8 hides the popup, which schedules Clear through SignalOnHide.
                Hide();
                break;
        }
    }

    /// <summary>
    /// When the popup's own tween finishes, the sequence starts from the current step, which is 0
    /// after Awake or Clear.
    /// </summary>
    protected override void _onTweenFinished(Tween tween)
    {
        base._onTweenFinished(tween);
        _playNextAnimation();
    }
    #endregion

    #region Showing players
    private void _showPlayers()
    {
        // The images start transparent so the tweens can fade them in.
        _setImageAlpha(Player1.PlayerAvatar);
        _setImageAlpha(Player2.PlayerAvatar);
        _setImageAlpha(Player1.BackgroundColourPlayer);
        _setImageAlpha(Player2.BackgroundColourPlayer);
        Tween animProfile1 = new Tween(Player1.PlayerAvatar);
        Tween animProfile2 = new Tween(Player2.PlayerAvatar);
        Tween animBg1 = new Tween(Player1.BackgroundColourPlayer);
        Tween animBg2 = new Tween(Player2.BackgroundColourPlayer);
        animProfile1.TweenImageAlpha(Player1.PlayerAvatar, 1f, "easeIn", M_ANIM_SHOW_PLAYERS);
        // Player2's fades start 0.2 seconds later, so its panel appears just after Player1's.
        animProfile2.TweenImageAlpha(Player2.PlayerAvatar, 1f, "easeIn", M_ANIM_SHOW_PLAYERS, 0.2f);
        animBg1.TweenImageAlpha(Player1.BackgroundColourPlayer, 1f, "easeIn", M_ANIM_SHOW_PLAYERS);
        animBg2.TweenImageAlpha(Player2.BackgroundColourPlayer, 1f, "easeIn", M_ANIM_SHOW_PLAYERS, 0.2f);
        Player1.gameObject.SetActive(true);
        Player2.gameObject.SetActive(true);
        m_actionsIndex++;
        // The target step starts together with the panel fades instead of waiting for them.
        _playAnimationTarget();
        m_tweens.Add(animProfile1);
        m_tweens.Add(animProfile2);
        m_tweens.Add(animBg1);
        m_tweens.Add(animBg2);
    }
    #endregion
    #region Playing animations
    private void _playAnimationTarget()
    {
        _setImageAlpha(Player1.ImgTarget);
        _setImageAlpha(Player2.ImgTarget);
        Player1.ImgTarget.gameObject.SetActive(true);
        Player2.ImgTarget.gameObject.SetActive(true);
        Tween animTarget1 = new Tween(Player1.ImgTarget);
        Tween animTarget2 = new Tween(Player2.ImgTarget);
        animTarget1.TweenImageAlpha(Player1.ImgTarget, 0.7f, "easeIn", M_ANIM_TARGET_DURATION);
        animTarget2.TweenImageAlpha(Player2.ImgTarget, 0.7f, "easeIn", M_ANIM_TARGET_DURATION, 0.2f);
        // Only the delayed second tween, which ends last, advances the sequence.
        animTarget2.SignalOnFinished += _onTweenAnimFinished;
        m_tweens.Add(animTarget1);
        m_tweens.Add(animTarget2);
    }

    private void _playAnimationJauge()
    {
        Vector3 maxScale = Vector3.one;
        // Both gauges first grow to the winner's length; the loser's gauge grows on to
        // m_loserScale in step 4.
        if (Player1.TieBreakDistPC < Player2.TieBreakDistPC)
        {
            maxScale.x = Player1.TieBreakDistPC;
            m_loserScale = Player2.TieBreakDistPC;
        }
        else
        {
            maxScale.x = Player2.TieBreakDistPC;
            m_loserScale = Player1.TieBreakDistPC;
        }
        // Example: 0.400 against 0.405 is only 0.005 apart, so the loser becomes 0.415. For 0.995
        // against 0.998, the loser would pass 1, so the winner's length drops to 0.985 instead.
        if (m_loserScale - maxScale.x < M_MIN_X_DIFFERENCE)
        {
            if (m_loserScale + M_MIN_X_DIFFERENCE < 1)
            {
                m_loserScale += M_MIN_X_DIFFERENCE;
            }
            else
            {
                maxScale.x -= M_MIN_X_DIFFERENCE;
            }
        }
        // Only the winner's gauge tween signals, so the two equal-length tweens advance the
        // sequence once.
        bool isFirstPlayer = Player1.TieBreakDistPC < Player2.TieBreakDistPC;
        Player1.ImgJauge.gameObject.SetActive(true);
        Player2.ImgJauge.gameObject.SetActive(true);
        _animJauge(Player1, "easeIn", maxScale, M_ANIM_JAUGE_DURATION, 0, isFirstPlayer);
        _animJauge(Player2, "easeIn", maxScale, M_ANIM_JAUGE_DURATION, 0, !isFirstPlayer);
    }

    private void _playAnimationJaugeLooser()
    {
        Vector3 maxScale = Vector3.one;
        maxScale.x = m_loserScale;
        _animJauge(Player1.TieBreakDistPC > Player2.TieBreakDistPC ? Player1 : Player2, "linear", maxScale, M_ANIM_JAUGE_LOOSER_DURATION, 0, true);
    }

    private void _animJauge(PlayerTieBreakDisplayer player, string transition, Vector3 scaleTo, float duration, float delay, bool shouldUseSignal = false)
    {
        // The tween scales ImgJauge towards scaleTo, whose x is the length relative to the gauge's
        // unscaled width.
        Tween animJauge = new Tween(player.ImgJauge);
        animJauge.TweenScale(scaleTo, transition, duration, delay);
        if (shouldUseSignal)
        {
            animJauge.SignalOnFinished += _onTweenAnimFinished;
        }
        m_tweens.Add(animJauge);
    }

    private void _playAnimationMergeJauge()
    {
        // The winner message is set now, before the panels merge, so it is ready for step 7.
        if (Player2.TieBreakDistPC < Player1.TieBreakDistPC)
        {
            _setWinner(Player2);
        }
        else
        {
            // Making Player2 the first sibling draws it beneath Player1 as it slides over.
            Player2.gameObject.transform.SetAsFirstSibling();
            _setWinner(Player1);
        }
        // Player2's panel slides to Player1's position while both avatars, Player2's target and
        // both backgrounds fade out; Player1's target is not faded.
        Tween animMerge = new Tween(Player2.gameObject);
        Tween animSlimProfile1 = new Tween(Player1.PlayerAvatar);
        Tween animSlimProfile2 = new Tween(Player2.PlayerAvatar);
        Tween animSlimTarget2 = new Tween(Player2.ImgTarget);
        Tween animBg1 = new Tween(Player1.BackgroundColourPlayer);
        Tween animBg2 = new Tween(Player2.BackgroundColourPlayer);
        Tween animWait = new Tween(Player1.gameObject);
        animMerge.TweenPos(Player1.gameObject.transform.localPosition, "easeIn", M_ANIM_MERGE_JAUGE_DURATION);
        animSlimProfile1.TweenImageAlpha(Player1.PlayerAvatar, 0f, "easeIn", M_ANIM_MERGE_JAUGE_DURATION);
        animSlimProfile2.TweenImageAlpha(Player2.PlayerAvatar, 0f, "easeIn", M_ANIM_MERGE_JAUGE_DURATION);
        animSlimTarget2.TweenImageAlpha(Player2.ImgTarget, 0f, "easeIn", M_ANIM_MERGE_JAUGE_DURATION);
        animBg1.TweenImageAlpha(Player1.BackgroundColourPlayer, 0f, "easeIn", M_ANIM_MERGE_JAUGE_DURATION);
        animBg2.TweenImageAlpha(Player2.BackgroundColourPlayer, 0f, "easeIn", M_ANIM_MERGE_JAUGE_DURATION);
        // A wait of 0.75 + 0.1 = 0.85 seconds outlasts the merge and is the only tween here that
        // advances the sequence.
        animWait.TweenWait(M_ANIM_MERGE_JAUGE_DURATION + M_ANIM_MERGE_WAIT_DURATION);
        animWait.SignalOnFinished += _onTweenAnimFinished;
        m_tweens.Add(animMerge);
        m_tweens.Add(animSlimProfile1);
        m_tweens.Add(animSlimProfile2);
        m_tweens.Add(animSlimTarget2);
        m_tweens.Add(animBg1);
        m_tweens.Add(animBg2);
        m_tweens.Add(animWait);
    }

    private void _setWinner(PlayerTieBreakDisplayer winner)
    {
        string msg = Gem.Localise.Get(LocaliseConstants.GAME_MSG_TIEBREAK_YOU_WIN);
        // For an opponent, the tag in the localised text is replaced by their display nickname.
        if (!winner.Player.IsMainPlayer)
        {
            msg = Gem.Localise.Get(LocaliseConstants.GAME_MSG_TIEBREAK_OPPONENT_WIN);
            msg = msg.Replace(LocaliseConstants.GAME_MSG_TIEBREAK_OPPONENT_WIN_TAG, PlayerNicknameUtil.GetNicknameForDisplay(winner.Player));
        }
        WinningPlayer.SetMessage(winner.Player, msg);
    }

    private void _showWinnerContainer()
    {
        // The sequence continues from the shown signal instead of a tween; _onShownWinnerContainer
        // then moves to step 8, which hides the popup.
        WinningPlayer.SignalOnShown += _onShownWinnerContainer;
        WinningPlayer.TweenTime = M_SHOW_WINNER_TWEEN_DURATION;
        WinningPlayer.ShowByFade(M_SHOW_WINNER_WAIT_DURATION, false);
    }

    private void _showFlag(PlayerTieBreakDisplayer player)
    {
        _setImageAlpha(player.ImgFlag);
        RectTransform jauge = player.ImgJauge.GetComponent<RectTransform>();
        // Places the flag at the end of the scaled gauge: gauge x plus its width times its x
        // scale. For example, x 10, width 400 and scale 0.4 give 170.
        player.ImgFlag.transform.localPosition = new Vector3(jauge.transform.localPosition.x + (RectTransformUtil.GetWidth(jauge) * jauge.transform.localScale.x), player.ImgFlag.transform.localPosition.y);
        Tween animFlag = new Tween(player.ImgFlag);
        animFlag.TweenImageAlpha(player.ImgFlag, 1, "easeIn", M_ANIM_FLAG);
        animFlag.SignalOnFinished += _onTweenAnimFinished;
        player.ImgFlag.gameObject.SetActive(true);
        m_tweens.Add(animFlag);
    }

    private void _onTweenAnimFinished(Tween tween)
    {
        if (tween != null)
        {
            // Unsubscribing keeps one tween from advancing the sequence twice.
            tween.SignalOnFinished -= _onTweenAnimFinished;
        }
        // A null tween arrives from _onShownWinnerContainer, which has no tween to pass.
        m_actionsIndex++;
        _playNextAnimation();
    }

    private void _setImageAlpha(Image img)
    {
        // Keeps the colour and only zeroes the alpha, so later fades start from invisible.
        Color c = new Color(img.color.r, img.color.g, img.color.b, 0);
        img.color = c;
    }
    #endregion

    #region Showing winning msg
    private void _onShownWinnerContainer()
    {
        WinningPlayer.SignalOnShown -= _onShownWinnerContainer;
        _onTweenAnimFinished(null);
    }
    #endregion
}
