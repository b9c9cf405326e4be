/// <summary>
/// End game score.
/// </summary>
using ObvoVan;
using UnityEngine;
using UnityEngine.UI;
//------------------------------------------------------------------------------
public class EndGameScore : InGameMsgBase
{
    public Text TxtTitle;
    public Text TxtScoreP1;
    public Text TxtScoreP2;

    #region Overrides

    //------------------------------------------------------
    public override void Awake()
    {
        base.Awake();

        // Places the start position with its top at the reference screen height, so _moveIn slides
        // down from above to the position captured in the base Awake.
        m_startPos.y = UIConstants.REFERENCE_SCREEN_H - m_rectTransform.rect.height;

		if(TxtTitle == null){Debug.LogError("[EndGameScore] The TxtTitle hasn't been set");}
        if(TxtScoreP1 == null){Debug.LogError("[EndGameScore] The TxtScoreP1 hasn't been set");}
        if(TxtScoreP2 == null){Debug.LogError("[EndGameScore] The TxtScoreP2 hasn't been set");}
        if(FadingComponent == null){Debug.LogError("[EndGameScore] The FadingComponent hasn't been set");}
    }

    //------------------------------------------------------
    public override void OnDestroy()
    {
        base.OnDestroy();

		TxtTitle = null;
        TxtScoreP1 = null;
        TxtScoreP2 = null;
    }

    #endregion

    #region Public methods

    //------------------------------------------------------
    public void SetScores(int scoreP1, int scoreP2, bool isFinalScore)
    {
		if (TxtTitle != null)
        {
			TxtTitle.text = isFinalScore ? 
				Gem.Localise.Get(LocaliseConstants.GAME_MSG_FINAL_SCORE_TITLE):
				Gem.Localise.Get(LocaliseConstants.TIEBREAK_SCORE_TITLE);                
        }

        if(TxtScoreP1 != null)
        {
            // Concatenating with string.Empty turns the int into its decimal text.
            TxtScoreP1.text = scoreP1 + string.Empty;
        }

        if (TxtScoreP2 != null)
        {
            TxtScoreP2.text = scoreP2 + string.Empty;
        }
    }

    //------------------------------------------------------
    public override void Show(float waitTime, bool canBeSkipped = true)
    {
        base.Show(waitTime, canBeSkipped);

        // The fade is reset to fully opaque so an unfinished fade-out cannot leave the panel
        // invisible.
        _killFadingComponent(1f);
        _moveIn();
    }

    //------------------------------------------------------
    public override void Hide()
    {
        // The base Hide jumps to the end position, so hiding fades out in place and does not slide
        // back out.
        base.Hide();
        _fadeOut();
    }
    #endregion
}
