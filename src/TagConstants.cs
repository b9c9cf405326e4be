/*
 * Lists the tag name strings used for ball parts and ground surfaces. Every entry is const except
 * UIController, a static field that code can reassign at run time.
 */
using UnityEngine;

public class TagConstants
{
	
	public static string UIController = "UIController";

	public const string MAIN_CAMERA = "MainCamera";
	public const string BALL = "Ball";
	public const string BALL_GRAPHICS = "BallGraphics";
	public const string BALL_BASE = "BallBase";
	
	public const string WATER = "Water";
	public const string SAND = "Sand";
	public const string LAVA = "Lava";
	public const string ICE = "Ice";
	public const string GLUE = "Glue";
	public const string ACCELERATOR = "Accelerator";
	public const string DIAG_ACCELERATOR = "DiagAccelerator";
	public const string HOLE = "Hole";
	public const string FLOWERS = "Flowers";
}
