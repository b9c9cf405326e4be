using System.Xml.Serialization;
using UnityEngine;

public enum AchievementType
{
	/// <summary>
	/// NONE is -1, outside the range 0 to TOTAL, so a zeroed value reads as VICTORIES_MIAMI rather
	/// than NONE.
	/// </summary>
	NONE = -1, 
	// Numbers of victories
	VICTORIES_MIAMI = 0, 
	VICTORIES_PARIS = 1, 
	VICTORIES_LONDON = 2, 
	VICTORIES_RIO = 3, 
	VICTORIES_NEW_YORK = 4, 
	// Numbers statistics
	NUM_GAMES = 5, 
	NUM_HOLES_IN_ONE = 6, 
	NUM_FLAWLESS = 7, 
	// Money
	WON_GOLD = 8, 
	// Player stats
	BALLS_OWNED = 9, 
	BALL_FORCE = 10, 
	BALL_PRECISION = 11, 
	// misc
	GET_LEVEL = 12, 
	UNLOCK_COURSE = 13, 
	// <------------- LEAVE THIS ONE LAST!
	TOTAL = 14, 
	/// <summary>
	/// Ratio achievements, shown as a percentage (GameAchievement); outside 0 to 13, so no current
	/// server type is one and IsValid() rejects them.
	/// </summary>
	REDEEM_RATIO_IN_LEAGUES = 15, 
	REDEEM_RATIO_AS_LEADER = 16
}
