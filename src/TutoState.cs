/// <summary>
/// The tutorial's steps, in the order Tutorial._nextState walks them (m_state + 1); NONE is the
/// state before the first step.
/// </summary>
public enum TutoState
{
	NONE = 0,
	// Level 1
	START_1,
	PLACE_BALL_1,
	SHOOT_BALL_1_DEMO,
	SHOOT_BALL_1,
	PUTT_BALL_1,
	// Level 2
	PLACE_BALL_2,
	WATCH_FOR_SAND_2,
	ON_PASS_CENTER_LINE_2,
	WATCH_FOR_WATER_2,
	PUTT_BALL_2,
	// End
	FINISHED,
	CLEAN_UP
}
