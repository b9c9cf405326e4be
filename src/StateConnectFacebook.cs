using UnityEngine;

/**
 * State from which we connect to "Game", which ties in to all of our connections (catapult, facebook, playfab).
 */
using ObvoVan;
using System;

/// <summary>
/// Runs Facebook init and login in sequence, syncs the player's name and picture to the server,
/// then moves to the state name passed into Begin.
/// </summary>
public class StateConnectFacebook : State {
	#region Private Variables
	// Our next state that we want to go to
	private string m_nextState;

	// Our image size of Facebook profile pic we want
	private FacebookProfileImageSize m_imageSize = FacebookProfileImageSize.normal;
	#endregion

	#region Constructor
	public StateConnectFacebook() : base(StateNames.STATE_CONNECT_FACEBOOK) { }
	#endregion

	#region State Methods
	/** 
	 * Called the moment we enter the given state.
	 * 
	 * @param arg	Should be a stateName we want to go to next
	 */
	public override void Begin(System.Object arg) {
		// Make sure we're passed in a state name
		if(arg == null || arg.GetType() != typeof(String)) {
			// Only an exact String is accepted; a null arg also lands here, so the next state is
			// never left unset.
			FSM.ChangeState(StateNames.STATE_ERROR, "[StateConnectFacebook] The arg passed (" + arg + ") isn't a string");
			return;
		}

		m_nextState = (String)arg;

		// Init if we have to
		if(!Main.instance.Social.IsInited) {
			// Init and login are asynchronous, so each step continues from its callback rather
			// than in sequence.
			Main.instance.Social.Init(_onSocialInited);
		} else {
			_onSocialInited();
		}
	}
	#endregion

	#region Private Methods
	/** Called once we've inited facebook. */
	private void _onSocialInited() {
		// Login in if we have to
		if(!Main.instance.Social.IsLoggedIn) {
			Main.instance.Social.Login(_onSocialLogin);
		} else {	// Otherwise check for user and continue
			_onSocialLogin(true);
		}
	}

	/** Called once we've logged into facebook. */
	private void _onSocialLogin(Boolean success) {
		// If we didn't connect, exit immediately
		if(!success) {
			// Since we're no longer a Facebook player, log out from catapult
			if(Gem.Catapult.IsConnected) {
				// Without a Facebook session the player cannot stay on the server as a Facebook
				// user, so an open connection is closed through the logout state instead of going
				// back.
				FSM.ChangeState(StateNames.STATE_LOGOUT_FACEBOOK);
			} else {
				FSM.ReturnToPreviousState();
			}
			return;
		}

		// Make sure our player exists
		Player player = Main.instance.Player;
		// With no player or no server connection there is nothing to sync, so only the next-state
		// step runs.
		if(player == null || !Gem.Catapult.IsConnected) {
			_moveOn();
			return;
		}

		// Check for our Facebook credentials
		SocialUser user = Main.instance.Social.User;
		Main.instance.Player.FacebookID = user.ID;
		_checkDetails(user.FirstName, user.GetImageURL(m_imageSize));

		// Check if we're waiting for a friend request to someone; if we are, add them as a friend, now that we're a facebook player
		PlayerSave save = PlayerSave.Get();
		// A pending friend key is used once and then cleared and saved, so it is not added again
		// on the next login.
		if(save != null && save.FriendKeyToAdd != null) {
			player.Friends.AddFriend(save.FriendKeyToAdd);
			save.FriendKeyToAdd = null;
			save.Save();
		}
	}

	/** Checks to make sure we have the correct catapult info for our facebook user. */
	private void _checkDetails(String name, String imageURL) {
		Player player = Main.instance.Player;

		// If our db's details aren't correct for our FB user, update them now
		if(player.GolfNickname != name || player.ImageURL != imageURL) {
			Debug.Log("[StateConnectFacebook] Updating our Facebook details on the server, as they're different from what we currently have");
			player.GolfNickname = name;
			player.ImageURL = imageURL;

			// Subscribed before the request is sent so a fast reply is not missed; the handler
			// unsubscribes itself.
			Main.instance.CatapultUser.SignalOnUpdateFBDetails += _onUpdateFBDetails;
			Main.instance.CatapultUser.UpdateFBDetails(player.GolfNickname, player.ImageURL);
		} else {	// Otherwise move on
			_moveOn();
		}
	}

	/** Called once we've received our updated FB details. */
	private void _onUpdateFBDetails(Boolean success) {
		// Unsubscribing first keeps a later update elsewhere from calling back into this state.
		Main.instance.CatapultUser.SignalOnUpdateFBDetails -= _onUpdateFBDetails;

		// Give some feedback
		if(success) {
			Debug.Log("[StateConnectFacebook] Updated our Facebook details on the server");
		} else {
			Debug.LogWarning("[StateConnectFacebook] Couldn't update our Facebook details");
		}

		// Then move on
		_moveOn();
	}

	/** Moves us on to the next state. */
	private void _moveOn() {
		// If we don't currently have a catapult connection, make one now
		if(m_nextState == StateNames.STATE_CONNECT_CATAPULT) {
			// The catapult connection needs the Facebook ID and access token, so they are packed
			// into the state argument here.
			Debug.Log("[StateConnectFacebook] Connecting to catapult using our FB credentials");
			ConnectCatapultData ccdVO = new ConnectCatapultData();
			ccdVO.FacebookID = Main.instance.Social.UserID;
			ccdVO.FacebookAccessToken = Main.instance.Social.AccessToken;
			FSM.ChangeState(StateNames.STATE_CONNECT_CATAPULT, ccdVO);
		}
		// Otherwise, if we have a state name set, go to it
		else if(m_nextState != null) {
			FSM.ChangeState(m_nextState);
		}
		// Otherwise, something went wrong, so show an error
		else {
			// Reached only if Begin never stored a name, in which case the state stays where it
			// is.
			Debug.LogError("[StateConnectFacebook] No state name was provided for the next state");
		}
	}
	#endregion
}
