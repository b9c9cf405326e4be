/*
 * Drives the friends screen. On entry it plays the home music, wires the back button, and either
 * shows the Facebook connect button or, for Facebook users, loads friends, checks the friends
 * permission scope and then builds the friends list. Loading and permission checks may finish
 * later, so each step subscribes to a signal, unsubscribes when it fires, and calls the next step.
 * A missing friends scope leads to the accept-permissions popup, and closing that popup returns to
 * the Home scene. End removes the handlers it may have added and clears a pending friend key
 * unless the next state is LinkToFacebook.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvoVan;

public class StateFriends : State
{
	/// <summary>
	/// Set in Begin from the current UI controller and cleared in End; the callbacks check it for
	/// null so they do nothing once End has run.
	/// </summary>
	private FriendsUIController m_friendsUIController;

	//------------------------------------------------------------------------------
	// PUBLIC METHODS
	//------------------------------------------------------------------------------
	//------------------------------------
	// OVERRIDE

	public StateFriends() : base("Friends") { }

	// OVERRIDE
	public override void Update()
	{
		// Handle key events
		if (Input.GetKeyDown(KeyCode.Escape)) 
		{
			// Escape behaves exactly like the back button, including the click sound and the
			// scene-change guard.
			_onClickBack();
		}
	}

	// OVERRIDE
	public override void Begin(object arg)
	{
		base.Begin(arg);

		// Play menu music
		Gem.SoundManager.PlayMusic(Main.instance.MainSounds.MUSIC_HOME, 0.8f);

		// The cast throws InvalidCastException if the current UI controller is not a
		// FriendsUIController, so this state relies on the friends scene's controller being
		// current.
		m_friendsUIController = (FriendsUIController) Main.instance.CurrUIController;

		m_friendsUIController.BtnBack.onClick.AddListener(_onClickBack);


		if (Main.instance.Player.IsFacebookUser)
		{
			m_friendsUIController.HideFacebookConnect();

			// If friends are already loaded, go straight to the permission check; otherwise show a
			// loading message and wait for SignalOnLoadFriends.
			if (Main.instance.Player.Friends.LoadStatus == FriendLoadingStatus.LOADED)
			{
				_onFriendsLoaded();
			}
			else
			{
				m_friendsUIController.UIMessageInfo.Show(Gem.Localise.Get(LocaliseConstants.FRIENDS_LOADING_FRIENDS), 0, false);

				Main.instance.Player.Friends.SignalOnLoadFriends += _onFriendsLoaded;

				// Only starts a load when none is in progress; an ongoing load is left to raise
				// the signal subscribed above.
				if (Main.instance.Player.Friends.LoadStatus != FriendLoadingStatus.LOADING)
				{
					Main.instance.Player.Friends.LoadFriends();
				}
			}

            Main.instance.CheckIfShouldAskForRating();
        }
		else
		{
			// Non-Facebook users only get the connect button, which leads to the LinkToFacebook
			// state.
			_initFbConnectDisplayer();
		}
	}

	// OVERRIDE
	public override void End()
	{
		if (m_friendsUIController != null) 
		{
			m_friendsUIController.BtnBack.onClick.RemoveAllListeners();

			m_friendsUIController.SignalOnFriendsListInited -= _onFriendsListInited;
			m_friendsUIController.PopupAcceptPermissions.SignalOnHide -= _onFriendsPermissionPopupHide;

			if (m_friendsUIController.BtnFacebookConnect != null) 
			{
				m_friendsUIController.BtnFacebookConnect.onClick.RemoveAllListeners();
			}

			if (m_friendsUIController.UIMessageInfo != null) 
			{
				m_friendsUIController.UIMessageInfo.SignalOnHide -= _showAcceptPermissionsPopup;
			}
		}

		if (Main.HasInstance)
		{
			if (Main.instance.Player != null && Main.instance.Player.Friends != null) {
				Main.instance.Player.Friends.SignalOnLoadFriends -= _onFriendsLoaded;
			}

			if (Main.instance.Social != null) 
			{
				Main.instance.Social.SignalOnPermissionsLoaded -= _onPermissionsLoaded;
			}
		}


		// Cancel the link to Facebook.
		PlayerSave playerSave = PlayerSave.Get();

		// A pending friend key is kept only when the FSM is moving to LinkToFacebook; any other
		// exit, including a null FSM or no next state, clears and saves it.
		if (playerSave != null && playerSave.FriendKeyToAdd != null) 
		{
			if (ObvoVan.Gem.FSM == null 
		     || ObvoVan.Gem.FSM.NextState == null 
			 || ObvoVan.Gem.FSM.NextState.Name != "LinkToFacebook") 
			{
				playerSave.FriendKeyToAdd = null;
				playerSave.Save();
			}
		}

		m_friendsUIController = null;
	}

	//------------------------------------------------------------------------------
	// PRIVATE METHODS
	//------------------------------------------------------------------------------
	private void _onClickBack()
	{
		Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1f);

		// Ignoring clicks while a scene change is under way stops repeated Escape presses or taps
		// from starting a second change.
		if (!Gem.Scene.IsChangingScene) 
		{
			Gem.Scene.ChangeScene("Home", false);
		}
	}

	private void _onClickToFacebookBtn()
	{
		if (m_friendsUIController != null && m_friendsUIController.BtnFacebookConnect != null) 
		{
			// Disabling the button first blocks further taps while the state changes.
			m_friendsUIController.BtnFacebookConnect.interactable = false;
		}
		
		Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1f);
		
		Gem.FSM.ChangeState("LinkToFacebook", null);
	}

	private void _onFriendsListInited()
	{
		if (m_friendsUIController != null) 
		{
			m_friendsUIController.SignalOnFriendsListInited -= _onFriendsListInited;
			
			// The loading message shown in Begin is hidden once the list reports it is ready.
			m_friendsUIController.UIMessageInfo.Hide(true, true);
		}
	}

	private void _initFbConnectDisplayer()
	{
		m_friendsUIController.InitFacebookConnect();
		
		if (m_friendsUIController.BtnFacebookConnect != null) 
		{
			m_friendsUIController.BtnFacebookConnect.interactable = true;
			m_friendsUIController.BtnFacebookConnect.onClick.AddListener(_onClickToFacebookBtn);
		}
	}

	private void _onFriendsLoaded()
	{
		// Removing a handler that was never added is a no-op, so this also works when Begin calls
		// the method directly.
		Main.instance.Player.Friends.SignalOnLoadFriends -= _onFriendsLoaded;

		// A false result means either the permission popup path or an async permission load has
		// taken over.
		if (!_checkPermission()) 
		{
			return;
		}

		_initFriendsList();
	}

	// PERMISSIONS

	private bool _checkPermission()
	{
		// There are three outcomes. If permissions are loaded, it returns whether the friends
		// scope is granted and starts the popup path if not. If there are no uninstalled social
		// friends, it starts an async permission load and returns false, and _onPermissionsLoaded
		// continues. Otherwise it returns true without checking the scope.
		if (!Main.HasInstance || Main.instance.Social == null) 
		{
			return false;
		}

		if (Main.instance.Social.PermissionsManager.LoadStatus == PermissionsLoadingStatus.LOADED) 
		{
			bool isGanded = Main.instance.Social.PermissionsManager.IsGranded(PermissionsManager.SCOPE_USER_FRIENDS);
			
			if (!isGanded) 
			{
				_friendsScopeNotGranded();
			}
			
			return isGanded;
		}
		else if (Main.instance.Player.Friends.AllSocialFriendsUnInstalled.Count == 0) // Async operation
		{
			Main.instance.Social.SignalOnPermissionsLoaded += _onPermissionsLoaded;
			Main.instance.Social.LoadPermissions();
			return false;
		}

		return true; 
	}

	private void _onPermissionsLoaded(bool success)
	{
		if (Main.HasInstance && Main.instance.Social != null) 
		{
			Main.instance.Social.SignalOnPermissionsLoaded -= _onPermissionsLoaded;
		}

		// A failed permission load is treated like a refused scope.
		if (!success || !Main.instance.Social.PermissionsManager.IsGranded(PermissionsManager.SCOPE_USER_FRIENDS)) 
		{		
			_friendsScopeNotGranded();			
		}
		else 
		{
			_initFriendsList();
		}
	}

	private void _friendsScopeNotGranded()
	{
		if (m_friendsUIController == null) 
		{
			return;
		}

		// The popup waits for the loading message to finish hiding; _showAcceptPermissionsPopup
		// then unsubscribes itself from SignalOnHide.
		if (m_friendsUIController.UIMessageInfo.IsShowing) 
		{
			m_friendsUIController.UIMessageInfo.SignalOnHide += _showAcceptPermissionsPopup;
			m_friendsUIController.UIMessageInfo.Hide(true, true);
		}
		else 
		{
			_showAcceptPermissionsPopup();
		}
	}

	private void _initFriendsList()
	{
		if (m_friendsUIController != null)
		{
			// Subscribing before InitFriendsList catches the signal even if InitFriendsList raises
			// it before returning.
			m_friendsUIController.SignalOnFriendsListInited += _onFriendsListInited;
			m_friendsUIController.InitFriendsList();
		}
	}

	private void _onFriendsPermissionPopupHide()
	{
		if (m_friendsUIController != null) 
		{		
			m_friendsUIController.PopupAcceptPermissions.SignalOnHide -= _onFriendsPermissionPopupHide;
		}
		
		// Closing the permissions popup always leaves for Home, whatever the player chose.
		Gem.Scene.ChangeScene("Home", false);
	}

	private void _showAcceptPermissionsPopup()
	{
		if (m_friendsUIController == null) 
		{
			return;
		}

		if (m_friendsUIController.UIMessageInfo != null) 
		{
			m_friendsUIController.UIMessageInfo.SignalOnHide -= _showAcceptPermissionsPopup;
		}
		
		m_friendsUIController.PopupAcceptPermissions.SignalOnHide += _onFriendsPermissionPopupHide;
		m_friendsUIController.PopupAcceptPermissions.Show();
	}
}
