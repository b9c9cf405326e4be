/** 
 * Defines the string names of all our states.
 */
using ObvoVan;
using System;

/// <summary>
/// These strings are the keys the FSM uses to find states; changing one breaks every ChangeState
/// call that passes it.
/// </summary>
public class StateNames {
	#region Default States
	// The starting state, which does initialization
	public const String STATE_INIT = "Init";

	// Error state
	public const String STATE_ERROR = "Error";
	#endregion

	#region Connection States
	// State for connecting to facebook
	public const String STATE_CONNECT_FACEBOOK = "ConnectFacebook";

	// State for connecting to catapult (based on Facebook ID)
	public const String STATE_CONNECT_CATAPULT = "ConnectCatapult";

	// State for disconnecting
	public const String STATE_DISCONNECT = "Disconnect";
	#endregion

	#region Dynamic Data States
	// State for calling the server to get our dynamic data (items, etc.)
	public const String STATE_GET_GAME_DATA = "GetGameData";
	#endregion

	#region Home States
	// State that makes sure we are playing at the Home scene
	public const String STATE_HOME = "Home";

	// State for when we choose the tutorial level
	public const String STATE_CHOOSE_TUTORIAL = "ChooseTutorial";

	// State for our practice
	public const String STATE_CHOOSE_TRAINING = "ChooseTraining";

	// State for choosing our course
	public const String STATE_COURSES_CHOOSE = "CoursesChoose";

	// State for the shop
	public const String STATE_SHOP = "Shop";

	// State for the settings
	public const String STATE_SETTINGS = "Settings";

	// State for the profile
	public const String STATE_PROFILE = "Profile";

	// State for logging out of facebook
	public const String STATE_LOGOUT_FACEBOOK = "LogoutFacebook";

	// State for linking to facebook
	public const String STATE_LINK_TO_FACEBOOK = "LinkToFacebook";

	// State for the rankings
	public const String STATE_RANKING = "Ranking";

	// State for our social stuff
	public const String STATE_FRIENDS = "Friends";

	// State for our ball customization
	public const String STATE_BALLS = "Balls";

	// State for our achievements
	public const String STATE_ACHIEVEMENTS = "Achivements";
	#endregion

	#region Game States
	// State for when we start a game
	public const String STATE_START_PLAY = "StartPlay";

	// State for loading the level
	public const String STATE_LOAD_LEVEL = "LoadLevel";

	// State from which we count to our game
	public const String STATE_PRE_GAME = "PreGame";

	// State we're waiting for our 3-2-1 workflow
	public const String STATE_WAIT_FOR_RESYNC = "WaitForResync";

	// State for the countdown cinimatic
	public const String STATE_COUNTDOWN = "Countdown";

	// State from which we start a game
	public const String STATE_START_LEVEL = "StartLevel";

	// State that we're needing our server to tell us what our next state (for a multiplayer game) is
	public const String STATE_DETERMINE_NEXT_STATE = "DetermineNextState";

	// State for when a player has hit the resync button, so that we all show the same info
	public const String STATE_RESYNC_GAME = "ResyncGame";

	// State from where we take a shot
	public const String STATE_CHOOSE_STARTING_POINT = "ChooseStartingPoint";
	/// <summary>
	/// Shot flow runs TakeShot, then BallMoving, then CheckTieBreak or FoulBall, then EndShot.
	/// </summary>
	public const String STATE_TAKE_SHOT = "TakeShot";
	public const String STATE_BALL_MOVING = "BallMoving";

	// State for our check if we're on the tie break level
	public const String STATE_CHECK_TIE_BREAK = "CheckTieBreak";

	// State for foul ball checking
	public const String STATE_FOUL_BALL = "FoulBall";

	// State for determining wether pars/drives are fulfilled after shooting
	public const String STATE_END_SHOT = "EndShot";

	// State we're waiting for an action
	public const String STATE_WAIT_FOR_ACTION = "WaitForAction";

	// State where we send off our resync
	public const String STATE_SEND_RESYNC = "SendResync";

	// State where we end our level
	public const String STATE_END_LEVEL = "EndLevel";

	// State where we end our game
	public const String STATE_END_GAME = "EndGame";

	// State for cleaning up our game
	public const String STATE_CLEAN_UP_GAME = "CleanUpGame";

	// State for cleanning up our tutorial game
	public const String STATE_END_TUTORIAL = "EndTutorial";
	#endregion

	#region Misc States
	// State for our players room
	public const String STATE_PLAYERS_ROOM = "PlayersRoom";
	#endregion
}
