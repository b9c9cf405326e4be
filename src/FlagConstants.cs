/*
 * Holds the flag spritesheet path in a static field that any code can reassign.
 */
using UnityEngine;

public class FlagConstants
{
	public static string FLAG_SPRITESHEET_PATH = "Spritesheets/assets_flags";
}
