/*
 * Notification panel for a time-limited store promotion that shows a title, an optional discount
 * and a countdown. Setting CommercialPromotion fills the texts and works out the remaining time
 * from the campaign start and duration. It also looks up the product in the Android store
 * inventory, and Show refuses to open unless both the promotion and the product are present.
 * Update then ticks the countdown once a second and hides the panel when it reaches zero. The buy
 * button dispatches the base class's click signal.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static ObvoVan.Gem;
using ObvoVan;

public class ContainerPromoPack : NotificationDisplayer {

    public Text TxtTitle;
    public Text TxtTimeRemaining;
    public Text TxtReduction;
    public Button BtnBuy;
    public GameObject ContainerReduction;

    private NotifyNewPromotionDTO m_commercialPromotion;
    private string m_txtTimeWithTags;
    private float m_currentTime;
    /// <summary>
    /// True only when the store inventory returned details for the promotion's product ID.
    /// </summary>
    private bool m_hasFindTheProduct;
    private TimeSpan m_timeSpanRemaining = TimeSpan.FromSeconds(0);

    #region Getter/Setters

    public NotifyNewPromotionDTO CommercialPromotion {
        set {
            m_commercialPromotion = value;
            TxtTitle.text = Localise.Get(LocaliseConstants.POPUP_PROMO_TITLE);

            // For example, a Discount of 30 replaces the discount tag with "30"; zero or less
            // hides the reduction block.
            if (m_commercialPromotion.Discount > 0) {
                string txt = Localise.Get(LocaliseConstants.POPUP_PROMO_DISCOUNT);
                txt = txt.Replace(LocaliseConstants.POPUP_PROMO_DISCOUNT_TAG, m_commercialPromotion.Discount + "");
                TxtReduction.text = txt;
                ContainerReduction.SetActive(true);
            } else {
                ContainerReduction.SetActive(false);
            }

            // start timer
            DateTime dateTimeBegin = DateTimeExtensions.FromUTCMSTimestamp(m_commercialPromotion.StartCampaignTimeMS);
            // The end is the campaign start plus DurationInHours, and the remaining span is
            // measured against the device's current time.
            DateTime dateTimeEnd = dateTimeBegin.AddHours(m_commercialPromotion.DurationInHours);
            m_timeSpanRemaining = dateTimeEnd.Subtract(System.DateTime.Now);
            m_txtTimeWithTags = Localise.Get(LocaliseConstants.POPUP_PROMO_TIME_REMAINING_MINI);

            // Each tag is replaced in turn with the span's Hours, Minutes and Seconds components.
            TxtTimeRemaining.text = m_txtTimeWithTags.Replace(LocaliseConstants.POPUP_PROMO_TIME_REMAINING_MINI_TAG_HOURS, m_timeSpanRemaining.Hours.GetTimeNumberFormat());
            TxtTimeRemaining.text = TxtTimeRemaining.text.Replace(LocaliseConstants.POPUP_PROMO_TIME_REMAINING_MINI_TAG_MIN, m_timeSpanRemaining.Minutes.GetTimeNumberFormat());
            TxtTimeRemaining.text = TxtTimeRemaining.text.Replace(LocaliseConstants.POPUP_PROMO_TIME_REMAINING_MINI_TAG_SEC, m_timeSpanRemaining.Seconds.GetTimeNumberFormat());

            // Activating the text is what lets Update start the countdown.
            TxtTimeRemaining.gameObject.SetActive(true);

            GoogleProductTemplate googleProductTemplate = null;
            googleProductTemplate = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails(m_commercialPromotion.StoreProductID);
            m_hasFindTheProduct = googleProductTemplate != null;
        }
    }
    #endregion

    #region Life Cycle

    public override void Awake() {
        base.Awake();
    }

    public override void Start() {
        base.Start();
        BtnBuy.onClick.AddListener(_clicPromo);
    }
    
    public override void Show() {
        // Both the promotion and its store product must be present; otherwise a warning is logged
        // and the panel stays hidden.
        if (m_commercialPromotion == null || !m_hasFindTheProduct) {
            Debug.LogWarning("[ContainerPromoPack.Show] the commercial promotion isn't setted: "+(m_commercialPromotion == null)+" or we havn't find the product:"+m_hasFindTheProduct);
            return;
        }
 	    base.Show();
    }

    public override void OnDestroy() {
        base.OnDestroy();

        BtnBuy.onClick.RemoveAllListeners();

        TxtTitle = null;
        TxtReduction = null;
        TxtTimeRemaining = null;
        BtnBuy = null;
        ContainerReduction = null;
        m_commercialPromotion = null;
        m_txtTimeWithTags = null;
    }

    public override void Update() {
        base.Update();

        // The countdown only runs while the text is active, that is, after a promotion was set and
        // before it ran out.
        if (!TxtTimeRemaining.IsActive()) {
            return;
        }

        m_currentTime += Time.deltaTime;
        if (m_currentTime >= 1f) {

            // Removes one second per elapsed second instead of reading the clock again.
            m_timeSpanRemaining = m_timeSpanRemaining.Subtract(TimeSpan.FromSeconds(1));

            TxtTimeRemaining.text = m_txtTimeWithTags.Replace(LocaliseConstants.POPUP_PROMO_TIME_REMAINING_MINI_TAG_HOURS, m_timeSpanRemaining.Hours.GetTimeNumberFormat());
            TxtTimeRemaining.text = TxtTimeRemaining.text.Replace(LocaliseConstants.POPUP_PROMO_TIME_REMAINING_MINI_TAG_MIN, m_timeSpanRemaining.Minutes.GetTimeNumberFormat());
            TxtTimeRemaining.text = TxtTimeRemaining.text.Replace(LocaliseConstants.POPUP_PROMO_TIME_REMAINING_MINI_TAG_SEC, m_timeSpanRemaining.Seconds.GetTimeNumberFormat());

            // The text is updated before this check, so the last tick shows the zero value and
            // then hides the panel. Deactivating the text stops further ticks.
            if (m_timeSpanRemaining <= TimeSpan.Zero) {
                TxtTimeRemaining.gameObject.SetActive(false);
                Hide();
                return;
            }
            // Subtracting one keeps the leftover fraction, so 1.03 becomes 0.03 and the ticks
            // don't drift.
            m_currentTime--;
        }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// The end is the laid-out position and the start is one panel width to the left, so the panel
    /// slides in from the left. The flag records that both positions are set.
    /// </summary>
    protected override void _initPositions() {
        m_posEnd = m_rectTransform.localPosition;
        m_rectTransform.localPosition = new Vector3(m_rectTransform.localPosition.x - m_rectTransform.rect.width, m_rectTransform.localPosition.y);
        m_posStart = m_rectTransform.localPosition;

        m_hasGottenPositions = true;
    }

    #endregion

    #region Private Methods

    private void _clicPromo() {
        Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1f);
        _onDispatchClickSignal();
    }

    #endregion
}
