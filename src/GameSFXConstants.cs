/*
 * Names of the effects that GameSFXSystem.PlayFX accepts.
 */
using UnityEngine;

public class GameSFXConstants {

    public const string POSITION_START = "positionStart";
    public const string HIT = "hit";
    public const string FALL_IN_WATER = "fallInWater";
    public const string FALL_IN_BLACK_HOLE = "fallInBlackHole";
    public const string WALL_BROKEN = "wallBroken";
}
