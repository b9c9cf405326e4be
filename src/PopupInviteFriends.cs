/*
 * Lists the player's social friends who have not installed the game so that some can be picked for
 * an invite. Init records every friend in m_allLogicalFriends but creates display rows only as far
 * as the StackPool allows, then selects everyone. While the list scrolls, Update moves whole rows
 * of pooled displayers from one end to the other and rebinds them to the friends that should
 * appear there. Selection is kept as UserDTOs in m_allFriendsSelected, so it survives row reuse.
 * The invite button sends that list to Social.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

/**
 *  @Overview:
 * 	To invite friends with Facebook
 * 
 * 	@See Also:
 * 	GamePopup
 * 
 */
public class PopupInviteFriends : GamePopup
{
	public Button				BtnCancel;
	public Button				BtnInvite;
	public Button				BtnCheckOff;
	public Button				BtnCheckOn;
	public Text					TxtTitle1;
	public Text					TxtInviteAll;
	public Text					TxtInvite;
	public ScrollRect			ScrollContainer;
	public GameObject			FriendInviteLightDisplayer;
	public Image				ImgDropShadow;
	
	public StackPool			StackPool;
	public GridLayoutGroup		GridLayout;
	
	private float 								m_showTime;

	private List<UserDTO>						m_allFriendsSelected;
	private List<FriendInviteDisplayer>			m_allFriendsDisplayer;

	private bool								m_listIsInited;
	private List<UserDTO>						m_allLogicalFriends;
	/// <summary>
	/// Index of the first logical row currently bound to the pooled displayers.
	/// </summary>
	private int									m_currentIndex;
	private float								m_sizeObjectY;					
	/// <summary>
	/// Grid Y threshold for the next recycle; it moves by one row height each time a row is
	/// recycled.
	/// </summary>
	private float								m_gridLayoutPositionY;		
	private static int							M_NUM_MAX_DISPLAYED = 11;
	private int									m_numTotalFriends;
	private float								m_initialGridLayoutPositionY;
	private float								m_gridLayoutMaxPositionY;
	/// <summary>
	/// Number of grid rows the pool can fill, e.g. 15 pooled objects with 3 columns gives 5.
	/// </summary>
	private int									m_numRowDisplayed;
	private Vector3								m_vecGridLayoutPosition = Vector3.zero;
	private float								m_maxVelocity 	= 2500f;
	private Vector2								m_vectorVelocity= Vector2.zero;
	
	#region built-in functions
	public void Start()
	{
		TxtTitle1.text 							= ObvoVan.Gem.Localise.Get(LocaliseConstants.POPUP_INVITE_FRIENDS_TITLE_1);
		TxtInviteAll.text 						= ObvoVan.Gem.Localise.Get(LocaliseConstants.POPUP_INVITE_FRIENDS_SELECT_ALL);
		TxtInvite.text 							= ObvoVan.Gem.Localise.Get(LocaliseConstants.FRIENDS_INVITE);
		
		BtnCancel.onClick.AddListener(_onCancel);
		BtnInvite.onClick.AddListener(_onInviteFriends);
		BtnCheckOff.onClick.AddListener(_onUnCheckAllFriends);
		BtnCheckOn.onClick.AddListener(_onCheckAllFriends);
	}
	
	public override void OnDestroy()
	{
		if(m_tween != null)
		{
			m_tween.SignalOnFinished -= _onFinalTweensFinished;
		}
		
		BtnCancel.onClick.RemoveAllListeners();
		BtnInvite.onClick.RemoveAllListeners();
		BtnCheckOff.onClick.RemoveAllListeners();
		BtnCheckOn.onClick.RemoveAllListeners();
		if(m_allFriendsDisplayer != null)
		{
			foreach(FriendInviteDisplayer holder in m_allFriendsDisplayer)
			{
				holder.SignalOnInviteFriend -= _onFBInviteFriend;
			}
			m_allFriendsDisplayer.RemoveRange(0, m_allFriendsDisplayer.Count);
		}
		
		base.OnDestroy();
		
		BtnCancel 					= null;
		
		BtnInvite 					= null;
		
		BtnCheckOff 				= null;
		
		BtnCheckOn 					= null;
		
		TxtTitle1 					= null;
		
		TxtInviteAll 				= null;
		
		TxtInvite 					= null;
		
		ScrollContainer 			= null;
		
		FriendInviteLightDisplayer 	= null;
		
		m_allFriendsDisplayer 		= null;
		
		m_allFriendsSelected 		= null;
	}

	public void Init()
	{
		m_allFriendsDisplayer 			= new List<FriendInviteDisplayer>();
		m_allLogicalFriends				= new List<UserDTO>();
		m_allFriendsSelected 			= new List<UserDTO>();
		
		// Each friend gets a logical entry, but a displayer only while the pool still returns
		// objects.
		foreach(UserDTO friend in Main.instance.Player.Friends.AllSocialFriendsUnInstalled)
		{
			_createFriendInviteDisplayer(friend);
		}
		
		ScrollContainer.verticalNormalizedPosition = 1.0f;
		m_numTotalFriends = Main.instance.Player.Friends.AllSocialFriendsUnInstalled.Count;
		
		m_sizeObjectY 					= GridLayout.cellSize.y;
		m_gridLayoutPositionY 			= GridLayout.transform.localPosition.y;
		m_initialGridLayoutPositionY 	= Mathf.Round(m_gridLayoutPositionY);
		m_vecGridLayoutPosition 		= new Vector3(GridLayout.transform.localPosition.x, GridLayout.transform.localPosition.y);
		
		// Scrolling, and with it all recycling in Update, is only enabled when there are at least
		// 11 friends.
		ScrollContainer.enabled 		= M_NUM_MAX_DISPLAYED <= m_numTotalFriends;

		// Full content height if every row existed. For example, 25 friends in 3 columns with cell
		// 100, spacing 10 and no padding give ceil(25/3)=9 rows, so 9*110=990. The scroll limit is
		// that height minus the starting position.
		float gridLayoutHeight 			= GridLayout.padding.top + GridLayout.padding.bottom + 
			Mathf.CeilToInt((float)m_numTotalFriends / (float)GridLayout.constraintCount) * (m_sizeObjectY + GridLayout.spacing.y);
		m_gridLayoutMaxPositionY		= Mathf.Round(gridLayoutHeight - m_initialGridLayoutPositionY);
		m_currentIndex					= 0;
		m_numRowDisplayed				= StackPool.PooledAmount / GridLayout.constraintCount;
		m_listIsInited					= true;

		// Everyone starts selected.
		_onCheckAllFriends();
	}
	
	public override void InternalShow()
	{
		// A popup already visible or mid-tween is hidden immediately before the slide-in starts
		// again, so two tweens never run at once.
		if (m_isTweening || gameObject != null && gameObject.activeSelf)
		{
			m_tween.SignalOnFinished -= _onFinalTweensFinished;
			HideImmediately(false, false);
		}
		
		m_canBeSkipped 					= false;
		m_showTime						= 0f;
		
		gameObject.SetActive(true);
		
		BG.rectTransform.localPosition 	= new Vector3(0.0f, m_startY);
		
		m_isTweening 					= true;
		
		m_tween.SignalOnFinished 		+= _onFinalTweensFinished;
		m_tween.TweenPos(new Vector3(0.0f, m_endY), "easeOutBack", 0.4f, 0.0f, true);
	}
	
	public override void OnPointerClickOnScreenBg()
	{
		_onCancel();
	}
	
	public override void Update()
	{
		base.Update();
		
		if (m_listIsInited == false || ScrollContainer.enabled == false)
		{
			return;
		}
		
		float scheduleValue 					= ScrollContainer.verticalNormalizedPosition;
		
		if (ImgDropShadow != null)
		{
			// The drop shadow is hidden while the list sits at its top (normalised position 0.99
			// or above) and shown once it is scrolled down.
			if (scheduleValue >= 0.99f && ImgDropShadow.IsActive())
			{
				ImgDropShadow.gameObject.SetActive(false);
				
			}
			else if (scheduleValue < 0.99f && ImgDropShadow.IsActive() == false)
			{
				ImgDropShadow.gameObject.SetActive(true);
			}
		}
		
		// Caps vertical scroll speed at 2500 in either direction. Any speed beyond the cap that is
		// below +2500 must be below -2500, so the sign is flipped.
		if (Math.Abs(ScrollContainer.velocity.y) > m_maxVelocity)
		{
			m_vectorVelocity.y			= m_maxVelocity;
			
			if(ScrollContainer.velocity.y < m_maxVelocity)
			{
				m_vectorVelocity.y 		*= -1;
			}
			
			ScrollContainer.velocity	= m_vectorVelocity;
		}
		
		// Keeps the grid on whole pixels so the threshold comparisons below stay stable.
		m_vecGridLayoutPosition.y 		= Mathf.Round(GridLayout.transform.localPosition.y);
		GridLayout.transform.localPosition = m_vecGridLayoutPosition;
		// The grid moved down past the threshold, so the view is heading toward the first friend.
		// If the pool already shows the first row, the grid is clamped to its start. Otherwise the
		// bottom row is moved to the top.
		if (GridLayout.transform.localPosition.y <= m_gridLayoutPositionY)
		{
			if (m_currentIndex <= 0)
			{
				if(GridLayout.transform.localPosition.y < m_initialGridLayoutPositionY)
				{
					ScrollContainer.velocity    = Vector2.zero;
					// Lerp clamps its t to 1, so this snaps the grid straight to the start
					// position.
					m_vecGridLayoutPosition.y  			= Mathf.Lerp(GridLayout.transform.localPosition.y, m_initialGridLayoutPositionY, 10.0f);
					GridLayout.transform.localPosition 	= m_vecGridLayoutPosition;
				}
				return;
			}
			
			_updatePoolObjects(true);
			m_gridLayoutPositionY 			= m_gridLayoutPositionY - (m_sizeObjectY + GridLayout.spacing.y);
		}
		
		// The grid moved up by more than a row past the threshold, so the view is heading toward
		// the last friend.
		if (GridLayout.transform.localPosition.y > (m_gridLayoutPositionY + (m_sizeObjectY + GridLayout.spacing.y)))
		{
			// The end is reached once the pooled rows cover every friend. With 25 friends, 3
			// columns, 5 pooled rows and index 4, (4+5)*3=27 exceeds 25, so the grid is clamped at
			// m_gridLayoutMaxPositionY instead of recycling.
			if (m_numTotalFriends < (m_currentIndex + m_numRowDisplayed) * GridLayout.constraintCount)
			{
				if(GridLayout.transform.localPosition.y > m_gridLayoutMaxPositionY)
				{
					ScrollContainer.velocity 			= Vector2.zero;
					m_vecGridLayoutPosition.y  			= Mathf.Lerp(GridLayout.transform.localPosition.y, m_gridLayoutMaxPositionY, 10.0f);
					GridLayout.transform.localPosition 	= m_vecGridLayoutPosition;
				}
				return;
			}
			_updatePoolObjects(false);
			m_gridLayoutPositionY 			= m_gridLayoutPositionY + (m_sizeObjectY + GridLayout.spacing.y);
		}
	}

	#endregion

	#region helper functions

	private void _updatePoolObjects(bool isTop)
	{
		// Top case: the last constraintCount displayers become the first row, one row height above
		// the current first row, and are bound to the friends starting at
		// m_currentIndex*constraintCount.
		if (isTop)
		{
			if (m_currentIndex - 1 >= 0)
			{
				--m_currentIndex;
				
				FriendInviteDisplayer obj;
				int index							= m_currentIndex * GridLayout.constraintCount;
				float posY 							= m_allFriendsDisplayer[0].gameObject.transform.localPosition.y + (m_sizeObjectY + GridLayout.spacing.y);
				List<FriendInviteDisplayer> updatedList	= m_allFriendsDisplayer.GetRange(m_allFriendsDisplayer.Count - GridLayout.constraintCount, GridLayout.constraintCount);
				
				List<FriendInviteDisplayer> tempList= m_allFriendsDisplayer.GetRange(0, m_allFriendsDisplayer.Count);
				
				FriendInviteDisplayer tempHolder 	= tempList[0];
				FriendInviteDisplayer nextHolder;
				
				// Shifts each displayer constraintCount places later in the list, read from a
				// copy, to open space at the front for the recycled row.
				for (int i = 1; i <= m_allFriendsDisplayer.Count - GridLayout.constraintCount; i++)
				{
					nextHolder 						= tempList[i];
					m_allFriendsDisplayer[i + GridLayout.constraintCount - 1] = tempHolder;
					tempHolder 						= nextHolder;
				}
				
				for (int i = 0; i < GridLayout.constraintCount; i++)
				{
					obj 							= updatedList[i];
					obj.gameObject.transform.SetParent(ScrollContainer.content, false);
					obj.gameObject.transform.localPosition = new Vector3(obj.gameObject.transform.localPosition.x, posY);
					obj.Friend 						= m_allLogicalFriends[index];
					// Restores the checkbox from the selection list, because the displayer last
					// showed another friend.
					obj.Check						= m_allFriendsSelected.IndexOf(obj.Friend) >= 0;
					m_allFriendsDisplayer[i] 		= obj;
					++index;
				}
				
				obj 								= m_allFriendsDisplayer[m_allFriendsDisplayer.Count - 1];
			}
		}
		else
		{
			// Bottom case: the first constraintCount displayers are moved to the end, one row
			// height below the last row. Slot i is bound to friend
			// ((m_currentIndex-1+m_numRowDisplayed)*constraintCount)+i. With index 1, 5 rows and 3
			// columns, that is friends 15 to 17. Slots past the last friend get a null Friend.
			++m_currentIndex;
			FriendInviteDisplayer obj;
			
			int realTop							= 0;
			float posY 							= m_allFriendsDisplayer[m_allFriendsDisplayer.Count - 1].gameObject.transform.localPosition.y - (m_sizeObjectY + GridLayout.spacing.y);
			
			int length							= m_allLogicalFriends.Count;
			
			for (int i = 0; i < GridLayout.constraintCount; i++)
			{
				realTop 						= ((m_currentIndex - 1 + m_numRowDisplayed) * GridLayout.constraintCount) + i;
				
				obj 							= m_allFriendsDisplayer[0];
				
				m_allFriendsDisplayer.RemoveAt(0);
				
				obj.gameObject.transform.SetParent(ScrollContainer.content, false);
				obj.gameObject.transform.localPosition = new Vector3(obj.gameObject.transform.localPosition.x, posY);
				obj.Friend 						= realTop < length ? m_allLogicalFriends[realTop] : null;
				obj.Check						= m_allFriendsSelected.IndexOf(obj.Friend) >= 0;
				m_allFriendsDisplayer.Add(obj);
			}
		}
	}
	
	private void _createFriendInviteDisplayer(UserDTO friend)
	{
		// The logical entry is added before the pool check, so m_allLogicalFriends always holds
		// every friend even when no displayer is created.
		m_allLogicalFriends.Add(friend);
		
		GameObject objPool 				= StackPool.Pop();
		
		if (objPool == null)
		{
			return;
		}
		
		objPool.transform.SetParent(ScrollContainer.content, false);
		
		objPool.transform.localScale	= Vector3.one;
		
		FriendInviteDisplayer holder 	= objPool.GetComponent<FriendInviteDisplayer>();
		
		if (holder != null)
		{
			holder.Friend 				= friend;
			
			holder.SignalOnInviteFriend += _onFBInviteFriend;
			
			m_allFriendsDisplayer.Add(holder);
		}
		
		objPool.SetActive(true);
	}
	
	protected override void _onFinalTweensFinished(ObvoVan.Tween tween)
	{
		tween.SignalOnFinished 			-= _onFinalTweensFinished;
		
		m_isTweening 					= false;
		
		// The timed auto-close only runs when m_showTime is positive.
		if (m_showTime > 0.0f)
		{
			StartCoroutine(_moveOn(m_showTime));
		}
	}

	/// <summary>
	/// Keeps the selection in step with each row's checkbox. Entries are stored by UserDTO, not by
	/// row, because rows are reused.
	/// </summary>
	private void _onFBInviteFriend(FriendInviteDisplayer user, bool isChecked)
	{
		if(isChecked)
		{
			m_allFriendsSelected.Add(user.Friend);
		}
		else
		{
			m_allFriendsSelected.Remove(user.Friend);
		}
	}

	private void _onCancel()
	{
		Hide(true, false);
	}
	
	private void _onInviteFriends()
	{
		if (m_allFriendsSelected == null)
		{
			return;
		}
		// The last argument is true only when fewer friends are selected than
		// Social.FACEBOOK_INVITE_FRIENDS_LIMIT.
		Main.instance.Social.InviteFriends(m_allFriendsSelected, true, m_allFriendsSelected.Count < Social.FACEBOOK_INVITE_FRIENDS_LIMIT);
		Hide(true, true);
	}
	
	private void _onUnCheckAllFriends()
	{
		BtnCheckOn.gameObject.SetActive(true);
		BtnCheckOff.gameObject.SetActive(false);
		// Only pooled displayers are unchecked. Rows recycled later read their state from the now
		// empty selection.
		foreach (FriendInviteDisplayer displayer in m_allFriendsDisplayer)
		{
			displayer.Check = false;
		}
		m_allFriendsSelected.Clear();
		if(m_allFriendsSelected.Count > 1)
		{
			m_allFriendsSelected.RemoveRange(0, m_allFriendsSelected.Count);
		}
	}
	
	private void _onCheckAllFriends()
	{
		BtnCheckOn.gameObject.SetActive(false);
		BtnCheckOff.gameObject.SetActive(true);
		
		// Clearing first keeps friends from being added twice when select-all is pressed again.
		m_allFriendsSelected.Clear();
		
		foreach (FriendInviteDisplayer displayer in m_allFriendsDisplayer)
		{
			displayer.Check = true;
		}
		
		// Selects every logical friend, including those not currently bound to a displayer.
		foreach(UserDTO friend in m_allLogicalFriends)
		{
			m_allFriendsSelected.Add(friend);
		}
	}
	#endregion
}
