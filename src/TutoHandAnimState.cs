using UnityEngine;

public enum TutoHandAnimState
{
	NONE = 0,
	FADE_IN, 
	WAIT_1, 
	PRESS, 
	WAIT_2, 
	MOVE_POWER, 
	MOVE_AIM_1, 
	MOVE_AIM_2, 
	WAIT_3, 
	RELEASE, 
	WAIT_4, 
	FADE_OUT, 
	/// <summary>
	/// TOTAL is 12 and counts NONE, so the animation steps run from 1 to 11.
	/// </summary>
	TOTAL, 
	/// <summary>
	/// TutoHand.NextAnimState's bounds: LEFT_RIGHT is the last step (past it the hand wraps to the
	/// start) and ANDROID_BACK the first, skipped on a wrap, so a looping demo restarts at FADE_IN.
	/// </summary>
	LEFT_RIGHT = TOTAL, 
	ANDROID_BACK = NONE
}
