using System.Xml.Serialization;

using static ObvoVan.Gem;


/// <summary>
/// Keys are plain static strings rather than const, so any code may reassign one at runtime and
/// every later lookup would then use the new key.
/// </summary>
public class LocaliseConstants
{
	// Android
	public static string ANDROID_QUIT_MESSAGE = "Android.QuitMessage"; // "Press again to close the game"

	// AI
	public static string AI_PLAYER_NAME = "AI.PlayerName"; // "Golfy McGolfface"

	// Default
	public static string PLAY = "Default.Play";
	public static string PRIMARY_MONEY = "Default.PrimaryMoney";
	public static string PRIMARY_MONEY_SINGLE = "Default.PrimaryMoneySingle";
	public static string SECONDARY_MONEY = "Default.SecondaryMoney";
	public static string SECONDARY_MONEY_SINGLE = "Default.SecondaryMoneySingle";
    public static string YES = "Default.Yes";
    public static string NO = "Default.No";
    public static string OK = "Default.OK";
    public static string GUEST = "Default.Guest";
    
    // Catapult
    public static string CATAPULT_CONNECTING = "Catapult.Connecting";
    public static string CATAPULT_DATAS_IS_LOADING = "Catapult.DatasIsLoading"; // "Loading data, please wait."
    public static string CATAPULT_REJOINING_DROPPED_GAME = "Catapult.RejoiningDroppedGame"; // "Rejoining dropped game."
	public static string CATAPULT_GENERAL_ERROR = "Catapult.GeneralError"; // "Error, please try again"
	public static string CATAPULT_DISCONNECT = "Catapult.Disconnect"; // "Uh oh! Looks like you may not be connected to the internet right now"
	
	public static string CATAPULT_CLIENT_CONFLICT = "Catapult.ClientConflict"; // "This player has been logged in somewhere else."
    public static string CATAPULT_MAINTENANCE = "Catapult.Maintenance"; // "This service is currently under maintenance, please try again later."
	public static string CATAPULT_USER_LOGIN_ERROR = "Catapult.UserLoginError"; // "There was a problem logging into your account. Please try logging in again. UserLogin failed with the following error: "
	/// <summary>
	/// Fields ending in TAG are not lookup keys; they are placeholders that the caller replaces
	/// inside the translated text, so the exact spelling with both percent signs must match the
	/// translation.
	/// </summary>
	public static string CATAPULT_USER_LOGIN_ERROR_TAG_ID = "%id%"; // "Player ID: "


	// Login Screen
	public static string LOGIN_AS_GUEST = "Login.AsGuest";
	public static string LOGIN_FACEBOOK_CONNECT = "Login.FacebookConnect";
	public static string LOGIN_NEW_VERSION_AVAILABLE = "Login.NewVersionAvailable"; // "New version avaiable!"
	public static string LOGIN_DOWNLOAD = "Login.Download"; // "Download"
	public static string LOGIN_RECONNECT = "Login.Reconnect"; // "Reconnect"
    public static string LOGIN_FACEBOOK_POST_INFO = "Login.FacebookPostInfo";
    public static string LOGIN_FACEBOOK_RECOMMENDED = "Login.FacebookRecommended"; 	// "post to increase performances"
    public static string LOGIN_FOLLOW_STATS = "Login.FollowStats"; // "Follow your stats"
    public static string LOGIN_PLAY_ON_DEVICES = "Login.PlayOnDevices"; // "Play on all your devices"
    public static string LOGIN_PLAY_WITH_FRIENDS = "Login.PlayWithFriends"; // "Play with your friends"

	// Home Scene
	public static string HOME_GAME = "Home.Game";
	public static string HOME_MY_BALL = "Home.MyBall"; // "My ball"
	public static string HOME_SETTINGS = "Home.Settings";
	public static string HOME_TOURNAMENT = "Home.Tournament"; // "Tournament"
	public static string HOME_TRAINING = "Home.Training"; // "Practice"
	public static string HOME_RANKING = "Home.Ranking"; // "Ranking"
	public static string HOME_FRIENDS = "Home.Friends"; // "Friends"
	public static string HOME_TRAINING_TITLE = "Home.TrainingTitle"; // "Welcome to the Putting Yard!"
	public static string HOME_TRAINING_BODY = "Home.TrainingBody"; // "Practice your skills with your original ball.\n\nBy spending some Gold pieces, you can unsock power bonuses when you play 'Practice'. Try and play with your equipment now!" 
	public static string HOME_TRAINING_TITLE_ANDROID = "Home.TrainingTitleAndroid"; // " Play Tournament to get access to the Putting Yard"
    public static string HOME_TRAINING_MSG_ANDROID = "Home.TrainingMsgAndroid"; // "Go to Favorite Course to get access to the Putting Yard"
    
	/// <summary>
	/// This text holds two placeholders, %num% and %moneyType%, and both must be replaced; for
	/// example 50 and Gold give "Here are your 50 free Gold for coming back!".
	/// </summary>
	public static string HOME_DAILY_BONUS_SINGLE = "Home.DailyBonusSingle"; // "Here are your %num% free %moneyType% for coming back! See you tomorrow?"
    public static string HOME_DAILY_BONUS_SINGLE_TAG_NUM = "%num%";
	public static string HOME_DAILY_BONUS_SINGLE_TAG_MONEY_TYPE = "%moneyType%";
	/// <summary>
	/// The four placeholders below belong to this text, and the numbers and money types are filled
	/// in separately for the primary and secondary currencies.
	/// </summary>
	public static string HOME_DAILY_BONUS_BOTH = "Home.DailyBonusBoth"; // "Here are your %primaryNum% free %primaryMoneyType% and %secondaryNum% free %secondaryMoneyType% for coming back! See you tomorrow?"
	public static string HOME_DAILY_BONUS_BOTH_TAG_PRIMARY_NUM = "%primaryNum%";
	public static string HOME_DAILY_BONUS_BOTH_TAG_PRIMARY_MONEY_TYPE = "%primaryMoneyType%";
	public static string HOME_DAILY_BONUS_BOTH_TAG_SECONDARY_NUM = "%secondaryNum%";
	public static string HOME_DAILY_BONUS_BOTH_TAG_SECONDARY_MONEY_TYPE = "%secondaryMoneyType%";
	public static string HOME_DAILY_BONUS_TITLE = "Home.DailyBonusTitle"; // "Daily Bonus"


	// Settings Screen
	public static string SETTINGS_FACEBOOK_DISCONNECT = "Settings.FacebookDisconnect"; // "Disconnect from Facebook";
	public static string SETTINGS_NOTIFICATIONS = "Settings.Notifications";
	public static string SETTINGS_MUSIC = "Settings.Music";
	public static string SETTINGS_SOUNDS = "Settings.Sounds";
	public static string SETTINGS_SUPPORT = "Settings.Support";
	public static string SETTINGS_ACCEPT_CHALLENGE = "Settings.AcceptChallenge"; // "Accept challenges";
	public static string SETTINGS_MERGE_FB_TITLE = "Settings.MergeFBTitle"; // "Facebook Merge"
	public static string SETTINGS_MERGE_FB_BODY = "Settings.MergeFBBody"; // "This option is useful if something went wrong and you can't see your Facebook account connected to your game. Please contact support to be sure you're okay."
	public static string SETTINGS_VERSION = "Settings.Version"; // "Version: %version%"
	public static string SETTINGS_VERSION_TAG = "%version%";

	// Courses
    public static string COURSES_PREFIX = "Course.";

	public static string COURSE_TITLE_IS_LOCKED = "Course.TitleIsLocked";  // "Unlock at level %numLevel%"
	public static string COURSE_TITLE_IS_LOCKED_TAG = "%numLevel%";


	// Game
	public static string GAME_MSG_PLAYER_NAME_TAG = "%PlayerName%";

	public static string GAME_MSG_VERSUS = "GameMsg.Versus"; // "VS"
	public static string GAME_MSG_YOUR_TURN = "GameMsg.YourTurn";
	public static string GAME_MSG_OPPONENT_START = "GameMsg.OpponentStart"; // "%PlayerName% will start."
	public static string GAME_MSG_OPPONENT_START_TAG = "%PlayerName%";
	public static string GAME_MSG_YOU_START = "GameMsg.YouStart";
	public static string GAME_MSG_TIMEOUT = "GameMsg.TimeOut";
	public static string GAME_MSG_OPPONENT_DROPPED_CONNECTION = "GameMsg.OpponentDroppedConnection"; // "%PlayerName% dropped the connection..."
	public static string GAME_MSG_OPPONENT_DROPPED_CONNECTION_TAG_PLAYER_NAME = "%PlayerName%";
	public static string GAME_MSG_OPPONENT_QUIT = "GameMsg.OpponentQuit"; // "%PlayerName% quit the game..."
	public static string GAME_MSG_OPPONENT_QUIT_TAG_PLAYER_NAME = "%PlayerName%";
	public static string GAME_MSG_OPPONENT_RECONNECTING = "GameMsg.OpponentReconnecting"; // "%PlayerName% is reconnecting..."
	public static string GAME_MSG_OPPONENT_RECONNECTING_TAG_PLAYER_NAME = "%PlayerName%";
	public static string GAME_MSG_RECONNECTING = "GameMsg.Reconnecting"; // "You are reconnecting..."
	
	public static string GAME_MSG_ENTER_BLACK_HOLE = "GameMsg.EnterBlackHole"; // "Black hole! Your ball is being placed back."
	public static string GAME_MSG_ENTER_WATER = "GameMsg.EnterWater"; // "Water! Your ball is being placed back."
	public static string GAME_MSG_START_FROM_CENTER = "GameMsg.StartFromCenter";	// "You can shoot from any position on the outer ring now."

	public static string GAME_MSG_TIEBREAK_OPPONENT_WIN = "GameMsg.TiebreakerOpponentWin"; // "Tiebreak: %PlayerName% win!"
	public static string GAME_MSG_TIEBREAK_OPPONENT_WIN_TAG = "%PlayerName%";
	public static string GAME_MSG_TIEBREAK_YOU_WIN = "GameMsg.TiebreakerYouWin"; // "Tiebreak: You win!"
    
    public static string GAME_MSG_SEARCHING_OPPONENT = "GameMsg.SearchingOpponent";
    public static string GAME_MSG_FINAL_SCORE_TITLE = "GameMsg.FinalScoreTitle"; // "Final score"

	public static string GAME_VICTORY = "Game.Victory"; // "Victory";
	public static string GAME_DRAW = "Game.Draw"; // "Game draw";


	// Quick Chat
	public static string CHAT_BYE = "Chat.Bye"; // "Bye!"
	public static string CHAT_COME_BACK = "Chat.ComeBack"; // "Come back!"
	public static string CHAT_GG = "Chat.GG"; // "GG"
	public static string CHAT_HELLO = "Chat.Hello"; // "Hello!"
	public static string CHAT_KILL_YOU = "Chat.KillYou"; // "I kill you!"
	public static string CHAT_AN_OTHER_ONE = "Chat.AnOtherGame"; // "One more game?"
	public static string CHAT_YOUR_TURN = "Chat.YourTurn"; // "Your turn!"
	public static string CHAT_GOOD_LUCK = "Chat.GoodLuck"; // "Good luck!"
	public static string CHAT_NICE_TRIED = "Chat.NiceTried"; // "Nice try!"
	public static string CHAT_LUCKY_SHOT = "Chat.LuckyShot"; // "Lucky shot!"
	public static string CHAT_OH_NO = "Chat.OhNo"; // "Oh no!"
	public static string CHAT_SORRY = "Chat.Sorry"; // "Sorry..."
	public static string CHAT_THANK_YOU = "Chat.ThankYou"; // "Thank you!"
	public static string CHAT_NICE_GAME = "Chat.NiceGame"; // "Nice game!"
	public static string CHAT_LOL = "Chat.Lol"; // "Lol!"

	// Purchase
	public static string PURCHASE_LOADING_PURCHASES = "Purchase.LoadingPurchases"; // "Loading purchases..."
	public static string PURCHASE_NO_PURCHASES = "Purchase.NoPurchases"; // "Sorry, your purchases can't be processed right now"

	// Profile
	public static string PROFILE_RATIO = "Profile.Ratio";
	public static string PROFILE_TOTAL_WINNINGS = "Profile.TotalWinnings"; // "Total Winnings"
	public static string PROFILE_VICTORIES = "Profile.Victories"; // "Victories"

	//Tuto
	public static string TUTO_TITLE_START = "Tuto.TitleStart"; // "Welcome to Putt Party"
	public static string TUTO_TITLE_FINISHED = "Tuto.TitleFinished"; // "Congratulations!"
	public static string TUTO_INSTRUCTIONS_START = "Tuto.InstructionsStart"; // "First you will need to hit the ball and make it reach the circle"
	public static string TUTO_INSTRUCTIONS_START_BTN = "Tuto.InstructionsStartBtn"; // "Ok, let's go!"
	public static string TUTO_INSTRUCTIONS_PLACE_BALL = "Tuto.InstructionsPlaceBall"; // "Place the ball on the circle" 
	public static string TUTO_INSTRUCTIONS_SHOOT_BALL = "Tuto.InstructionsShootBall"; // "Shoot the ball to make it reach the hole"
	public static string TUTO_INSTRUCTIONS_SHOOT_BALL_YOU_TRY = "Tuto.InstructionsShootBallYouTry"; // "Try!"
	public static string TUTO_INSTRUCTIONS_PUTT_BALL = "Tuto.InstructionsPuttBall"; // "Then you have to putt it in it"
	public static string TUTO_TITLE_LEVEL_2 = "Tuto.TitleLevel2"; // "Level 2 : Take One Shot at a Time"
	public static string TUTO_INSTRUCTIONS_PLACE_BALL_LVL2 = "Tuto.InstructionsPlaceBallLvl2"; // "Whenever this icon appears, move the ball to this position"
	public static string TUTO_INSTRUCTIONS_WATCH_FOR_SAND = "Tuto.InstructionsWatchForSand"; // "Avoid sand traps, these are places where the force of the shot is reduced"
	public static string TUTO_INSTRUCTIONS_WATCH_FOR_WATER = "Tuto.InstructionsWatchForWater"; // "Avoid lava, it damages your ball when touching it"
	public static string TUTO_INSTRUCTIONS_FINISHED = "Tuto.InstructionsFinished"; // "You now know enough to enjoy the game, hope you'll be a champion"
	public static string TUTO_INSTRUCTIONS_FINISHED_BTN = "Tuto.InstructionsFinishedBtn"; // "Thanks!" 


	//Product Name
	public static string PRODUCT_NAME_PACK_SMALL_GOLD = "ProductName.packSmallGold"; // "Small Gold Pack"
	public static string PRODUCT_NAME_PACK_MEDIUM_GOLD = "ProductName.packMediumGold"; // "Medium Gold Pack"
	public static string PRODUCT_NAME_PACK_LARGE_GOLD = "ProductName.packLargeGold"; // "Large Gold Pack"
	public static string PRODUCT_NAME_PACK_XLARGE_GOLD = "ProductName.packXLargeGold"; // "X-Large Gold Pack"
	public static string PRODUCT_NAME_PACK_XXLARGE_GOLD = "ProductName.packXXLargeGold"; // "XXL Gold Pack"
	public static string PRODUCT_NAME_PACK_XXXLARGE_GOLD = "ProductName.packXXXLargeGold"; // "XXXL Gold Pack"

	public static string PRODUCT_NAME_PACK_SMALL_DIAMONDS = "ProductName.packSmallDiamonds"; // "Small Diamonds Pack"
	public static string PRODUCT_NAME_PACK_MEDIUM_DIAMONDS = "ProductName.packMediumDiamonds"; // "Medium Diamonds Pack"
	public static string PRODUCT_NAME_PACK_LARGE_DIAMONDS = "ProductName.packLargeDiamonds"; // "Large Diamonds Pack"
	public static string PRODUCT_NAME_PACK_XLARGE_DIAMONDS = "ProductName.packXLargeDiamonds"; // "X-Large Diamonds Pack"
	public static string PRODUCT_NAME_PACK_XXLARGE_DIAMONDS = "ProductName.packXXLargeDiamonds"; // "XXL Diamonds Pack"
	public static string PRODUCT_NAME_PACK_XXXLARGE_DIAMONDS = "ProductName.packXXXLargeDiamonds"; // "XXXL Diamonds Pack"

	// Product
	public static string PRODUCT_BEST_OFFER = "Product.BestOffer"; 
	public static string PRODUCT_TOP = "Product.Top";

	//Ranking
	public static string RANKING_LAST_RANKING = "Ranking.LastRanking"; 
	public static string RANKING_ERROR_GET_RANKING = "Ranking.ErrorGetRanking"; // "Cannot load ranking list"
	public static string RANKING_SEASON_TITLE = "Ranking.SeasonTitle"; // "Season %numSeason%"
	public static string RANKING_SEASON_TITLE_TAG = "%numSeason%";
	public static string RANKING_END_SEASON = "Ranking.EndSeason"; // "End in %days%d %hours%h"
	/// <summary>
	/// The days and hours tags are replaced separately, so "End in %days%d %hours%h" with 3 and 5
	/// becomes "End in 3d 5h".
	/// </summary>
	public static string RANKING_END_SEASONE_DAYS_TAG = "%days%";
	public static string RANKING_END_SEASON_HOURS_TAG = "%hours%";

	// Rating
	public static string RATING_TITLE = "Rating.Title"; // "Rate Arcade Golf!"
	public static string RATING_BODY = "Rating.Body"; // "Did you like it? We would appreciate if you can rate our game!"
	public static string RATING_YES = "Rating.Yes"; // "Rate Now!"
	public static string RATING_NO = "Rating.No"; // "No thanks!"
	public static string RATING_LATER = "Rating.Later"; // "Later.."

	// Notification
	public static string NOTIFICATION_DAILYBONUS_TITLE = "Notification.DailyBonusTitle"; // "Wait 5 minutes more to get your daily bonus"
	public static string NOTIFICATION_DAILYBONUS_BODY = "Notification.DailyBonusBody"; // "Wait 5 minutes more to get your daily bonus"
	public static string NOTIFICATION_POPUP_ASKING_TITLE = "Notification.AskForAllowTitle"; // "Play Chip Connect"
	public static string NOTIFICATION_POPUP_ASKING_BODY = "Notification.AskForAllowBody"; // "Turn on notifications to get bonus"

	// End Level
	public static string END_LEVEL_DRAW = "EndLevel.Draw"; // "Nobody wins!"
	public static string END_LEVEL_MAIN_PLAYER_WIN = "EndLevel.MainPlayerWin"; // "You won!"
	public static string END_LEVEL_OPPONENT_PLAYER_WIN = "EndLevel.OpponentPlayerWin"; // "%PlayerName% won!"
	public static string END_LEVEL_OPPONENT_PLAYER_WIN_TAG = "%PlayerName%";
	public static string END_LEVEL_NEW_GAME = "EndLevel.NewGame"; // "%PlayerName% wants a rematch!"


	// Player Room
	public static string PLAYER_ROOM_FRIEND_IS_ADDED = "PlayerRoom.FriendIsAdded";
	/// <summary>
	/// This tag is lower-case "%playerName%" while the other player name tags are "%PlayerName%";
	/// the translations for this key must use the same case.
	/// </summary>
	public static string PLAYER_ROOM_FRIEND_IS_ADDED_TAG = "%playerName%";


	// Friends
	public static string FRIENDS_DISCONNECTED = "Friends.FriendIsDisconnected"; // "You've been disconnected from Facebook, all your friends will be removed"
	public static string FRIENDS_INVITE = "Friends.Invite"; // "Invite"
	public static string FRIENDS_INVITE_FRIENDS = "Friends.InviteFriends"; // "Invite Friends"
	public static string FRIENDS_TITLE = "Friends.Title"; // "Play with friends"
	public static string FRIENDS_PLAYER_ID = "Friends.PlayerId"; // "Player Id: %PlayerID%"
	public static string FRIENDS_PLAYER_ID_TAG = "%PlayerID%";
	public static string FRIENDS_FIND_PLAYER_ID = "Friends.FindPlayerId"; // "Find Player Id"
	public static string FRIENDS_SEARCH = "Friends.Search"; // "Search"
	public static string FRIENDS_FRIEND_IS_PLAYING = "Friends.FriendIsPlaying";
	public static string FRIENDS_ERROR_SEARCH_FRIEND = "Friends.ErrorSearchFriend"; // "Player with id %GolfUID% not found"
	public static string FRIENDS_ERROR_SEARCH_FRIEND_TAG = "%GolfUID%";
	public static string FRIENDS_HAS_DECLINED_INVITATION = "Friends.FriendsHasDeclinedInvitation";
	public static string FRIENDS_HAS_DECLINED_INVITATION_TAG = "%PlayerName%";
	public static string FRIENDS_HAS_DISCONNECTED_INVITATION = "Friends.FriendsHasDisconnectedBeforeAccept";
	public static string FRIENDS_HAS_DISCONNECTED_INVITATION_TAG = "%PlayerName%";
	public static string FRIENDS_PLAYER_HAS_LEFT_FROM_INVITATION = "Friends.PlayerLeftFrominvitation";
	public static string FRIENDS_PLAYER_HAS_LEFT_FROM_INVITATION_TAG = "%PlayerName%";
	public static string FRIENDS_LOADING_FRIENDS = "Friends.LoadingFriends"; // "Loading friends"
	public static string FRIENDS_DONT_DISTURB = "Friends.DontDisturb";  // "Do not disturb!"
	public static string FRIENDS_PERMISSION_NOT_GRANDED = "Friends.FriendsPermissionNotGranded"; // "You have to grant Facebook permissions: your friends can't be loaded without it"  
	public static string FRIENDS_ACCEPT_PERMISSIONS = "Friends.AcceptPermissions"; // "Accept permissions"  

	// Player Challenge
	public static string PLAYERCHALLENGE_ACCEPT = "PlayerChallenge.Accept";
	public static string PLAYERCHALLENGE_DECLINE = "PlayerChallenge.Decline";
	public static string PLAYERCHALLENGE_TITLE = "PlayerChallenge.Title";
	public static string PLAYERCHALLENGE_TITLE_PLAYERNAME_TAG = "%PlayerName%";

	//Invite Friends
	public static string POPUP_INVITE_FRIENDS_SELECT_ALL = "PopupInviteFriends.SelectAll"; // "Select all"
	public static string POPUP_INVITE_FRIENDS_TITLE_1 = "PopupInviteFriends.Title1"; // "Select your friends who"
	/// <summary>
	/// The %game_name% placeholder has no tag field in this class, so the string must be written
	/// out wherever it is replaced.
	/// </summary>
	public static string POPUP_INVITE_FRIENDS_TITLE_2 = "PopupInviteFriends.Title2"; // "play %game_name% to receive rewards"

	// Course Choose
	public static string COURSECHOOSE_CHALLENGE_FRIEND_TITLE = "CourseChoose.ChallengeFriendTitle";
	public static string COURSECHOOSE_CHALLENGE_FRIEND_TITLE_TAG = "%PlayerName%";
	public static string COURSECHOOSE_ENTRY_FEE = "CourseChoose.EntryFee"; // "Entry Fee";
	public static string COURSECHOOSE_FREE_ENTRY_FEE = "CourseChoose.FreeEntryFee"; // "Free";
	public static string COURSECHOOSE_REWARD = "CourseChoose.Reward"; // "Victory Prize"

	// Facebook
	public static string FACEBOOK_INVITE_MESSAGE = "Facebook.InviteMessage"; // "Come and try %game_name% on your %device_type%! It's free!"
	public static string FACEBOOK_INVITE_TITLE = "Facebook.InviteTitle";
	public static string FACEBOOK_INVITE_MESSAGE_ON_FACEBOOK = "Facebook.InviteMessageOnFacebook"; // "I just invited my friends to play %game_name%"

	// Balls
	public static string BALLS_PERFORMANCE_TITLE = "Balls.BuyPerformenceUpdate";
	public static string BALLS_YOUR_BALLS_TITLE = "Balls.YourBallsTitle"; // "Your balls"
	public static string BALLS_STORE_BALLS_TITLE = "Balls.StoreBallsTitle"; // "Store balls"
	public static string BALLS_MAX_UPDATES = "Balls.MaxUpdates"; // "MAX updates!"
	public static string BALLS_POWER = "Balls.Power"; // "Power"
	public static string BALLS_PRECISION = "Balls.Precision"; // "Precision"
	public static string BALLS_BUY_BALL = "Balls.BuyBall"; // "Unlock this ball"
	/// <summary>
	/// The %diff% placeholder in the two ball upgrade texts has no tag field here either.
	/// </summary>
	public static string BALLS_BUY_PRECISION_UPDATE = "Balls.BuyPrecisionUpdate"; // "Buy +%diff% Precision"
	public static string BALLS_BUY_POWER_UPDATE = "Balls.BuyPowerUpdate"; // "Buy +%diff% Power"
	public static string BALLS_UPGRADE = "Balls.Upgrade"; // "Upgrade"
	
	
	// Balls Promo
	public static string POPUP_PROMO_BALL_DESC = "PopupPromo.BallDesc"; // "Watch out for fantastic ball sales. A ball will be available Each month!"
	public static string POPUP_PROMO_DISCOUNT = "PopupPromo.Discount"; // "OFF: -%numDiscount%"
	public static string POPUP_PROMO_DISCOUNT_TAG = "%numDiscount%";
	/// <summary>
	/// The full and short remaining-time texts each have their own hour, minute and second tags,
	/// even though the values are the same.
	/// </summary>
	public static string POPUP_PROMO_TIME_REMAINING = "PopupPromo.TimeRemaining"; // "Time remaining: %hours%h %min%min %sec%s"
	public static string POPUP_PROMO_TIME_REMAINING_TAG_HOURS = "%hours%";
	public static string POPUP_PROMO_TIME_REMAINING_TAG_MIN = "%min%";
	public static string POPUP_PROMO_TIME_REMAINING_TAG_SEC = "%sec%";
	public static string POPUP_PROMO_TIME_REMAINING_MINI = "PopupPromo.TimeRemainingMini";  // "%hours%h %min%min %sec%s"
	public static string POPUP_PROMO_TIME_REMAINING_MINI_TAG_HOURS = "%hours%";
	public static string POPUP_PROMO_TIME_REMAINING_MINI_TAG_MIN = "%min%";
	public static string POPUP_PROMO_TIME_REMAINING_MINI_TAG_SEC = "%sec%";
	public static string POPUP_PROMO_TITLE = "PopupPromo.Title"; // "Ball of the month"
	public static string POPUP_PROMO_TITLE_PACK_1 = "PopupPromo.TitlePack1";
	

	// Achievement
	public static string ACHIEVEMENT_TITLE = "Achievement.Title";
	/// <summary>
	/// A single value tag is used for the achievement texts.
	/// </summary>
	public static string ACHIEVEMENT_TAG_VALUE = "%value%";
	public static string ACHIEVEMENT_DISPLAYER_BTN_REDEEM = "AchievementDisplayer.BtnRedeem";
	public static string ACHIEVEMENT_DISPLAYER_REWARD = "AchievementDisplayer.Reward";

	// League
	public static string LEAGUE_TITLE_LEAGUE = "League.Title";	// "League"
	public static string LEAGUE_DESC_LEAGUE = "League.Desc";	// "By buying a full set of any ball type of a same league, you unlock a new page of ball types. You will unlock the first tier balls when the other leagues are full."
	/// <summary>
	/// LvlMin, LvlSingle and LvlMinMax share the %min% tag; only LvlMinMax also needs %max%.
	/// </summary>
	public static string LEAGUE_LVL_MIN = "League.LvlMin"; // "Background is purchasable from lvl %min%"
	public static string LEAGUE_LVL_TAG_MIN = "%min%";
	public static string LEAGUE_LVL_SINGLE = "League.LvlSingle"; // "Background is purchasable at lvl %min%"
	public static string LEAGUE_LVL_MIN_MAX = "League.LvlMinMax"; // "Background is purchasable from lvl %min% to %max%"
	public static string LEAGUE_LVL_TAG_MAX = "%max%";
	public static string LEAGUE_TITLE_POPUP = "League.TitlePopup"; // "League reward"
	
	// Tiebreak
	public static string TIEBREAK_ANNOUNCE = "TieBreak.Announce"; // "Tiebreak!"
	public static string TIEBREAK_SCORE_TITLE = "TieBreak.ScoreTitle"; // "Tiebreak!"
}
