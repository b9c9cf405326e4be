/*
 * Shows a non-skippable popup for a commercial promotion described by a NotifyNewPromotionDTO.
 * Assigning CommercialPromotion fills every widget. That covers the one- or two-product amounts,
 * an optional ball item, the discount, the store price from the Android in-app inventory and a
 * countdown. The promotion must be assigned before the popup is shown, because InternalShow
 * refuses to show without it or without a store price. Update ticks the countdown once per second
 * and hides the popup at zero. Buying subscribes to the purchase success signal and calls BuyItem.
 * On success, the handler unsubscribes, hides the home screen's promo button and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using ObvoVan;
using static ObvoVan.Gem;

public class PopupPromoPack : GamePopup {
    public Text TxtTitle;
    public Text TxtSubTitle;
    public Text TxtReduction;
    public Text TxtPrice;
    public Text TxtTimeRemaining;   
    public Button BtnBuy;
    public Button BtnClose;

    public Container2ProductsDisplayer Container2ProductsDisplayer;
    public Container1ProductDisplayer Container1ProductDisplayer;
    public ContainerBall ContainerBall;

    public GameObject ContainerReduction;

    /// <summary>
    /// The time left is computed when the promotion is assigned and then lowered by one second per
    /// Update tick.
    /// </summary>
    private TimeSpan m_timeSpanRemaining = TimeSpan.FromSeconds(0);
    private NotifyNewPromotionDTO m_commercialPromotion;
    /// <summary>
    /// The untouched localised template is kept, so each tick replaces the hour, minute and second
    /// tags afresh.
    /// </summary>
    private string m_txtTimeWithTags;
    /// <summary>
    /// Frame time accumulates here until at least a full second can be consumed.
    /// </summary>
    private float m_currentTime = 0;
    /// <summary>
    /// This is true only when the store inventory knew the product; InternalShow requires it.
    /// </summary>
    private bool m_hasFoundTheProduct = false;

    public NotifyNewPromotionDTO CommercialPromotion {
        set {
            this.m_commercialPromotion = value;

			// Two products are shown only when both amounts are positive. Otherwise, the single
			// container shows the primary amount if it is positive, else the secondary amount,
			// which may be 0.
			bool twoProducts = m_commercialPromotion.PrimaryMoney > 0 && m_commercialPromotion.SecondaryMoney > 0;

			if (twoProducts) {
				Container2ProductsDisplayer.TxtProduct1Amount.text = m_commercialPromotion.PrimaryMoney + "";
				Container2ProductsDisplayer.TxtProduct2Amount.text = m_commercialPromotion.SecondaryMoney + "";
			} else {
				bool primaryMoney = m_commercialPromotion.PrimaryMoney > 0;
				Container1ProductDisplayer.TxtProductAmount.text = primaryMoney ? m_commercialPromotion.PrimaryMoney + "" : m_commercialPromotion.SecondaryMoney + "";
			}

			// With a null list, the ball container keeps its previous state.
			if ( m_commercialPromotion.InGameProducts != null ) {
                InGameProduct ballInGameProduct = _findBallInGameProduct(m_commercialPromotion.InGameProducts);
                // A missing ball product, or one without a sprite, hides the ball container.
                if (ballInGameProduct == null) {
                    Debug.LogError("[PopupPromoPack.CommercialPromotion] error when we try to get the ball ingameProduct from the commercial promotion dto");
                    ContainerBall.gameObject.SetActive(false);
                } else if (ballInGameProduct.Sprite != null) {
                    ContainerBall.TxtBallOffer.text = ObvoVan.Gem.Localise.Get(LocaliseConstants.POPUP_PROMO_BALL_DESC);
                    ContainerBall.ImgBall.sprite = ballInGameProduct.Sprite;
                    ContainerBall.gameObject.SetActive(true);
                } else {
                    Debug.LogError("[PopupPromoPack.CommercialPromotion] error when we try to get the ball sprite from the commercial promotion dto");
                    ContainerBall.gameObject.SetActive(false);
                }
            }

            TxtTitle.text = ObvoVan.Gem.Localise.Get(LocaliseConstants.POPUP_PROMO_TITLE);
            TxtSubTitle.text = ObvoVan.Gem.Localise.Get(LocaliseConstants.POPUP_PROMO_TITLE_PACK_1);
            
            // For example, a Discount of 30 replaces the discount tag with "30". A discount of 0
            // or less hides the reduction block.
            if (m_commercialPromotion.Discount > 0) {
                string txtReduction = ObvoVan.Gem.Localise.Get(LocaliseConstants.POPUP_PROMO_DISCOUNT);
                txtReduction = txtReduction.Replace(LocaliseConstants.POPUP_PROMO_DISCOUNT_TAG, m_commercialPromotion.Discount + "");
                TxtReduction.text = txtReduction;
                ContainerReduction.SetActive(true);
            } else {
                ContainerReduction.SetActive(false);
            }

            string txtPrice = string.Empty;
            // The price comes from the store inventory entry for StoreProductID. If none is found,
            // the price is blank and the popup cannot be shown.
            GoogleProductTemplate locale = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails(m_commercialPromotion.StoreProductID);
            if (locale != null) {
                m_hasFoundTheProduct = true;
                txtPrice = locale.price;
            } else {
                m_hasFoundTheProduct = false;
            }
            TxtPrice.text = txtPrice;

            // The end time is the campaign start, a millisecond timestamp, plus DurationInHours.
            // The time left is measured against DateTime.Now.
            DateTime startTime = m_commercialPromotion.StartCampaignTimeMS.FromUTCMSTimestamp();
            DateTime endTime = startTime.AddHours(m_commercialPromotion.DurationInHours);
            m_timeSpanRemaining = endTime.Subtract(DateTime.Now);
            m_txtTimeWithTags = ObvoVan.Gem.Localise.Get(LocaliseConstants.POPUP_PROMO_TIME_REMAINING);
            // Only the Hours, Minutes and Seconds components are used, so 26h05m remaining shows 2
            // hours and 5 minutes.
            TxtTimeRemaining.text = m_txtTimeWithTags.Replace(LocaliseConstants.POPUP_PROMO_TIME_REMAINING_TAG_HOURS, m_timeSpanRemaining.Hours.GetTimeNumberFormat());
            TxtTimeRemaining.text = TxtTimeRemaining.text.Replace(LocaliseConstants.POPUP_PROMO_TIME_REMAINING_TAG_MIN, m_timeSpanRemaining.Minutes.GetTimeNumberFormat());
            TxtTimeRemaining.text = TxtTimeRemaining.text.Replace(LocaliseConstants.POPUP_PROMO_TIME_REMAINING_TAG_SEC, m_timeSpanRemaining.Seconds.GetTimeNumberFormat());
            TxtTimeRemaining.gameObject.SetActive(true);

			Container1ProductDisplayer.gameObject.SetActive(!twoProducts);
			Container2ProductsDisplayer.gameObject.SetActive(twoProducts);
		}
    }

    public override void Awake() {
        m_canBeSkipped = false;
        base.Awake();
    }
    
    public void Start() {
        BtnClose.onClick.AddListener(_closePopup);
        BtnBuy.onClick.AddListener(_buyPromo);
    }

    public override void OnDestroy() {
        if (m_tween != null) { m_tween.SignalOnFinished -= _onFinalTweensFinished; }

        BtnClose.onClick.RemoveAllListeners();
        BtnBuy.onClick.RemoveAllListeners();
        base.OnDestroy();
        
        TxtTitle = null;
        TxtSubTitle = null;
        TxtReduction = null;
        TxtPrice = null;
        TxtTimeRemaining = null;  
        BtnBuy = null;
        BtnClose = null;

        Container2ProductsDisplayer = null;
        Container1ProductDisplayer = null;
        ContainerBall = null;

        ContainerReduction = null;

        m_commercialPromotion = null;
    }

    public override void Update() {
        base.Update();

        // The countdown ticks only while its text is active; it is deactivated on expiry.
        if (!TxtTimeRemaining.IsActive()) { return; }

        m_currentTime += Time.deltaTime;

        // Exactly one second is taken per frame, and the remainder carries over. A frame of 2.5s
        // leaves 1.5, so the next frame ticks again.
        if(m_currentTime >= 1.0f) {
            m_timeSpanRemaining = m_timeSpanRemaining.Subtract(TimeSpan.FromSeconds(1));

            TxtTimeRemaining.text = m_txtTimeWithTags.Replace(LocaliseConstants.POPUP_PROMO_TIME_REMAINING_TAG_HOURS, m_timeSpanRemaining.Hours.GetTimeNumberFormat());
            TxtTimeRemaining.text = TxtTimeRemaining.text.Replace(LocaliseConstants.POPUP_PROMO_TIME_REMAINING_TAG_MIN, m_timeSpanRemaining.Minutes.GetTimeNumberFormat());
            TxtTimeRemaining.text = TxtTimeRemaining.text.Replace(LocaliseConstants.POPUP_PROMO_TIME_REMAINING_TAG_SEC, m_timeSpanRemaining.Seconds.GetTimeNumberFormat());

            // At or below zero, the text and popup are hidden. The return skips keeping the
            // remainder.
            if(m_timeSpanRemaining <= TimeSpan.Zero) {
                TxtTimeRemaining.gameObject.SetActive(false);
                this.Hide(true, true);
                return;
            }
            m_currentTime = m_currentTime - 1.0f;
        }
    }
    
    public override void InternalShow() {
        // Returning here skips base.InternalShow, so the popup stays hidden.
        if (m_commercialPromotion == null || !m_hasFoundTheProduct) {
            Debug.LogWarning("[PopupPromoPack.Show] the commercial promotion isn't setted: " + (m_commercialPromotion == null) + " or we haven't found the product:" + m_hasFoundTheProduct);
            return;
        }

        // The seen flag is saved before the ID check. If any ID is null, the flag is kept but the
        // popup is not shown.
        PlayerSave save = PlayerSave.Get();
        save.HasSeenPromoOffer = true;
        save.Save();

        string promoID = m_commercialPromotion.Key;
        string groupID = m_commercialPromotion.GroupID;
        string campaignID = m_commercialPromotion.CampaignID;
        if (promoID == null || groupID == null || campaignID == null) {
            Debug.LogError("[PopupPromoPack] Can't track that we're seeing the promo popup, as either our promoID (" + promoID + "), groupID ("+ groupID + "), or campaignID (" + campaignID + ") is null");
            return;
        }
        Main.instance.Tracking.TrackPromoPopup(promoID, groupID, campaignID);

        base.InternalShow();
    }

    private void _closePopup() {
        Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1);
        this.Hide(true, true);
    }

    private void _buyPromo() {
        Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1);
        // The handler is subscribed before BuyItem, so a success raised during the purchase still
        // reaches it.
        if(m_commercialPromotion != null && Main.HasInstance && Main.instance.Purchase != null) {
            Main.instance.Purchase.SignalTransactionSucceeded += _onTransactionSucceed;
            Main.instance.Purchase.BuyItem(m_commercialPromotion.StoreProductID);
        }
    }

    private void _onTransactionSucceed() {
        if (Main.HasInstance) {
            // The handler unsubscribes first, so later purchases no longer reach this popup.
            if (Main.instance.Purchase != null) { Main.instance.Purchase.SignalTransactionSucceeded -= _onTransactionSucceed; }

            // hide the promo button
            if (Main.instance.CurrUIController != null && Main.instance.CurrUIController is HomeUIController) {
                (Main.instance.CurrUIController as HomeUIController).ContainerPromoPack.Hide();
            }
        }
        this.Hide(true, true);
    }


    /// <summary>
    /// Returns the first key whose LocalDB entry exists and has Type 3. Unknown keys are skipped,
    /// and an empty list gives null.
    /// </summary>
    private InGameProduct _findBallInGameProduct(List<string> products) {
        foreach (string ingameProductKey in products) {
            InGameProduct ingameProduct = ObvoVan.Gem.LocalDB.Get<InGameProduct>(ingameProductKey);
            if (ingameProduct != null && ingameProduct.Type == 3) {
                return ingameProduct;
            }
        }
        return null;
    }
}
