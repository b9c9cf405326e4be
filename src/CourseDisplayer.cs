/*
 * Card for one course in a course list. Assigning Course fills the texts, picks the free training
 * layout or the entry-fee layout, and locks the card by the player's level. It also picks
 * background art and tint colours from the course's image name. A click on an unlocked card raises
 * SignalOnValidClick with the course. Set ShouldUseLocked before Course, because the setter reads
 * it only at assignment time.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvoVan;

public class CourseDisplayer : MonoBehaviour
{
	/// <summary>
	/// Gain-panel tints for each course's art, all at 0.8 alpha; the bottom background reuses their
	/// RGB at full opacity.
	/// </summary>
	private static Color COLOR_GAIN_ALPHA_DEFAULT = new Color(0.21176471f, 0.7254902f, 0.42745098f, 0.8f);
	private static Color COLOR_GAIN_ALPHA_RIO = new Color(0.4117647f, 0.5882353f, 0.03137255f, 0.8f);
	private static Color COLOR_GAIN_ALPHA_PARIS = new Color(0.22352941f, 0.654902f, 0.84705883f, 0.8f);
	private static Color COLOR_GAIN_ALPHA_MIAMI = new Color(0.96862745f, 0.7294118f, 0.2f, 0.8f);
	private static Color COLOR_GAIN_ALPHA_LONDON = new Color(0.8627451f, 0.2627451f, 0.34901962f, 0.8f);
	
	/// <summary>
	/// Border and container-shadow colours for the locked state, followed by the per-course shadow
	/// colours for the gain text.
	/// </summary>
	private static Color COLOR_BORDER_LOCKED = new Color(0.25882354f, 0.25882354f, 0.25882354f);
	private static Color COLOR_SHADOW_LOCKED = new Color(0.05882353f, 0.0627451f, 0.05882353f);
	private static Color COLOR_SHADOW_RIO = new Color(0.039215688f, 0.3529412f, 0.16f, 0.8f);
	private static Color COLOR_SHADOW_LONDON = new Color(0.69803923f, 0.03137255f, 0.03137255f, 0.8f);
	private static Color COLOR_SHADOW_MIAMI = new Color(0.64705884f, 0.27450982f, 0.09803922f, 0.8f);
	private static Color COLOR_SHADOW_PARIS = new Color(0.078431375f, 0.29411766f, 0.6953125f, 0.8f);

	public delegate void SignalOnValidClickHandler(Course course);
	
	public Button BtnClick;
	public Text TxtCourseName;
	public Text TxtNumHoles;
	public Text TxtGainInVictory;
	public Text TxtEntryFeeNum;
	public Text TxtLevelLocked;
	public Text TxtTitleLocked;
	public Text TxtCourseNameLocked;
	public Text NumPlayerPlayed;

	public Text TxtPriceDesc;
	public Text TxtFeeDesc;
	public Text TxtFreeEntryDesc;
	public Text TxtNumPlayers;
	
	public Image CurrentBackground;
	public Image GainBackground;
	public Image BackgroundBorder;
	public Image BackgroundBottom;

	public GameObject GoLocked;
    
	public GameObject GoPlayers;
    public GameObject GoLevels;
    public GameObject GoNotFreeCourse;
    public GameObject GoFreeCourse;
    public GameObject GoGain;
    public GameObject GoBottom;

	public Sprite Picture_Training;
	public Sprite Picture_Bordeaux;
	public Sprite Picture_Miami;
	public Sprite Picture_London;
	public Sprite Picture_Paris;
	public Sprite Picture_Rio;
	
	public Shadow ShadowContainer;
	public Shadow ShadowTxtGain;

	/// <summary>
	/// Course shown by the card; null until Course is first assigned and cleared again in
	/// OnDestroy.
	/// </summary>
	private Course m_course;
	public Course Course{
        get{
            return m_course;
        }
		// Assigning null throws when m_course is read. Each assignment rewrites the texts, lock
		// state and button interactivity. Objects hidden for a training or locked course (levels,
		// gain, bottom) and the shown locked overlay are not switched back by a later assignment.
		set{
			m_course = value;
			if (TxtNumHoles != null) TxtNumHoles.text = m_course.NumLevelsToUse + "";
			if (TxtGainInVictory != null) TxtGainInVictory.text = m_course.Jackpot + "";

			if (TxtPriceDesc != null) TxtPriceDesc.text = ObvoVan.Gem.Localise.Get(LocaliseConstants.COURSECHOOSE_REWARD);
			
			
            if (m_course.IsTraining)
            {
				if (TxtFreeEntryDesc != null) TxtFreeEntryDesc.text = ObvoVan.Gem.Localise.Get(LocaliseConstants.COURSECHOOSE_FREE_ENTRY_FEE);
				if (TxtCourseName != null) TxtCourseName.text = m_course.GetNameForDisplay();
				// TxtNumPlayers is written without a null check, so it must be assigned for
				// training courses.
				TxtNumPlayers.text = "1";
                if (GoLevels != null) GoLevels.SetActive(false);
                if (GoGain != null) GoGain.SetActive(false);
                if (GoFreeCourse != null) GoFreeCourse.SetActive(true);
                if (GoNotFreeCourse != null) GoNotFreeCourse.SetActive(false);
            }
            else
            {
                if (TxtEntryFeeNum != null) TxtEntryFeeNum.text = m_course.EntryFee + "";
                if (TxtCourseName != null) TxtCourseName.text = m_course.GetNameForDisplay();
                if (TxtFeeDesc != null) TxtFeeDesc.text = ObvoVan.Gem.Localise.Get(LocaliseConstants.COURSECHOOSE_ENTRY_FEE);
				
                if (GoFreeCourse != null) GoFreeCourse.SetActive(false);
                if (GoNotFreeCourse != null) GoNotFreeCourse.SetActive(true);
            }

            m_isLocked = false;
			// The lock applies only when locking is enabled and the player's current level is
			// below the course's required level. For example, required level 5 locks the card for
			// a player at level 3 but not at level 5.
			if (m_shouldUseLocked && Main.HasInstance && Main.instance.Player != null && Main.instance.Player.CurrLevel < m_course.LevelRequired)
			{
				// Without the locked title or overlay the visuals stay unlocked, but m_isLocked is
				// still set and the button is still disabled.
				if (TxtTitleLocked != null && GoLocked != null) {
					string titleLocalised = ObvoVan.Gem.Localise.Get(LocaliseConstants.COURSE_TITLE_IS_LOCKED);
					// The localised title carries a placeholder tag, which is replaced with the
					// required level number.
					titleLocalised = titleLocalised.Replace(LocaliseConstants.COURSE_TITLE_IS_LOCKED_TAG, m_course.LevelRequired + "");
					
                    TxtTitleLocked.text = titleLocalised;
					TxtLevelLocked.text = m_course.LevelRequired + "";
					TxtCourseNameLocked.text = m_course.GetNameForDisplay();
					
					ShadowContainer.effectColor = COLOR_SHADOW_LOCKED;
					BackgroundBorder.color = COLOR_BORDER_LOCKED;
					
					GoLocked.SetActive(true);
					
                    if (GoBottom != null) {
                        GoBottom.SetActive(false);
                    }
				}
				m_isLocked = true;
			}
			
			// Image setup runs after m_isLocked is settled because it skips the bottom tint for
			// locked cards.
			_setCourseDisplayerImage(m_course.ImageURL);

			if (BtnClick != null) BtnClick.interactable = !m_isLocked;
		}
	}

    /// <summary>
    /// Read only inside the Course setter, so a change takes effect the next time Course is
    /// assigned.
    /// </summary>
    private bool m_shouldUseLocked;
	public bool ShouldUseLocked{
        set{
            m_shouldUseLocked = value;
        }
    }

    private bool m_isLocked;

	private void Start()
    {
        if (BtnClick != null)
        {
            BtnClick.onClick.AddListener(_onClick);
        }
	}
	
	public void OnDestroy()
    {
        if(BtnClick != null)
        {
            BtnClick.onClick.RemoveAllListeners();
        }

        SignalOnValidClick = null;

        SignalOnValidClick = null;
        BtnClick = null;
        TxtCourseName = null;
        TxtNumHoles = null;
        
	    TxtGainInVictory = null;
	    TxtEntryFeeNum = null;
	    TxtLevelLocked = null;
	    TxtTitleLocked = null;
	    TxtFeeDesc = null;
	    TxtFreeEntryDesc = null;
	    TxtNumPlayers = null;
	    
	    CurrentBackground = null;
	    GainBackground = null;
	    BackgroundBottom = null;
	    
	    GoLocked = null;
	    m_course = null;
	    
        Picture_Training = null;
        Picture_Bordeaux = null;
        Picture_Miami = null;
        Picture_London= null;
        Picture_Paris= null;
        Picture_Rio= null;
	    NumPlayerPlayed = null;
	    BackgroundBorder = null;
	    ShadowContainer = null;
	    TxtPriceDesc = null;
	    TxtCourseNameLocked = null;
	    GoLevels = null;
	    GoNotFreeCourse = null;
	    GoFreeCourse = null;
	    GoGain = null;
	    GoBottom = null;
	    ShadowTxtGain = null;
	}
	
	public void EnableButton(bool enable)
    {
		// Locked cards ignore this call and stay non-interactive.
		if (BtnClick != null && !m_isLocked) BtnClick.interactable = enable;
	}
	
	public event SignalOnValidClickHandler SignalOnValidClick;
	
	/// <summary>
	/// Raises the event with the current course, which is null if Course was never assigned.
	/// </summary>
	private void _onClick()
    {
		if (SignalOnValidClick != null) SignalOnValidClick(m_course);
	}

	/// <summary>
	/// Matching ignores case because of ToLower. A null name or a missing background leaves every
	/// colour as it was.
	/// </summary>
	private void _setCourseDisplayerImage(string imageURL)
    {
		if (CurrentBackground == null || imageURL == null) {
			return;
		}

		Color alphaColor = Color.white;
		Color shadowColor = Color.white;
		
		imageURL = imageURL.ToLower();
		// Training keeps the white default shadow colour.
		if (imageURL == "picturecourse_training")
		{
			alphaColor = COLOR_GAIN_ALPHA_DEFAULT;
			
			CurrentBackground.sprite = Picture_Training;
		}
		else if (imageURL == "picturecourse_bordeaux")
		{
			shadowColor = COLOR_SHADOW_MIAMI;
			alphaColor = COLOR_GAIN_ALPHA_DEFAULT;
			
			CurrentBackground.sprite = Picture_Bordeaux;
		}
		else if (imageURL == "picturecourse_miami")
		{
			shadowColor = COLOR_SHADOW_MIAMI;
			alphaColor = COLOR_GAIN_ALPHA_MIAMI;
			
			CurrentBackground.sprite = Picture_Miami;
		}
		else if (imageURL == "picturecourse_paris")
		{
			shadowColor = COLOR_SHADOW_PARIS;
			alphaColor = COLOR_GAIN_ALPHA_PARIS;
			
			CurrentBackground.sprite = Picture_Paris;
		}
		else if (imageURL == "picturecourse_rio")
		{
			shadowColor = COLOR_SHADOW_RIO;
			alphaColor = COLOR_GAIN_ALPHA_RIO;
			
			CurrentBackground.sprite = Picture_Rio;
		}
		else if (imageURL == "picturecourse_london")
		{
			shadowColor = COLOR_SHADOW_LONDON;
			alphaColor = COLOR_GAIN_ALPHA_LONDON;
			
			CurrentBackground.sprite = Picture_London;
		}
		else
		{
			// Any unknown image name falls back to the Miami art and shadow, with the default gain
			// tint.
			shadowColor = COLOR_SHADOW_MIAMI;
			alphaColor = COLOR_GAIN_ALPHA_DEFAULT;
			
			CurrentBackground.sprite = Picture_Miami;
		}
		
		if (GainBackground != null)
		{
			GainBackground.color = alphaColor;
		}
		
		if (ShadowTxtGain != null)
		{
			ShadowTxtGain.effectColor = shadowColor;
		}
		
		if (!m_isLocked && BackgroundBottom != null)
		{
			// The three-argument Color sets alpha to 1, so the bottom is opaque rather than at the
			// gain tint's 0.8.
			BackgroundBottom.color = new Color(alphaColor.r, alphaColor.g, alphaColor.b);
		}
	}
}
