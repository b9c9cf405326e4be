/*
 * Shows the result of a friend search: either a localised error naming the searched ID, or the
 * found player's name, level and avatar with an add button. SetUser fills the view. The add button
 * subscribes to the friends add signal and sends the request, and that signal closes the popup.
 * OnDestroy drops the subscription in case the popup is destroyed before the signal fires.
 */
using UnityEngine;
using UnityEngine.UI;

/**
 *  @Overview:
 * 	Result to search a friend. It contains player's information.
 * 
 * 	@See Also:
 * 	GamePopup
 * 
 */
public class PopupFriendResult : GamePopup
{
	public Text				TxtError;
	public Image			FriendAvatar;
	public GameObject		FriendGameObject;
	public Button			BtnAdd;
	public Text				TxtFriendName;
	public Text				TxtFriendLevel;

	private string 			m_currentFriendKey;
	
	public override void Awake()
	{
		base.Awake();
		
		m_canBeSkipped = false;
		
		TxtError.gameObject.SetActive(false);
		
		FriendGameObject.SetActive(false);
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
		
		if (BtnAdd != null)
		{
			BtnAdd.onClick.RemoveAllListeners();
		}
		
		if (Main.HasInstance && Main.instance.Player != null && Main.instance.Player.Friends != null)
		{
			Main.instance.Player.Friends.SignalOnAddFriend -= _onCheckAddFriend;
		} 
		
		TxtError 			= null;
		
		FriendAvatar 		= null;
		
		FriendGameObject	= null;
		
		BtnAdd 				= null;
		
		TxtFriendName 		= null;
		
		TxtFriendLevel 		= null;
		
		m_currentFriendKey 	= null;
	}

	/// <summary>
	/// With a null user, the searched ID is put into the error text and the result block is hidden.
	/// Otherwise the user is passed through AddOrUpdateUser, and the returned instance is used from
	/// then on.
	/// </summary>
	public void SetUser(UserDTO userDTO, long golfUIDSearched)
	{
		if (userDTO == null)
		{
			string error 	= ObvoVan.Gem.Localise.Get(LocaliseConstants.FRIENDS_ERROR_SEARCH_FRIEND);
			error = error.Replace(LocaliseConstants.FRIENDS_ERROR_SEARCH_FRIEND_TAG, golfUIDSearched + string.Empty);
			
			TxtError.text 		= error;
			
			FriendGameObject.SetActive(false);
			TxtError.gameObject.SetActive(true);
			
			return;
		}
		
		userDTO = Main.instance.UserDB.AddOrUpdateUser(userDTO);
		
		FriendGameObject.SetActive(true);
		
		m_currentFriendKey 		= userDTO.Key;
		
		TxtFriendLevel.text 	= userDTO.CurrLevel + string.Empty;
		
		TxtFriendName.text 		= userDTO.IsFacebookUser == false ? PlayerNicknameUtil.GetNicknameForDisplay(userDTO) : userDTO.GolfNickname;
		
		userDTO.LoadImageTexture2D(_onProfileImageLoaded);
		
		// The button is disabled for the player's own ID and for anyone already a friend, matched
		// by key, golf ID or Facebook ID.
		if(userDTO.GolfUID == Main.instance.Player.GolfUID ||
		   Main.instance.Player.Friends.HasFriend(userDTO.Key, userDTO.GolfUID, userDTO.FacebookID))
		{
			BtnAdd.interactable = false;
		}
		else
		{
			BtnAdd.interactable = true;
			
			// Clearing listeners first keeps repeated SetUser calls from stacking handlers, which
			// would send several requests per click.
			BtnAdd.onClick.RemoveAllListeners();
			BtnAdd.onClick.AddListener(_onClickToAddPlayer);
		}
	}
	
	public void Clear()
	{
		FriendGameObject.SetActive(false);
		TxtError.gameObject.SetActive(false);
		
		TxtError.text = string.Empty;
		
		Texture2DUtil.Load("Avatars/icn_avatarGeneric", _onProfileImageLoaded);
	}
	
	#region helper functions

	private void _onProfileImageLoaded(Texture2D texture)
	{
		if (texture == null)
		{
			Debug.LogError("[FriendSearchDisplayer] Couldn't load the player's profile image");
			return;
		}
		
		if (FriendAvatar == null)
		{
			return;
		}
		
		// Crops to a square of the shorter side, anchored at the bottom-left corner. A 200x300
		// texture gives a 200x200 sprite with a centred pivot.
		float smaller 	= texture.width < texture.height ? texture.width : texture.height;		
		FriendAvatar.sprite 			= Sprite.Create(texture, new Rect(0, 0, smaller, smaller), new Vector2(0.5f, 0.5f));
	}
	
	private void _onClickToAddPlayer()
	{
		// Removing the listener first stops a second click from sending another request before the
		// answer arrives. Subscribing before AddFriend means the signal is caught even if it fires
		// during that call.
		BtnAdd.onClick.RemoveAllListeners();
		
		Main.instance.Player.Friends.SignalOnAddFriend += _onCheckAddFriend;
		Main.instance.Player.Friends.AddFriend(m_currentFriendKey);
		
		m_currentFriendKey 				= null;
	}
	
	private void _onCheckAddFriend(UserDTO friend)
	{
		Main.instance.Player.Friends.SignalOnAddFriend -= _onCheckAddFriend;
		
		Hide(true, true);
	}
	
	#endregion
	
}
