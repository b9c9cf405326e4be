using System;
using System.Collections.Generic;
using UnityEngine;

using ObvoVan;
using static ObvoVan.Gem;

/// <summary>
/// Sort order from CompareTo: fewer shots first, and on equal shots the owner-presence rule
/// decides; a null or non-Ball argument sorts after this one.
/// </summary>
public class Ball : MonoBehaviour, IComparable
{
	public delegate void SignalOnAimHandler(Vec3Int dir, int forcePCI);
	public delegate void SignalOnPlaceHandler();
	public delegate void SignalOnShootHandler(Vec3Int dir, int force, int numShots);
	public delegate void SignalOnWrongStartPosHandler(Vector3 pos, float radius);

	public event SignalOnWrongStartPosHandler SignalOnWrongStartPos;
	public event SignalOnPlaceHandler SignalOnPlace;
	public event SignalOnAimHandler SignalOnAim;
	public event SignalOnShootHandler SignalOnShoot;

	public BallFeedbackController FeedbackController;

	public PlayerTileController TileController;
	public PlayerShootController ShootController;
	public PlayerBallGraphics GraphicsController;
	public PlayerFadeController FadeController;

	// The collider our main ball uses to bounce and collide with the walls
	public Collider2D BaseCollider;


	[HideInInspector]
	public bool IsPutted;
	[HideInInspector]
	public bool IsFullyPutted;   // a "public" version of IsPutted, which doesn't get overridden during a hole shooting process

	[HideInInspector]
	public HoleController IsPuttedHole;                      // the hole we are currently shooting in

	public float MinVel = 0.224f;

	// Used to show that we are the ball involved in a tie-break.
	// Feels a bit hacky to store it here but, since we are 2D, we can't use a world marker, and we can't set its parent as the HOLE_CONTAINER (which it should be, logically!) as it'll be scaled wrongly
	// By storing it in the ball when putted, it scales OK for some reason
	private TieBreakMarker m_tieBreakMarker = null;


	private GamePlayer m_owner = null;

	private Transform m_transform;	// quick access so we don't call transform.* every frame (gc)
	public Transform BallTransform
	{
		get
		{
			return m_transform;
		}
	}

	private Rigidbody2D m_rigidbody;	// quick access so we don't call rigidbody.* every frame (gc)
	public Rigidbody2D BallRigidbody2D
	{
		get
		{
			return m_rigidbody;
		}
	}

	private CircleCollider2D m_collider;	// quick access so we don't call collider.* every frame (gc)
	public CircleCollider2D BallCollider
	{
		get
		{
			return m_collider;
		}
	}

	private Tween m_tween;


	[HideInInspector]
	public GamePlayer Owner
	{
		get
		{
			return m_owner;
		}
		set
		{
			m_owner = value;

			if (m_owner != null)
			{
				// Ball style is pushed into the shoot and feedback controllers here, so assigning
				// Owner is what configures them.
				PlayerBall pb = Owner.PlayerBall;
				
				if (pb == null)
				{
					Debug.LogError("[Ball] The owner " + Owner + " doesn't have a PlayerBall set - using the default");
					pb = PlayerBall.DEFAULT;
				}

				if (ShootController != null)
				{
					ShootController.PlayerBall = pb;
				}

				if (FeedbackController != null)
				{
					FeedbackController.PlayerBall = pb;
				}



				PlayerContinuousCollisionDetection cc = GetComponent<PlayerContinuousCollisionDetection>();

				if (cc != null)
				{
					cc.IsForMainPlayer = m_owner.IsMainPlayer;
				}



				// HACK: Re-set the start and last positions, just to set their z-depth correctly
				Vector3 startPos = StartPosition;
				Vector3 lastPos = LastPosition;
				StartPosition = startPos;
				LastPosition = lastPos;
			}
		}
	}

	[HideInInspector]
	public Vector3 StartPosition
	{
		get
		{
			return m_startPosition;
		}
		set
		{
			// Force it to use the correct z-depth
			value.z = Owner != null && Owner.IsMainPlayer ? 4.0f : 3.0f;

			m_startPosition = value;

			// Lazy sync the two
			LastPosition = m_startPosition; 
		}
	}

	private Vector3 m_startPosition;	// cache

	[HideInInspector]
	public Vector3 LastPosition
	{
		get
		{
			return m_lastPosition;
		}
		set
		{
			// Force it to use the correct z-depth
			value.z = Owner != null && Owner.IsMainPlayer ? 4.0f : 3.0f;

			m_lastPosition = value;
		}
	}

	private Vector3 m_lastPosition;	// cache

	private bool m_isDead = false;

	[HideInInspector]
	public bool IsDead // the ball has sunk into a hole and shouldn't be accessible
	{
		get
		{
			return m_isDead;
		}
		set
		{
			// Reviving must reactivate the GameObject first; marking dead does not deactivate it
			// here.
			if (!value && !gameObject.activeSelf)
			{
				gameObject.SetActive(true);
			}

			// Reset clears putt state and zeroes velocity on every assignment, even when the value
			// does not change.
			Reset();

			m_isDead = value;
			m_collider.enabled = !m_isDead;
			BaseCollider.enabled = !m_isDead;
			// A dead ball is kinematic with both colliders off, so physics no longer moves it.
			m_rigidbody.isKinematic = m_isDead;

			if (TileController != null)
			{
				TileController.enabled = !m_isDead;
			}

			if (GraphicsController != null)
			{
				GraphicsController.IsDead = m_isDead;
			}
		}
	}

	[HideInInspector]
	public bool IsCollidable
	{
		get
		{
			// Throws if read after OnDestroy, since m_collider is nulled there.
			return m_collider.enabled;
		}
		set
		{
			if (m_collider != null)
			{
				m_collider.enabled = value;
			}

			if (BaseCollider != null)
			{
				BaseCollider.enabled = value;
			}

			if (m_rigidbody != null)
			{
				m_rigidbody.isKinematic = !value;
			}

			if (TileController != null)
			{
				TileController.enabled = value;
			}
		}
	}

	[HideInInspector]
	public bool CanShoot
	{
		get
		{
			return (ShootController != null && ShootController.enabled);
		}
		set
		{
			if (ShootController != null)
			{
				ShootController.enabled = value;
			}

			if (!value && FeedbackController != null)
			{
				FeedbackController.IsVisible = false;
			}
		}
	}

	private int m_currNumShots;

	[HideInInspector]
	public int CurrNumShots
	{
		get
		{
			return m_currNumShots;
		}
		set
		{
			// Clamped to 0..10; e.g. setting 12 stores 10. A positive value also fires
			// SignalOnShoot with a zero direction and force, so listeners see a count-only update.
			m_currNumShots = (value < 0 ? 0 : (value > 10 ? 10 : value));

			if (m_currNumShots > 0 && SignalOnShoot != null)
			{
				SignalOnShoot(Vec3Int.zero, 0, m_currNumShots);
			}
		}
	}

	
	private bool m_hasPlayedPuttingSound;	// ensure we don't play the sound spam if the ball enters a three ways, say


	public void Awake()
	{
		m_transform = transform;
		m_rigidbody = GetComponent<Rigidbody2D>();
		m_collider = GetComponent<Collider2D>() as CircleCollider2D;

		if (ShootController != null)
		{
			ShootController.SignalOnStartShoot += _onStartShoot;
			ShootController.SignalOnAim += _onAim;
			ShootController.SignalOnShoot += _onShoot;
			ShootController.SignalOnWrongStartPos += _onWrongStartPos;
			ShootController.SignalOnStopTouching += _onStopTouching;
		}

		if (TileController != null)
		{
			TileController.SignalOnCurrFloorTilePropsChange += _onCurrFloorTilePropsChange;
		}
	}

	public void OnDestroy()
	{
		if (ShootController != null)
		{
			ShootController.SignalOnStartShoot -= _onStartShoot;
			ShootController.SignalOnAim -= _onAim;
			ShootController.SignalOnShoot -= _onShoot;
			ShootController.SignalOnWrongStartPos -= _onWrongStartPos;
			ShootController.SignalOnStopTouching -= _onStopTouching;
		}

		if (TileController != null)
		{
			TileController.SignalOnCurrFloorTilePropsChange -= _onCurrFloorTilePropsChange;
		}

		if (m_tween != null)
		{
			m_tween.Destroy();
		}

		if (m_tieBreakMarker != null)
		{
			Destroy(m_tieBreakMarker);
		}


		SignalOnWrongStartPos = null;
		SignalOnPlace = null;
		SignalOnAim = null;
		SignalOnShoot = null;

		Owner = null;
		FeedbackController = null;
		FadeController = null;
		GraphicsController = null;
		ShootController = null;
		TileController = null;
		IsPuttedHole = null;

		m_transform = null;
		m_rigidbody = null;
		m_collider = null;
		m_tween = null;
		m_tieBreakMarker = null;
	}

	public void Reset(bool shouldResetVel = true)
	{
		IsPutted = false;
		IsFullyPutted = false;
		IsPuttedHole = null;
		m_hasPlayedPuttingSound = false;

		if (shouldResetVel)
		{
			m_rigidbody.velocity = Vector2.zero;
			m_rigidbody.angularVelocity = 0.0f;
		}

		if (TileController != null)
		{
			TileController.Reset();
		}

		if (GraphicsController != null)
		{
			GraphicsController.Reset(true, true);
		}

		if (FadeController != null)
		{
			FadeController.enabled = false;
		}

		if (FeedbackController != null)
		{
			FeedbackController.IsVisible = false;
		}
	}

	public void Update()
	{
		if (m_tween != null)
		{
			m_tween.Update();
		}
	}


	public void StartTurn()
	{
		if (FeedbackController != null)
		{
			FeedbackController.StartTurn();
		}
	}

	public bool CanPlaceBall(Vector3 worldPos, List<Ball> otherBalls)
	{
		// Ensure this new starting position is at an acceptable distance from the other player's starting positions
		// Doesn't really matter we're not checking m_transform.localPosition, as we're about to change it anyway

		Vec3Int localPos = (Vec3Int)worldPos;
		worldPos = (Vector3)localPos;

		float zDepth = Owner != null && Owner.IsMainPlayer ? 4.0f : 3.0f;
		// This moves the ball as a side effect, even when the placement is then rejected.
		m_transform.position = new Vector3(worldPos.x, worldPos.y, zDepth);

		float myRadius = m_collider.radius;
		// Two equal radii: balls whose centres are within one diameter would overlap. A distance
		// of exactly one diameter is also rejected.
		float minDist = myRadius + myRadius;

		foreach (Ball otherBall in otherBalls)
		{
			// Inactive or sunk balls don't block placement.
			if (!otherBall.gameObject.activeSelf || otherBall.IsDead)
			{
				continue;
			}

			Vector3 diff = m_transform.localPosition - otherBall.BallTransform.localPosition;
			diff.z = 0.0f;	// not needed, but for safety
			float dist = diff.magnitude;

			if (dist <= minDist)
			{
				// Too close!
				return false;
			}
		}

		// All okay :D
		return true;
	}

	public Vec3Int TryPlaceBall(Vector3 worldPos, List<Ball> otherBalls)
	{
		// Ensure this new starting position is at an acceptable distance from the other player's starting positions
		// Doesn't really matter we're not checking m_transform.localPosition, as we're about to change it anyway
		if (!CanPlaceBall(worldPos, otherBalls))
		{
			Debug.LogWarning("The player " + Owner + " is trying to place their ball in the same place as another ball; ignoring it");
			// Null signals a rejected placement to the caller.
			return null;
		}

		// All okay :D
		Vec3Int localPos = (Vec3Int)m_transform.localPosition;

		// No tween: CanPlaceBall already moved the ball to the spot.
		PlaceBall(localPos, false);
		return localPos;
	}

	public void PlaceBall(Vec3Int localPosition, bool shouldTweenToPlace = true)
	{
		if (Owner == null)
		{
			Debug.LogError("[Ball] Can't PlaceBall as we don't have an owner GamePlayer");
			return;
		}


		GameUIController uiGame = Main.instance.CurrUIController as GameUIController;

		if (uiGame != null)
		{
			uiGame.PlayPositionBallFX((Vector3)localPosition);
		}

		Gem.SoundManager.PlaySound(Main.instance.MainSounds.PLACE_BALL_STARTING_ZONE, 1.0f);

		// Also set the starting position of this ball - we might potentially want to play/verify putting in a hole a few turns later
		StartPosition = (Vector3)localPosition;

		// A dead ball is snapped rather than tweened, and IsDead = false reactivates it and
		// re-enables its physics.
		if (IsDead || !shouldTweenToPlace)
		{
			m_transform.localPosition = StartPosition;

			IsDead = false;
		}
		else
		{
			if (m_tween != null)
			{
				m_tween.Destroy();
			}

			// Any running tween is destroyed first so only one completion callback can fire.
			m_tween = new Tween(this);
			m_tween.SignalOnFinished += _onTweenToPos;
			m_tween.TweenPos(StartPosition, "easeOut", 0.1f, 0.0f, false);

			// Collisions stay off while the ball slides in; _onTweenToPos turns them back on.
			IsCollidable = false;
		}

		// Throws if GraphicsController is unassigned, unlike the null-checked uses elsewhere.
		GraphicsController.ResetRotation();

		if (SignalOnPlace != null)
		{
			SignalOnPlace();
		}
	}

	public void SetParent(Transform parent, Vector3 pos)
	{
		BallTransform.SetParent(parent);
		BallTransform.localPosition = pos;
	}

	public void ClearParent(bool shouldDeactivate)
	{
		BallTransform.SetParent(null);

		if (shouldDeactivate)
		{
			// The ball is unparented before deactivating, so it lands at the scene root inactive.
			gameObject.SetActive(false);	// we don't want to move the ball to the topmost parent (which can be a bit intensive - e.g. for holes), so instead, deactivate it (for example, after it puts)
		}

		_hideTieBreakMarker();
	}

	public void ShowAim(Vec3Int dir, int forcePCI)
	{
		_onAim(dir, forcePCI);
	}

	public void Shoot(Vec3Int dir, int force)
	{
		_onShoot(dir, force);
	}

	public void SetIsFullyPutted(bool isPutted, TieBreakController tieBreak = null)
	{
		// The ball is fully putted when it enters a hole for the first time, and thus processes the downhill scaling routine
		// The Game also handles a few things for the first puttee too, e.g. setting the ball as a trigger from now on (so it can go around three ways)

		if (isPutted)
		{
			IsPutted = true;			// NOTE: IsPutted is also set false/true elsewhere
			IsFullyPutted = true;

			// Only play the putting sound once, even if the ball enters a three ways
			if (!m_hasPlayedPuttingSound)
			{
				// In a tie-break the putt sound is skipped but applause still plays for the main
				// player.
				if (tieBreak == null)
				{
					Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_IS_PUTTED, 1.0f);
				}

				// The main player gets a bit of applause for putting
				if (Owner != null && Owner.IsMainPlayer)
				{
					Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_APPLAUSE, 1.0f);

					GameUIController uiGame = Main.instance.CurrUIController as GameUIController;
					// Assumes the current UI is a GameUIController; any other UI makes uiGame null
					// here.
					uiGame.ShowFeedbackText(Localise.Get(LocaliseConstants.CHAT_NICE_GAME), 0.5f, 1.0f, false, 0.0f);
				}

				m_hasPlayedPuttingSound = true;
			}


			// Mark the ball!

			if (tieBreak != null)
			{
				if (m_tieBreakMarker == null)
				{
					_createTieBreakMarker();
				}

				// The marker is parented to the ball's current parent, so call this after the ball
				// has been placed in the hole.
				_showTieBreakMarkerFlag(BallTransform.parent);
			}
		}
		else
		{
			Reset();
		}

		// Don't show the putted balls, to reduce graphic load
		if (gameObject.activeSelf == isPutted)
		{
			// Putted balls are hidden and un-putted ones shown; the check avoids redundant
			// SetActive calls.
			gameObject.SetActive(!isPutted);	// NOTE: Needs to happen after IsPutted, else the Hole isn't set correctly
		}
	}

	public void ShowTieBreakLine(TieBreakController tieBreak)
	{
		if (m_tieBreakMarker != null)
		{
			_showTieBreakLine(tieBreak.Pos);
		}
		else
		{
			Debug.LogWarning("[Ball] Can't show the tie-break line, as our marker is null");
		}
	}

	public BallResync ToBallResync()
	{
		BallResync ballResync = new BallResync();

		ballResync.IsDead = IsDead;
		// IsFullyPutted is sent, not IsPutted, because IsPutted is toggled during a hole's
		// shooting process.
		ballResync.IsPutted = IsFullyPutted;

		ballResync.CurrNumShots = CurrNumShots;
		ballResync.StartPosition = (Vec3Int)StartPosition;
		ballResync.LastPosition = (Vec3Int)LastPosition;

		if (m_transform != null)
		{
			ballResync.CurrRotation = (Vec3Int)(GraphicsController != null ? GraphicsController.Rotation : Vector3.zero);
			ballResync.CurrPosition = (Vec3Int)(m_transform.localPosition);
		}

		return ballResync;
	}

	public bool FromBallResync(BallResync resync, Game game)
	{
		if (resync == null)
		{
			Debug.LogError("[Ball] We couldn't resync Ball for " + Owner + ", as null was passed");
			return false;
		}

		// Any missing vector aborts the whole resync before any state is changed.
		if (resync.LastPosition == null || resync.StartPosition == null || resync.CurrPosition == null || resync.CurrRotation == null)
		{
			Debug.LogError("[Ball] Can't resync the ball for " + Owner +", as one of the LastPosition (" + (resync.LastPosition == null) + "), StartPosition (" + (resync.StartPosition == null) + "), CurrPosition (" + (resync.CurrPosition == null) + "), or CurrRotation (" + (resync.CurrRotation == null) + ") is null");
			return false;
		}

		if (BallTransform == null)
		{
			Debug.LogError("[Ball] Can't resync the ball for " + Owner + " as we don't have a Transform");
			return false;
		}


		// Convert to client floats once, so we don't need to do so any more within this function (for speed)

		Vector3 currPos = (Vector3)resync.CurrPosition;

		// Force it to use the correct z-depth
		currPos.z = Owner != null && Owner.IsMainPlayer ? 4.0f : 3.0f;


		// StartPosition first, because its setter overwrites LastPosition.
		StartPosition = (Vector3)resync.StartPosition;
		LastPosition = (Vector3)resync.LastPosition;

		BallTransform.localPosition = currPos;

		if (GraphicsController != null)
		{
			GraphicsController.Rotation = (Vector3)resync.CurrRotation;
		}

		// Goes through the property, so the value is clamped and SignalOnShoot may fire.
		CurrNumShots = resync.CurrNumShots;


		// Interprate IsPutted - slightly differently if we're in a tie break

		if (resync.IsPutted)
		{
			// In a tie-break, a putted ball is assigned to its nearest target via the owner
			// instead of being marked fully putted here.
			if (game.CurrLevel.IsTieBreaker)
			{
				float closestDistUsed = 0.0f;
				TieBreakController tieBreak = game.CurrLevel.GetClosestTieBreakTarget(this, false, out closestDistUsed);

				if (Owner != null)
				{
					Owner.SetInTieBreakTarget(tieBreak, closestDistUsed);
				}
			}
			else
			{
				SetIsFullyPutted(true);
			}
		}
		else
		{
			SetIsFullyPutted(false);
		}

		// Has to happen *after* IsPutted to ensure the tie break works (for players who _are_ in the middle of the tie break hole)
		// Setting IsDead resets the ball, so a ball putted outside the tie-break is marked putted again
		bool wasFullyPutted = IsFullyPutted && !game.CurrLevel.IsTieBreaker;
		IsDead = resync.IsDead;
		IsPutted = wasFullyPutted;
		IsFullyPutted = wasFullyPutted;

		if (IsDead || IsFullyPutted)
		{
			// Ensure we don't bounce around for too long if we've been destroyed, and keep putted balls hidden as SetIsFullyPutted does
			gameObject.SetActive(false);
		}


		return true;
	}

	// IComparable
	public int CompareTo(object obj)
	{
		Ball b = obj as Ball;

		if (b == null)
		{
			return -1;
		}

		// Same number of shots - sort by whether the owners are present
		if (CurrNumShots == b.CurrNumShots)
		{
			// These flags are true when the owner is NOT present, despite their names; with equal
			// shots, a ball whose owner is absent sorts after one whose owner is present.
			bool isMePresent = (Owner != null && !Owner.IsPresent);
			bool isBPresent = (b.Owner != null && !b.Owner.IsPresent);

			// Simplified
			// if ((isBPresent && !isMePresent)) -> B is merged, we're present
			// else if (!isBPresent && isMePresent) -> B is here, we're merged
			// 
			// else if (isBPresent && isMePresent) -> No change in sort order
			// else if (!isBPresent && !isMePresent) -> No change in sort order
			return (isBPresent && !isMePresent ? -1 : (!isBPresent && isMePresent ? 1 : 0));
		}

		// Unequal shot counts never return 0, so only ties compare on presence.
		return (CurrNumShots < b.CurrNumShots ? -1 : 1);
	}

	#region Signals & Private


	private void _onStartShoot(Vector3 startPos)
	{
		if (FeedbackController != null)
		{
			FeedbackController.ShowStartShootPos(startPos);
		}
	}

	private void _onStopTouching(bool didShoot)
	{
		if (FeedbackController != null)
		{
			FeedbackController.HideStartShootPos();
		}
	}

	// Vec* are local directions/etc.s. generated from PlayerShootController
	private void _onAim(Vec3Int dir, int forcePCI)
	{
		if (FeedbackController != null)
		{
			FeedbackController.ShowAim(dir, forcePCI);
		}

		if (SignalOnAim != null)
		{
			SignalOnAim(dir, forcePCI);
		}
	}

	private void _onShoot(Vec3Int dir, int force)
	{
		// The field is incremented directly, skipping the 0..10 clamp and the property's own
		// signal.
		m_currNumShots++;


		if (Owner != null)
		{
			Owner.StopTimeoutCountdown();	// if this ball was the one holding up the game during shoot, we don't want to timeout
			Owner.HasPlayedLastShot = true;
		}

		if (SignalOnShoot != null)
		{
			SignalOnShoot(dir, force, m_currNumShots);
		}

		if (FeedbackController != null)
		{
			FeedbackController.Shoot(dir, force);
		}
	}

	private void _onWrongStartPos(Vector3 pos, float radius)
	{
		if (SignalOnWrongStartPos != null)
		{
			SignalOnWrongStartPos(pos, radius);
		}
	}

	private void _onTweenToPos(Tween tween)
	{
		if (m_tween != null)
		{
			m_tween.Destroy();
		}

		m_tween = null;

		GraphicsController.ResetRotation();
		// Restores what PlaceBall disabled when it started the tween.
		IsCollidable = true;	// NOTE: Props override this temporarily to false
	}

	private void _onCurrFloorTilePropsChange(TileFloorProps props)
	{
		if (GraphicsController != null)
		{
			GraphicsController.CurrTileFloorProps = props;
		}
	}

	private void _createTieBreakMarker()
	{
		Vector3 pos = BallTransform.localPosition;
		// Portrait rotates the marker 90 degrees on z, combined with the camera's fixed rotation.
		Vector3 markerRotationEuler = (Main.instance.IsPortrait ? new Vector3(0, 0, 90) : Vector3.zero);	// on top of the Ball
		Quaternion markerRotation = Quaternion.Euler(markerRotationEuler) * Quaternion.Euler(Constants.CAMERA_ROTATION);
		
		GameObject prefab = Resources.Load("Prefabs/Game/TieBreakMarker") as GameObject;
		GameObject prefabGameObj = Instantiate(prefab, pos, markerRotation) as GameObject;

		m_tieBreakMarker = prefabGameObj.GetComponent<TieBreakMarker>();

		if (m_tieBreakMarker == null)
		{
			Debug.LogError("[Ball] Couldn't create the tie break marker, as the component doesn't exist in the prefab Prefabs/Game/TieBreakMarker");
		}
	}

	private void _showTieBreakMarkerFlag(Transform parent)
	{
		// A null marker is okay here - it just means the connection didn't add it (for example, if it's not a tie-break)
		if (m_tieBreakMarker == null)
		{
			return;
		}

		m_tieBreakMarker.Show(parent);

		Vector3 localPos = BallTransform.localPosition;
		// Fixed z of 1.5 puts the marker at its own depth, separate from the balls' z of 3 or 4.
		localPos.z = 1.5f;
		m_tieBreakMarker.MarkerTransform.localPosition = localPos;

		m_tieBreakMarker.ShowFlag(Owner);
	}

	private void _showTieBreakLine(Vector2 tieBreakTargetPos)
	{
		if (m_tieBreakMarker != null)
		{
			m_tieBreakMarker.ShowLine(Owner, tieBreakTargetPos);
		}
	}

	private void _hideTieBreakMarker()
	{
		if (m_tieBreakMarker != null)
		{
			m_tieBreakMarker.Hide();
		}
	}


	#endregion
}
