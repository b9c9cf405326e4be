/*
 * Shows one friend row. Setting Friend clears the row, then picks one of two layouts: an invite
 * layout for a social friend who lacks the app, or a full layout with level, head-to-head scores,
 * connection status and play or remove buttons. Button clicks become the SignalOnChallengeFriend
 * and SignalOnInviteFriend events, or a direct removal through the main player's friend list.
 * Clear queues a generic avatar, and the friend's own texture replaces it through
 * _onProfileImageLoaded. Listeners are added on every assignment, so Clear has to remove them
 * before the row is reused, or callbacks would stack.
 */
using UnityEngine;
using static ObvoVan.Gem;
using UnityEngine.UI;

public class FriendDisplayer : MonoBehaviour 
{
	#region Delegates
	public delegate void SignalOnChallengeFriendHandler(UserDTO friend);
	public delegate void SignalOnInviteFriendHandler(UserDTO friend);
	#endregion

	#region Events
	public event SignalOnChallengeFriendHandler SignalOnChallengeFriend;
	public event SignalOnInviteFriendHandler SignalOnInviteFriend;
	#endregion

	#region Attributes
	public Image	IcnFacebook;
	public Image	FriendImage;
	public Text		TxtLevel;
	public Text		TxtNameAppInstalled;
	public Text		TxtNameAppNonInstalled;
	public Text		TxtMainPlayerScore;
	public Text		TxtFriendScore;
	public Text		TxtBtnPlay;
	public Text		TxtBtnInvite;
	public Text		TxtStatus;
	public Text		TxtIsPlaying;

	public Button	BtnRemoveFriend;
	public Button	BtnPlayWithFriend;
	public Button   BtnFBInviteFriend;

	public GameObject ScoreContainer;

	public GameObject IsPlayingContainer;

	public Button	BtnInviteAll;
	public Text		TxtBtnInviteAllTitle;

	public GameObject FriendContainer;
	public GameObject InviteContainer;
	public GameObject StarContainer;

	/// <summary>
	/// The friend currently shown, null until Friend is first set; the click callbacks pass it on
	/// or read its Key.
	/// </summary>
	private UserDTO	m_friend;

	/// <summary>
	/// Write-only switch that activates exactly one of the friend and invite containers.
	/// </summary>
	public bool IsInviteDisplayer
	{
		set
		{
			FriendContainer.SetActive(!value);
			InviteContainer.SetActive(value);

		}
	}

	public UserDTO Friend
	{
		set 
		{
			// Clear runs only when a friend is already shown. Assigning null then leaves the
			// visuals cleared and returns without changing m_friend.
			if(m_friend != null)
				Clear();
			if(value == null)
				return;

			IsInviteDisplayer = false;

			m_friend								= value;
			string playerName 						= PlayerNicknameUtil.GetNicknameForDisplay(m_friend);
			TxtNameAppNonInstalled.text				= playerName;
			// The loaded texture goes to _onProfileImageLoaded, which replaces the generic avatar
			// that Clear queued.
			m_friend.LoadImageTexture2D(_onProfileImageLoaded);
			// A social friend without the app gets only the name and an invite button; everything
			// tied to playing together is hidden.
			if(m_friend.IsSocialFriend && !m_friend.HasInstalledApp)
			{
				TxtNameAppNonInstalled.text 			= playerName;
				BtnRemoveFriend.gameObject.SetActive(false);
				BtnPlayWithFriend.gameObject.SetActive(false);
				ScoreContainer.SetActive(false);
				IsPlayingContainer.SetActive(false);
				TxtStatus.gameObject.SetActive(false);
				StarContainer.SetActive(false);

				TxtNameAppInstalled.gameObject.SetActive(false);
				TxtNameAppNonInstalled.gameObject.SetActive(true);

				BtnFBInviteFriend.gameObject.SetActive(true);
				// Added on each assignment and removed again by Clear, which is why the setter
				// clears before reusing the row.
				BtnFBInviteFriend.onClick.AddListener(_onFBInviteFriend);
			}
			else
			{
				// Concatenating with "" turns the level into display text, e.g. CurrLevel 12 shows
				// "12".
				TxtLevel.text					= m_friend.CurrLevel + "";
				StarContainer.SetActive(true);
				TxtNameAppInstalled.text 		= playerName;
				TxtNameAppInstalled.gameObject.SetActive(true);
				TxtNameAppNonInstalled.gameObject.SetActive(false);

				BtnFBInviteFriend.gameObject.SetActive(false);

				// NumVictoriesAgainst fills the main player's score label and NumDefeatsAgainst
				// fills the friend's, so values 3 and 5 show as 3 and 5 side by side.
				TxtMainPlayerScore.text			= m_friend.NumVictoriesAgainst + "";
				TxtFriendScore.text				= m_friend.NumDefeatsAgainst + "";
				
				// For a connected friend the status label is hidden first and shown again only in
				// the do-not-disturb case.
				if(m_friend.IsConnected)
				{
					TxtStatus.gameObject.SetActive(false);

					// Three outcomes: an invitation status that is not open for matches shows
					// do-not-disturb; otherwise IsAvailabeForMatch chooses between the play button
					// and the is-playing indicator.
					if(!m_friend.InvitationStatusAsInvitationUserStatus.IsAvailableForMatch())
					{
						if(TxtStatus != null)
							TxtStatus.text		= Localise.Get(LocaliseConstants.FRIENDS_DONT_DISTURB);
						TxtStatus.gameObject.SetActive(true);
					}
					else if(m_friend.IsAvailabeForMatch)
					{
						BtnPlayWithFriend.gameObject.SetActive(true);
						BtnPlayWithFriend.onClick.AddListener(_onPlayWithFriend);
						IsPlayingContainer.SetActive(false);
					}
					else
					{
						BtnPlayWithFriend.gameObject.SetActive(false);
						IsPlayingContainer.SetActive(true);
					}
				}
				else
				{
					// A disconnected friend shows the disconnected status with neither the play
					// button nor the playing indicator.
					if(TxtStatus != null)
						TxtStatus.text					= Localise.Get(LocaliseConstants.FRIENDS_DISCONNECTED);
					BtnPlayWithFriend.gameObject.SetActive(false);
					IsPlayingContainer.SetActive(false);
					TxtStatus.gameObject.SetActive(true);
				}
				
				// Only friends that are not social friends can be removed from this row.
				if(!m_friend.IsSocialFriend)
				{
					BtnRemoveFriend.gameObject.SetActive(true);
					BtnRemoveFriend.onClick.AddListener(_onRemovedFriend);
				}
				else
				{
					BtnRemoveFriend.gameObject.SetActive(false);
				}
				ScoreContainer.SetActive(true);
			}

			// The social icon follows IsSocialFriend in both layouts.
			IcnFacebook.gameObject.SetActive(m_friend.IsSocialFriend);
		}
	}
	#endregion
	
	#region MonoBehaviour methods
	/// <summary>
	/// Resets the row before any friend is set and fills the static button and status labels; the
	/// null checks let a prefab leave some labels out.
	/// </summary>
	public void Awake()
	{
		Clear();
		if(TxtBtnPlay != null)
			TxtBtnPlay.text							= Localise.Get(LocaliseConstants.PLAY);
		if(TxtBtnInvite != null)
			TxtBtnInvite.text							= Localise.Get(LocaliseConstants.FRIENDS_INVITE);
		if(TxtStatus != null)
			TxtStatus.text							= Localise.Get(LocaliseConstants.FRIENDS_DISCONNECTED);
		if(TxtIsPlaying != null)
			TxtIsPlaying.text						= Localise.Get(LocaliseConstants.FRIENDS_FRIEND_IS_PLAYING);

		if(TxtBtnInviteAllTitle != null)
			TxtBtnInviteAllTitle.text							= Localise.Get(LocaliseConstants.FRIENDS_INVITE_FRIENDS);
	}
	
	/// <summary>
	/// Removes every button listener and event subscriber before dropping references, so no
	/// callback reaches this component after destruction.
	/// </summary>
	public void OnDestroy()
	{
		if(BtnRemoveFriend != null)
			BtnRemoveFriend.onClick.RemoveAllListeners();
		if(BtnPlayWithFriend != null)
			BtnPlayWithFriend.onClick.RemoveAllListeners();
		if(BtnFBInviteFriend != null)
			BtnFBInviteFriend.onClick.RemoveAllListeners();
		if(BtnInviteAll != null)
			BtnInviteAll.onClick.RemoveAllListeners();
		SignalOnChallengeFriend									= null;
		SignalOnInviteFriend									= null;
		IcnFacebook												= null;
		FriendImage												= null;
		TxtLevel												= null;
		TxtNameAppInstalled										= null;
		TxtNameAppNonInstalled									= null;
		TxtMainPlayerScore										= null;
		TxtFriendScore											= null;
		TxtBtnPlay												= null;
		TxtBtnInvite											= null;
		TxtStatus												= null;
		TxtIsPlaying											= null;
		BtnRemoveFriend											= null;
		BtnPlayWithFriend										= null;
		BtnFBInviteFriend										= null;
		ScoreContainer											= null;
		IsPlayingContainer										= null;
		
		BtnInviteAll											= null;
		TxtBtnInviteAllTitle									= null;

		FriendContainer											= null;
		InviteContainer											= null;
		StarContainer											= null;

		m_friend												= null;
	}
	#endregion
	
	#region Methods
	/// <summary>
	/// Restores the empty state: queues the generic avatar, removes every button listener, blanks
	/// the names and level, and hides the buttons, score, playing and status elements. It leaves
	/// m_friend, the star container and the layout containers as they are.
	/// </summary>
	public void Clear()
	{
		Texture2DUtil.Load("Avatars/icn_avatarGeneric", _onProfileImageLoaded);
		if(BtnRemoveFriend != null)
			BtnRemoveFriend.onClick.RemoveAllListeners();
		if(BtnPlayWithFriend != null)
			BtnPlayWithFriend.onClick.RemoveAllListeners();
		if(BtnFBInviteFriend != null)
			BtnFBInviteFriend.onClick.RemoveAllListeners();
		if(BtnInviteAll != null)
			BtnInviteAll.onClick.RemoveAllListeners();
		if(TxtNameAppInstalled != null)
			TxtNameAppInstalled.text						= string.Empty;
		if(TxtNameAppNonInstalled != null)
			TxtNameAppNonInstalled.text						= string.Empty;
		// TxtLevel is used without a check, so it must be assigned for Clear, and therefore Awake,
		// to run.
		TxtLevel.text											= string.Empty;
		if(BtnRemoveFriend != null)
			BtnRemoveFriend.gameObject.SetActive(false);
		if(BtnPlayWithFriend != null)
			BtnPlayWithFriend.gameObject.SetActive(false);
		if(ScoreContainer != null)
			ScoreContainer.SetActive(false);
		if(IsPlayingContainer != null)
			IsPlayingContainer.SetActive(false);
		if(TxtStatus != null)
			TxtStatus.gameObject.SetActive(false);
		if(BtnFBInviteFriend != null)
			BtnFBInviteFriend.gameObject.SetActive(false);
	}
	#endregion
	
	#region Callbacks
	/// <summary>
	/// Forwards the shown friend to SignalOnInviteFriend; when there is no subscriber it only logs
	/// an error.
	/// </summary>
	private void	_onFBInviteFriend()
	{
		SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK);
		if(SignalOnInviteFriend != null)
			SignalOnInviteFriend(m_friend);
		else Debug.LogError("[FriendDisplayer._onFBInviteFriend] Main player try to invite friend:" + m_friend.FacebookID + " but the signal is null ?!");
	}

	private void	_onPlayWithFriend()
	{
		SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK);
		if(SignalOnChallengeFriend != null)
			SignalOnChallengeFriend(m_friend);
		else Debug.LogError("[FriendDisplayer._onPlayWithFriend] Main player try to play with friend:" + m_friend.GolfUID + " but the signal is null ?!");
	}
	
	/// <summary>
	/// Removes the friend by Key straight through the main player's friend list rather than through
	/// an event.
	/// </summary>
	private void	_onRemovedFriend()
	{
		SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK);
		Main.instance.Player.Friends.RemoveFriend(m_friend.Key);
	}
	
	/// <summary>
	/// Receives both the generic avatar and the friend's image. A null texture logs an error and
	/// keeps the current sprite, and a missing FriendImage is ignored.
	/// </summary>
	private void	_onProfileImageLoaded(Texture2D texture)
	{
		if (texture == null)
		{
			Debug.LogError("[FriendDisplayer._onProfileImageLoaded] Couldn't load the player's profile image");
			return;
		}

		if (FriendImage == null)
		{
			return;
		}

		// Crops a square from the texture's bottom-left corner with the shorter side as its
		// length, e.g. a 200x120 texture gives a 120x120 sprite from (0,0), with a centred pivot.
		float minSize	= texture.width < texture.height?texture.width:texture.height;
		FriendImage.sprite		= Sprite.Create(texture, new Rect(0, 0, minSize, minSize), new Vector2(0.5f, 0.5f));
	}
	#endregion
}
