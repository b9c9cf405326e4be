using UnityEngine;

/**
 * State where we animate the ball moving.
 */
using ObvoVan;
using System;
using System.Collections.Generic;

/// <summary>
/// Tracks every player's ball until all have rested briefly and the foul animations have ended,
/// then sends the shot to the tie-break, foul or end-shot state.
/// </summary>
public class StateBallMoving : State {
	#region Private Variables
	// Our current game
	private Game m_game;

	// Our current player's ball
	private Ball m_currPlayersBall;

	// Our list of balls we're checking for
	private List<Ball> m_balls;

	// Our list of fouled balls, that we'll show reset animations for later
	private List<FoulBall> m_foulBalls;

	// How long each ball has been below its minimum velocity
	private Dictionary<Ball, Single> m_currTimes;

	// Private tweens for any balls that need to reset
	private List<Tween> m_tweens;

	// Our scene's ui controller
	private GameUIController m_uiController;

	// Private static vars
	private static Single M_TWEEN_SPEED = 0.2f;				// How long our reset tweens last
	#endregion

	#region Constructor
	public StateBallMoving() : base(StateNames.STATE_BALL_MOVING) {
		m_balls = new List<Ball>();
		m_foulBalls = new List<FoulBall>();
		m_currTimes = new Dictionary<Ball, Single>();
		m_tweens = new List<Tween>();
	}
	#endregion

	#region State Methods
	public override void Destroy() {
		base.Destroy();

		End();

		// Destroy our fouled balls
		foreach(FoulBall foulBall in m_foulBalls) {
			foulBall.Destroy();
		}
		m_foulBalls.Clear();

		// Kill all our data
		m_balls = null;
		m_foulBalls = null;
		m_currTimes = null;
		m_tweens = null;
		m_game = null;
	}

	/**
	 * We need to find all the balls in our current game, and check when they've stopped moving, to tell the fsm to update
	 * @param     arg        Unused
	 */
	public override void Begin(System.Object arg) {
		// Make sure we have a current game
		m_game = Main.instance.Player.CurrGame;
		if(m_game == null) {
			FSM.ChangeState(StateNames.STATE_ERROR, "[StateBallMoving] Can't handle any balls moving as there's no current game");
			return;
		}

		// Listen for changes to our player count
		m_game.SignalOnPlayerLeft += _onPlayerLeft;

		// Make sure we still have enough active players
		if(_checkActivePlayers()) { return; }

		// Listen for all balls that could move
		GamePlayer currPlayer = m_game.CurrPlayer;
		foreach(GamePlayer player in m_game.Players) {
			if(player == null || player.Ball == null) { continue; }

			// Add our collider callbacks
			if(player.Ball.TileController != null) {
				player.Ball.TileController.SignalOnHitWater += _onHitWater;
				player.Ball.TileController.SignalOnHitLava += _onHitLava;
			}
			m_balls.Add(player.Ball);
			// Add throws on a duplicate key, so End must clear this dictionary before the next
			// Begin.
			m_currTimes.Add(player.Ball, 0.0f);

			// Select our main ball
			if(player == currPlayer) {
				m_currPlayersBall = player.Ball;
			}
		}

		// If we didn't find any balls, exit immediately
		if(m_balls.Count == 0) {
			FSM.ChangeState(StateNames.STATE_ERROR, "[StateBallMoving] Can't handle any balls moving, as we didn't find any");
			return;
		}

		// Destroy any old foul balls
		foreach(FoulBall foulBall in m_foulBalls) {
			foulBall.Destroy();
		}
		m_foulBalls.Clear();

		// Store a ref to our uicontroller
		m_uiController = Main.instance.CurrUIController as GameUIController;
		if(m_uiController == null) {
			Debug.LogError("[StateBallMoving] Can't get our GameUIController");
		}
	}

	public override void End() {
		// Clear any listeners
		if(m_game != null) {
			m_game.SignalOnPlayerLeft -= _onPlayerLeft;
		}

		// Remove our balls
		if(m_balls != null) {
			foreach(Ball ball in m_balls) {
				if(ball.TileController != null) {
					ball.TileController.SignalOnHitWater -= _onHitWater;
					ball.TileController.SignalOnHitLava -= _onHitLava;
				}
			}
			m_balls.Clear();
		}

		// Remove our cur times
		if(m_currTimes != null) {
			m_currTimes.Clear();
		}

		// Destroy our tweens
		if(m_tweens != null) {
			foreach(Tween tween in m_tweens) {
				tween.Destroy();
			}
			m_tweens.Clear();
		}

		m_currPlayersBall = null;
		m_game = null;
		m_uiController = null;
	}

	public override void Update() {
		// Loop through our tweens
		for(Int32 i = m_tweens.Count - 1; i >= 0; --i) {
			m_tweens[i].Update();

			// Remove any done tweens
			if(m_tweens[i].IsFinished) {
				m_tweens[i].Destroy();
				m_tweens.RemoveAt(i);
			}
		}

		// Check all our golfballs if they've stopped moving
		Boolean allBallsReady = true;
		foreach(Ball ball in m_balls) {
			// Make sure that our ball isn't dead
			if(ball.IsDead) { continue; }

			// Check the transform for movement
			Transform trans = ball.BallTransform;
			Rigidbody2D body = ball.BallRigidbody2D;
			Single magnitude = body.velocity.magnitude;

			// Checks for our ball to have stopped moving, and for all balls on the map to have finished their movement (including dead tweens)
			if(magnitude < ball.MinVel) {
				// If our updated position isn't on top of an accelerator, update our last known ball position
				if(ball.TileController == null || !ball.TileController.IsOnAccelerator) {
					// Avoid us mistakingly saying the ball has stopped, as it could be jumping between colliding with multiple colliders
					Boolean hasPassedEpsilon = (m_currTimes[ball] > 0.1f);
					if(hasPassedEpsilon) {
						Vec3Int snappedPos = trans.localPosition;
						ball.LastPosition = snappedPos;

						// Wait for any putt to finish
						if(ball.IsPutted && !ball.IsFullyPutted) {
							allBallsReady = false;			// If our ball was putted, we don't want to move on until we've fully ended our putt (which means the ball hitting the hole)
						}

						// Make sure we're not using too many shots
						_checkForMaxShots(ball);
					} else {
						m_currTimes[ball] += Time.deltaTime;
						allBallsReady = false;									// Our ball hasn't passed our epsilon, so don't move on
					}
					// Skips the reset below so the rest timer keeps building.
					continue;			// Continue out, so that we don't reset the curr time
				}
			}
			// If we're still moving, don't move on
			m_currTimes[ball] = 0.0f;			// Reset the time in case our object just stopped
			allBallsReady = false;
		}

		// When all our balls have stopped, we can move on
		if(allBallsReady && m_tweens.Count == 0) {
			// Check our tie-break
			if(m_game.CurrLevel != null && m_game.CurrLevel.IsTieBreaker) {
				// On the tie-break level the foul list is passed along as well, so fouls are still
				// handled after the tie-break check.
				FSM.ChangeState(StateNames.STATE_CHECK_TIE_BREAK, m_foulBalls);
			}
			// If we've fouled the ball, check for that
			else if(m_foulBalls.Count > 0) {
				FSM.ChangeState(StateNames.STATE_FOUL_BALL, m_foulBalls);
			}
			// Otherwise, end our shot
			else {
				FSM.ChangeState(StateNames.STATE_END_SHOT);
			}
		}
	}
	#endregion

	#region Private Methods
	/** Called when our ball hits the water. */
	private void _onHitWater(Ball ball, Vector3 returnPos) {
		// Foul our ball
		_foulBall(ball, returnPos, TileType.WATER);
	}

	/** Called when our ball hits the lava. */
	private void _onHitLava(Ball ball, Vector3 returnPos) {
		// Foul our ball
		_foulBall(ball, returnPos, TileType.LAVA);
	}

	/** Actually foul's our ball. */
	private void _foulBall(Ball ball, Vector3 returnPos, TileType type) {
		// Marked dead first so Update ignores the ball, even if water and lava both fire.
		ball.IsDead = true;

		// Make sure we're not rechecking our ball
		foreach(FoulBall existing in m_foulBalls) {
			if(existing.Ball == ball) {
				return;
			}
		}

		// Show feedback on our collision
		Single feedbackDelay = 0.5f;
		Single feedbackDur = 1.0f;
		if(type == TileType.WATER) {
			Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_FALL_IN_WATER, 1.0f);
			if(m_uiController != null) {
				m_uiController.ShowFeedbackText(Gem.Localise.Get(LocaliseConstants.GAME_MSG_ENTER_WATER), feedbackDelay, feedbackDur);
				m_uiController.PlayFallInWaterFX(ball.BallTransform.position);
			}
		}
		// Play effects for falling into the black hole
		else if(type == TileType.LAVA) {
			Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_BLACK_HOLE, 0.5f);
			if(m_uiController != null) {
				m_uiController.ShowFeedbackText(Gem.Localise.Get(LocaliseConstants.GAME_MSG_ENTER_BLACK_HOLE), feedbackDelay, feedbackDur);
				m_uiController.PlayFallInBlackHoleFX(ball.BallTransform.position);
			}
		}

		// Create a foulball, and animate it
		FoulBall foulBall = new FoulBall(ball, type, returnPos);
		if(foulBall.BallGraphics != null) {
			m_foulBalls.Add(foulBall);
			// The death tween is added to m_tweens, which holds off moving on until it finishes.
			foulBall.BallGraphics.StartDeathAnim(M_TWEEN_SPEED, m_tweens);

			// Make sure we're not using too many shots
			_checkForMaxShots(ball);
		} else {
			Debug.LogWarning("[StateBallMoving] Trying to create a FoulBall for " + ball + ", but we couldn't find the ball graphics");
		}
	}

	/** Makes sure we're not using more than our allotted number of shots. */
	private void _checkForMaxShots(Ball ball) {
		if(ball == m_currPlayersBall) {
			// If we've reached the max shots without sinking the putt, cap our number of shots
			Boolean isMaxed = ball.CurrNumShots >= 9;
			// Reaching 9 shots without sinking sets the count to 10, so 9 and over always becomes
			// 10.
			if(isMaxed && !ball.IsPutted && ball.CurrNumShots != 10) {
				ball.CurrNumShots = 10;
			}
		}
	}

	/** Called when a player is removed from our multiplayer game. */
	private void _onPlayerLeft(GamePlayer gamePlayer, Int32 oldIndex) {
		_checkActivePlayers();
	}

	/** Makes sure we're not down to 1 player left in a multiplayer game, which means we should show our scorecard. */
	private Boolean _checkActivePlayers() {
		Game game = (Main.instance.Player != null) ? Main.instance.Player.CurrGame : null;
		// Applies only to multiplayer types; if one active player or fewer is left, the server
		// decides the next state.
		if(game != null && game.TypeAsGameType.NumPlayers() > 1 && game.NumActivePlayers <= 1) {
			FSM.ChangeState(StateNames.STATE_DETERMINE_NEXT_STATE);
			return true;
		}
		return false;
	}
	#endregion
}
