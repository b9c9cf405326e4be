/*
 * Wraps the SPFacebook singleton and direct Graph API requests to handle login, loading friends
 * and invitable friends, sending invites, and loading or deleting permissions. Each outcome is
 * reported through its own event. The constructor subscribes to SPFacebook events, so init
 * completes in _onInit. Login goes through the SPFacebook login, or straight to _onAuthSucceeded
 * when a session already exists, then to the user data load, and then to _onUserLoaded or a
 * failure handler; each of these ends in _dispatchLoginSignal. Friend and permission requests run
 * as coroutines on Gem.instance and rely on AccessToken, and friend loading also needs the User
 * built by a finished login.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObvoVan;
using ANMiniJSON;

public class Social {
	
	// delegates

	public delegate void SignalOnInitHandler ();
	
	public delegate void SignalOnLoginHandler (bool success);

	public delegate void SignalOnFriendsLoadedHandler(bool success);

	public delegate void SignalOnPermissionsLoadedHandler(bool success);

	public delegate void SignalOnPermissionsDeletedHandler(bool success);

	// events

	public event SignalOnInitHandler SignalOnInit;

	public event SignalOnLoginHandler SignalOnLogin;

	public event SignalOnFriendsLoadedHandler SignalOnFriendsLoaded;

	public event SignalOnPermissionsLoadedHandler SignalOnPermissionsLoaded;
	
	public event SignalOnPermissionsDeletedHandler SignalOnPermissionsDeleted;

	// variables

	private static string FACEBOOK_OPENGRAPH_URL = "https://graph.facebook.com/v2.2/";
	/// <summary>
	/// Upper bound on recipients per invite request: InviteFriends cuts the list to this many, so
	/// 80 invitable friends yield at most 50 recipients. It is static but not const, so it can be
	/// changed at runtime.
	/// </summary>
	public static int FACEBOOK_INVITE_FRIENDS_LIMIT = 50;

	/// <summary>
	/// Set by Login and cleared by _dispatchLoginSignal or Logout. While it is true, a further
	/// Login call is rejected and its callback is never registered.
	/// </summary>
	private bool m_isLoggingIn					= false;

	/// <summary>
	/// Each flag is set only when its coroutine succeeds, and Logout resets both.
	/// SignalOnFriendsLoaded(true) fires only once both are true.
	/// </summary>
	private bool m_areInvitableFriendsLoaded 	= false;
	private bool m_areFriendsLoaded 			= false;
	/// <summary>
	/// Kept between InviteFriends and _onInviteFriends so the tracking call can report where the
	/// invite came from.
	/// </summary>
	private bool m_isFromPopup				    = false;

	private PermissionsManager m_permissionsManager  = null;

	/// <summary>
	/// Nicknames of the recipients in the pending invite, kept until the app request completes so
	/// they can be saved to AdditionalSave. It is null when no invite is pending.
	/// </summary>
	private string[] m_friendsInvitedNickname			= null;

	// const

	public Social() {
		// Listeners are attached before any Init call, so the facebook_inited event raised after
		// SPFacebook.instance.Init reaches _onInit.
		_addListeners();

		m_permissionsManager = new PermissionsManager();
	}

	// ================================= PUBLIC METHODS ================================= // 

	/**
	 * Deletes everything
	 */
	public void Destroy() {
		_clearListeners();

		SignalOnInit = null;
		SignalOnLogin = null;

		if (User != null) User.Destroy();
		if (m_permissionsManager != null) m_permissionsManager.Destroy();

		User = null;
		m_permissionsManager = null;
		m_friendsInvitedNickname = null;
	}

	/**
	 * inits the Social module (needs a Unity scene)
	 */
	public void Init(SignalOnInitHandler onInit = null) {

		// When already initialised, the callback runs at once and is not added to SignalOnInit, so
		// it will not run on any later init event.
		if(IsInited) {
			if (onInit != null) onInit();
			return;
		}

		// Handlers added here stay on SignalOnInit, because _onInit raises the event without
		// clearing it.
		if (onInit != null) SignalOnInit += onInit;

		SPFacebook.instance.Init ();

	}

	/**
	 * Login the user with Facebook
	 */
	public void Login(SignalOnLoginHandler onLogin = null) {

		// IsLoggedIn needs both an SPFacebook session and a loaded User, so a session without user
		// data still goes on to load the user.
		if(IsLoggedIn) {
			if(onLogin != null) onLogin(true);
			return;
		}

		if(m_isLoggingIn) {
			Debug.LogWarning("[Social] Can't login as we're currently in the process of logging in");
			return;
		}

		m_isLoggingIn = true;

		// Subscribed only after both guards pass. _dispatchLoginSignal invokes the event and then
		// clears it, so each callback fires at most once.
		if (onLogin != null) SignalOnLogin += onLogin;

		// An existing SPFacebook session skips the login dialog and goes straight to loading user
		// data.
		if (SPFacebook.instance.IsLoggedIn) {
			_onAuthSucceeded();
		} else {
			SPFacebook.instance.Login ();
		}

	}

	/**
	 * Logout the user with Facebook
	 */
	public void Logout() {
		
		// SPFacebook is told to log out only when an instance exists. The local user and every
		// progress flag are reset either way, so later Login and LoadFriends calls start fresh.
		if (SPFacebook.HasInstance) SPFacebook.instance.Logout ();
        if (User != null) User.Destroy();
			
		User = null;
		m_isLoggingIn = false;
		m_areFriendsLoaded = false;
		m_areInvitableFriendsLoaded = false;
        m_isFromPopup = false;

	}
	
	/**
	 * Shows an invite friend popup with all of the invitable friends
	 */
	public void InviteFriends(List<UserDTO> invitableFriends, bool isFromPopup, bool forceInvitation = false) {
		
		// Get all Facebook Id and User Nickname from invitable friends
		int size = invitableFriends.Count;
		// Caps the count at FACEBOOK_INVITE_FRIENDS_LIMIT; for example, 120 friends with the limit
		// at 50 gives size 50.
		size = size > FACEBOOK_INVITE_FRIENDS_LIMIT ? FACEBOOK_INVITE_FRIENDS_LIMIT : size;

		// Nicknames stored from earlier invites. A null list means none are stored, and
		// forceInvitation ignores the list.
		List<string> temp_list = AdditionalSave.Get().FBFriendsNicknameInvited;

		m_friendsInvitedNickname = new string[size];
		string[] testToList = new string[size];

		// This branch takes the first size friends in list order, including any invited before.
		if(temp_list == null || forceInvitation) {
			for(int i = 0; i < size; i++) {
				m_friendsInvitedNickname[i] = invitableFriends[i].GolfNickname;
				testToList[i] = invitableFriends[i].FacebookID;
			}
		}
		else {
			// Walks every invitable friend but stops once size slots are filled; the arrays are
			// trimmed to the friends found when fewer than size remain.
			int i = 0, j = 0, max = invitableFriends.Count;

			while(j<size && i < max) {
				// Matching compares GolfNickname with the stored list. For example, with 5
				// friends, size 5 and two nicknames already stored, j ends at 3 and both arrays
				// shrink to 3.
				bool contains = temp_list.IndexOf(invitableFriends[i].GolfNickname) != -1 ? true : false;
				
				if(!contains) {
					m_friendsInvitedNickname[j] = invitableFriends[i].GolfNickname;
					testToList[j] = invitableFriends[i].FacebookID;
					j++;
				}
				
				i++;
			}
			System.Array.Resize(ref m_friendsInvitedNickname, j);
			System.Array.Resize(ref testToList, j);
		}
		
		// call to AppRequest
		m_isFromPopup = isFromPopup;
		// Added before the request and removed inside _onInviteFriends, so each request gets one
		// completion callback.
		SPFacebook.instance.OnAppRequestCompleteAction += _onInviteFriends;
		// testToList holds the Facebook IDs passed as recipients, and m_friendsInvitedNickname
		// lines up with it index for index.
		SPFacebook.instance.AppRequest (
			Gem.Localise.Get(LocaliseConstants.FACEBOOK_INVITE_MESSAGE),  				// message
			testToList,
			null,
			null,
			null, 															// exclude_ids
			Gem.Localise.Get(LocaliseConstants.FACEBOOK_INVITE_MESSAGE_ON_FACEBOOK),  	// data
			Gem.Localise.Get(LocaliseConstants.FACEBOOK_INVITE_TITLE)
		);

	}

	/**
	 * Loads all the facebook friends
	 */
	public void LoadFriends() {
		
		// Starts only for a logged-in user whose two lists are both still null. Once either list
		// exists, the call does nothing and no event fires.
		if (User == null || User.Friends != null || User.InvitableFriends != null) return;
		
		// The two requests run side by side. Each failure raises SignalOnFriendsLoaded(false) on
		// its own, so listeners may hear false twice.
		Gem.instance.StartCoroutine(_getGameFriends());
		Gem.instance.StartCoroutine(_getInvitableFriends());
		
	}
	
	/**
	 * Loads all permissions
	 */
	public void LoadPermissions() {
		
		// Only LOADED returns at once from the manager. Any other status, LOADING included, starts
		// a new request.
		if (m_permissionsManager.LoadStatus == PermissionsLoadingStatus.LOADED) {
			
			if (SignalOnPermissionsLoaded != null) SignalOnPermissionsLoaded(true);
			
			return;
		}
		
		Gem.instance.StartCoroutine(_loadPermissions());
	}

	/*
	 * Delete all permissions
	 */
	public void DeletePermissions() {
		// The Graph delete is attempted only when the FB SDK is initialised and logged in;
		// otherwise listeners hear false at once.
		if(FB.IsInitialized && FB.IsLoggedIn) {
			FB.API("me/permissions", Facebook.HttpMethod.DELETE, _onPermissionsDeleted);
		}
		else {
			if(SignalOnPermissionsDeleted != null) SignalOnPermissionsDeleted(false);
		}
	}
	
	// ================================= PRIVATE METHODS ================================= // 

	private void _addListeners() {
		// The same five event name and handler pairs are removed in _clearListeners.
		SPFacebook.instance.addEventListener ("facebook_inited", _onInit);
		SPFacebook.instance.addEventListener ("authentication_succeeded", _onAuthSucceeded);
		SPFacebook.instance.addEventListener ("authentication_failed", _onAuthFailed);
		SPFacebook.instance.addEventListener ("user_data_loaded", _onUserLoaded);
		SPFacebook.instance.addEventListener ("user_data_failed_to_load", _onUserFailedToLoad);
	}

	private void _clearListeners() {
		// Returns early when no SPFacebook instance exists, so Destroy does not reach
		// SPFacebook.instance in that case.
		if (!SPFacebook.HasInstance) return;
		SPFacebook.instance.removeEventListener ("facebook_inited", _onInit);
		SPFacebook.instance.removeEventListener ("authentication_succeeded", _onAuthSucceeded);
		SPFacebook.instance.removeEventListener ("authentication_failed", _onAuthFailed);
		SPFacebook.instance.removeEventListener ("user_data_loaded", _onUserLoaded);
		SPFacebook.instance.removeEventListener ("user_data_failed_to_load", _onUserFailedToLoad);
	}

	// login related
	private void _onInit() {
		if (SignalOnInit != null) SignalOnInit();
	}

	private void _onAuthSucceeded() {
		// Reached from the auth event or directly from Login. A successful load continues in
		// _onUserLoaded and a failed one in _onUserFailedToLoad.
		SPFacebook.instance.LoadUserData ();
	}

	private void _onAuthFailed() {
		Debug.LogError ("[Social] Couldn't log in to Facebook, as our Auth failed");
		Logout(); // to clean up the partial login process
		// Logout runs first, so User is null and m_isLoggingIn is false before listeners hear
		// false. Logout leaves SignalOnLogin intact, and _dispatchLoginSignal then clears it.
		_dispatchLoginSignal (false);
	}

	private void _onUserLoaded() {
		// A new main SocialUser replaces any previous one and keeps the FacebookUserInfo for
		// profile images. From here on, IsLoggedIn is true.
		User = new SocialUser(true);
		
		User.FromFacebookUserInfo (SPFacebook.instance.userInfo);
		
		_dispatchLoginSignal (true);
	}

	private void _onUserFailedToLoad() {
		Debug.LogError ("[Social] Couldn't log in to Facebook, as we couldn't get our user info");
		Logout(); // to clean up the partial login process
		_dispatchLoginSignal (false);
	}

	private void _dispatchLoginSignal(bool success) {
		if (SignalOnLogin != null) SignalOnLogin(success);
		
		// clear the signal, saves space and stops people from being silly (registration is not possible after the login is dispatched)
		SignalOnLogin = null;
		
		// Reset only after the handlers have run, so the next Login call can start a new attempt.
		m_isLoggingIn = false;
	}

	private IEnumerator _getInvitableFriends() { 
		// Populate the InvitableFriends list with OpenGraph data
		string url = FACEBOOK_OPENGRAPH_URL + "/me/invitable_friends?fields=id,first_name,last_name,name,picture&access_token=" + AccessToken;
		// The current AccessToken goes in the query string, and fields asks for the keys
		// SocialUser.FromDictionnary reads.
		WWW request = new WWW (url);
		// Yielding the WWW suspends the coroutine until the download finishes or fails.
		yield return request;

		// An error or an empty body counts as a failure. m_areInvitableFriendsLoaded then stays
		// false, so SignalOnFriendsLoaded(true) cannot follow.
		if (!string.IsNullOrEmpty(request.error) || string.IsNullOrEmpty(request.text)) {
			Debug.LogError("[Social._getInvitableFriends] Couldn't get a response from the graph (" + request.error + ") - going the login route.");

			if (SignalOnFriendsLoaded != null) SignalOnFriendsLoaded(false);
			yield break;
		}

		IDictionary json = null;
		try {
			// A reply that parses to a list or a scalar becomes null through the as-cast, and a
			// parse exception leaves json null, so both take the failure path below.
			json = Json.Deserialize(request.text) as IDictionary;
		} catch {} // catch any dodgy reply that ISN'T a dictionnary

		if (json == null) {
			Debug.LogError("[Social._getInvitableFriends] Couldn't deserialise the returned json: " + request.text + " - going through the login route");
			
			if (SignalOnFriendsLoaded != null) SignalOnFriendsLoaded(false);
			yield break;
		}

		IList flist = json["data"] as IList; // no error check since we might not have any friends

		// Entries are appended to the list, which is created only when missing.
		if (User.InvitableFriends == null) User.InvitableFriends = new List<SocialUser>();

		for(int i = 0; i < flist.Count; i++) {
			SocialUser friend = new SocialUser(false);
			friend.FromDictionnary (flist[i] as IDictionary);

			// this will actually go and get people that don't have the game installed
			User.InvitableFriends.Add(friend);
		}

		m_areInvitableFriendsLoaded = true;

		_checkAreAllFriendsLoaded();
	}

	private IEnumerator _getGameFriends() { 
		// Populate the Friends list with OpenGraph data
		string url = FACEBOOK_OPENGRAPH_URL + "me/friends?fields=id,first_name,last_name,name,installed,picture&access_token=" + AccessToken;
		// Unlike the invitable-friends request, this one also asks for the installed field.
		WWW request = new WWW (url);
		yield return request;
		
		if (!string.IsNullOrEmpty(request.error) ||string.IsNullOrEmpty(request.text)) {
			Debug.LogError("[Social.OpenGraphFriends] Couldn't get a response from the graph (" + request.error + ") - going the login route.");
			
			if (SignalOnFriendsLoaded != null) SignalOnFriendsLoaded(false);
			yield break;
		}
		
		IDictionary json = null;
		try {
			json = Json.Deserialize(request.text) as IDictionary;
		} catch {} // catch any dodgy reply that ISN'T a dictionnary
		
		if (json == null) {
			Debug.LogError("[Social.OpenGraphFriends] Couldn't deserialise the returned json: " + request.text + " - going through the login route");
			
			if (SignalOnFriendsLoaded != null) SignalOnFriendsLoaded(false);
			yield break;
		}
		
		IList flist = json["data"] as IList; // no error check since we might not have any friends
		
		if (User.Friends == null) User.Friends = new List<SocialUser>();
		
		for(int i = 0; i < flist.Count; i++) {
			SocialUser friend = new SocialUser(false);
			friend.FromDictionnary (flist[i] as IDictionary);
			
			// Forced to true after FromDictionnary, so every entry in Friends counts as having the
			// app whether or not the reply held installed.
			friend.HasInstalledApp = true;
			User.Friends.Add(friend);
		}
		
		m_areFriendsLoaded = true;

		_checkAreAllFriendsLoaded();
	}

	private void _checkAreAllFriendsLoaded() {
		// Both coroutines call this, and only the one that finishes second gets past the check.
		if (!m_areFriendsLoaded || !m_areInvitableFriendsLoaded) return;
		
		if (SignalOnFriendsLoaded != null) SignalOnFriendsLoaded(true);
	}

	private void _onInviteFriends(FBAppRequestResult result) {
		// Removed first, so this handler runs once per AppRequest whether it succeeded or not.
		SPFacebook.instance.OnAppRequestCompleteAction -= _onInviteFriends;

		if (result.IsSucceeded) {

			// Track the number of time a player invites friends
			if(Main.HasInstance && Main.instance.Tracking != null) Main.instance.Tracking.TrackInviteFBFriends(result.Recipients.Count, m_isFromPopup);

			// The whole prepared batch is saved, not result.Recipients. The stored list resets
			// once it plus this batch reaches the invitable-friend count: with 40 stored, 15 sent
			// and 50 invitable, 55 ≥ 50 clears the list and drops the batch; with 30 stored, the
			// total is 45 and the 15 are appended.
			if(m_friendsInvitedNickname != null ) {
				// Saving invitation number
				var additionalSave = AdditionalSave.Get();
				if(additionalSave.FBFriendsNicknameInvited != null 
				   && (additionalSave.FBFriendsNicknameInvited.Count+m_friendsInvitedNickname.Length >= User.InvitableFriends.Count)) {
					// if number invitation is over the max number of invitation then reset
					additionalSave.ClearFBFriendsNicknameInvited();
				}
				else {
					// else store new additional invitation
					additionalSave.AddFriendsNicknameInvited(m_friendsInvitedNickname);
				}
			}
		}

		// Reset local invitation variables
		m_friendsInvitedNickname = null;
	}

	/**
	 * FOB AUTH PERMISSIONS
	*/

	/*
	 * 	{
	 *    	"permissions": {
	 * 	  		"data": [
	 * 		    	{
	 * 			  		"status": "granted",
	 * 			  		"permission": "public_profile"
	 * 				},
	 * 				{
	 *		  			"status": "declined",
	 * 			  		"permission": "publish_actions"
	 * 				},
	 * 				{
	 * 			  		"status": "granted",
	 * 			  		"permission": "user_friends"
	 * 				}
	 * 	  		]
	 * 		}
	 * 	}
	*/
	private IEnumerator _loadPermissions() {
		// Marked LOADING before the request. Every failure path below sets it back to NOT_LOADED
		// so a later LoadPermissions call retries.
		m_permissionsManager.LoadStatus = PermissionsLoadingStatus.LOADING;
		
		string url = FACEBOOK_OPENGRAPH_URL + "me?fields=permissions&access_token=" + AccessToken;
		
		WWW request = new WWW (url);
		yield return request;
		
		if (!string.IsNullOrEmpty(request.error) || string.IsNullOrEmpty(request.text)) {
			Debug.LogError("[Social._getPermissions] Couldn't get a response from the graph (" + request.error + ") - going the login route.");
			m_permissionsManager.LoadStatus = PermissionsLoadingStatus.NOT_LOADED;
			if (SignalOnPermissionsLoaded != null) SignalOnPermissionsLoaded(false);
			yield break;
		}
		
		IDictionary json = null;
		try {
			json = Json.Deserialize(request.text) as IDictionary;
		} catch {} // catch any dodgy reply that ISN'T a dictionnary

		if (json == null) {
			Debug.LogError("[Social._getPermissions] Couldn't deserialise the returned json: " + request.text + " - going through the login route");
			m_permissionsManager.LoadStatus = PermissionsLoadingStatus.NOT_LOADED;
			if (SignalOnPermissionsLoaded != null) SignalOnPermissionsLoaded(false);
			yield break;
		}
		
		// Reads permissions.data from the reply shape shown above.
		IList flist = (json["permissions"] as IDictionary)["data"] as IList;
		
		if (flist == null) {
			Debug.LogError("[Social._getPermissions] Couldn't get all permissions");
			m_permissionsManager.LoadStatus = PermissionsLoadingStatus.NOT_LOADED;
			if (SignalOnPermissionsLoaded != null) SignalOnPermissionsLoaded(false);
			yield break;
		}

		for(int i = 0; i < flist.Count; i++) {
			// Each entry is handed to the manager one at a time, in reply order.
			m_permissionsManager.FromDictionnary (flist[i] as IDictionary);
		}
		
		// Set only after every entry is read, so later LoadPermissions calls answer without a
		// request.
		m_permissionsManager.LoadStatus = PermissionsLoadingStatus.LOADED;
		if (SignalOnPermissionsLoaded != null) SignalOnPermissionsLoaded(true);
	}

	private void _onPermissionsDeleted(FBResult result) {
		// Any non-empty Error from the DELETE call is a failure. Otherwise success is reported
		// without reading the response body.
		if(!string.IsNullOrEmpty(result.Error)) {
			Debug.LogError ("[Social._onPermissionsDeleted] Couldn't remove permissions error:" + result.Error);
			
			if (SignalOnPermissionsDeleted != null) SignalOnPermissionsDeleted (false);
			
			return;
		}
		
		if (SignalOnPermissionsDeleted != null) SignalOnPermissionsDeleted (true);
	}
	
	// ================================= GETTERS / SETTERS ================================= // 

	public bool IsInited { get{ return SPFacebook.instance.IsInited; } }
	public bool IsLoggedIn { get { return SPFacebook.instance.IsLoggedIn && User != null; } }
	public string UserID { get { return SPFacebook.instance.UserId; } }
	public string AccessToken { get { return SPFacebook.instance.AccessToken; } }

	public SocialUser User { get; private set; }

	/// <summary>
	/// True only after both lists have loaded successfully since the last Logout.
	/// </summary>
	public bool IsAllFriendsLoaded {
		get { return m_areFriendsLoaded && m_areInvitableFriendsLoaded; }
	}
	
	public PermissionsManager PermissionsManager { get { return m_permissionsManager; } }
}
