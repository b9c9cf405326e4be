using UnityEngine;

/**
 * State to check if we're on the tie break level and give the right players an extra shot to sink in the server-selected hole.
 */
using ObvoVan;
using System;
using System.Collections.Generic;

/// <summary>
/// Gives each player whose ball is within range of a tie-break target that target and its squared
/// distance, then passes any fouls on.
/// </summary>
public class StateCheckTieBreak : State {
	#region Private Variables
	// Our foul balls we'll check against later
	private List<FoulBall> m_foulBalls;
	#endregion

	#region Constructor
	public StateCheckTieBreak() : base(StateNames.STATE_CHECK_TIE_BREAK) { }
	#endregion

	#region State Methods
	public override void Begin(System.Object arg) {
		// Make sure we have a game
		Game currGame = Main.instance.Player.CurrGame;
		if(currGame == null) {
			FSM.ChangeState(StateNames.STATE_ERROR, "[StateCheckTieBreak] Can't check our tie-break, as we don't have a current game");
			return;
		}
		Level currLevel = currGame.CurrLevel;
		if(currLevel == null) {
			FSM.ChangeState(StateNames.STATE_ERROR, "[StateCheckTieBreak] Can't check our tie-break, as our current level is null");
			return;
		}

		// Store our foul balls
		m_foulBalls = arg as List<FoulBall>;

		// Don't check if this isn't the tie-break level
		if(!currLevel.IsTieBreaker || currLevel.TieBreakControllers == null || currLevel.TieBreakControllers.Count == 0) {
			Debug.LogWarning("[StateCheckTieBreak] We're in the tie-break state, but this isn't the tie-break level (" + !currLevel.IsTieBreaker + "), or we don't have any TieBreakControllers");
			_moveOn();
			return;
		}

		// Determine who out of our active players is closest to the hole
		foreach(GamePlayer gamePlayer in currGame.Players) {
			// Skip any null players
			if(gamePlayer == null || gamePlayer.Ball == null) { continue; }

			// Figure out which is the closest
			Single distSQ = 0f;
			// The final true argument and out distance come from GetClosestTieBreakTarget; a null
			// result means no target for that ball.
			TieBreakController tieBreakController = currLevel.GetClosestTieBreakTarget(gamePlayer.Ball, true, out distSQ);

			// Set our in-range one
			if(tieBreakController != null) {
				gamePlayer.SetInTieBreakTarget(tieBreakController, distSQ);
			}
		}

		// Finally, move on
		_moveOn();
	}

	public override void End() {
		m_foulBalls = null;
	}
	#endregion

	#region Private Methods
	/** Moves us on to the next state. */
	private void _moveOn() {
		// Check for fouled shots
		if(m_foulBalls != null && m_foulBalls.Count > 0) {
			FSM.ChangeState(StateNames.STATE_FOUL_BALL, m_foulBalls);
		}
		// Otherwise go on
		else {
			FSM.ChangeState(StateNames.STATE_END_SHOT);
		}
	}
	#endregion
}
