public class PlayerConstants
{
    /// <summary>
    /// Cumulative XP totals, so level 3 needs 250 XP in total, not 250 more.
    /// </summary>
    public const long LEVEL_1_TO_2_CUMULATIVE_XP = 50;
	public const long LEVEL_2_TO_3_CUMULATIVE_XP = 250;

    /// <summary>
    /// Points by finishing place, indexed from first place: in four-player games, 1st gets 4 and
    /// 4th gets 0.
    /// </summary>
    public static readonly int[] SCORES_2P = new int[] { 1, 0 };
    public static readonly int[] SCORES_4P = new int[] { 4, 2, 1, 0 };

    #region Turn timer constants

    public const float TIMER_SECONDS_FIRST_SHOT = 20;           // How long the timer should be the first time
    public const float TIMER_SECONDS_DEFAULT = 15;              // How long the timer lasts
    public const float TIMER_SECONDS_QUICK = 5;                 // How long the timer lasts, if you play 3 rounds and score outside of 7 (6 ToPar +)
    public const float TIMER_SECONDS_HURRY_UP = 5;              // How long the timer is when the player is put into "Hurry Mode"
    public const float TIMER_SECONDS_GRACE_PERIOD = 5;          // How long the player is allowed to spend "struggling about" (5s)

    #endregion

    public const string PLAYER_BALL_PREFAB = "Prefabs/Game/PlayerBall";
    public const string OPPONENT_BALL_PREFAB = "Prefabs/Game/OpponentBall";
    public const string TIE_BREAK_FLAG_PREFAB = "Prefabs/Game/TieBreakMarker";
}
