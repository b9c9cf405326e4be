using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using static ObvoVan.Gem;


/// <summary>
/// Holds the state for one player's ball while one hole acts on it, including the joint that pulls
/// the ball and what is left of the break-out budget.
/// </summary>
public class HoleBallData
{
	// "Private" stuff
	public Ball Ball;
	public Rigidbody2D BallRigidbody;
	public GameObject BallGameObject;
	public DistanceJoint2D DistJoint;
	public bool HasBallBrokenOut;
	/// <summary>
	/// This starts at the hole's break-out amount and drops by the ball's speed every physics step
	/// while the ball is pulled in.
	/// </summary>
	public float CurrBreakoutVelAmount;	// How much "speed amount" should the ball have to break out of the attraction?
	public float CurrAttractVel;
	public float PrevJointDist;
	private float m_ballBreakoutVelAmount;


	/// <summary>
	/// Subscribes to the ball's shoot, water and lava signals so that any new shot or foul clears
	/// the pull; Destroy must run to unsubscribe again.
	/// </summary>
	public HoleBallData(Ball ball, float ballBreakoutVelAmount)
	{
		Ball = ball;
		BallRigidbody = Ball.BallRigidbody2D;
		BallGameObject = Ball.gameObject;
		m_ballBreakoutVelAmount = ballBreakoutVelAmount;

		// Sub-to ball events
		Ball.SignalOnShoot += _onPlayerShoot;
		if(Ball.TileController != null)
		{
			Ball.TileController.SignalOnHitWater += _onPlayerFoulBall;
			Ball.TileController.SignalOnHitLava += _onPlayerFoulBall;
		}
		else
			Debug.LogError("[HoleBallData] Can't find the TileController on the ball " + Ball + " for " + Ball.Owner);
	}

	public bool IsAttracting
	{
		// The pull only counts as active when the joint exists, is enabled and is connected to a
		// body.
		get { return DistJoint != null && DistJoint.enabled && DistJoint.connectedBody != null; }
	}

	/// <summary>
	/// Unhooks the joint and the event handlers and then drops all references; calling it a second
	/// time does nothing beyond clearing fields that are already null.
	/// </summary>
	public void Destroy()
	{
		if(DistJoint != null)
		{
			DistJoint.connectedBody = null;
			DistJoint.enabled = false;
		}

		if(Ball != null)
		{
			// Unsub from ball events
			Ball.SignalOnShoot -= _onPlayerShoot;

			if(Ball.TileController != null)
			{
				Ball.TileController.SignalOnHitWater -= _onPlayerFoulBall;
				Ball.TileController.SignalOnHitLava -= _onPlayerFoulBall;
			}
		}

		DistJoint = null;
		Ball = null;
		BallRigidbody = null;
		BallGameObject = null;
	}

	/// <summary>
	/// Puts the ball back to normal, frees the joint and refills the break-out budget, so the ball
	/// can be attracted again from the start.
	/// </summary>
	public void Reset()
	{
		if(Ball != null)
		{
			Ball.Reset(false);
		}

		if(DistJoint != null)
		{
			DistJoint.connectedBody = null;
			DistJoint.enabled = false;
		}

		HasBallBrokenOut = false;
		CurrBreakoutVelAmount = m_ballBreakoutVelAmount;
		CurrAttractVel = 0;
	}

	/// <summary>
	/// The joint is added to the hole object and only limits maximum distance, so the ball can move
	/// closer freely but cannot move further out than the current distance.
	/// </summary>
	public void CreateDistJoint(GameObject holeGObj)
	{
		DistJoint = holeGObj.AddComponent<DistanceJoint2D>();
		DistJoint.maxDistanceOnly = true;
		DistJoint.connectedBody = null;
		DistJoint.enabled = false;
	}


	// Events
	private void _onPlayerShoot(Vec3Int dir, int force, int numShots)
	{
		Reset();
	}

	private void _onPlayerFoulBall(Ball ball, Vector3 returnPos)
	{
		Reset();
	}
}

/// <summary>
/// The collider radius is the smallest allowed attract radius.
/// </summary>
[RequireComponent(typeof(CircleCollider2D))]
public class HoleController : MonoBehaviour 
{
	// Serialized stuff
	public float BallAttractRadius = 0.35f;	// The detect field in which the ball is attracted
	public float BallSlowingMult = 0.93f;
	public float BallMaxAttractAccel = 0.03f;
	/// <summary>
	/// Example: with 15, a ball moving at 5 units per step uses up the budget after 3 steps and can
	/// break out if the other conditions hold.
	/// </summary>
	public float BallBreakoutVelAmount = 15f;	// This is multiplied with the velocity of the ball (Should "consume" over time)
	public float BallBreakoutMinVel = 0.5f;
    // If the ball would reach MinVel of pop through more quickly than the breakout threshold, don't pop it through
    public float BallBreakoutMinAttractRadiusPC = 0.5f;

	// "Private" stuff
	private Transform m_transform;
	public Transform HoleTransform
	{
		get { return m_transform; }
	}

	private Rigidbody2D m_rigidbody;
	private List<HoleBallData> m_data; 


	public void Awake()
	{
		m_transform = gameObject.transform;
		m_rigidbody = gameObject.GetComponent<Rigidbody2D>();
	}

	public void OnDestroy()
	{
		if(m_data != null)
		{
			foreach(HoleBallData data in m_data)
			{
				data.Destroy();
			}
			m_data.Clear();
		}

		m_data = null;
        m_transform = null;
        m_rigidbody = null;
    }

	private void Start()
	{
		CircleCollider2D collider = GetComponent<CircleCollider2D>();
		float holeRadius = 1;
		if(collider != null)
		{
			holeRadius = collider.radius;
		}
		else
		{
			Debug.LogError("[HoleController] Can't get the hole radius, as we don't have a CircleCollider2D component");
			holeRadius = 1;
		}

		// The attract radius is raised to at least the hole radius, so a ball touching the hole is
		// always inside the attract area.
		if(BallAttractRadius < holeRadius)
			BallAttractRadius = holeRadius;
	}

	public void InitHole()
	{
		Game curGame = Main.instance.Player.CurrGame;
		if(curGame == null)
		{
			Debug.LogError("[HoleController] There's no current game, so we can't get the player's balls");
			return;
		}

		// There is one entry per player who has a ball, and each entry gets its own joint on this
		// hole.
		m_data = new List<HoleBallData>(curGame.Players.Count);
		foreach(GamePlayer player in curGame.Players)
		{
			if(player == null || player.Ball == null)
				continue;

			HoleBallData data = new HoleBallData(player.Ball, BallBreakoutVelAmount);
			data.CreateDistJoint(this.gameObject);

			m_data.Add(data);
		}
	}
	

	public void FixedUpdate()
	{
		if(m_data == null || m_data.Count == 0 || Main.instance.Player == null || this.gameObject.activeSelf == false)
			return;

		// Balls are only acted on while the game state machine is in "BallMoving".
		if(ObvoVan.Gem.FSM.CurrState == null || ObvoVan.Gem.FSM.CurrState.Name != "BallMoving")
			return;

		foreach(HoleBallData data in m_data)
		{
			if(data == null || data.Ball == null)
			{
				Debug.LogError("[HoleController] Can't treat a ball, as we don't have one set");
				continue;
			}

			if(data.BallGameObject.activeSelf == false || data.Ball.IsDead == true)
				continue;	// No need to worry about an inactive ball

			// A ball that is already held by another hole is released here, so two joints never
			// pull the same ball.
			if(data.Ball.IsPuttedHole != null && data.Ball.IsPuttedHole != this)
			{
				// Another hole is affecting the ball, so get rid of our DistJoints if any
				if(data.IsAttracting == true)
				{
					data.Reset();
				}
				continue;
			}

			// Get the positions
			Vector2 ballPos = data.BallRigidbody.position;
			Vector2 thisHolePos = m_rigidbody.position;

			// Get the distances
			Vector2 ballToThisHolePos = ballPos - thisHolePos;
			float attractRadiusSquared = BallAttractRadius * BallAttractRadius;
			float ballToThisHoleSqrMag = ballToThisHolePos.sqrMagnitude;

			// Get the velocities
			Vector2 ballTravelDir = data.BallRigidbody.velocity.normalized;
			Vector2 ballToThisHoleDir = ballToThisHolePos.normalized;

			// The travel direction counts as inward when the dot product with the direction from
			// the hole to the ball is below zero.
			bool ballMovingToHoleCentre = (data.BallRigidbody.velocity.sqrMagnitude > 0f) && (Vector2.Dot(ballTravelDir,  ballToThisHoleDir) < 0f);

			// Is this ball in our circle?
			if(ballToThisHoleSqrMag <= attractRadiusSquared || data.DistJoint.enabled == true)
			{
				float ballVel = data.BallRigidbody.velocity.magnitude;
				// A ball that has broken out and is moving outward fast enough is left alone until
				// it leaves the radius.
				if(data.HasBallBrokenOut && !ballMovingToHoleCentre && ballVel >= data.Ball.MinVel)
				{
					continue;
				}

				// Is the ball velocity 0?
				if(ballVel == 0)
				{
					// A ball that has stopped is pushed toward the hole at its minimum speed, so
					// it never comes to rest inside the pull.
					data.BallRigidbody.velocity = -ballToThisHoleDir * data.Ball.MinVel;
				}
				// If the ball has a high velocity, slow it down
				else if(ballVel > data.Ball.MinVel)
				{
					// Slow down the ball
					data.BallRigidbody.velocity *= BallSlowingMult;
				}
				else
				{
					// So we have a very low but not 0 velocity - set it to the ball's minimum velocity
					data.BallRigidbody.velocity = data.BallRigidbody.velocity.normalized * data.Ball.MinVel;
				}

				float targetBallScale = 0;
				// The shown ball reaches 75% of its default size at the centre of the hole.
				float minScale = data.Ball.GraphicsController.DefaultScale.x * 0.75f;	// The scale reaches this at the hole's centre

				// Scale the ball down as it gets closer
				if(data.Ball.GraphicsController != null && ballToThisHoleSqrMag <= attractRadiusSquared)
				{
					// sqrMag == attractRadiusSquared When the ball is on the edge of the attract radius
					// sqrMag == 0 when the ball is in the hole's centre
					float dot = Mathf.Sin((ballToThisHoleSqrMag / attractRadiusSquared) * Mathf.PI * 0.5f);
					// dot == 0 when the ball is in the hole's centre
					// dot == 1 when the ball is on the edge of the attract radius
					
					targetBallScale = minScale + (dot * (data.Ball.GraphicsController.DefaultScale.x - minScale));

					data.Ball.GraphicsController.Scale = Mathf.Lerp(data.Ball.GraphicsController.transform.localScale.x, targetBallScale, Time.deltaTime * 10f);

					float destHighest = dot;
					destHighest = Mathf.Lerp(data.Ball.GraphicsController.HighestColourComponent, destHighest, Time.deltaTime * 10f);
					// The brightness falls together with the scale, and its second argument
					// reaches full value once dot is 0.25 or more.
					data.Ball.GraphicsController.FadeToBlack(destHighest, Mathf.Clamp(destHighest * 4f, 0f, 1f));
				}

				if(data.DistJoint.enabled == true)
				{
					float ballVelMag = data.BallRigidbody.velocity.magnitude;
					float ballHoleDist = ballToThisHolePos.magnitude;

					// Has the ball travelled "off" the hole?
					data.CurrBreakoutVelAmount -= ballVelMag;
					bool isBallTravelFastEnough = ballVelMag > BallBreakoutMinVel;
					bool isBallWithinValidBreakdownRegion = data.DistJoint.distance / BallAttractRadius > BallBreakoutMinAttractRadiusPC;
					bool isBallTravelDistanceLessThanDesired = ballHoleDist >= data.DistJoint.distance - 0.01f;
					// Leaving the attract radius always counts as breaking out; otherwise every
					// condition has to hold, including that the ball is not moving inward.
					if(((data.CurrBreakoutVelAmount <= 0) && isBallTravelFastEnough && isBallWithinValidBreakdownRegion && isBallTravelDistanceLessThanDesired && !ballMovingToHoleCentre) || ballToThisHoleSqrMag > attractRadiusSquared)
					{
						data.Reset();
						data.HasBallBrokenOut = true;	// So we don't re-apply the attraction
						SoundManager.PlaySound(Main.instance.MainSounds.SOUND_MISSED_SHOT, 1);
					}
					else
					{
						data.PrevJointDist = data.DistJoint.distance;
						// Shrinking the maximum distance step by step drags the ball toward the
						// centre.
						data.DistJoint.distance -= data.CurrAttractVel;

						// Increase the attraction over time
						float adjustedMaxAttractAccel = 1f - (ballToThisHoleSqrMag / attractRadiusSquared);	// Make it suited to the circle's radius
						// Clamping the pull factor to between 0.1 and 1 keeps the pull from
						// stopping at the edge of the radius; the squared-distance ratio makes the
						// pull grow faster near the centre.
						adjustedMaxAttractAccel = (adjustedMaxAttractAccel < 0.1f) ? 0.1f : (adjustedMaxAttractAccel > 1f) ? 1f : adjustedMaxAttractAccel;
						data.CurrAttractVel += BallMaxAttractAccel * adjustedMaxAttractAccel;

						// If the ball's stuck for a while, give up
						if(data.PrevJointDist - data.DistJoint.distance < 0.01f && data.CurrAttractVel > 0.1f && ballHoleDist <= 0.2f)
						{
							data.Ball.SetIsFullyPutted(true);
						}
					}
				}
				else
				{
					// Reset first, so the joint starts with an empty pull speed and a full
					// break-out budget.
					data.Reset();

					// Create a joint, stick the ball on it and have the joint "pulling" the ball towards it's centre
					data.DistJoint.distance = BallAttractRadius;
					data.PrevJointDist = data.DistJoint.distance;
					data.DistJoint.connectedBody = data.BallRigidbody;
					data.DistJoint.enabled = true;

					data.Ball.IsPutted = true;
					data.Ball.IsPuttedHole = this;
				}
			}
			else if(data.HasBallBrokenOut == true)	// The ball left the attract radius, so set "br" back to false
			{
				data.Reset();
			}
		}
	}
}
