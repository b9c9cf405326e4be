/*
 * Searches for a player by the numeric id typed into an input field and shows the result in
 * PopupFriendResult. A search looks in the local UserDB first. On a miss it disables the input,
 * subscribes to UserDB.SignalOnGetUser and asks the server. _onGetUser then unsubscribes,
 * re-enables input, clears the field and shows the popup with the user that came back, which may
 * be null. The button and ending an edit with text both run the same search.
 */
using UnityEngine;

using static ObvoVan.Gem;
using UnityEngine.UI;

public class FriendSearchDisplayer : MonoBehaviour 
{
	#region Attributes
	public InputField		TxtInput;
	public Text				TxtPlaceHolder;
	public Text				TxtBtnSearch;

	public Button			BtnSearch;
	public PopupFriendResult PopupFriendResult;

	/// <summary>
	/// Id of the last search, passed to the popup even when no user is found; -1 before any search.
	/// </summary>
	private long			m_currentFriendGolfUID		= -1;
	#endregion

	#region MonoBehaviour methods
	public void Start()
	{
		TxtBtnSearch.text			= Localise.Get(LocaliseConstants.FRIENDS_SEARCH);
		TxtPlaceHolder.text			= Localise.Get(LocaliseConstants.FRIENDS_FIND_PLAYER_ID);
		TxtInput.inputType			= InputField.InputType.Standard;
		TxtInput.keyboardType		= TouchScreenKeyboardType.NumberPad;
		TxtInput.characterValidation = InputField.CharacterValidation.Integer;
		// Integer validation with an eight-character limit keeps typed ids short and numeric, e.g.
		// at most 99999999.
		TxtInput.characterLimit 	= 8;
		
		TxtInput.onEndEdit.AddListener(_onEndEdit);
		BtnSearch.onClick.AddListener(_onSearchFriend);

		_enableSearch(true);
	}
	
	public void OnDestroy()
	{
		// Guarded so the subscription is removed only while Main and its UserDB still exist.
		if(Main.HasInstance && Main.instance.UserDB != null)
			Main.instance.UserDB.SignalOnGetUser -= _onGetUser;
		if(BtnSearch != null)
			BtnSearch.onClick.RemoveAllListeners();
		if(TxtInput != null)
			TxtInput.onEndEdit.RemoveAllListeners();
		TxtInput								= null;
		TxtPlaceHolder							= null;
		TxtBtnSearch							= null;
		BtnSearch								= null;
		PopupFriendResult						= null;
	}
	#endregion

	#region Callbacks
	private void	_onEndEdit(string text)
	{
		if(string.IsNullOrEmpty(text))
			return;
		_onSearchFriend();
	}

	private void	_onSearchFriend()
	{
		SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK);
		if(string.IsNullOrEmpty(TxtInput.text))
			return;
		string uidAsString					= TxtInput.text;
		// On failure, e.g. text "-" alone, TryParse leaves the id at 0 and _onGetUser(null) opens
		// the popup with no user.
		bool success						= long.TryParse(uidAsString, out m_currentFriendGolfUID);
		if(!success)
		{
			Debug.LogError("[FriendSearchDisplayer] Can't search for a friend, as the input '" + TxtInput.text + "' isn't a valid uid");
			_onGetUser(null);
			return;
		}

		UserDTO userDTO						= Main.instance.UserDB.GetUser(null, null, m_currentFriendGolfUID);
		if(userDTO == null)
		{
			// Input stays disabled until the server reply arrives through SignalOnGetUser.
			_enableSearch(false);
			Main.instance.UserDB.SignalOnGetUser		+= _onGetUser;
			Main.instance.UserDB.GetUserFromServer(null, null, m_currentFriendGolfUID, false);
		}
		else
		{
			_onGetUser(userDTO);
		}
	}

	private void	_onGetUser(UserDTO userDTO)
	{
		// Removing a handler that was never added does nothing, so direct calls are fine here. For
		// server replies this makes one reply open one popup.
		Main.instance.UserDB.SignalOnGetUser			-= _onGetUser;
		_enableSearch(true);
		_clear();
		PopupFriendResult.Show();
		PopupFriendResult.SetUser(userDTO, m_currentFriendGolfUID);
	}
	#endregion

	#region Methods
	private void	_clear()
	{
		PopupFriendResult.Clear();
		TxtInput.text				= string.Empty;
	}

	private void	_enableSearch(bool enable)
	{
		if(BtnSearch != null)
			BtnSearch.interactable	= enable;
		if(TxtInput != null)
			TxtInput.interactable	= enable;
	}
	#endregion
}
