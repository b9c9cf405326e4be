/*
 * Collects shared game constants: z depths, child object names, shot limits, store links and
 * collection name prefixes. Most are const, but CAMERA_ROTATION and CAMERA_BOUNDS are mutable
 * statics. CameraController writes them, in Awake and again whenever it frames the map, so other
 * code can read them.
 */
using UnityEngine;

public class Constants
{
	//-------------------------------
	//- String Constants
	//-------------------------------
	
	public const string DEFAULT_LANG = "en";
	public const string DEFAULT_COUNTRY = "US";
	public const int PIXELS_PER_UNIT = 10;

	//---------------------
	//- Depths
	//---------------------
	public const float TIE_BREAK_Z_DEPTH = 0.75f;
	/// <summary>
	/// Depths rise from 0.75 to 4 and give each layer its own z. OBSTACLE and TIE_BREAK_LINE share
	/// the value 1.
	/// </summary>
	public const float OBSTACLE_Z_DEPTH = 1f;
	public const float TIE_BREAK_LINE_Z_DEPTH = 1f;
	public const float TIE_BREAK_FLAG_Z_DEPTH = 1.5f;
	public const float ARROW_Z_DEPTH = 2f;
	public const float DEBUG_Z_DEPTH = 2.9f;
	public const float BALL_Z_DEPTH_OPPONENT = 3f;
	public const float BALL_Z_DEPTH_PLAYER = 4f;
	public const float TIE_BREAK_TILE_SIZE = 7f;
	
	public const string ARROW_GOBJ_NAME = "BallArrow"; 
	public const string ARROW_BORDER_GOBJ_NAME = "BallArrowBorder"; 
	public const string ARROW_TXT_FEEDBACK_GOBJ_NAME = "TxtBallPower"; 
	public const string START_SHOOT_POS_GOBJ_NAME = "StartShootPos"; 
	
	//---------------------
	//- Gameplay
	//---------------------
	public static Vector3 CAMERA_ROTATION = Vector3.zero;

	/// <summary>
	/// Bounds is a struct, so CameraController sets center and size on this field itself. A copy
	/// taken earlier does not see later changes.
	/// </summary>
	public static Bounds CAMERA_BOUNDS = new Bounds();

	public const int MAX_SHOTS = 10;
	public const int MAX_PLAYABLE_SHOTS = 9;
	public const float MAX_DEVIATION_ANGLE = 10f;
	public const float FORCE_AT_100_PC = 18000f;

	public const string URL_MICROGOLF_ITUNES = "https://itunes.apple.com/app/idYOUR_APP_ID";
	public const string URL_MICROGOLF_CHALLENGE_ITUNES = "https://itunes.apple.com/app/idYOUR_CHALLENGE_APP_ID";
	public const string URL_MICROGOLF_CHALLENGE_PLAYSTORE = "https://play.google.com/store/apps/details?id=YOUR_CHALLENGE_PACKAGE_ID";

	//---------------------
	//- Meta
	//---------------------
	public const string COURSE_COLLECTION_NAME = "Course.";
	/// <summary>
	/// Each prefix ends with a dot so an item name can follow, as in BallConstants' graphics keys.
	/// </summary>
	public const string STORE_PRODUCT_COLLECTION_NAME = "StoreProduct.";
	public const string IN_GAME_PRODUCT_COLLECTION_NAME = "InGameProduct.";
	public const string GAME_ACHIEVEMENT_COLLECTION_NAME = "GameAchievement.";
	public const string LEAGUE_COLLECTION_NAME = "League.";
}
