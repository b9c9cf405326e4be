/*
 * Runs the home menu. On entry it sets which home buttons are clickable from tutorial progress and
 * routes their clicks to scenes or FSM states. It then walks a fixed chain of optional steps one
 * at a time: daily gift, remote push registration, local daily-bonus notification, promo pack and
 * invite-friends popup. m_popupIndex tracks the chain; a skipped step calls _showNextPopup at
 * once, while a step that waits subscribes to a signal whose handler unsubscribes and advances.
 * Claiming the daily gift publishes a server request whose reply credits money and enables the
 * invite popup. Escape quits only on a second press within two seconds.
 */
using UnityEngine;
using System;
using ObvoVan;

public class StateHome : State
{
	/// <summary>
	/// Device type sent with the push key: portrait screens report this value, other screens the
	/// tablet value.
	/// </summary>
	private const string M_TYPE_MOBILE 					= "smartphone";
	private const string M_TYPE_TABLET 					= "tablet";
	
	/// <summary>
	/// Divisor applied to the daily bonus count in _showInviteFriends.
	/// </summary>
	private const int M_DISPLAY_INVITE_FRIENDS_MOD 		= 1;

	//------------------------------------------------------------------------------
    // MEMBERS
    //------------------------------------------------------------------------------
    private bool m_shouldShowBonus;
	
	private HomeUIController m_homeUIController;

    /// <summary>
    /// Set when the promo popup is shown during this visit; it suppresses the invite popup, and
    /// Begin resets it.
    /// </summary>
    private bool m_hasShownPromo;
	
	/// <summary>
	/// Raised when a daily bonus is granted and lowered when the invite popup is shown; Begin does
	/// not reset it, so it carries across visits to Home.
	/// </summary>
	private bool m_shouldShowPopupInvite;

    /// <summary>
    /// Time of the last Escape press; MinValue makes the first press always count as too old to
    /// quit, so it only shows the message.
    /// </summary>
    private DateTime m_androidLastHitBackBtnTS 	= DateTime.MinValue;
	/// <summary>
	/// Seconds within which a second press quits; also the display time of the quit message.
	/// </summary>
	private double m_androidBackBtnMsgDuration 	= 2f;
	
	
	// Promo/notif related things, they are shown one at a time
	private int m_popupIndex 					= -1;
	//------------------------------------------------------------------------------
    // PUBLIC METHODS
    //------------------------------------------------------------------------------
    //------------------------------------
    // SETTERS AND GETTERS

	public bool ShoudShowBonus { set { m_shouldShowBonus = value; } }
    //------------------------------------
    // OVERRIDE
    //------------------------------------
    public StateHome() : base("Home") { }

	public override void Destroy()
    {
        // Calling End here removes the handlers when the state is destroyed; if End already ran,
        // the controller is null and the remaining unsubscriptions are no-ops.
        base.Destroy();

        End();
    }

    public override void Begin(object arg = null)
    {
		PlayerSave playerSave 	= PlayerSave.Get();
	    bool hasPlayedTuto 		= playerSave.HasPlayedTuto;
	
	    Gem.SoundManager.PlayMusic(Main.instance.MainSounds.MUSIC_HOME, 0.8f);
	
	    m_homeUIController = (HomeUIController)Main.instance.CurrUIController;
	
	    foreach (BtnHomeDisplayer btn in m_homeUIController.BtnHomeDisplayers)
	    {
	        btn.SignalOnValidClick 	+= _onClickHomeBtn;
	
	        // && binds before ||, so GAME is always clickable, TOURNAMENT never is, and every
	        // other button is clickable only after the tutorial.
	        btn.CanClick 			= btn.BtnName == BtnHomeNameConstants.GAME || hasPlayedTuto && btn.BtnName != BtnHomeNameConstants.TOURNAMENT;
	
	        // Before the tutorial only clickable buttons pulse, which leaves just GAME pulsing;
	        // after the tutorial none pulse.
	        btn.ShouldPulse 		= btn.CanClick && !hasPlayedTuto;
	    }
	
	    Main.instance.Player.Friends.LoadFriends();
	
	    Main.instance.Player.SignalOnVerifiedStorePurchase 	+= _onVerifiedStorePurchase;

		// Resetting the index and the promo flag restarts the popup chain from the daily gift on
		// each entry.
		m_popupIndex = -1;
		m_hasShownPromo = false;
	
	    _showNextPopup();
	
	    Main.instance.ManageRaycasts(true);
    }

    //------------------------------------
    // OVERRIDE
    //------------------------------------
    public override void End()
    {
		if (m_homeUIController != null) 
		{
			foreach (BtnHomeDisplayer btn in m_homeUIController.BtnHomeDisplayers)
			{
				btn.SignalOnValidClick 	-= _onClickHomeBtn;
			}
			
			if (m_homeUIController.PopupInviteFriends != null) 
			{
				m_homeUIController.PopupInviteFriends.SignalOnHide -= _onPopupClosed;
			}
			
			if (m_homeUIController.PopupPromoPack != null) 
			{
				m_homeUIController.PopupPromoPack.SignalOnHide -= _onPopupClosed;
			}

			if (m_homeUIController.BtnGift != null) 
			{
				m_homeUIController.BtnGift.SignalOnGetDailyGift -= _onGetDailyGift;
			}
			
			if (m_homeUIController.MoneyBarDisplayer != null) 
			{
				m_homeUIController.MoneyBarDisplayer.SignalOnAnimationFinished -= _onAnimationBonusFinished;
			}
		}
		
		if (Main.HasInstance) 
		{
			if (Main.instance.NotificationManager != null) 
			{
				Main.instance.NotificationManager.SignalOnNotificationScheduled -= _onLocalNotificationScheduled;
			}

			if (Main.instance.Social != null) 
			{
				Main.instance.Social.SignalOnFriendsLoaded -= _onAllSocialFriendsLoaded;
			}
			
			if (Main.instance.Purchase != null) 
			{
				Main.instance.Purchase.SignalOnInit -= _onPurchaseManagerInited;
			}
			
			if (Main.instance.Player != null) 
			{
				Main.instance.Player.SignalOnVerifiedStorePurchase -= _onVerifiedStorePurchase;
			}
		}

		if (ObvoVan.Gem.SoundManager != null) 
		{
			ObvoVan.Gem.SoundManager.StopMusic();
		}
		

		m_homeUIController = null;
    }

    //------------------------------------
    // OVERRIDE
    //------------------------------------
    public override void Update()
    {
        base.Update();

        // Handle key events
        if (Input.GetKeyDown(KeyCode.Escape)) 
		{
            _onClickBack();
        }
    }
    //------------------------------------------------------------------------------
    // PRIVATE METHODS
    //------------------------------------------------------------------------------
    //------------------------------------
    // EVENTS
    //------------------------------------
    private void _onClickBack()
    {
        // Example: a first press at 10.0 s is compared with MinValue, so it stores 10.0 and shows
        // the message. A press at 11.5 s gives 1.5 ≤ 2 and quits, while a press at 13.0 s gives
        // 3.0 and shows the message again.
        double secondsFromLastTime = (DateTime.Now - m_androidLastHitBackBtnTS).TotalSeconds;

        if (secondsFromLastTime <= m_androidBackBtnMsgDuration)
        {
            Application.Quit();

            return;
        }
		
        m_androidLastHitBackBtnTS = DateTime.Now;
		
		if (m_homeUIController != null && m_homeUIController.UIMessageInfo != null) 
		{
			m_homeUIController.UIMessageInfo.Show(Gem.Localise.Get(LocaliseConstants.ANDROID_QUIT_MESSAGE), (float)m_androidBackBtnMsgDuration, true);
		}
    }

	private void _onClickHomeBtn(string homeBtnName)
    {
		Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1f);
		
        // Before the tutorial, GAME opens the tutorial chooser state instead of the course
        // selection scene.
        if (homeBtnName == BtnHomeNameConstants.GAME)
        {
            PlayerSave playerSave 	= PlayerSave.Get();

            if (!playerSave.HasPlayedTuto) 
			{
                Gem.FSM.ChangeState("ChooseTutorial", null);
            }
            else 
			{
                Gem.Scene.ChangeScene("CoursesChoose", false);
            }
        }
        else if (homeBtnName == BtnHomeNameConstants.RANKING) 
		{
			Gem.Scene.ChangeScene("Ranking", false);
		}
        else if (homeBtnName == BtnHomeNameConstants.TRAINING) 
		{
			Main.instance.Tracking.TrackTraining();
			
			Gem.FSM.ChangeState("ChooseTraining", null);
		}
        else if (homeBtnName == BtnHomeNameConstants.SETTINGS) 
		{
			Gem.Scene.ChangeScene("Settings", false);
		}
        else if (homeBtnName == BtnHomeNameConstants.FRIENDS) 
		{
			Gem.Scene.ChangeScene("Friends", false);
		}
        else if (homeBtnName == BtnHomeNameConstants.BALLS) 
		{
			Gem.Scene.ChangeScene("Balls", false);
		}
        else if (homeBtnName == BtnHomeNameConstants.ACHIEVEMENTS) 
		{
			Gem.Scene.ChangeScene("Achievements", false);
		}
    }
    
	// PROMO/NOTIFICATIONS

	private void _showNextPopup()
	{
		// Indices 0 to 4 map to daily gift, remote push, local notification, promo pack and invite
		// friends; once past 4 the chain ends and further calls do nothing.
		m_popupIndex ++;

		if (m_popupIndex == 0) 
		{
			_showDailyBonus();
		}
		else if (m_popupIndex == 1) 
		{
			_registerForRemotePushNotifications();
		}
		else if (m_popupIndex == 2) 
		{
			_scheduleLocalNotifications();
		}
		else if (m_popupIndex == 3) 
		{
			_showPromoPack();
		}
		else if (m_popupIndex == 4) 
		{
			_showInviteFriends();
		}
	}

	// NOTIFICATIONS
	
	private void _registerForRemotePushNotifications()
	{
		// Already registered.
		if (Main.instance.NotificationManager.HasGottenRemotePushKey) 
		{
			_showNextPopup();
			return;
		}
		
		// ask for notification only once.
		if (PlayerSave.Get().HasAskedForRemoteNotifications) 
		{
			_showNextPopup();
			return;
		}
		
		// Subscribing before GetRemotePushKey catches a key delivered during the call; the chain
		// resumes in _onRemotePushKey.
		Main.instance.NotificationManager.SignalOnRemotePushKey += _onRemotePushKey;
		
		Main.instance.NotificationManager.GetRemotePushKey();
	}
	
	private void _onRemotePushKey(string remoteKey)
	{
		if (Main.HasInstance && Main.instance.NotificationManager != null) 
		{
			Main.instance.NotificationManager.SignalOnRemotePushKey -= _onRemotePushKey;
		}
		
		PlayerSave playerSave = PlayerSave.Get();
		
		// The flag is saved whether or not a key arrived, so later visits skip this step even when
		// registration could not happen.
		playerSave.HasAskedForRemoteNotifications = true;
		
		playerSave.Save();
		
		if (!string.IsNullOrEmpty(remoteKey)) 
		{
			string platformName = Gem.Platform.ToLowerCaseString();
			// Portrait reports M_TYPE_MOBILE and landscape reports M_TYPE_TABLET; the platform
			// name is lower-cased.
			string typeName 	= Main.instance.IsPortrait ? M_TYPE_MOBILE : M_TYPE_TABLET;

			Main.instance.CatapultUser.RegisterForPush(remoteKey, platformName, typeName);
		}
		else 
		{
			Debug.Log("[StateHome] Not registering for remote push notifications, as we couldn't get our remote key");
		}
		
		_showNextPopup();
	}
	
	private void _scheduleLocalNotifications()
	{
		if (Main.instance.NotificationManager.HasScheduledDailyBonusNotif)
		{
			_showNextPopup();
			return;
		}
		
		PlayerSave playerSave = PlayerSave.Get();
		// A player who answered and declined is not asked again; one who accepted but has nothing
		// scheduled is asked again.
		if (playerSave.HasAnswerDailyBonusNotification && !playerSave.HasAcceptedDailyBonusNotification) 
		{
			// notif not accepted, don't ask several timess
			_showNextPopup();
			return;
		}
		
		// The chain continues in _onLocalNotificationScheduled whether or not the player accepted.
		Main.instance.NotificationManager.SignalOnNotificationScheduled += _onLocalNotificationScheduled;
		
		Main.instance.NotificationManager.ScheduleDailyBonusNotification();
	}
	
	private void _onLocalNotificationScheduled(bool wasAccepted)
	{
		if (Main.HasInstance && Main.instance.NotificationManager != null) 
		{
			Main.instance.NotificationManager.SignalOnNotificationScheduled -= _onLocalNotificationScheduled;
		}
		
		_showNextPopup();
	}

	// PROMO BONUS

	private void _showDailyBonus()
	{
		// The ShoudShowBonus setter decides whether the gift button appears; the chain then moves
		// on immediately without waiting for the gift to be claimed.
		if (!m_shouldShowBonus) 
		{
			_showNextPopup();
			return;
		}

		// With no controller or gift button, the method returns without advancing, so the later
		// steps are not reached in this visit.
		if (m_homeUIController == null || m_homeUIController.BtnGift == null) 
		{
			return;
		}
		
		m_homeUIController.BtnGift.SignalOnGetDailyGift += _onGetDailyGift;
		m_homeUIController.BtnGift.gameObject.SetActive(true);

		_showNextPopup();
	}

	// PROMO PACK
	
	private void _showPromoPack()
    {
		if (!Main.HasInstance || Main.instance.CatapultPromotion == null || Main.instance.CatapultPromotion.CommercialPromotion == null || Main.instance.Purchase == null) 
		{
			_showNextPopup();
			return;
		}
		
		// Skip conditions, in order: no promotion or purchase manager, already seen and not
		// forced, item already bought, promotion timed out.
		if (PlayerSave.Get().HasSeenPromoOffer && !Main.instance.CatapultPromotion.CommercialPromotion.ForcedDisplay) 
		{
			_showNextPopup();
			return;
		}

		if (Main.instance.Player != null && Main.instance.Player.HasPurchasedPromoItem(Main.instance.CatapultPromotion.CommercialPromotion.Key)) 
		{
			_showNextPopup();
			return;
		}

		if (Main.instance.CatapultPromotion.CommercialPromotion.IsTimeOut) 
		{
			_showNextPopup();
			return;
		}
	
		
		// If the purchase manager is not ready, the buy button stays disabled and the popup waits
		// for SignalOnInit.
		if (!Main.instance.Purchase.IsInited) 
		{
			Main.instance.Purchase.SignalOnInit += _onPurchaseManagerInited;

			if (m_homeUIController != null && m_homeUIController.ContainerPromoPack != null) 
			{
				m_homeUIController.ContainerPromoPack.BtnBuy.interactable = false;
			}
		}
		else
		{
			_onPurchaseManagerInited();
		}		
    }

	private void _onPurchaseManagerInited()
	{
		if (Main.HasInstance && Main.instance.Purchase != null) 
		{
			Main.instance.Purchase.SignalOnInit -= _onPurchaseManagerInited;
		}
		
		// Enable buy buttons
		if (m_homeUIController != null && m_homeUIController.ContainerPromoPack != null) 
		{
			m_homeUIController.ContainerPromoPack.BtnBuy.interactable = true;
		}
		
		if (m_homeUIController != null && m_homeUIController.PopupPromoPack != null && Main.HasInstance && Main.instance.CatapultPromotion != null && Main.instance.CatapultPromotion.CommercialPromotion != null) 
		{
			// Marks the promo as shown so _showInviteFriends skips the invite popup in this visit;
			// the chain resumes when the popup hides, through _onPopupClosed.
			m_hasShownPromo = true;

			m_homeUIController.PopupPromoPack.SignalOnHide 				+= _onPopupClosed;
			m_homeUIController.PopupPromoPack.CommercialPromotion 		= Main.instance.CatapultPromotion.CommercialPromotion;
			
			m_homeUIController.PopupPromoPack.Show();
			
			// The promo container is shown alongside the popup if it is not already active.
			if (!m_homeUIController.ContainerPromoPack.isActiveAndEnabled) 
			{
				m_homeUIController.ShowContainerPromoPack();
			}
		}
		else 
		{
			_showNextPopup();
		}
	}

	// INVITE FRIEND
	
	private void _showInviteFriends()
    {
        // The player needs to share on facebook with at leats one friend every  M_DISPLAY_INVITE_FRIENDS_MOD days.
        long numGetDailyBonus = PlayerSave.Get().NumGetDailyBonus;
        
        // Requires a Facebook user with a nonzero daily bonus count divisible by the modulus; for
        // example, a count of 0 skips, and a count of 3 passes because 3 % 1 == 0.
        if (!Main.instance.Player.IsFacebookUser || numGetDailyBonus == 0 || (numGetDailyBonus % M_DISPLAY_INVITE_FRIENDS_MOD) != 0) 
        {  
			_showNextPopup();
			return;
        }
        
        // The promo popup takes precedence, and the invite needs m_shouldShowPopupInvite, which a
        // claimed daily bonus sets.
        if (m_hasShownPromo || !m_shouldShowPopupInvite) 
        {  
			_showNextPopup();
            return;
        }

		if (m_homeUIController == null || Main.instance.Social == null || !Main.instance.Social.IsLoggedIn) 
		{
			_showNextPopup();
			return;
		}
		
		// Uses already loaded friends at once; otherwise waits for SignalOnFriendsLoaded.
		if (Main.instance.Social.IsAllFriendsLoaded) 
		{
			_onAllSocialFriendsLoaded(true);
		}
		else 
		{
			Main.instance.Social.SignalOnFriendsLoaded += _onAllSocialFriendsLoaded;
		}
	}

	private void _onAllSocialFriendsLoaded(bool success)
	{
		if (Main.HasInstance && Main.instance.Social != null) 
		{
			Main.instance.Social.SignalOnFriendsLoaded -= _onAllSocialFriendsLoaded;
		}

		// A missing or empty invitable friends list skips the popup even when loading succeeded.
		if (!Main.HasInstance || Main.instance.Social == null || Main.instance.Social.User == null || Main.instance.Social.User.InvitableFriends == null || Main.instance.Social.User.InvitableFriends.Count == 0) {
			Debug.LogWarning("[StateHome] Not showing the invite friends popup as we don't have any friends");
			_showNextPopup();
			return;
		}

		if (success && m_homeUIController != null && m_homeUIController.PopupInviteFriends != null) 
		{		
			// Clearing the flag means the next invite needs another daily bonus.
			m_shouldShowPopupInvite = false;
			
			m_homeUIController.PopupInviteFriends.SignalOnHide 	+= _onPopupClosed;
			m_homeUIController.PopupInviteFriends.Show();
			m_homeUIController.PopupInviteFriends.Init();
		}
		else 
		{
			_showNextPopup();
		}
	}

	// POPUP & STORE

	private void _onPopupClosed()
    {
		// Either popup may have subscribed this handler, so both subscriptions are removed before
		// advancing.
		if (m_homeUIController != null) 
		{		
			if (m_homeUIController.PopupPromoPack != null) 
			{
				m_homeUIController.PopupPromoPack.SignalOnHide 		-= _onPopupClosed;
			}
			
			if (m_homeUIController.PopupInviteFriends != null) 
			{
				m_homeUIController.PopupInviteFriends.SignalOnHide 	-= _onPopupClosed;
			}
		}

		_showNextPopup();
    }
    
	private void _onVerifiedStorePurchase(StoreProduct product)
	{
		// Only PACK purchases refresh the balls button graphics; the cast follows the type test.
		if (product != null && product.Type == (int)StoreProductType.PACK) 
        {
			foreach (BtnHomeDisplayer btn in m_homeUIController.BtnHomeDisplayers) 
			{
				if (btn is BtnHomeBallsDisplayer) 
				{
					((BtnHomeBallsDisplayer)btn).UpdateGraphics();
				}
			}
		}
	}

	// DAILY GIFTS

	private void _onGetDailyGift()
    {
        // Unsubscribing first limits each subscription to one request; _showDailyBonus subscribes
        // again on a later visit if the bonus is still due.
        m_homeUIController.BtnGift.SignalOnGetDailyGift -= _onGetDailyGift;
		
        // The reply arrives later in _onGetDailyBonus.
        Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.bonus.GetBonus", null, _onGetDailyBonus);
    }
	
	private void _onGetDailyBonus(CEventDTO dto)
	{
		if (dto == null) 
		{
			return;
		}
		
        // Replies that fail Validate for GetDailyBonusDTO are dropped, leaving money and the gift
        // button unchanged.
        if (!dto.Validate<GetDailyBonusDTO>(true, true)) 
		{
            return;
        }
		
		_setDailyBonusDTO((GetDailyBonusDTO) dto.Attachment);
	}

	private void _setDailyBonusDTO(GetDailyBonusDTO dailyBonusDTO)
	{
        if (m_homeUIController != null) 
		{
			m_homeUIController.BtnGift.ShowBonus(dailyBonusDTO);
		}
		
		if (m_homeUIController != null && m_homeUIController.MoneyBarDisplayer != null) 
		{
			// When the money bar animation ends, _onAnimationBonusFinished hides the gift button.
			m_homeUIController.MoneyBarDisplayer.SignalOnAnimationFinished += _onAnimationBonusFinished;
		}
		
		// Each positive amount is added to both the balance and the amount still to animate; for
		// example, 50 primary money raises both by 50, while 0 or a negative value changes
		// neither.
		if (dailyBonusDTO.BonusPrimaryMoney > 0) 
		{
			Main.instance.Player.NumPrimaryMoneyWinToAnimate 	+= dailyBonusDTO.BonusPrimaryMoney;
			Main.instance.Player.MoneyPrimary 					+= dailyBonusDTO.BonusPrimaryMoney;
		}
		
		if (dailyBonusDTO.BonusSecondaryMoney > 0) 
		{
			Main.instance.Player.NumSecondaryMoneyWinToAnimate 	+= dailyBonusDTO.BonusSecondaryMoney;
			Main.instance.Player.MoneySecondary 				+= dailyBonusDTO.BonusSecondaryMoney;
		}
		
		// A real daily bonus is recorded and unlocks the invite popup for a later pass through the
		// chain.
		if (dailyBonusDTO.IsDailyBonus) 
		{
			PlayerSave.Get().SetGotDailyBonus();
			
			m_shouldShowPopupInvite = true;
		}

		// Keeps the gift button from appearing on the next Begin until the setter raises the flag
		// again.
		m_shouldShowBonus = false;
	}
	
	private void _onAnimationBonusFinished()
	{
		if (m_homeUIController != null && m_homeUIController.BtnGift != null) 
		{
			m_homeUIController.BtnGift.Hide();
		}
	}
}
