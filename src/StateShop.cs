/*
 * Runs the shop screen as an FSM state. Begin tracks the visit, starts music, sets up the shop UI
 * and subscribes to purchase or coin-animation signals. End removes those subscriptions and resets
 * the public fields, so the next entry starts from defaults. When MoneyNeed is set, each verified
 * purchase is checked against it, and the state leaves once the balance covers it. A challenge
 * invitation held in NotifyInvitedGameDTO is accepted once a purchase makes its course affordable,
 * and declined if the player leaves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ObvoVan;
using static ObvoVan.Gem;

public class StateShop : ObvoVan.State
{
	// ---------------------------------------------------------------------------------------------------
	// pubilc vars
	// ---------------------------------------------------------------------------------------------------
	public NotifyInvitedGameDTO NotifyInvitedGameDTO = null;
	public MoneyType MoneyTypeNeed = MoneyType.PRIMARY;
	public long MoneyNeed = 0;

	// ---------------------------------------------------------------------------------------------------
	// private vars
	// ---------------------------------------------------------------------------------------------------
	private ShopUIController m_shopUIController = null;
	
	private bool m_isAccepting = false;
	private bool m_isSignalsForChallengeInited = false;
	private UserDTO m_friendInvited = null;
	private bool m_isLeaving = false;
	
    // ---------------------------------------------------------------------------------------------------
    // construct / destroy
    // ---------------------------------------------------------------------------------------------------
    public StateShop() : base("Shop")
    {
    }
	
	// ---------------------------------------------------------------------------------------------------
    // public methodes
    // ---------------------------------------------------------------------------------------------------
    override public void Begin(object arg = null)
    {
		Main.instance.Tracking.TrackVisitShop(FSM.PrevState.Name);

		Gem.SoundManager.PlayMusic(Main.instance.MainSounds.MUSIC_HOME, 0.8f);
				
		// Switches to the Error state and returns before anything is subscribed, so End has
		// nothing to undo here.
		if (Main.instance.Purchase == null)
		{
			FSM.ChangeState("Error", "[StateShop.Begin] Error when we arrive on the state shop, the PurchaseManager is null ...");
			return;
		}
		
		m_shopUIController = (ShopUIController)Main.instance.CurrUIController;
		
		// Without an invitation in hand, the challenge popup is prepared so one can still arrive
		// while shopping.
		if (NotifyInvitedGameDTO == null)
			m_shopUIController.InitPopupPlayerChallenge();
		
		m_shopUIController.InitShop(MoneyTypeNeed);
		
		// A positive MoneyNeed is a target balance checked after each verified purchase; otherwise
		// only the money bar's coin animation is wired.
		if (MoneyNeed > 0)
		{
			Main.instance.Purchase.SignalTransactionSucceeded += _onTransactionSucceeded;
			Main.instance.Player.SignalOnVerifiedStorePurchase += _onTransactionVerified;
		}
		else
		{
			m_shopUIController.MoneyBar.SignalOnPlayAnimation += _onPlayAnimationCoins;
			m_shopUIController.MoneyBar.Init();
		}
		
		m_shopUIController.BtnBack.onClick.AddListener(_onClickBack);
		
		if (NotifyInvitedGameDTO != null)
			_initSignalsForChallenge();
    }

    override public void End()
    {
		if (m_shopUIController != null)
		{
			m_shopUIController.BtnBack.onClick.RemoveAllListeners();
			m_shopUIController.MoneyBar.SignalOnPlayAnimation -= _onPlayAnimationCoins;
		}
		
		// Removing a handler that was never added is a no-op for C# events, so every possible
		// subscription is dropped regardless of which path Begin took.
		if (Main.HasInstance)
        {
            if (Main.instance.Player != null)
			{
				Main.instance.Player.SignalOnVerifiedStorePurchase -= _onTransactionVerified;
				Main.instance.Player.SignalOnVerifiedStorePurchase -= _onPlayerVerifiedPurchase;
				Main.instance.Player.SignalOnInvitedGamesChange -= _onPlayerInvitedGamesChange;
				Main.instance.Player.SignalOnGameLoadFail -= _onRespondToInvitationGameFailOrRefuse;
			}
			
			if (Main.instance.Purchase != null)
				Main.instance.Purchase.SignalTransactionSucceeded -= _onTransactionSucceeded;
		}
		
		if (NotifyInvitedGameDTO != null)
			NotifyInvitedGameDTO.Destroy();
		
		NotifyInvitedGameDTO = null;
		MoneyTypeNeed = MoneyType.PRIMARY;
		MoneyNeed = 0;

		m_isAccepting = false;
		m_shopUIController = null;
		m_isSignalsForChallengeInited = false;
		m_friendInvited = null;
		m_isLeaving = false;
    }
	
	public override void Update()
	{
		base.Update();
		
		// The Escape key behaves exactly like the back button.
		if (Input.GetKeyDown(KeyCode.Escape))
			_onClickBack();
	}
	
	/// <summary>
	/// Relies on Begin having set m_shopUIController.
	/// </summary>
	public void AcceptInvitationOnShop(NotifyInvitedGameDTO notifyInvitedGameDTO)
	{
		NotifyInvitedGameDTO = notifyInvitedGameDTO;
		m_shopUIController.RemoveSignalPopupPlayerChallenge();
		_initSignalsForChallenge();
	}

    // ---------------------------------------------------------------------------------------------------
    // private methodes
    // ---------------------------------------------------------------------------------------------------
    private void _initSignalsForChallenge()
    {
		// The inviter is refreshed on every call, while the flag below keeps the Player handlers
		// from being attached twice.
		m_friendInvited = NotifyInvitedGameDTO.From;
		
		if (m_isSignalsForChallengeInited)
			return;

		m_isSignalsForChallengeInited = true;
		
		Main.instance.Player.SignalOnVerifiedStorePurchase += _onPlayerVerifiedPurchase;
		Main.instance.Player.SignalOnInvitedGamesChange += _onPlayerInvitedGamesChange;
	}
	
	private void _onClickBack()
	{
		Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK);
		
		// Removing the listeners stops a second click from triggering a second scene change.
		if (m_shopUIController != null)
			m_shopUIController.BtnBack.onClick.RemoveAllListeners();

		if (NotifyInvitedGameDTO != null)
		{
			// m_isLeaving makes _onPlayerInvitedGamesChange ignore the list change caused by this
			// decline.
			m_isLeaving = true;
			_respondToInvitationGame(false);
			Main.instance.ManageRaycasts(true);
		}

		_moveOn();
	}
	
	private void _onPlayerInvitedGamesChange(List<NotifyInvitedGameDTO> invitedGames)
	{
		if (NotifyInvitedGameDTO == null || m_isLeaving)
			return;
		
		// Only the first entry is compared: an empty list, or a different game at its head, means
		// the invitation is gone, and the popup is rebuilt so a new one can be shown.
		if (invitedGames == null || invitedGames.Count == 0 || invitedGames[0].GameKey != NotifyInvitedGameDTO.GameKey)
		{
			_showInvitedGameRescindedMsg();
			
			NotifyInvitedGameDTO.Destroy();
			NotifyInvitedGameDTO = null;
			
			if (m_shopUIController != null)
				m_shopUIController.InitPopupPlayerChallenge();
		}
	}
	
	private void _onPlayerVerifiedPurchase(StoreProduct product)
	{
		if (NotifyInvitedGameDTO == null)
			return;

		if (Main.instance.Player.CanAffordCourse(NotifyInvitedGameDTO.Course))
		{
			// Unsubscribes before responding, so the acceptance is sent only once.
			Main.instance.Player.SignalOnVerifiedStorePurchase -= _onPlayerVerifiedPurchase;
			_respondToInvitationGame(true);
		}
	}
	
	private void _respondToInvitationGame(bool isAccepting)
	{
		m_isAccepting = isAccepting;

		// Subscribes to the failure signal before sending, so a failure raised during the response
		// call is still caught.
		Main.instance.Player.SignalOnGameLoadFail += _onRespondToInvitationGameFailOrRefuse;
		Main.instance.Player.RespondToInvitationGame(NotifyInvitedGameDTO.GameKey, m_isAccepting);
		
		// A decline also removes the invitation locally with reason DECLINE.
		if (!m_isAccepting)
			Main.instance.Player.RemoveInvitedGame(NotifyInvitedGameDTO.GameKey, EndInvitationReason.DECLINE);
	}

	/// <summary>
	/// One-shot handler: it unsubscribes first, then reports a failure only for an acceptance,
	/// removing the invitation with reason RESCIND; failed declines are ignored.
	/// </summary>
	private void _onRespondToInvitationGameFailOrRefuse()
	{
		Main.instance.Player.SignalOnGameLoadFail -= _onRespondToInvitationGameFailOrRefuse;

		if (NotifyInvitedGameDTO == null || NotifyInvitedGameDTO.From == null)
			return;

		if (m_isAccepting)
		{
			_showInvitedGameRescindedMsg();
			Main.instance.Player.RemoveInvitedGame(NotifyInvitedGameDTO.GameKey, EndInvitationReason.RESCIND);
		}
	}
	
	private void _showInvitedGameRescindedMsg()
	{
		if (m_friendInvited == null)
			return;

		string msgGameRescinded = Localise.Get(LocaliseConstants.FRIENDS_PLAYER_HAS_LEFT_FROM_INVITATION);
		// The localised text carries a tag that is replaced with the inviter's display nickname.
		msgGameRescinded = msgGameRescinded.Replace(LocaliseConstants.FRIENDS_PLAYER_HAS_LEFT_FROM_INVITATION_TAG, PlayerNicknameUtil.GetNicknameForDisplay(m_friendInvited));

		if (Main.instance.CurrUIController != null && Main.instance.CurrUIController.UIMessageInfo != null)
			Main.instance.CurrUIController.UIMessageInfo.Show(msgGameRescinded);
	}
	
	private void _moveOn()
	{
	    // Skipping while a scene change is already running prevents a double transition.
	    if (Scene.IsChangingScene)		
			return;
		
	    // Returns to CoursesChoose, Settings or Balls when the previous state was one of them, and
	    // to Home in every other case.
	    if (FSM.PrevState != null)
	    {
			if (FSM.PrevState.Name == "CoursesChoose")
				Scene.ChangeScene("CoursesChoose", false);
			else if (FSM.PrevState.Name == "Settings")
				Scene.ChangeScene("Settings", false);
			else if (FSM.PrevState.Name == "Balls")
				Scene.ChangeScene("Balls", false);
			else
	        	Scene.ChangeScene("Home", false);
	    }
	    else
	    {
	        Scene.ChangeScene("Home", false);
	    }
	}
	
	private void _onTransactionSucceeded()
	{
		if (m_friendInvited != null)
			return;

		// Raycasts stay off from a successful transaction until its verification, unless a
		// challenge invitation is in progress.
		Main.instance.ManageRaycasts(false);
	}

	private void _onTransactionVerified(StoreProduct product)
	{
		if (m_friendInvited != null)
			return;

		Main.instance.ManageRaycasts(true);

		// Example: with MoneyNeed 500 of primary money and 300 after the purchase, the state stays
		// and animates the pending wins; at 500 or more it leaves.
		if (MoneyTypeNeed == MoneyType.PRIMARY ? MoneyNeed <= Main.instance.Player.MoneyPrimary : MoneyNeed <= Main.instance.Player.MoneySecondary)
		{
			_moveOn();
		}
		else
		{
			if (Main.instance.Player.NumPrimaryMoneyWinToAnimate > 0)
				m_shopUIController.MoneyBar.AddCoins(Main.instance.Player.MoneyPrimary, Main.instance.Player.NumPrimaryMoneyWinToAnimate, MoneyType.PRIMARY);
			
			if (Main.instance.Player.NumSecondaryMoneyWinToAnimate > 0)
				m_shopUIController.MoneyBar.AddCoins(Main.instance.Player.MoneySecondary, Main.instance.Player.NumSecondaryMoneyWinToAnimate, MoneyType.SECONDARY);
		}
	}

	/// <summary>
	/// Forwards the money bar's animation request to the shop UI, if the state is still set up.
	/// </summary>
	private void _onPlayAnimationCoins(long numCoinsToAdd, MoneyType type)
	{
		if (m_shopUIController != null)
			m_shopUIController.PlayAnimationCoins(numCoinsToAdd, type);
	}
	
}
