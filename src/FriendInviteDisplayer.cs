/*
 * Shows one selectable friend entry in an invite list. Setting Friend fills the name and avatar,
 * and each button click toggles a check icon and reports the displayer with its new checked state
 * through SignalOnInviteFriend. Clear empties the entry and sets m_friend to null, and clicks on
 * an empty entry are ignored.
 */
using UnityEngine;
using static ObvoVan.Gem;
using UnityEngine.UI;

public class FriendInviteDisplayer : MonoBehaviour 
{
	#region Delegates
	public delegate void SignalOnInviteFriendHandler(FriendInviteDisplayer friend, bool isChecked);
	#endregion

	#region Events
	public event SignalOnInviteFriendHandler SignalOnInviteFriend;
	#endregion

	#region Attributes
	public Image	FriendImage;
	public Text		TxtName;
	public Image	IcnChecked;

	public Button	BtnFriend;
	
	private UserDTO	m_friend;

	public UserDTO Friend
	{
		get
		{
			return m_friend;
		}
		set 
		{
			// Clearing is needed only when a friend is replaced; assigning null after a friend
			// leaves the entry cleared and empty.
			if(m_friend != null)
				Clear();
			if(value == null)
				return;

			m_friend								= value;
			TxtName.text 							= PlayerNicknameUtil.GetNicknameForDisplay(m_friend);
			m_friend.LoadImageTexture2D(_onProfileImageLoaded);
			FriendImage.gameObject.SetActive(true);
			TxtName.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Write-only, and ignored while no friend is shown, so an empty entry never appears checked.
	/// </summary>
	public bool Check
	{
		set
		{
			if(m_friend != null)
				IcnChecked.gameObject.SetActive(value);
		}
	}
	#endregion
	
	#region MonoBehaviour methods
	public void Start()
	{
		BtnFriend.onClick.AddListener(_onClickDisplayer);
	}
	
	public void OnDestroy()
	{
		SignalOnInviteFriend									= null;
		BtnFriend.onClick.RemoveAllListeners();
		FriendImage												= null;
		TxtName													= null;
		IcnChecked												= null;
		BtnFriend												= null;

		m_friend												= null;
	}
	#endregion
	
	#region Methods
	/// <summary>
	/// Also drops the friend, so the Friend getter returns null afterwards and clicks are ignored.
	/// </summary>
	public void Clear()
	{
		m_friend												= null;
		Texture2DUtil.Load("Avatars/icn_avatarGeneric", _onProfileImageLoaded);
		TxtName.text											= string.Empty;
		FriendImage.gameObject.SetActive(false);
		TxtName.gameObject.SetActive(false);
		IcnChecked.gameObject.SetActive(false);
	}
	#endregion
	
	#region Callbacks
	private void	_onClickDisplayer()
	{
		if(m_friend == null)
			return;

		// The icon's active state is the stored checked state. A click flips it and then reports
		// the new value, so an unchecked entry becomes checked and the event receives true.
		Check										= !IcnChecked.gameObject.activeSelf;
		if(SignalOnInviteFriend != null)
			SignalOnInviteFriend(this, IcnChecked.gameObject.activeSelf);
	}

	private void	_onProfileImageLoaded(Texture2D texture)
	{
		if (texture == null)
		{
			Debug.LogError("[FriendInviteDisplayer._onProfileImageLoaded] Couldn't load the player's profile image");
			return;
		}
		
		if (FriendImage == null)
		{
			return;
		}
		
		// Uses a bottom-left square with the shorter dimension as its side, e.g. 300x400 gives
		// 300x300.
		float minSize										= texture.width < texture.height?texture.width:texture.height;
		FriendImage.sprite									= Sprite.Create(texture, new Rect(0, 0, minSize, minSize), new Vector2(0.5f, 0.5f));
	}
	#endregion
}
