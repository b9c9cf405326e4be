/*
 * Reference screen sizes for landscape and portrait, a portrait angle and a menu fraction;
 * REFERENCE_SCREEN_W and REFERENCE_SCREEN_H are static and start at 0 until assigned.
 */
using UnityEngine;

public class UIConstants {
	public const int REFERENCE_SCREEN_LANDSCAPE_W = 2048;
	public const int REFERENCE_SCREEN_LANDSCAPE_H = 1538;
	public const int REFERENCE_SCREEN_PORTRAIT_W  = 1080;
	public const int REFERENCE_SCREEN_PORTRAIT_H  = 1920;

	public const float PORTRAIT_ANGLE = 90f;

	public const float GAME_MENU_SIZE_PC = 0.15f;

	/**
	 * Use for references
	 */
	public static int REFERENCE_SCREEN_W = 0;
	public static int REFERENCE_SCREEN_H = 0;

}
