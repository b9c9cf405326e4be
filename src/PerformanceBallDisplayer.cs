/*
 * Displays the player's ball power and precision upgrade tracks and lets the player buy the next
 * step of each. Awake fills in the localised titles and the percentage labels once. SetProducts
 * stores the two purchasable products, writes their prices and calls Refresh, which colours each
 * track from the player's current PlayerBall values and shows or hides each buy button. A buy
 * click raises SignalOnBuyPrecisionPower with the matching product, and a later HasBought call
 * starts a short coroutine that plays a sound and switches on the effect for the new step. That
 * coroutine runs on Gem.instance, so its handle is kept for OnDestroy to stop.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using ObvoVan;

public class PerformanceBallDisplayer : MonoBehaviour
{
    /// <summary>
    /// Shared by both buy buttons: the handler receives either the power product or the precision
    /// product, so one subscription covers both tracks.
    /// </summary>
    public delegate void SignalOnBuyPrecisionPowerHandler(InGameProduct inGameProduct);
    public event SignalOnBuyPrecisionPowerHandler SignalOnBuyPrecisionPower;

    /// <summary>
    /// Channel values are written on a 0–255 scale and divided by 255 because Unity's Color takes
    /// components in the 0–1 range.
    /// </summary>
    public static Color COLOUR_NOT_UPDATED_GREEN = new Color(16f / 255f, 135f / 255f, 79f / 255f);
    public static Color COLOUR_NOT_UPDATED_BLUE = new Color(26f / 255f, 122f / 255f, 209f / 255f);

    /// <summary>
    /// Reached steps are painted with these colours; Refresh and PopupBuyInGameProduct build their
    /// colour arrays from STEP_1 through STEP_4.
    /// </summary>
    public static Color COLOUR_STEP_0_UDPATED = new Color(255f / 255f, 231f / 255f, 99f / 255f);
    public static Color COLOUR_STEP_1_UDPATED = new Color(255f / 255f, 200f / 255f, 99f / 255f);
    public static Color COLOUR_STEP_2_UDPATED = new Color(254f / 255f, 175f / 255f, 70f / 255f);
    public static Color COLOUR_STEP_3_UDPATED = new Color(239f / 255f, 126f / 255f, 89f / 255f);
    public static Color COLOUR_STEP_4_UDPATED = new Color(239f / 255f, 79f / 255f, 79f / 255f);

    public Text TxtTile;


    public PerformanceBallItemDisplayer PowerItem;
    public PerformanceBallItemDisplayer PrecisionItem;


    private InGameProduct m_productPower;
    private InGameProduct m_productPrecision;

    /// <summary>
    /// Handle of the purchase coroutine, which is started on Gem.instance rather than on this
    /// component; kept so OnDestroy can stop it.
    /// </summary>
    protected Coroutine m_animationBoughtCallLater;

    ///////////////
    // Overriden Monobehaviour methods 
    ///////////////
    #region Monobehaviour 

    public void Awake()
    {
        TxtTile.text = Gem.Localise.Get(LocaliseConstants.BALLS_PERFORMANCE_TITLE);

        int i = 0;
        int numPercents = 0;

        PowerItem.TxtTitle.text = Gem.Localise.Get(LocaliseConstants.BALLS_POWER).ToUpper();
        numPercents = PowerItem.TxtPercents.Length;
        for (i = 0; i < numPercents; i++)
        {
            // Labels rise to the maximum: the last label is MAX_POWER / 10 and each earlier one is
            // one POWER_INCREASE lower. With, say, MAX_POWER 1000, POWER_INCREASE 100 and four
            // labels, index 0 gives (1000 - 300) / 10 = "70%" and index 3 gives "100%". Integer
            // division drops any remainder.
            PowerItem.TxtPercents[i].text = ((BallConstants.MAX_POWER - (BallConstants.POWER_INCREASE * (PowerItem.TxtPercents.Length - 1 - i))) / 10) + "%";
        }

        PrecisionItem.TxtTitle.text = Gem.Localise.Get(LocaliseConstants.BALLS_PRECISION).ToUpper();
        numPercents = PrecisionItem.TxtPercents.Length;
        for (i = 0; i < numPercents; i++)
        {
            // Same layout as the power labels, using the precision maximum and increment.
            PrecisionItem.TxtPercents[i].text = ((BallConstants.MAX_PRECISION - (BallConstants.PRECISION_INCREASE * (PrecisionItem.TxtPercents.Length - 1 - i))) / 10) + "%";
        }
    }

    public void OnDestroy()
    {
        PowerItem.BtnBuy.onClick.RemoveAllListeners();
        PrecisionItem.BtnBuy.onClick.RemoveAllListeners();

        // The coroutine belongs to Gem.instance, so destroying this object does not end it; it is
        // stopped here only while Gem still exists.
        if (Gem.HasInstance && (m_animationBoughtCallLater != null))
        {
            Gem.instance.StopCoroutine(m_animationBoughtCallLater);
        }

        // Drops every subscriber so no outside listener is called through this destroyed object.
        SignalOnBuyPrecisionPower = null;

        TxtTile = null;

        PowerItem = null;
        PrecisionItem = null;
        m_productPower = null;
        m_productPrecision = null;

        m_animationBoughtCallLater = null;
    }

    #endregion

    ///////////////
    // Public Methods
    ///////////////
    #region Public Methods

    public void SetProducts(InGameProduct power, InGameProduct precision)
    {
        // Either product may be null; its price label is then left as it was, and Refresh hides
        // that track's buy button.
        m_productPower = power;
        m_productPrecision = precision;

        if (m_productPower != null)
        {
            PowerItem.TxtDiamAmount.text = m_productPower.PriceAmount + "";
        }

        if (m_productPrecision != null)
        {
            PrecisionItem.TxtDiamAmount.text = m_productPrecision.PriceAmount + "";
        }

        Refresh();
    }

    public void Refresh()
    {
        // The upgrade state is read fresh on each call, so Refresh can be called again after a
        // purchase to redraw both tracks.
        Player player = Main.instance.Player;
        int maxPowerPCI = player.PlayerBall.MaxPowerPCI;
        int maxPrecisionPCI = player.PlayerBall.MaxPowerPrecisionPCI;

        bool isAtMaxPower = player.PlayerBall.IsAtMaxPower;
        bool isAtMaxPrecision = player.PlayerBall.IsAtMaxPrecision;

        // Colours
        Color clrSteps = COLOUR_NOT_UPDATED_GREEN;
        // Four colours for reached steps; images past the fourth reuse the last colour through the
        // index clamp below.
        Color[] clrsUpdated = new Color[4] { 
            COLOUR_STEP_1_UDPATED,
            COLOUR_STEP_2_UDPATED,
            COLOUR_STEP_3_UDPATED,
            COLOUR_STEP_4_UDPATED
        };
        int numClrsUpdated = clrsUpdated.Length;

        // FOR POWER
        int i = PowerItem.ImgPercents.Length;
        // Zero-based index of the highest reached step: each increment above the minimum reaches
        // one more step, minus one. A value of MIN_POWER + 2 × POWER_INCREASE gives 1, so images 0
        // and 1 are coloured and the rest stay green; at exactly MIN_POWER it is -1 and no image
        // is coloured.
        int upgradeInd = (maxPowerPCI - BallConstants.MIN_POWER) / BallConstants.POWER_INCREASE - 1;
        for (int imgInd = 0; imgInd < i; imgInd++)
        {
            // At the maximum every image is coloured, whatever upgradeInd works out to.
            if (isAtMaxPower)
            {
                PowerItem.ImgPercents[imgInd].color = clrsUpdated[imgInd >= numClrsUpdated ? numClrsUpdated - 1 : imgInd];
            }
            else
            {
                PowerItem.ImgPercents[imgInd].color  = (upgradeInd >= imgInd) ? clrsUpdated[imgInd >= numClrsUpdated ? numClrsUpdated - 1 : imgInd] : clrSteps;
            }
        }

        // FOR PRECISION
        i = PrecisionItem.ImgPercents.Length;
        // Same step count as for power, taken from the precision values.
        upgradeInd = (maxPrecisionPCI - BallConstants.MIN_PRECISION) / BallConstants.PRECISION_INCREASE - 1;

        for (int imgInd = 0; imgInd < i; imgInd++)
        {
            if (isAtMaxPrecision)
            {
                PrecisionItem.ImgPercents[imgInd].color = clrsUpdated[imgInd >= numClrsUpdated ? numClrsUpdated - 1 : imgInd];
            }
            else
            {
                PrecisionItem.ImgPercents[imgInd].color = (upgradeInd >= imgInd) ? clrsUpdated[imgInd >= numClrsUpdated ? numClrsUpdated - 1 : imgInd] : clrSteps;
            }
        }

        // Listeners are cleared before being re-added so that repeated Refresh calls never stack
        // several handlers on one button.
        PowerItem.BtnBuy.onClick.RemoveAllListeners();
        PrecisionItem.BtnBuy.onClick.RemoveAllListeners();

        // The button is hidden and disabled when the track is full or no product was supplied, so
        // no click can be raised without a product.
        if (isAtMaxPower || m_productPower == null)
        {
            PowerItem.GameObjectBtnBuy.SetActive(false);
            PowerItem.BtnBuy.interactable = false;
        }
        else
        {
            PowerItem.GameObjectBtnBuy.SetActive(true);
            PowerItem.BtnBuy.interactable = true;
            PowerItem.BtnBuy.onClick.AddListener(_onClickToAddPower);
        }

        if (isAtMaxPrecision || m_productPrecision == null)
        {
            PrecisionItem.GameObjectBtnBuy.SetActive(false);
            PrecisionItem.BtnBuy.interactable = false;
        }
        else
        {
            PrecisionItem.GameObjectBtnBuy.SetActive(true);
            PrecisionItem.BtnBuy.interactable = true;
            PrecisionItem.BtnBuy.onClick.AddListener(_onClickToAddPrecision);
        }
    }

    /// <summary>
    /// productType 1 animates the power track and 2 the precision track; any other value only plays
    /// the sound. Nothing happens if Gem has no instance.
    /// </summary>
    public void HasBought(int productType)
    {
        if (Gem.HasInstance)
        {
            m_animationBoughtCallLater = Gem.instance.StartCoroutine(_startAnimeBallBought(productType));
        }
    }

    #endregion
    ///////////////
    // Private and protected methods
    ///////////////
    #region private method

    private IEnumerator _startAnimeBallBought(int productType)
    {
        Player player = Main.instance.Player;

        Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_BALL_UPGRADE_BOUGHT, 1f);

        yield return new WaitForSeconds(0.2f);

        if (m_animationBoughtCallLater != null)
        {
            Gem.instance.StopCoroutine(m_animationBoughtCallLater);
        }

        // Cleared so that OnDestroy does not try to stop a coroutine that has already run.
        m_animationBoughtCallLater = null;

        int currentStep = 0;

        if (productType == 1)
        {
            // Counts the steps still missing below the maximum; at the maximum it is 0. Effect
            // containers are indexed from the end, so 0 selects the last container and each
            // missing step moves one earlier. With four containers and one step missing, container
            // 2 is switched on.
            currentStep = (BallConstants.MAX_POWER - player.PlayerBall.MaxPowerPCI) / BallConstants.POWER_INCREASE;

            // A step count at or above the container count would give an index below zero, so no
            // effect is shown in that case.
            if ((PowerItem.ContainerFXPercents != null) && (currentStep < PowerItem.ContainerFXPercents.Length))
            {
                PowerItem.ContainerFXPercents[(PowerItem.ContainerFXPercents.Length - 1) - currentStep].gameObject.SetActive(true);
            }

        }
        else if (productType == 2)
        {
            currentStep = (BallConstants.MAX_PRECISION - player.PlayerBall.MaxPowerPrecisionPCI) / BallConstants.PRECISION_INCREASE;

            if ((PrecisionItem.ContainerFXPercents != null) && (currentStep < PrecisionItem.ContainerFXPercents.Length))
            {
                PrecisionItem.ContainerFXPercents[(PrecisionItem.ContainerFXPercents.Length - 1) - currentStep].gameObject.SetActive(true);
            }
        }
    }

    private void _onClickToAddPower()
    {
        Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1f);

        // Ignored when nobody has subscribed or the product was never set.
        if (SignalOnBuyPrecisionPower != null && m_productPower != null)
        {
            SignalOnBuyPrecisionPower(m_productPower);
        }
    }

    private void _onClickToAddPrecision()
    {
        Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1f);

        if (SignalOnBuyPrecisionPower != null && m_productPrecision != null)
        {
            SignalOnBuyPrecisionPower(m_productPrecision);
        }
    }

    #endregion
}
