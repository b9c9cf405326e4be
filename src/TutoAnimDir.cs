/*
 * Tutorial animation directions; NONE is 0, then UP, DOWN, LEFT and RIGHT as 1 to 4.
 */
using UnityEngine;

public enum TutoAnimDir
{
	NONE = 0,
	UP, 
	DOWN, 
	LEFT, 
	RIGHT
}
