/// <summary>
/// Groups static settings for ball sprites and for the power and precision ranges. None of them is
/// const or readonly, so any code can reassign them.
/// </summary>
public class BallConstants
{
	//---------------------
	//- Variables
	//---------------------
	public static string BALL_SPRITESHEET_PATH = "Spritesheets/";
	public static string DEFAULT_BALL_SPRITESHEET = "assets_balls";  // default ball spritesheet
	/// <summary>
	/// Both keys start with the same prefix as Constants.IN_GAME_PRODUCT_COLLECTION_NAME.
	/// </summary>
	public static string DEFAULT_BALL_GRAPHICS_KEY = "InGameProduct.DefaultBallGraphics";
	public static string DEFAULT_BALL_GRAPHICS_OPP_KEY = "InGameProduct.DefaultBallGraphicsOpponent";
	
	public static string DEFAULT_PLAYER_BALL = "blue";
	public static string DEFAULT_OPPONENT_BALL = "red_light";

	//---------------------
	//- Ball
	//---------------------
	public static int POWER_INCREASE = 50;
	/// <summary>
	/// 1000 to 1200 spans four POWER_INCREASE steps of 50. Precision below spans 800 to 1000 with
	/// the same step count.
	/// </summary>
	public static int MIN_POWER = 1000;
	public static int MAX_POWER = 1200;
	
	public static int PRECISION_INCREASE = 50;
	public static int MIN_PRECISION = 800;
	public static int MAX_PRECISION = 1000;

}
