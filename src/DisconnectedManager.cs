/*
 * Holds static scene and state names for a later transition; Clear resets both.
 */
using UnityEngine;


public class DisconnectedManager
{
	public static string NEXT_SCENE_NAME = null;
	public static string NEXT_STATE_NAME;


	public DisconnectedManager()
	{

	}
	
	
	public static void Clear()
	{
		NEXT_SCENE_NAME = null;
		NEXT_STATE_NAME = null;
	}
}
