/*
 * Popup that confirms the purchase of one product. Assigning InGameProduct clears the popup and
 * then builds the upgrade view for Type 1 (power) or 2 (precision), or the ball skin view for Type
 * 3. The upgrade view reuses a PerformanceBallItemDisplayer to show the percentage track, with the
 * step to be bought enlarged and labelled. The buy button raises SignalOnBuyInGameProduct with the
 * product. Showing is refused until a product is set, and every hide runs _clear through
 * SignalOnHide so the popup starts empty next time.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvoVan;

public class PopupBuyInGameProduct : GamePopup
{
    public delegate void SignalOnBuyInGameProductHandler(InGameProduct inGameProduct);
	public event SignalOnBuyInGameProductHandler SignalOnBuyInGameProduct;

    public Button BtnClose;
    public Button BtnBuy;

    public Text TxtTitle;
    public Text TxtAccept;
    public Text TxtPrice;

    public PerformanceBallItemDisplayer PerformanceBallItemDisplayer;

    public GameObject BallSkinDisplayer;
    public Image ImgItem;
	
	/// <summary>
	/// Null between uses; _clear resets it and the InGameProduct setter fills it.
	/// </summary>
	private InGameProduct m_product;
	
	///////////////
	// Accessors
	///////////////
	#region accessors
	
	public InGameProduct InGameProduct
	{
		get { return m_product; }
        set 
        {
            // Clearing first means that assigning null leaves the popup empty, and that an
            // unsupported Type keeps the product stored while both views stay hidden.
            _clear();

            if (value == null)
            {
                return;
            }
            m_product = value;

            if ((m_product.Type == 1) || (m_product.Type == 2))
            {
                _initForPowerPrecision();
            }
            else if (m_product.Type == 3)
            {
                _initForBallSkin();
            }
            else
            {
                Debug.LogWarning("[PopupBuyInGameProduct] The product passed (" + m_product + ") isn't supported");
            }
        }
	}

	#endregion
	
	///////////////
	// Overriden monobehaviour methods
	///////////////
	#region Monobehaviour
	
	public override void Awake()
	{
		base.Awake();

        // The setter may already have run before Awake; clearing then would discard the view it
        // built.
        if (m_product == null)
        {
            _clear();
        }

        m_canBeSkipped = false;
        TxtAccept.text = Gem.Localise.Get(LocaliseConstants.OK);
		
		BtnClose.onClick.AddListener(_onClose);
        BtnBuy.onClick.AddListener(_onBuy);
		
		// Every hide resets the popup, so the next product starts from an empty state.
		SignalOnHide += _clear;
	}

	public override void OnDestroy()
    {
        // Detaches this popup's handler from the base class tween before the base teardown runs.
        if (m_tween != null)
        {
            m_tween.SignalOnFinished -= _onFinalTweensFinished;   
        }

        BtnClose.onClick.RemoveAllListeners();
        BtnBuy.onClick.RemoveAllListeners();

        SignalOnHide -= _clear;
        SignalOnBuyInGameProduct = null;

		base.OnDestroy();
		
		BtnClose = null;
		BtnBuy = null;
		
		TxtTitle = null;
		TxtAccept = null;
        TxtPrice = null;

        PerformanceBallItemDisplayer = null;
        BallSkinDisplayer = null;
        ImgItem = null;


		m_product = null;
	}
	
	#endregion
	
	///////////////
	// Public methods
	///////////////
	#region Public methods
	
	public override void InternalShow()
	{
		// Without a product there is nothing to display, so only a warning is logged and the base
		// show is skipped.
		if (m_product == null)
        {
			Debug.LogWarning("[PopupBuyInGameProduct.Show] Impossible to show the popup until the current ingame product is not setted");
            return;
		}

        base.InternalShow();
	}
    public override void Hide(bool shouldDeactivateGO = true, bool shouldDispatchSignal = true)
    {
        // Switches off the per-step effects and selected markers that _initForPowerPrecision
        // turned on, before the base hide runs.
        if (PerformanceBallItemDisplayer != null)
        {
            foreach (GameObject item in PerformanceBallItemDisplayer.ImgBallEffects)
            {
                item.SetActive(false);
            }

            foreach (Image item in PerformanceBallItemDisplayer.ImgPercentsSelected)
            {
                item.gameObject.SetActive(false);
            }
        }
        base.Hide(shouldDeactivateGO, shouldDispatchSignal);
    }
	#endregion
    ///////////////
    // Private and protected methods
    ///////////////
    #region private method

    #region Views construction

    private void _initForPowerPrecision()
    {
        string title = null;
        string subTitle = null;

        // The step count comes from TxtPercents; ImgPercents, ImgPercentsSelected, UpgradeObjects
        // and ImgBallEffects are indexed over the same range.
        int i = PerformanceBallItemDisplayer.TxtPercents.Length;


        int stepDispl = 0;
        int upgradeInd = 0;

        Player player = Main.instance.Player;
        int maxPowerPCI = player.PlayerBall.MaxPowerPCI;
        int maxPrecisionPCI = player.PlayerBall.MaxPowerPrecisionPCI;

        bool isAtMaxPower = player.PlayerBall.IsAtMaxPower;
        bool isAtMaxPrecision = player.PlayerBall.IsAtMaxPrecision;

        // Colours
        Color clrSteps = PerformanceBallDisplayer.COLOUR_NOT_UPDATED_GREEN;
        // Same colour scheme as PerformanceBallDisplayer.Refresh, so the popup track matches the
        // displayer's track.
        Color[] clrsUpdated = new Color[4] { 
            PerformanceBallDisplayer.COLOUR_STEP_1_UDPATED,
            PerformanceBallDisplayer.COLOUR_STEP_2_UDPATED,
            PerformanceBallDisplayer.COLOUR_STEP_3_UDPATED,
            PerformanceBallDisplayer.COLOUR_STEP_4_UDPATED
        };
        int numClrsUpdated = clrsUpdated.Length;



        // FOR POWER
        if (m_product.Type == 1)
        {
            //Texts 
            title = Gem.Localise.Get(LocaliseConstants.BALLS_BUY_POWER_UPDATE);
            subTitle = Gem.Localise.Get(LocaliseConstants.BALLS_POWER).ToUpper();
            // set text percentages on performance display
            i = PerformanceBallItemDisplayer.TxtPercents.Length;

            for (stepDispl = 0; stepDispl < i; stepDispl++)
            {
                PerformanceBallItemDisplayer.TxtPercents[stepDispl].text = ((BallConstants.MAX_POWER - (BallConstants.POWER_INCREASE * (PerformanceBallItemDisplayer.TxtPercents.Length - 1 - stepDispl))) / 10) + "%";
            }

            //Graphics
            upgradeInd = (maxPowerPCI - BallConstants.MIN_POWER) / BallConstants.POWER_INCREASE;

            for (stepDispl = 0; stepDispl < i; stepDispl++)
            {
                if (isAtMaxPower)
                {
                    PerformanceBallItemDisplayer.ImgPercents[stepDispl].color = clrsUpdated[stepDispl >= numClrsUpdated ? numClrsUpdated - 1 : stepDispl];
                }
                else
                {
                    PerformanceBallItemDisplayer.ImgPercents[stepDispl].color = (upgradeInd >= stepDispl) ? clrsUpdated[stepDispl >= numClrsUpdated ? numClrsUpdated - 1 : stepDispl] : clrSteps;
                }
            }
        }
        // FOR PRECISION
        else
        {
            //Texts
            title = Gem.Localise.Get(LocaliseConstants.BALLS_BUY_PRECISION_UPDATE);
            // Only Type 2 reaches this branch, since the setter calls this method only for Types 1
            // and 2.
            subTitle = Gem.Localise.Get(LocaliseConstants.BALLS_PRECISION).ToUpper();
            // set text percentages on precision display
            i = PerformanceBallItemDisplayer.TxtPercents.Length;
            for (stepDispl = 0; stepDispl < i; stepDispl++)
            {
                PerformanceBallItemDisplayer.TxtPercents[stepDispl].text = ((BallConstants.MAX_PRECISION - (BallConstants.PRECISION_INCREASE * (PerformanceBallItemDisplayer.TxtPercents.Length - 1 - stepDispl))) / 10) + "%";
            }

            //Graphics
            upgradeInd = (maxPrecisionPCI - BallConstants.MIN_PRECISION) / BallConstants.PRECISION_INCREASE;

            // Same colouring as for power, using the precision step index.
            for (stepDispl = 0; stepDispl < i; stepDispl++)
            {
                if (isAtMaxPrecision)
                {
                    PerformanceBallItemDisplayer.ImgPercents[stepDispl].color = clrsUpdated[stepDispl >= numClrsUpdated ? numClrsUpdated - 1 : stepDispl];
                }
                else
                {
                    PerformanceBallItemDisplayer.ImgPercents[stepDispl].color = (upgradeInd >= stepDispl) ? clrsUpdated[stepDispl >= numClrsUpdated ? numClrsUpdated - 1 : stepDispl] : clrSteps;
                }
            }
        }

        //Texts
        TxtTitle.text = title;

        PerformanceBallItemDisplayer.TxtTitle.text = subTitle;

        TxtPrice.text = m_product.PriceAmount + "";

        //Graphics

        for (stepDispl = 0; stepDispl < i; stepDispl++)
        {
            // The step at upgradeInd is scaled to 1.7 and moved to the last sibling, which Unity
            // UI draws over its siblings. Every other step is moved to the first sibling at normal
            // scale, with its label, marker and effect off. If upgradeInd falls outside 0 to i-1,
            // no step is enlarged and every label is hidden.
            if (stepDispl == upgradeInd)
            {
                //put important upgrade at the most visible position
                PerformanceBallItemDisplayer.UpgradeObjects[stepDispl].transform.SetAsLastSibling();
                PerformanceBallItemDisplayer.UpgradeObjects[stepDispl].transform.localScale = Vector3.one * 1.7f;
                PerformanceBallItemDisplayer.ImgPercentsSelected[stepDispl].gameObject.SetActive(true);
                PerformanceBallItemDisplayer.TxtPercents[stepDispl].gameObject.SetActive(true);
                PerformanceBallItemDisplayer.ImgBallEffects[stepDispl].gameObject.SetActive(true);

            }
            else
            {
                PerformanceBallItemDisplayer.UpgradeObjects[stepDispl].transform.SetAsFirstSibling();
                PerformanceBallItemDisplayer.UpgradeObjects[stepDispl].transform.localScale = Vector3.one;
                PerformanceBallItemDisplayer.ImgPercentsSelected[stepDispl].gameObject.SetActive(false);
                PerformanceBallItemDisplayer.TxtPercents[stepDispl].gameObject.SetActive(false);
                PerformanceBallItemDisplayer.ImgBallEffects[stepDispl].gameObject.SetActive(false);
            }
        }

        // Shown only after every element is set; _clear hides it again.
        PerformanceBallItemDisplayer.gameObject.SetActive(true);
    }

    private void _initForBallSkin()
    {
        if (m_product == null)
        {
            Debug.LogWarning("[PopupBuyInGameProduct._initForBallSkin] Error when we trying to display the ball skin cause the product is null");
            return;
        }
        // Graphics
        ImgItem.sprite = m_product.Sprite;

        // Texts
        TxtTitle.text = Gem.Localise.Get(LocaliseConstants.BALLS_BUY_BALL);
        TxtPrice.text = m_product.PriceAmount + "";

        BallSkinDisplayer.SetActive(true);
    }

    #endregion

    /// <summary>
    /// Resets both views: empties the title, drops the product and sprite, and hides the upgrade
    /// display, every selected marker and the skin view. Labels, colours and price are left as they
    /// are and are overwritten by the next setup.
    /// </summary>
    private void _clear()
    {
        TxtTitle.text = string.Empty;
        m_product = null;
        ImgItem.sprite = null;

        PerformanceBallItemDisplayer.gameObject.SetActive(false);

        int i = PerformanceBallItemDisplayer.ImgPercentsSelected.Length;

        for (int imgIndex = 0; imgIndex < i; imgIndex++)
        {
            PerformanceBallItemDisplayer.ImgPercentsSelected[imgIndex].gameObject.SetActive(false);
        }

        BallSkinDisplayer.SetActive(false);
    }

    #region Event handling

    private void _onClose()
    {
        Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1f);
        Hide(true, true);
    }

    private void _onBuy()
    {
        Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1f);

        // The popup is not hidden here; it stays open after the signal is raised.
        if (SignalOnBuyInGameProduct != null && m_product != null)
        {
            SignalOnBuyInGameProduct(m_product);
        }

    }

    #endregion
    #endregion
}
