/// <summary>
/// Scene names kept as string constants, so code that loads or compares scenes, such as the
/// login-scene check in StateConnectCatapult, uses one spelling per scene.
/// </summary>
public class SceneNames 
{
     public const string SCENE_LOGIN = "Login";
     public const string SCENE_HOME = "Home";
     public const string SCENE_COURSE_CHOOSE = "CoursesChoose";
     public const string SCENE_GAME = "Game";
     public const string SCENE_SHOP = "Shop";
     public const string SCENE_SETTINGS = "Settings";
     public const string SCENE_PROFILE = "Profile";
     public const string SCENE_PLAYERS_ROOM = "PlayersRoom";
     public const string SCENE_RANKING = "Ranking";
     public const string SCENE_FRIENDS = "Friends";
     public const string SCENE_BALLS = "Balls";
	 public const string SCENE_ACHIEVEMENTS = "Achievements";
}
