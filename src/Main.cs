using ObvoVan;
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnionAssets.FLE;

public class Main : MonoBehaviour
{
#region Constants

	public const bool	IsProd				= true;

	private const int	DIAGONAL_TABLET		= 6;		// If the screens diagonal is this inch (or higher) then use the tablet UI

#endregion


	//
	// EDITOR FIELDS
	//
	public PersistentUI	PersistentUI;


	[HideInInspector]
	public Player		Player;

	[HideInInspector]
	public DateTime		AwakeTime;

	[HideInInspector]
	public long			SessionNum 			= -1L;		// The session number is only received when the catapult connection is complete so this needs to be checked for everywhere in the code where it might be needed (wouldn't want to put -1 in the tracking)

	private Tutorial	m_tuto;

	private string		m_country;
	private string		m_lang;

	//
	// GETTERS/SETTERS
	//

	private bool m_areRaycastsActive		= true;

	// Singleton
	private static Main m_instance			= null;

	// Whether or not the singleton has been initialised yet
	public static bool HasInstance
	{
		// Lets callers test for the singleton without the instance getter creating one as a side
		// effect.
		get { return m_instance != null; }
	}

	//
	// SINGLETON
	//
	public static Main instance
	{
		// When no instance is set yet, this creates a new "Main" GameObject with a fresh
		// component. That component only sets itself up when its own Start runs, so its services
		// stay null until then.
		get
		{
			if (m_instance == null)
			{
				if (m_instance == null)
				{
					GameObject go = new GameObject("Main");
					m_instance = go.AddComponent<Main>();
				}
			}

			return m_instance;
		}
	}

	// Holds all the notification messages
	public NotificationManager	NotificationManager { get; private set; }

	// Holds all the levels
	public LevelLoader			Levels { get; private set; }

	// Returns the current UI controller (phone or tablet)
	public UIControllerBase		CurrUIController { get; set; }

	// Helper property for convenience
	public Menu					Menu
	{
		get { return CurrUIController != null && CurrUIController is GameUIController ? ((GameUIController) CurrUIController).Menu : null; }
	}
	public bool					AreRaycastsActive
	{
		get { return m_areRaycastsActive; }
	}

	// Handles IAP
	public PurchaseManager		Purchase { get; set; }

	// Handles all social interactions with 3rd parties
	public Social				Social { get; private set; }

	// Catapult
	public CatapultConnection CatapultConnect { get; private set; }
	public GameCatapultConnection CatapultGame { get; private set; }
	public UserCatapultConnection CatapultUser { get; private set; }
	public PurchaseCatapultConnection CatapultPurchase { get; private set; }
	public RankingCatapultConnection CatapultRanking { get; private set; }
	public FriendCatapultConnection CatapultFriend { get; private set; }
	public BallCatapultConnection CatapultBall { get; private set; }
	public PromotionCatapultConnection CatapultPromotion { get; private set; }
	public AchievementCatapultConnection CatapultAchievements { get; private set; }


	// References to UIController stuff (helpful when in testing scenes)
	public PlaySceneGameObjects PlayGameObjs { get; private set; }

	// Handles all db interactions
	public UserDB				UserDB { get; private set; }

	// Tracking
	public Tracking				Tracking { get; private set; }

	// Helper property to know whether or not to use portrait or landscape UI
	public bool					IsPortrait { get; private set; }

	// Logging
	public ClientLogger			ClientLogger { get; private set; }

	//
	// CULTURE
	//

	// The country that the player is in
	public string Country
	{
		// A null country is logged as an error and falls back to "US". A value set through the
		// setter has already been cut to 2 characters and upper-cased.
		get
		{
			// If the country is NOT null we can proceed as normal
			if (m_country != null)
			{
				return m_country;
			}

			// Otherwise if we've never sent the msg then send it and proceed (this should never happen)
			if (m_country == null)
			{
				Debug.LogError("[Main] Couldn't get the player's country; returning the default - US");

				m_country = "US";
			}
			// If the country code is somehow 3 or more characters then chop it down to 2 because Unity's locale ID can sometimes be "en1" and you can't crash when trying to get the country code
			else if (m_country.Length > 2)
			{
                m_country = m_country.Substring(0, 2);
			}


			// Capitalise it
			m_country = m_country.ToUpper();


			return m_country;
		}

		set
		{
			// A null value falls back to "US". Longer values are cut to their first 2 characters,
			// so a locale id like "en1" becomes "EN" and never breaks later country code handling.
			m_country = value != null ? value : "US";

			// If the country code is somehow 3 or more characters then chop it down to 2 because Unity's locale ID can sometimes be "en1" and you can't crash when trying to get the country code
			if (m_country.Length > 2)
			{
				m_country = m_country.Substring(0, 2);
			}


			// Capitalise it
			m_country = m_country.ToUpper();
		}
	}

	// The language that the player speaks
	public string Lang
	{
		get
		{
			// If the country is NOT null we can proceed as normal
			if (m_lang != null)
			{
				return m_lang;
			}

			// Otherwise if we've never sent the msg then send it and proceed (this should never happen)
			if (m_lang == null)
			{
				Debug.LogError("[Main] Couldn't get the player's language; returning the default - en");

				m_lang = "en";
			}
			// If the country code is somehow 3 or more characters then chop it down to 2 because Unity's locale ID can sometimes be "en1" and you can't crash when trying to get the country code
			else if (m_lang.Length > 2)
			{
				m_lang = m_lang.Substring(0, 2);
			}


			return m_lang;
		}

		set
		{
			// A null value falls back to "en". The language is cut to 2 characters but its case is
			// kept as given.
			m_lang = value != null ? value : "en";

			// If the country code is somehow 3 or more characters then chop it down to 2 because Unity's locale ID can sometimes be "en1" and you can't crash when trying to get the country code
			if (m_lang.Length > 2)
			{
				m_lang = m_lang.Substring(0, 2);
			}
		}
	}

	// Sounds
	public MainSounds MainSounds { get; private set; }

	// In-game tutorial (may not exist)
	public Tutorial Tuto
	{
		get
		{
			return m_tuto;
		}

		// Setting a new tutorial, or null, first calls Destroy on the previous one so its
		// listeners are removed.
		set
		{
			// Remove the event listeners for the current one
			if (m_tuto != null)
			{
				m_tuto.Destroy();
			}

			m_tuto = value;
		}
	}

	//
	// MONOBEHAVIOUR METHODS
	//
	public void Start()
	{
        // The singleton is set here so that anything reached during Start that calls Main.instance
        // gets this component instead of the getter creating a second "Main" object.
        m_instance = this;

        SA_Singleton<ImmersiveMode>.instance.EnableImmersiveMode();

        // Prevent the device from sleeping
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        
        // The app should run at 60 fps if possible (by default mobile devices can sometimes try to conserve battery by going as low as 25 fps)
        Application.targetFrameRate = 60;


        // Landscape/Portrait
        float screenWidth = Screen.width;
		float screenHeight = Screen.height;

		// Determine if the screen has been designed for landscape or portrait
		if (screenHeight > screenWidth)
		{
			screenWidth = Screen.height;
			screenHeight = Screen.width;
		}

		// The sides are swapped above so this ratio is always long side over short side, whichever
		// way the device is held. A 1920x1080 phone gives 1.78, above 1.334, so it gets the
		// portrait UI; a 2048x1536 tablet gives 1.333, not above 1.334, so it stays landscape.
		float screenRatio = 1.334f;			// iPad w : h = 4 : 3 (1.334 : 1)


		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			// Devices wider than this ratio are locked to the two portrait rotations and the rest
			// to the two landscape rotations. IsPortrait then drives the reference resolution and
			// which UI controller _findUIController activates.
			if (screenWidth / screenHeight > screenRatio)
			{
				Screen.autorotateToLandscapeLeft		= false;
				Screen.autorotateToLandscapeRight		= false;
				
				Screen.autorotateToPortrait				= true;
				Screen.autorotateToPortraitUpsideDown	= true;

				IsPortrait = true;
			}
			else
			{
				Screen.autorotateToPortrait				= false;
				Screen.autorotateToPortraitUpsideDown	= false;
				
				Screen.autorotateToLandscapeLeft		= true;
				Screen.autorotateToLandscapeRight		= true;

				IsPortrait = false;
			}


			// Set the orientation to what the device should be set to
			Screen.orientation = ScreenOrientation.AutoRotation;
		}
		else
		{
			IsPortrait = false;
		}

		// The reference sizes must be set before InitCanvas below, because the canvas setup reads
		// them.
		UIConstants.REFERENCE_SCREEN_H = IsPortrait ? 1920 : 1538;
		UIConstants.REFERENCE_SCREEN_W = IsPortrait ? 1080 : 2048;


		// This script needs to be run after "PersistentUI.cs" because that class sets the singleton (so that the pivot point can be set),
		// which in turn caused setupCanvas() to use the wrong scrren width/height (before setting the pivot to 0) because it may have been
		// called twice if the "Pivot" property needed to be updated.
		if (PersistentUI != null)
		{
			PersistentUI.InitCanvas();
		}

		// Every state that scenes and handlers switch to by name ("Init", "Disconnect",
		// "StartPlay" and so on) must be added here, before OnSceneLoaded below calls ChangeState.
		Gem.FSM.AddState(new StateInit());
		Gem.FSM.AddState(new StateError());
		Gem.FSM.AddState(new StateLogoutFacebook());
		Gem.FSM.AddState(new StateLinkToFacebook());
		Gem.FSM.AddState(new StateConnectFacebook());
		Gem.FSM.AddState(new StateConnectCatapult());
		Gem.FSM.AddState(new StateGetGameData());
		Gem.FSM.AddState(new StateDisconnect());
		Gem.FSM.AddState(new StateHome());
		Gem.FSM.AddState(new StateChooseTraining());
		Gem.FSM.AddState(new StateChooseTutorial());
		Gem.FSM.AddState(new StateCoursesChoose());
		Gem.FSM.AddState(new StateStartPlay());
		Gem.FSM.AddState(new StateLoadLevel());
		Gem.FSM.AddState(new StatePreGame());
		Gem.FSM.AddState(new StateWaitForResync());
		Gem.FSM.AddState(new StateCountdown());
		Gem.FSM.AddState(new StateStartLevel());
		Gem.FSM.AddState(new StateDetermineNextState());
		Gem.FSM.AddState(new StateResyncGame());
		Gem.FSM.AddState(new StateChooseStartingPoint());
		Gem.FSM.AddState(new StateTakeShot());
		Gem.FSM.AddState(new StateBallMoving());
		Gem.FSM.AddState(new StateCheckTieBreak());
		Gem.FSM.AddState(new StateFoulBall());
		Gem.FSM.AddState(new StateEndShot());
		Gem.FSM.AddState(new StateWaitForAction());
		Gem.FSM.AddState(new StateSendResync());
		Gem.FSM.AddState(new StateEndLevel());
		Gem.FSM.AddState(new StateEndGame());
		Gem.FSM.AddState(new StateCleanUpGame());
		Gem.FSM.AddState(new StateEndTutorial());
		Gem.FSM.AddState(new StatePlayersRoom());
		Gem.FSM.AddState(new StateShop());
		Gem.FSM.AddState(new StateSettings());
		Gem.FSM.AddState(new StateProfile());
		Gem.FSM.AddState(new StateRanking());
        Gem.FSM.AddState(new StateFriends());
        Gem.FSM.AddState(new StateBalls());
        Gem.FSM.AddState(new StateAchievements());
		
		NotificationManager = new NotificationManager();
		NotificationManager.ClearAllNotifications();

		Levels = new LevelLoader();

		Social = new Social();

		PlayGameObjs = new PlaySceneGameObjects();

		Tracking = new Tracking(IsProd);

		ClientLogger = new ClientLogger();

		// Catapult
		CatapultConnect = new CatapultConnection();
		CatapultGame = new GameCatapultConnection();
		CatapultUser = new UserCatapultConnection();
		CatapultPurchase = new PurchaseCatapultConnection();
		CatapultRanking = new RankingCatapultConnection();
		CatapultFriend = new FriendCatapultConnection();
        CatapultBall = new BallCatapultConnection();
		CatapultPromotion = new PromotionCatapultConnection();
        CatapultAchievements = new AchievementCatapultConnection();

		UserDB = new UserDB();

		// The scene signals are hooked up before the first OnSceneLoaded call, so later scene
		// loads follow the same path as the scene already open.
		Gem.Scene.SignalOnSceneChanging	+= _onSceneChanging;
		Gem.Scene.SignalOnSceneLoaded 	+= OnSceneLoaded;

		
		// Determine what to do next based on the current scene
		OnSceneLoaded(Gem.Scene.CurrSceneName);


		// Catapult
		CatapultConnect.SignalOnMaintenance		+= _onCatapultMaintenance;
		CatapultConnect.SignalOnDisconnect		+= _onCatapultDisconnect;
		CatapultConnect.SignalOnError			+= _onCatapultError;
		CatapultConnect.SignalOnSocketException	+= _onCatapultSocketException;

		MainSounds = GetComponent<MainSounds>();

		// Ratings
		PlayerSave.Get().InitRatingsIfNecessary(CatapultConstants.VERSION);
    }

	/// <summary>
	/// Each service is destroyed only when it exists, because OnDestroy can run before Start has
	/// created them.
	/// </summary>
	public void OnDestroy()
	{
		// Destroy MonoBehaviours
		if (Levels != null)
		{
			Levels.Destroy();
		}

		if (Purchase != null)
		{
			Purchase.Destroy();
		}

		if (Social != null)
		{
			Social.Destroy();
		}

		if (Player != null)
		{
			Player.Destroy();
		}

		if (CatapultConnect != null)
		{
			CatapultConnect.Destroy();
		}

		if (CatapultGame != null)
		{
			CatapultGame.Destroy();
		}

		if (CatapultUser != null)
		{
			CatapultUser.Destroy();
		}

		if (CatapultPurchase != null)
		{
			CatapultPurchase.Destroy();
		}

		if (CatapultRanking != null)
		{
			CatapultRanking.Destroy();
		}

		if (CatapultFriend != null)
		{
			CatapultFriend.Destroy();
		}

		if (CatapultBall != null)
		{
			CatapultBall.Destroy();
		}

		if (CatapultPromotion != null)
		{
			CatapultPromotion.Destroy();
		}

		if (CatapultAchievements != null)
		{
			CatapultAchievements.Destroy();
		}

		if (PlayGameObjs != null)
		{
			PlayGameObjs.Destroy();
		}

		if (Tracking != null)
		{
			Tracking.Destroy();
		}

		if (UserDB != null)
		{
			UserDB.Destroy();
		}

		if (NotificationManager != null)
		{
			NotificationManager.Destroy();
		}

		if (ClientLogger != null)
		{
			ClientLogger.Destroy();
		}


		// Destroy any coroutines
		StopAllCoroutines();

		
		// Destroy event listeners
		if (Gem.HasInstance && Gem.Scene != null)
		{
			Gem.Scene.SignalOnSceneLoaded -= OnSceneLoaded;
		}

		if (CatapultConnect != null)
		{
			CatapultConnect.SignalOnMaintenance		-= _onCatapultMaintenance;
			CatapultConnect.SignalOnDisconnect		-= _onCatapultDisconnect;
			CatapultConnect.SignalOnError			-= _onCatapultError;
			CatapultConnect.SignalOnSocketException	-= _onCatapultSocketException;
		}

		if (Menu != null)
		{
			Menu.SignalOnClickBtn -= _onMenuBtnClick;
		}


		// Remove yourself as the singleton
		if (m_instance == this)
		{
			m_instance = null;
		}


		// Null the references
		Player			= null;
		Levels			= null;
		CurrUIController = null;
		Purchase		= null;
		Social			= null;

		CatapultConnect	= null;
		CatapultGame	= null;
		CatapultUser	= null;
		CatapultPurchase = null;
		CatapultRanking	= null;
		CatapultFriend	= null;
        CatapultBall	= null;
		
		PlayGameObjs	= null;

		Tracking		= null;
		UserDB			= null;

		NotificationManager = null;

		ClientLogger = null;
    }

	/// <summary>
	/// These objects are not MonoBehaviours, so their per-frame Update is driven from here. Each
	/// call is skipped while its object is null.
	/// </summary>
	public void Update()
	{
		if (Purchase != null)						Purchase.Update();
		if (Tuto != null)  							Tuto.Update();
		if (Player != null && Player.CurrGame != null &&
            Player.CurrGame.AIPlayer != null) 	    Player.CurrGame.AIPlayer.Update();
		if (ClientLogger != null)					ClientLogger.Update();
	}

	/// <summary>
	/// Unity runs this as a coroutine. When the app goes to the background it returns at once; when
	/// it comes back it waits before checking the connection.
	/// </summary>
	public IEnumerator OnApplicationPause(bool pauseStatus)
	{
		// Background
		if (pauseStatus)
		{
			// Only a player with a game in progress is disconnected when the app goes to the
			// background. The reason is stored on the disconnect state first so that state can
			// report why it happened.
			if (Player != null && Player.CurrGame != null)
			{
				Debug.Log("[Main] Disconnecting the player as they've entered the background while they have a game on the go");


				// Change the disconnect state's disconnect reason
				StateDisconnect sd = (Gem.HasInstance && Gem.FSM != null) ? Gem.FSM.GetState<StateDisconnect>() : null;

				if (sd != null)
				{
					sd.DisconnectReason = CDisconnectReason.BACKGROUND_DURING_GAME;
				}


				// Disconnect gracefully - if the player is eligible to continue their game later
				if (CatapultConnect != null)
				{
					CatapultConnect.Disconnect(CDisconnectReason.BACKGROUND_DURING_GAME);
				}
			}

			 yield break;
		}


		// Foreground
		AwakeTime = DateTime.Now;


		// Waits 5 seconds after returning before checking the connection, so it is tested only
		// after the app has been awake for a while.
		yield return new WaitForSeconds(5f);
		

		// We want to check if we still have a connection still (after a few seconds of being awake) and if we don't then move to the disconnect state
		if (Gem.Catapult.IsConnected)
		{
			// The ping waits 10 seconds in production and 2 seconds otherwise.
			int waitTimeS = IsProd ? 10 : 2;
			Gem.Catapult.PingServer(waitTimeS);
		}
		else
		{
			string currStateName = Gem.FSM.CurrState != null ? Gem.FSM.CurrState.Name : null;
			string nextStateName = Gem.FSM.NextState != null ? Gem.FSM.NextState.Name : null;

			// If the FSM is already in a connection state, or about to switch to one, it is left
			// alone; forcing Disconnect then would interrupt that flow.
			bool isConnecting = (currStateName == "Init" || currStateName == "ConnectCatapult" || currStateName == "ConnectFacebook" || currStateName == "Disconnect");

			if (!isConnecting && nextStateName != null)
			{
				isConnecting = (nextStateName == "Init" || nextStateName == "ConnectCatapult" || nextStateName == "ConnectFacebook" || nextStateName == "Disconnect");
			}

			if (!isConnecting)
			{
				if (ClientLogger != null)
				{
					ClientLogger.Send("[Main] Moving to the disconnect state as we've become active but we're not connected", LogLevel.WARN);
				}

				Gem.FSM.ChangeState("Disconnect", "Init");
			}
		}

    }

	/// <summary>
	/// A repeated value is ignored, so the UI controller is only told when the flag actually
	/// changes. The flag is kept even when there is no controller, and _findUIController applies it
	/// to the next controller it finds.
	/// </summary>
	public void ManageRaycasts(bool isActive)
	{
		if (m_areRaycastsActive == isActive)
		{
			return;
		}


		m_areRaycastsActive = isActive;

		if (CurrUIController != null)
		{
			CurrUIController.ManageRaycasts(m_areRaycastsActive);
		}
	}

	public void ShowPreloader()
	{
		AndroidNativeUtility.ShowPreloader(string.Empty, string.Empty);
	}

	public void HidePreloader()
	{
		AndroidNativeUtility.HidePreloader();
	}


	/// <summary>
	/// Finds all the game objects that have been precreated and put them in their respective references
	/// based on the tags.
	/// </summary>
	public bool FindPlayGameObjects(bool shouldActivatePlayersRoom=false)
	{
		if (!_findUIController())
		{
			Debug.LogError("[Main] Couldn't find uiController on the play game scene (or we haven't add the UIControllerBase on the main canvas)");
			return false;
		}


		// Menu
		Menu menu = Menu;

		if (menu != null)
		{
			// We need to remove the event listener now because with every play scene load this method will be called which means we might
			// duplicate the event listener
			menu.SignalOnClickBtn -= _onMenuBtnClick;
			menu.SignalOnClickBtn += _onMenuBtnClick;
			menu.Type = MenuType.GAME;
		}

		// Chat
		if (CurrUIController is GameUIController)
		{
			GameUIController gameUIController = (GameUIController) CurrUIController;

			// The players room UI is shown only when shouldActivatePlayersRoom is true, which
			// OnSceneLoaded sets for live games with more than one player.
			gameUIController.PlayersRoomUIController		.gameObject.SetActive(shouldActivatePlayersRoom);

			if (gameUIController.Chat != null)
			{
				gameUIController.Chat.Type					= MenuType.GAME;
			}
		}


		return PlayGameObjs.FindGameObjects();
	}

	/// <summary>
	/// Finds all the game objects that have been precreated and put them in their respective references
	/// based on the tags.
	/// </summary>
	public bool FindPlayersRoomGameObjects(bool shouldFindOnScene=false)
	{
		// Find the object using the tag
		if (shouldFindOnScene)
		{
			if (!_findUIController())
			{
				Debug.LogError("[Main] Couldn't find uiController on the players room scene (or we haven't add the UIControllerBase on the main canvas)");
				return false;
			}


			return true;
		}


		// Manually activate the children
		if (CurrUIController is GameUIController)
		{
			// This replaces CurrUIController, so Menu returns null afterwards because the players
			// room controller is not a GameUIController.
			CurrUIController = ((GameUIController) CurrUIController).PlayersRoomUIController;
			CurrUIController.gameObject.SetActive(true);

			return true;
		}
		else if (CurrUIController is PlayersRoomUIController)
		{
			CurrUIController.gameObject.SetActive(true);

			return true;
		}

		Debug.LogError("[Main] Couldn't find uiController for PlayersRoom cause the CurrUIController:" + CurrUIController + " is not a GameUIController");

		return false;
	}

	/// <summary>
	/// Called when a new scene has been loaded; this is important because references get lost when new
	/// scenes are loaded - so this is where we regain references when new scenes are instantiated.
	/// </summary>
	public void OnSceneLoaded(string name)
	{
		string newStateName = null;


		// PERFORM THE TAG REFERENCE LOOKUP FOR THE NEW SCENE
		if (name == "Login")
		{
			newStateName = _findLoginGameObjects() ? "Init" : null;
		}
		else if (name == "Home")
		{
			newStateName = _findHomeGameObjects() ? "Home" : null;
		}
		else if (name == "CoursesChoose")
		{
			newStateName = _findChooseCourseGameObjects() ?	"CoursesChoose" : null;
		}
		else if (name == "Game")
		{
			// This is a hack - when we're not online (or going online) we can't know in advance if we're playing a match, playing the tut,
			// or in training - so the players room UI controller is only activated if we have a live game with more than one player
			bool shouldFindPlayersRoom = Player != null && Player.CurrGame != null && Player.CurrGame.TypeAsGameType.NumPlayers() > 1;

			newStateName = FindPlayGameObjects(shouldFindPlayersRoom) ? "StartPlay" : null;
		}
		else if (name == "Shop")
		{
			newStateName = _findShopGameObjects() ? "Shop" : null;
		}
		else if (name == "Settings")
		{
			newStateName = _findSettingsGameObjects() ? "Settings" : null;
		}
		else if (name == "Profile")
		{
			newStateName = _findProfileGameObjects() ? "Profile" : null;
		}
		else if (name == "PlayersRoom")
		{
			newStateName = FindPlayersRoomGameObjects(true) ? "PlayersRoom" : null;
		}
		else if (name == "Ranking")
		{
			newStateName = _findRankingObjects() ? "Ranking" : null;
		}
        else if (name == "Friends")
        {
            newStateName = _findFriendsObjects() ? "Friends" : null;
        }
        else if (name == "Balls")
        {
            newStateName = _findBallsObjects() ? "Balls" : null;
        }
        else if (name == "Achievements")
        {
            newStateName = _findAchievementsObjects() ? "Achivements" : null;
        }


		// MOVE TO THE CORRECT STATE BASED ON THE TAG REFERENCE LOOKUP
		if (newStateName == null)
		{
			Debug.LogError("[Main] Couldn't find a state to move to when the " + name + " scene arrived - moving to Error");

			Gem.FSM.ChangeState("Error", "No state for scene '" + name + "'");
		}
		else
		{
			Gem.FSM.ChangeState(newStateName, null);
		}
	}

	/// <summary>
	/// A method for checking on the invite system to see if we can prompt the user to rate the app.
	/// </summary>
	public void CheckIfShouldAskForRating()
	{
		// The saved player data decides whether the prompt is shown, so repeated calls do nothing
		// once that data says not to ask.
		PlayerSave playerSave = PlayerSave.Get();


		if (!playerSave.ShouldAskForRating)
		{
			return;
		}


		string title = Gem.Localise.Get(LocaliseConstants.RATING_TITLE);
		string body = Gem.Localise.Get(LocaliseConstants.RATING_BODY);
		string yes = Gem.Localise.Get(LocaliseConstants.RATING_YES);
		string no = Gem.Localise.Get(LocaliseConstants.RATING_NO);
		string later = Gem.Localise.Get(LocaliseConstants.RATING_LATER);

		AndroidRateUsPopUp prompt = AndroidRateUsPopUp.Create(title, body, "https://play.google.com/store/apps/details?id=com.obvovan.MicroGolfMulti", yes, later, no);
		// The result is handled in _onRatingDialogClose, which also removes this listener.
		prompt.addEventListener("complete", _onRatingDialogClose);
	}

	/// <summary>
	/// Disconnect the player with the "MAINTENANCE" reason - though they may end up not disconnecting for maintenance
	/// if they're eligible after checking for more information.
	/// </summary>
	public void DisconnectForMaintenance()
	{
		if (ClientLogger != null)
		{
			ClientLogger.Send("[Main] Disconnecting because of maintenance", LogLevel.INFO);
		}


		// Change the disconnect state's disconnect reason
		StateDisconnect sd = Gem.FSM.GetState<StateDisconnect>();

		sd.DisconnectReason = CDisconnectReason.MAINTENANCE;


		// Disconnect gracefully - with a maintenance reason such that if the player is eligible to continue their game later
		Gem.FSM.ChangeState("Disconnect", "Init");
	}

	/// <summary>
	/// Raises the scene changing event.
	/// </summary>
	protected void _onSceneChanging()
	{
		// Menu
		if (Menu != null)
		{
			Menu.SignalOnClickBtn -= _onMenuBtnClick;
		}

		// References
		if (PlayGameObjs != null)
		{
			PlayGameObjs.ClearReferences();
		}
	}

	/// <summary>
	/// Looks up the login scene objects, returning true if we were successful.
	/// </summary>
	private bool _findLoginGameObjects()
	{
		if (!_findUIController())
		{
			Debug.LogError("[Main] Couldn't find uiController on the login scene (or we haven't add the UIControllerBase on the main canvas)");
			return false;
		}


		return true;
	}

	/// <summary>
	/// Looks up the home scene objects, returning true if we were successful.
	/// </summary>
	private bool _findHomeGameObjects()
	{
		if (!_findUIController())
		{
			Debug.LogError("[Main] Couldn't find uiController on the home scene (or we haven't add the UIControllerBase on the main canvas)");
			return false;
		}


		return true;
	}

	/// <summary>
	/// Finds the choose course game objects, returning true if we were successful.
	/// </summary>
	private bool _findChooseCourseGameObjects()
	{
		if (!_findUIController())
		{
			Debug.LogError("[Main] Couldn't find uiController on the choose courses scene (or we haven't add the UIControllerBase on the main canvas)");
			return false;
		}


		return true;
	}

	/// <summary>
	/// Finds the shop game objects, returning true if we were successful.
	/// </summary>
	private bool _findShopGameObjects()
	{
		if (!_findUIController())
		{
			Debug.LogError("[Main] Couldn't find uiController on the shop scene (or we haven't add the UIControllerBase on the main canvas)");
			return false;
		}


		return true;
	}

	/// <summary>
	/// Finds the settings game objects, returning true if we were successful.
	/// </summary>
	private bool _findSettingsGameObjects()
	{
		if (!_findUIController())
		{
			Debug.LogError("[Main] Couldn't find uiController on the settings scene (or we haven't add the UIControllerBase on the main canvas)");
			return false;
		}


		return true;
	}

	/// <summary>
	/// Finds the profile game objects, returning true if we were successful.
	/// </summary>
	private bool _findProfileGameObjects()
	{
		if (!_findUIController())
		{
			Debug.LogError("[Main] Couldn't find uiController on the profile scene (or we haven't add the UIControllerBase on the main canvas)");
			return false;
		}


		return true;
	}

	/// <summary>
	/// Finds the rankings game objects, returning true if we were successful.
	/// </summary>
	private bool _findRankingObjects()
	{
		if (!_findUIController())
		{
			Debug.LogError("[Main] Couldn't find uiController on the ranking scene (or we haven't add the UIControllerBase on the main canvas)");
			return false;
		}


		return true;
	}

    /// <summary>
    /// Finds the friends game objects, returning true if we were successful.
    /// </summary>
    private bool _findFriendsObjects()
    {
        if (!_findUIController())
        {
            Debug.LogError("[Main] Couldn't find uiController on the friends scene (or we haven't add the UIControllerBase on the main canvas)");
            return false;
        }


        return true;
    }


    /// <summary>
    /// Finds the balls game objects, returning true if we were successful.
    /// </summary>
    private bool _findBallsObjects()
    {
        if (!_findUIController())
        {
            Debug.LogError("[Main] Couldn't find uiController on the balls scene (or we haven't add the UIControllerBase on the main canvas)");
            return false;
        }


        return true;
    }

    /// <summary>
    /// Finds the achievements game objects, returning true if we were successful.
    /// </summary>
    private bool _findAchievementsObjects()
    {
        if (!_findUIController())
        {
            Debug.LogError("[Main] Couldn't find uiController on the achievements scene (or we haven't add the UIControllerBase on the main canvas)");
            return false;
        }


        return true;
    }

	/// <summary>
	/// Finds the UI controller on the screen, depending on the orientation of the screen (the aspect ratio).
	/// </summary>
	private bool _findUIController()
	{
		GameObject go					= GameObject.FindWithTag(TagConstants.UIController);
		UIControllerManager manager		= go != null ? go.GetComponent<UIControllerManager>() : null;

		if (manager == null)
		{
			Debug.LogError("[Main] Couldn't find uiControllerManager");
			return false;
		}


		// Enable the UI controller objects that we need
		if (IsPortrait)
		{
			if (manager.UIPhoneController == null)
			{
				Debug.LogError("[Main] Couldn't find UI Phone Controller");
				return false;
			}

			// Don't confuse players/developers - in case the UI tab controller game object is already on the scene/prefab then de-activate it immediately
			if (manager.UITabController != null)
			{
				manager.UITabController.gameObject.SetActive(false);
			}


			manager.UIPhoneController.gameObject.SetActive(true);
			CurrUIController = manager.UIPhoneController;
		}
		else
		{
			if (manager.UITabController == null)
			{
				Debug.LogError("[Main] Couldn't find UI Tab Controller");
				return false;
			}

			// Don't confuse players/developers - in case the UI phone controller game object is already on the scene/prefab then de-activate it immediately
			if (manager.UIPhoneController != null)
			{
				manager.UIPhoneController.gameObject.SetActive(false);
			}


			manager.UITabController.gameObject.SetActive(true);
			CurrUIController = manager.UITabController;
		}


		if (CurrUIController != null)
		{
			CurrUIController.ManageRaycasts(m_areRaycastsActive);
		}

		return CurrUIController != null;
	}

	/// <summary>
	/// Raises the menu button click event.
	/// </summary>
	/// <param name="type">Type.</param>
	private void _onMenuBtnClick(MenuBtnType type)
	{
        // The click sound plays before any button is handled, including unhandled button types.
        ObvoVan.Gem.SoundManager.PlaySound(instance.MainSounds.SOUND_CLICK, 1f);

		if (type == MenuBtnType.LEAVE)
		{
			Player.QuitGame(EndGameReason.WITHDRAW);
		}
		// Sound
		else if (type == MenuBtnType.MUSIC_ON)
		{
			ObvoVan.Gem.SoundManager.MusicVol = 0f;

			PlayerSave.Get().MusicOn = false;
			PlayerSave.Get().Save();
		}
		else if (type == MenuBtnType.MUSIC_OFF)
		{
			ObvoVan.Gem.SoundManager.MusicVol = 1f;

			PlayerSave.Get().MusicOn = true;
			PlayerSave.Get().Save();
		}
		else if (type == MenuBtnType.SOUND_ON)
		{
			ObvoVan.Gem.SoundManager.SFXVol = 0f;

			PlayerSave.Get().SoundOn = false;
			PlayerSave.Get().Save();
		}
		else if (type == MenuBtnType.SOUND_OFF)
		{
			ObvoVan.Gem.SoundManager.SFXVol = 1f;

			PlayerSave.Get().SoundOn = true;
			PlayerSave.Get().Save();
		}

		// Chat
		else if (type == MenuBtnType.CHAT_ON)
		{
			Player.ChatSetting = false;
		}
		else if (type == MenuBtnType.CHAT_OFF)
		{
			Player.ChatSetting = true;
		}
		else
		{
			Debug.LogWarning("[Main] Unhandled menu button type: " + type);
		}
	}

	/// <summary>
	/// Raises the catapult maintenance event - if the player is in game then we let them finish but if they're not
	/// in game then we disconnect them so that it doesn't to any inconvenience.
	/// </summary>
	private void _onCatapultMaintenance()
	{
		// Disconnect the player, but first flag in the disconnect state that it was for maintenance so that, if the player is eligible,
		// they might not get actually disconnected for maintenance
		if (Gem.Scene.CurrSceneName != "Game")
		{
			DisconnectForMaintenance();
		}
	}

	/// <summary>
	/// Raises the catapult disconnect event.
	/// </summary>
	/// <param name="reason">Reason for the disconnect</param>
	private void _onCatapultDisconnect(CDisconnectReason reason)
	{
		// Clean up the game and cancel all other invites
		if (Player != null)
		{
			Player.CleanUpGame();
			Player.RemoveAllInvitedGames();
		}

		if (Tuto != null)
		{
			Tuto.Destroy();
			Tuto = null;
		}

		PlayerBall.Clear();

		if (!Gem.HasInstance || Gem.FSM == null)
			return;

		if (ClientLogger != null)
		{
			ClientLogger.Send("[Main] Disconnecting from the server - reason: " + reason, LogLevel.INFO);
		}
		

		// Change the disconnect state's disconnect reason
		StateDisconnect sd = Gem.FSM.GetState<StateDisconnect>();

		sd.DisconnectReason = reason;


		// Disconnect gracefully
		Gem.FSM.ChangeState("Disconnect", "Init");
	}

	/// <summary>
	/// Raises the catapult error event.
	/// </summary>
	/// <param name="eventName">Event name.</param>
	/// <param name="error">Error.</param>
	private void _onCatapultError(string eventName, CError error)
	{
		if (ClientLogger != null)
		{
			ClientLogger.Send("[Main] Error with event '" + eventName + "': " + error, LogLevel.ERROR);
		}
	}

	/// <summary>
	/// Raises the catapult socket exception event.
	/// </summary>
	/// <param name="message">Message from the exception</param>
	private void _onCatapultSocketException(string message)
	{
		if (ClientLogger != null)
		{
			ClientLogger.Send("[Main] Exception with socket: " + message, LogLevel.ERROR);
		}
	}

	/// <summary>
	/// Raises the rating dialog close event.
	/// </summary>
	/// <param name="e">CEvent data</param>
	private void _onRatingDialogClose(CEvent e)
	{
		// The listener is removed first so one dialog can report only once.
		e.dispatcher.removeEventListener("complete", _onRatingDialogClose);


		bool isAccepted = false;
		bool isRemind = false;
		bool isAndroid = e.dispatcher is AndroidRateUsPopUp;

		// Android and iOS use different result enums, so the dispatcher type picks which one to
		// compare against. Any value that is neither rated nor remind counts as declined.
		if (isAndroid)
		{
			isAccepted = (int) e.data == (int) AndroidDialogResult.RATED;
			isRemind = (int) e.data == (int) AndroidDialogResult.REMIND;
		}
		else
		{
			isAccepted = (int) e.data == (int) IOSDialogResult.RATED;
			isRemind = (int) e.data == (int) IOSDialogResult.REMIND;
		}


		string result = isAccepted ? TrackReviewAppConstants.ACCEPTED : isRemind ? TrackReviewAppConstants.REMIND : TrackReviewAppConstants.DECLINED;

		Tracking.TrackReviewApp(result);

		// The result is tracked and saved before the store page opens, so the answer is recorded
		// even if opening the page fails.
		PlayerSave.Get().SetHasAskedForRating(result);

		if (result == TrackReviewAppConstants.ACCEPTED)
		{
			// Only the Android popup has a store URL; iOS passes null and goes to the store rating
			// page instead.
			string url = isAndroid ? ((AndroidRateUsPopUp)e.dispatcher).url : null;

			StartCoroutine(_openRatingPage(isAndroid, url));
		}
	}

	/// <summary>
	/// Sometimes the popup doesn't close properly even when you do open the rating page
	/// after pressing the "Yes" button on the popup, so this is a hack to close it
	///  a few seconds after.
	/// </summary>
	private IEnumerator _openRatingPage(bool isAndroid, string url)
	{
		// This short delay comes before the store rating page opens, so the popup has time to
		// close first.
		yield return new WaitForSeconds(.35f);

		if (isAndroid)
		{
			AN_PoupsProxy.OpenAppRatePage(url);
		}
		else
		{
			IOSNativeUtility.RedirectToAppStoreRatingPage();
		}
	}
}
