using System.Collections.Generic;
using static ObvoVan.Gem;
using UnityEngine;

/// <summary>
/// The local player's turn: lets the ball be dragged to a new start tile before the first shot,
/// sends aim and shot to the server, and handles timeouts and players leaving.
/// </summary>
public class StateTakeShot : ObvoVan.State {
	//================================================================================
	// INSTANCE VARIABLES
	//================================================================================
	private Game m_game;
	private GameUIController m_uiController;
	private Ball m_ball;
	private List<Ball> m_otherBalls = new List<Ball>();

	/// <summary>
	/// Minimum seconds between aim updates sent to the server, unless the force drops to zero.
	/// </summary>
	public float AimUpdateEPS = 0.25f;
    private Vector3 m_right = Vector3.right;
	private float m_lastAimUpdateTS = 0;		// The time (in seconds) at which we last sent an aim; don't send more than once every AimUpdateEPS 
	/// <summary>
	/// -1 means nothing has been sent yet this turn, so the first aim is always sent.
	/// </summary>
	private int m_lastAngle = -1;
	private int m_lastForce = -1;

	// Replacing the ball
	private bool m_isMovingBall = false;
	private bool m_shouldCheckForMovingBall = false;
	private float m_minMovingDistSq;
	private Vector3 m_initialLocalPos = Vector3.zero;
	
	//================================================================================
	// CONSTRUCTOR
	//================================================================================
    public StateTakeShot() : base("TakeShot") {
	}
	
	//================================================================================
	// STATE FUNCTIONS
	//================================================================================
	public override void Destroy() {
		base.Destroy();
		// Begin subscribes to several signals; End is run here so none of them outlive the state.
		End();
		m_otherBalls = null;
	}
    public override void Begin(object arg) {
		m_game = Main.instance.Player.CurrGame;
		if (m_game == null) {
			FSM.ChangeState("Error", "[StateWaitForAction] Can't wait for an action, as we can't find the current game");
			return;
		}
		m_game.SignalOnPlayerLeft += _onPlayerLeft;
		// With one active player or fewer left in a multiplayer game there is nothing to shoot
		// against, so the state hands over at once.
		if (_checkActivePlayers()) { return; }

		// Add all other balls so when we try to place the ball it doesn't overlap them
		foreach (GamePlayer player in m_game.Players) {
			if (player != null && player.Ball != null && !player.IsMainPlayer) {
				m_otherBalls.Add(player.Ball);
			}
		}

		// Find the current player's ball to shoot
		m_ball = Main.instance.Player.Ball;
		if (m_ball == null) {
			FSM.ChangeState("Error", "[StateTakeShot] Can't find the main player's Ball");
			return;
		}
		// Position the ball snaps back to if a drag ends on an invalid spot or times out.
		m_initialLocalPos = m_ball.BallTransform.localPosition;

		// Set stuff on main
		Main.instance.ManageRaycasts(true);

		// Show shoot indicators for the player
		if (m_ball.ShootController == null) {
			FSM.ChangeState("Error", "[StateTakeShot] Can't get the PlayerShootController on the player");
			return;
		}

		m_uiController = Main.instance.CurrUIController as GameUIController;
		if (m_uiController != null) {
			if (m_uiController.ShootFromCenterDisplayer != null) { m_uiController.ShootFromCenterDisplayer.SignalOnHidden += _onShootFromCenterHidden; }
		} else { 
			Debug.LogWarning("[StateTakeShot] Can't get the GameUIController");
		}

		// Let the player shoot
		m_lastAngle = -1;
		m_lastForce = -1;
		m_ball.CanShoot = true;
		m_ball.SignalOnAim += _onPlayerAim;
		m_ball.SignalOnShoot += _onPlayerShoot;
		m_ball.SignalOnWrongStartPos += _onPlayerWrongStartPos;

		// Count down until the player times out
		if (m_game.TypeAsGameType.ShouldUseTimeout()) {
			Main.instance.Player.StartTimeoutCountdown(_onTimeout, _onTimeoutGracePeriod);
		}

		// Check whether we can replace the ball
		m_minMovingDistSq = m_game.CurrLevel != null ? m_game.CurrLevel.TileSizeUnity * 1.5f : 1f;
		m_minMovingDistSq *= m_minMovingDistSq;
		_checkCanReplaceBall();
    }
	public override void End() {
		// Main may already be gone when this runs from Destroy.
		if (Main.HasInstance && Main.instance.Player != null) {
			Main.instance.Player.SignalOnTimeout -= _onTimeout;
			Main.instance.Player.SignalOnTimeoutGracePeriod -= _onTimeoutGracePeriod;
		}

		if (m_ball != null) {
			m_ball.CanShoot = false;
			m_ball.SignalOnAim -= _onPlayerAim;			// Don't notify of shoots anymore
			m_ball.SignalOnShoot -= _onPlayerShoot;		// Don't notify of shoots anymore
			m_ball.SignalOnWrongStartPos -= _onPlayerWrongStartPos;
		}
		if (m_uiController != null) {
			m_uiController.HideFeedbackText();
			if (m_uiController.ShootFromCenterDisplayer != null) {
				m_uiController.ShootFromCenterDisplayer.SignalOnHidden -= _onShootFromCenterHidden;
				m_uiController.ShootFromCenterDisplayer.Hide();
			}
		}
		if (m_game != null) {
			m_game.SignalOnPlayerLeft -= _onPlayerLeft;
		}

		if (m_otherBalls != null) {
			m_otherBalls.Clear();
		}

		m_lastAimUpdateTS = 0;
		m_lastAngle = -1;
		m_lastForce = -1;

		m_game = null;
		m_uiController = null;
		m_ball = null;
	}
	public override void Update() {
		if (m_ball == null) { return; }

		// Releasing the button ends any drag; this is checked before anything else so a
		// press-and-release in the same frame still finishes it.
		if (Input.GetMouseButtonUp(0)) {
			// Might have tapped on the ball to replace it
			bool hasFailedToReplaceBall = false;
			if (m_isMovingBall) {
				Vector2 mousePos = _getMouseWorldPos();

				// Query for start area
				Tile tile = m_game.CurrLevel != null ? m_game.CurrLevel.GetTile(mousePos.x, mousePos.y) : null;
				if (tile != null) {
					// If the tile isn't a start area tile, find the closest one
					if (tile.Type != TileType.START_AREA) {
						Vector2 mousePosCloseTile = mousePos;
						// Snaps a drop outside the start area to the closest start area tile, also
						// moving the drop position onto it.
						Tile closestStartTile = m_game.CurrLevel.GetClosestStartAreaTile(tile, ref mousePosCloseTile);
						if (closestStartTile != null) {
							mousePos = mousePosCloseTile;
							tile = closestStartTile;
						}
					}

					// Try to place the ball
					if (tile.Type == TileType.START_AREA) {
						Vec3Int newIntPos = m_ball.TryPlaceBall(mousePos, m_otherBalls);
						// The new position becomes the snap-back point, and networked games relay
						// it so other clients move the ball too.
						if (newIntPos != null) {
							m_initialLocalPos = m_ball.BallTransform.localPosition;
							if (m_game.TypeAsGameType.ShouldUseNetwork()) {
								Main.instance.CatapultGame.PlayerPlaceBall(m_game.Key, newIntPos);
							}
						} else if (newIntPos == null) {
							hasFailedToReplaceBall = true;
						}
					} else {
						hasFailedToReplaceBall = true;
					}
				} else {
					hasFailedToReplaceBall = true;
				}
			}
			if (hasFailedToReplaceBall) {
				// Failed drops restore the start position and keep the collidable flag as it was,
				// so the ball is never left non-collidable.
				m_ball.PlaceBall((Vec3Int)m_initialLocalPos);
			}
			_setIsMoving(false, !hasFailedToReplaceBall);	// Set the couter space after the ball has finished traveling

			_checkCanReplaceBall();	// Check whether the player can replace the ball at the next shot
			return;
		}
		if (!m_shouldCheckForMovingBall) { return; }

		// Check whether the player wants to move the ball
		if (!m_isMovingBall && Input.GetMouseButtonDown(0)) {
			Vector2 mousePos = _getMouseWorldPos();

			// Check whether the player is currently at the "shoot" position
			float distToBallSq = (m_ball.BallRigidbody2D.position - mousePos).sqrMagnitude;
			// Only a press close to the ball starts a drag; a press elsewhere stops drag checks
			// for the rest of this turn.
			if (distToBallSq <= m_minMovingDistSq) {
				_setIsMoving(true, true);					// Set the ball to be replaceable, as well as the colliding space so that other balls can't hit the ball being replaced
			} else {	// If the player isn't touching the "shoot" position, don't check anymore; it was with that intention that he started touching in this state
				m_shouldCheckForMovingBall = false;
			}
		}
		if (!m_isMovingBall) { return; }

		// Mouse down; move the ball
		Vector2 newMousePos = _getMouseWorldPos();
		// z is fixed at 4 while dragging; overlaps are only checked on release in TryPlaceBall.
		m_ball.BallTransform.localPosition = new Vector3(newMousePos.x, newMousePos.y, 4f);		// Don't check for collisions, as we'll check when the player lets go of the button
	}
	
	//================================================================================
	// LISTENERS
	//================================================================================
	private void _onPlayerAim(Vec3Int dir, int forcePCI) {		// On Local Player Aim
		if (m_uiController != null && m_uiController.ShootFromCenterDisplayer != null && m_uiController.ShootFromCenterDisplayer.IsShowing) { m_uiController.ShootFromCenterDisplayer.Hide(); }

		if (!m_game.TypeAsGameType.ShouldUseNetwork()) { return; }

		float currTime = Time.timeSinceLevelLoad;

		// Check whether we should send the update to the server (once every AimUpdateEPS)
		if (m_lastAimUpdateTS > 0) {
			// Inside the throttle window updates are skipped, except a zero force, which always
			// goes through so a cancelled aim reaches the server.
			if (currTime - m_lastAimUpdateTS < AimUpdateEPS && forcePCI != 0) { return; }
		}

		// Update angle/force
		int angle = (int)Vector3.Angle(dir, m_right);
		// Distance between the last sent force and the new one; e.g. last 300 and now 320 gives
		// 20.
		int diffForce = m_lastForce - forcePCI;
        diffForce = diffForce < 0 ? -diffForce : diffForce;

		// If it's the same as last sent values, don't bother sending it
		if (m_lastAngle != -1 && angle == m_lastAngle && diffForce < 50) { return; }

		// Send it to the server
		m_lastAngle = angle;
		m_lastForce = forcePCI;
		m_lastAimUpdateTS = currTime;

		Main.instance.CatapultGame.PlayerAimBall(Main.instance.Player.CurrGame.Key, dir, forcePCI);
	}
	private void _onPlayerShoot(Vec3Int dir, int force, int numShots) {	// On Local Player Shot
		// A zero direction or a force of zero or less is not a shot; the turn stays open.
		if (dir.IsZero || force <= 0) { return; }

		// Send ball states to the server
		if (m_game != null && m_game.TypeAsGameType.ShouldUseNetwork()) {
			// Ball states are fixed and sent with the shot so other clients start from the same
			// positions.
			List<BallState> ballStates = m_game.FixBallStates();
			Main.instance.CatapultGame.PlayerShootBall(m_game.Key, dir, force, ballStates);
		}

		FSM.ChangeState("BallMoving");
	}
	private void _onPlayerWrongStartPos(Vector3 pos, float radius)
	{
		if (m_uiController != null) {
			bool canShowFeedback = !m_game.TypeAsGameType.IsTuto() || (Main.instance.Tuto != null && Main.instance.Tuto.CanShowShootFromCenterMsg);
			if (canShowFeedback) {
				m_uiController.ShowFeedbackText(Localise.Get(LocaliseConstants.GAME_MSG_START_FROM_CENTER), 0.5f);
			}
			if (m_uiController.ShootFromCenterDisplayer != null) {
				m_uiController.ShootFromCenterDisplayer.Show(pos, radius);
			}
		}
	}
	private void _onTimeout(GamePlayer gamePlayer) {
		_isTimeout(gamePlayer, wasAiming: false);
	}
	private void _onTimeoutGracePeriod(GamePlayer gamePlayer) {
		_isTimeout(gamePlayer, wasAiming: true);
	}
	/// <summary>
	/// Called for both the timeout and the grace-period signal; wasAiming tells the server which of
	/// the two fired.
	/// </summary>
	private void _isTimeout(GamePlayer gamePlayer, bool wasAiming) {
		// If the player is moving the ball, put it back in it's starting position
		if (m_isMovingBall && m_ball != null) {
			m_ball.PlaceBall((Vec3Int)m_initialLocalPos);
			_setIsMoving(false, false);
		}

		// Players can only timeout in multiplayer
		if (m_game == null || !m_game.TypeAsGameType.ShouldUseTimeout()) { return; }

		if (Main.instance.Player.CurrGame != null) {
			if (m_game.TypeAsGameType.ShouldUseNetwork()) {
				Main.instance.CatapultGame.PlayerTimeout(Main.instance.Player.CurrGame.Key, wasAiming);
			}
			Main.instance.Player.CurrGame.UpdateCurrPlayerIndex();
		}
		
		FSM.ChangeState("DetermineNextState");
	}
	private void _onPlayerLeft(GamePlayer gamePlayer, int oldIndex) {
		_checkActivePlayers();
	}
	private bool _checkActivePlayers() {
		Game game = Main.instance.Player != null ? Main.instance.Player.CurrGame : null;
		if (game != null && game.TypeAsGameType.NumPlayers() > 1 && game.NumActivePlayers <= 1) {
			FSM.ChangeState("DetermineNextState");
			return true;
		}
		return false;
	}
	private void _onShootFromCenterHidden() {
		if (m_uiController != null) {
			m_uiController.HideFeedbackText();
		}
	}

	//================================================================================
	// HELPERS
	//================================================================================
	/// <summary>Gets the mouse world pos, accounting for the zoom of the camera</summary>
	private Vector2 _getMouseWorldPos() {
        return Main.instance.PlayGameObjs.MainCamera.camera.ScreenToWorldPoint(Input.mousePosition);
    }
    private void _setIsMoving(bool isMoving, bool shouldSetCollidableStatus) {
		m_isMovingBall = isMoving;
		m_ball.CanShoot = !m_isMovingBall;		// Don't shoot while moving the ball
		if (shouldSetCollidableStatus) { m_ball.IsCollidable = !m_isMovingBall; }	// Don't let others collide with the ball while it's being moved
	}
	private void _checkCanReplaceBall() {
		// Only the first shot after ChooseStartingPoint may move the ball; later turns cannot.
		m_shouldCheckForMovingBall = FSM.PrevState != null && FSM.PrevState.Name == "ChooseStartingPoint";   // Updated mechanic: only allow replacing the ball before the first shot
		if (m_shouldCheckForMovingBall && m_game.TypeAsGameType.IsTuto()) {	// Don't allow for tuto games
			m_shouldCheckForMovingBall = false;
		}
	}
}
