/*
 * Shows an incoming game invitation from another player, with the sender and the course, and lets
 * the player accept or decline. Setting NotifyInvitedGameDTO fills the display. Responding
 * subscribes to the player's game-load-failure signal and sends the answer. A decline, a failure
 * or a rescinded invitation removes the invitation where needed and closes the popup. Accepting a
 * course the player cannot afford sends the invitation to the shop state instead. Hide
 * unsubscribes and clears the invitation, so the DTO must be set again before the next show.
 */
using UnityEngine;
using UnityEngine.UI;

using System;


/**
 *  @Overview:
 * 	Player who is invited to challenge can accept or decline.
 * 
 * 	@See Also:
 * 	GamePopup
 * 
 */
public class PopupPlayerChallenge : GamePopup
{
	public Button				BtnDecline;
	public Button				BtnAccept;
	public PlayerImageNameDisplayer
								PlayerDisplayer;
	public CourseDisplayer		CourseDisplayer;
	public Text					TxtTitle;
	public Text					TxtAccept;
	
	private float 				m_showTime;
	private Course				m_course;
	private NotifyInvitedGameDTO
								m_notifyInvitedGameDTO;
	private bool				m_isAccepting;
	
	public NotifyInvitedGameDTO NotifyInvitedGameDTO
	{
		get
		{
			return m_notifyInvitedGameDTO;
		}
		
		// Reads From and Course without null checks, so the value must carry both. The sender's
		// nickname replaces the tag in the localised title.
		set
		{
			m_notifyInvitedGameDTO 			= value;
			PlayerDisplayer.SetPlayer(m_notifyInvitedGameDTO.From);
			
			//display course
			CourseDisplayer.Course			= m_notifyInvitedGameDTO.Course;
			m_course						= m_notifyInvitedGameDTO.Course;
			
			string title					= ObvoVan.Gem.Localise.Get(LocaliseConstants.PLAYERCHALLENGE_TITLE);
			title 							= title.Replace(LocaliseConstants.PLAYERCHALLENGE_TITLE_PLAYERNAME_TAG, m_notifyInvitedGameDTO.From.GolfNickname);
			TxtTitle.text					= title;
		}
	}

	public void Start()
	{
		TxtAccept.text 					= ObvoVan.Gem.Localise.Get(LocaliseConstants.PLAYERCHALLENGE_ACCEPT);

		BtnDecline.onClick.AddListener(_onCancelOrDeclineInvitation);
		BtnAccept.onClick.AddListener(_onAcceptInvitation);
	}

	public override void OnDestroy()
	{
		if(m_tween != null)
		{
			m_tween.SignalOnFinished -= _onFinalTweensFinished;
		}
		
		if (Main.HasInstance && Main.instance.Player != null)
		{
			Main.instance.Player.SignalOnGameLoadFail 	-= _onRespondToInvitationGameFailOrRefuse;
		}

		BtnDecline.onClick.RemoveAllListeners();
		BtnAccept.onClick.RemoveAllListeners();
		
		base.OnDestroy();
		
		BtnDecline 				= null;
		
		BtnAccept 				= null;
		
		PlayerDisplayer 		= null;
		
		CourseDisplayer 		= null;
		
		TxtTitle 				= null;

		TxtAccept 				= null;

		m_notifyInvitedGameDTO 	= null;
		
		m_course 				= null;
	}

	public void Show(float time = 0.0f, bool canBeSkipped = false)
	{
		// A popup already shown or mid-tween is hidden first so its pending tween-finished handler
		// is detached before the new show settings are stored.
		if (m_isTweening || gameObject != null && gameObject.activeSelf)
		{
			m_tween.SignalOnFinished -= _onFinalTweensFinished;
			Hide(false, false);
		}
		
		m_canBeSkipped 				= canBeSkipped;
		m_showTime					= time;
		
		base.Show();
	}
	
	public override void InternalShow()
	{
		_updateDisplay();
		
		gameObject.SetActive(true);
		
		BG.rectTransform.localPosition 	= new Vector3(0.0f, m_startY);
		
		m_isTweening 					= true;
		
		m_tween.SignalOnFinished 		+= _onFinalTweensFinished;
		
		m_tween.TweenPos(new Vector3(0.0f, m_endY), "easeOutBack", 0.4f, 0.0f, true);
	}
	
	public override void Hide(bool shouldDeactivateGO, bool shouldDispatchSignal)
	{
		// Unsubscribes here as well, so a failure signal arriving after the popup closes does not
		// act on the cleared invitation.
		if (Main.HasInstance && Main.instance.Player != null)
		{
			Main.instance.Player.SignalOnGameLoadFail 		-= _onRespondToInvitationGameFailOrRefuse;
		}
		m_notifyInvitedGameDTO 				= null;
		m_course							= null;
		m_isAccepting 						= false;
		
		base.Hide(shouldDeactivateGO, shouldDispatchSignal);
	}

	public override void OnPointerClickOnScreenBg()
	{
		_onCancelOrDeclineInvitation();
	}
	
	public void InvitationWasRescinded()
	{
		_hidePopup(true);
	}

	#region helper functions

	private void _updateDisplay()
	{
		gameObject.SetActive(true);
	}
	
	protected override void _onFinalTweensFinished(ObvoVan.Tween tween)
	{
		tween.SignalOnFinished 			-= _onFinalTweensFinished;
		
		m_isTweening 					= false;
		
		if (m_showTime > 0.0f)
		{
			StartCoroutine(_moveOn(m_showTime));
		}
	}

	private void _onCancelOrDeclineInvitation()
	{
		_respondToInvitationGame(false);
	}
	
	private void _onAcceptInvitation()
	{

		// If the course is unaffordable outside the shop, the invitation is handed to the shop
		// state and the scene changes while this popup stays open. Inside the shop, the shop state
		// takes over acceptance directly and the popup closes.
		if (Main.instance.Player.CanAffordCourse(m_course))
		{
			_respondToInvitationGame(true);
		}
		else
		{
			StateShop stateShop 			= ObvoVan.Gem.FSM.GetState("Shop") as StateShop;
			
			if (ObvoVan.Gem.Scene.CurrSceneName != "Shop")
			{
				if (stateShop != null)
				{
					stateShop.NotifyInvitedGameDTO 	= m_notifyInvitedGameDTO;
				}
				
				ObvoVan.Gem.Scene.ChangeScene("Shop", false);
			}
			else
			{
				if (stateShop != null)
				{
					stateShop.AcceptInvitationOnShop(m_notifyInvitedGameDTO);
				}
				Hide(true, true);
			}
		}
	}
	
	private void _respondToInvitationGame(bool isAccepting)
	{
		m_isAccepting								= isAccepting;
		
		var gameKey									= m_notifyInvitedGameDTO.GameKey;
		// Subscribing before the request makes sure a load failure caused by this answer reaches
		// the handler below.
		Main.instance.Player.SignalOnGameLoadFail 	+= _onRespondToInvitationGameFailOrRefuse;
		Main.instance.Player.RespondToInvitationGame(gameKey, m_isAccepting);
		
		// A decline removes the invitation locally with DECLINE and closes at once. An accept
		// keeps the popup open until the game loads or the failure signal fires.
		if (!isAccepting)
		{
			Main.instance.Player.RemoveInvitedGame(gameKey, EndInvitationReason.DECLINE);
			
			if (m_notifyInvitedGameDTO != null)
			{
				Hide(true, true);
			}
		}
	}
	
	private void _onRespondToInvitationGameFailOrRefuse()
	{
		Main.instance.Player.SignalOnGameLoadFail 	-= _onRespondToInvitationGameFailOrRefuse;
		
		// A failure while accepting means the invitation is gone, so it is removed with RESCIND
		// and the player-has-left message is shown.
		if (m_isAccepting)
		{
			Main.instance.Player.RemoveInvitedGame(m_notifyInvitedGameDTO.GameKey, EndInvitationReason.RESCIND);
		}
		
		_hidePopup(m_isAccepting);
	}
	
	private void _hidePopup(bool shouldShowLeftMsg)
	{
		// The message is built before Hide, because Hide clears m_notifyInvitedGameDTO.
		if (shouldShowLeftMsg && m_notifyInvitedGameDTO != null && m_notifyInvitedGameDTO.From != null)
		{
			string msg 			= ObvoVan.Gem.Localise.Get(LocaliseConstants.FRIENDS_PLAYER_HAS_LEFT_FROM_INVITATION);
			msg 				= msg.Replace(LocaliseConstants.FRIENDS_PLAYER_HAS_LEFT_FROM_INVITATION_TAG, PlayerNicknameUtil.GetNicknameForDisplay(m_notifyInvitedGameDTO.From));

			if (Main.instance.CurrUIController != null && Main.instance.CurrUIController.UIMessageInfo != null)
			{
				Main.instance.CurrUIController.UIMessageInfo.Show(msg, 2.0f, true);
			}
		}

		Hide(true, true);
	}
	#endregion
}
