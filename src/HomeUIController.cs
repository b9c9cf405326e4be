/*
 * Sets up the home screen: it fills the money and XP bars, slides the three home buttons in with
 * staggered delays, fades in the logo unless the state machine is in or has just left the
 * GetGameData state, and shows a promo pack container when a live, unpurchased commercial
 * promotion exists. Clicking that container opens the promo popup with the current promotion. The
 * logo fade is a Tween that this component advances from its own Update while m_isTweening is set.
 * m_fromGetGameData is set in Awake and read in Start to decide whether the logo animates.
 */
using ObvoVan;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
//------------------------------------------------------------------------------
public class HomeUIController : UIControllerBase
{
	public MoneyBarDisplayer MoneyBarDisplayer;
	public XPBarDisplayer XPBarDisplayer;
	
	public List<BtnHomeDisplayer> BtnHomeDisplayers;
	public PopupInviteFriends PopupInviteFriends;
	
	public PopupPromoPack PopupPromoPack;
	public ContainerPromoPack ContainerPromoPack;

	public Image LogoImg;

	public DailyGiftDisplayer BtnGift;

	/// <summary>
	/// Logo fade tween; only _showLogo creates it, and Update advances it by hand.
	/// </summary>
	protected Tween m_tween;
	protected bool m_isTweening;

	/// <summary>
	/// True when the FSM's current or previous state is named GetGameData; the logo then keeps its
	/// alpha and is not animated.
	/// </summary>
	protected bool m_fromGetGameData;
	/// <summary>
	/// TWEEN_BTN_TIME is each button's slide duration and half the logo fade, so the logo fades
	/// over 0.4 × 2 = 0.8 seconds.
	/// </summary>
	private static float TWEEN_BTN_TIME = 0.4f;
	private static float TWEEN_BTN_DELAY = 0.2f;

	//------------------------------------------------------	
	public void Awake()
	{		
		m_fromGetGameData = Gem.FSM != null
			&& ((Gem.FSM.PrevState != null && Gem.FSM.PrevState.Name == "GetGameData")
				|| (Gem.FSM.CurrState != null && Gem.FSM.CurrState.Name == "GetGameData"));

		// The logo is only animated when we don't come from the state GetGameData
		if (!m_fromGetGameData) {
			// Alpha 0 makes the logo invisible, so the fade to alpha 1 in _showLogo is what makes
			// it appear.
			LogoImg.color = new Color (255, 255, 255, 0);
		}

		// The gift button starts hidden here.
		if(BtnGift != null)
			BtnGift.gameObject.SetActive(false);
	}
	//------------------------------------------------------	
	public override void Start()
	{
		base.Start();

		if (MoneyBarDisplayer != null) {
			MoneyBarDisplayer.Init (1f); // Set to 1 seconds delay
		}
		
		// The XP bar is bound to the current player before it is initialised.
		XPBarDisplayer.Player = Main.instance.Player;
		XPBarDisplayer.InitPlayerXp(false);

		// Order the buttons with tween
		List<GameObject> listBtnHome = new List<GameObject> ();
		BtnHomeDisplayer tempBtnGame = null;
		BtnHomeDisplayer tempBtnRankings = null;
		BtnHomeDisplayer tempBtnFriends = null;

		// Store buttons
		foreach (BtnHomeDisplayer btnHome in BtnHomeDisplayers) {
			listBtnHome.Add (btnHome.gameObject);

			if (btnHome.BtnName == BtnHomeNameConstants.GAME) {
				tempBtnGame = btnHome;
			} else if (btnHome.BtnName == BtnHomeNameConstants.RANKING) {
				tempBtnRankings = btnHome;
			} else if (btnHome.BtnName == BtnHomeNameConstants.FRIENDS) {
				tempBtnFriends = btnHome;
			}
		}
				
		// Show buttons animated
		bool isPortrait = Main.instance.IsPortrait;
		if (!m_fromGetGameData) {
			_showLogo ();
		}

		// With TWEEN_BTN_DELAY at 0.2: in portrait, Game starts at 0.2 s, Rankings at 0.4 s and
		// Friends at 0.6 s; in landscape, Game starts at 0.6 s and Friends at 0.2 s. The reveal
		// order reverses with orientation, and Rankings stays in the middle.
		tempBtnGame.ShowWithTween (TWEEN_BTN_TIME, isPortrait ? TWEEN_BTN_DELAY : TWEEN_BTN_DELAY*3f);
		tempBtnRankings.ShowWithTween (TWEEN_BTN_TIME, TWEEN_BTN_DELAY*2);
		tempBtnFriends.ShowWithTween (TWEEN_BTN_TIME, isPortrait ? TWEEN_BTN_DELAY*3f : TWEEN_BTN_DELAY);

		ShowContainerPromoPack ();
	}
	//------------------------------------------------------	
	public override void OnDestroy()
	{
		// Removing a handler that was never added is harmless for a C# event, so this is fine even
		// if no promotion was shown.
		ContainerPromoPack.SignalOnClick -= _onClickToShowPopupPromoPack;

		if(m_tween != null)
		{
			m_tween.SignalOnFinished -= _onTweenFinished;
			m_tween.Destroy();			
		}
		
		base.OnDestroy ();

		MoneyBarDisplayer = null;
		XPBarDisplayer = null;
		BtnHomeDisplayers = null;
		PopupPromoPack = null;
		ContainerPromoPack = null;
		LogoImg = null;
		BtnGift = null;

		m_tween = null;
	}
	//------------------------------------------------------	
	public void ShowContainerPromoPack()
	{
		// The container is shown only if a promotion exists, the player has not bought its key,
		// the container is not already active and enabled, and the promotion has not timed out.
		if (Main.instance.CatapultPromotion.CommercialPromotion != null 
			&& !Main.instance.Player.HasPurchasedPromoItem(Main.instance.CatapultPromotion.CommercialPromotion.Key)
			&& !ContainerPromoPack.isActiveAndEnabled) 
		{
			if(Main.instance.CatapultPromotion.CommercialPromotion.IsTimeOut)
			{
				return;
			}
			ContainerPromoPack.SignalOnClick += _onClickToShowPopupPromoPack;
			ContainerPromoPack.CommercialPromotion = Main.instance.CatapultPromotion.CommercialPromotion;
			ContainerPromoPack.Show();			
		}
	}


	//------------------------------------------------------	
	public void Update()
	{
		// Update advances the tween only while the flag is set; _onTweenFinished clears it.
		if(m_isTweening)
		{
			m_tween.Update();
		}
	}

	//------------------------------------------------------	
	private void _onClickToShowPopupPromoPack()
	{
		// The promotion is read again at click time, so the popup gets the current one and nothing
		// happens if it has since become null.
		if (Main.instance.CatapultPromotion.CommercialPromotion != null) 
		{
			PopupPromoPack.CommercialPromotion = Main.instance.CatapultPromotion.CommercialPromotion;
			PopupPromoPack.Show();
		}
	}

	//------------------------------------------------------	
	private void _showLogo()
	{
		m_tween = new Tween(LogoImg);
		m_tween.SignalOnFinished += _onTweenFinished;
		// Fades the logo's alpha to 1 over 0.8 seconds with easeOutBack; _onTweenFinished runs
		// when the fade ends.
		m_tween.TweenImageAlpha (LogoImg, 1, "easeOutBack", TWEEN_BTN_TIME * 2f, 0);

		m_isTweening = true;
	}

	#region Signals listeners

	//------------------------------------------------------	
	protected virtual void _onTweenFinished(Tween tween)
	{	
		m_tween.SignalOnFinished -= _onTweenFinished;
		// Clearing the flag stops Update from advancing the tween before it is destroyed.
		m_isTweening = false;
		
		if(m_tween != null)
		{
			m_tween.Destroy();
		}
	}

	#endregion
}
