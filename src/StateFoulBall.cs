/*
 * Returns balls that committed a foul during a shot to their places, then moves the machine to
 * "EndShot" once no tween is left running. Begin gathers every player's ball and takes the
 * FoulBall list passed as its arg. A water foul fades back in, tweens to its ReturnPos and is
 * revived; any other foul has its graphics reset and its ball deactivated. Pending tweens share
 * the m_tweens list, which Update advances and prunes, and each completion callback finds its
 * FoulBall from the tween's gameObject through _getFoulBall. A water ball whose spot is taken is
 * turned into a lava foul and sent through the sequence again.
 */
using System.Collections.Generic;
using UnityEngine;
using ObvoVan;


public class StateFoulBall : State
{
	/// <summary>
	/// Sets every duration here: 0.2 and 0.4 go to the fade-in, 0.6 to the move back and 0.2 to the
	/// death anim.
	/// </summary>
	private static float M_TWEEN_SPEED = 0.4f;
	
	private Game m_game = null;
	/// <summary>
	/// Created once in the constructor and only cleared in End, so the state can be entered again;
	/// _endAnimation uses it to test whether a returning ball's spot is occupied.
	/// </summary>
	private List<Ball> m_balls = null;
	private List<FoulBall> m_foulBalls = null;
	/// <summary>
	/// BallGraphics is handed this list and adds its fade tweens to it, and the return tweens are
	/// added here; Update drives them all.
	/// </summary>
	private List<Tween> m_tweens = null;
	private GameUIController m_uiController = null;
		
	public StateFoulBall() : base("FoulBall")
	{
		m_balls = new List<Ball>();
		m_tweens = new List<Tween>();
	}
	
	public override void Destroy()
	{
		base.Destroy();
		
		// End runs first so running tweens and foul balls are destroyed before the references are
		// dropped.
		End();
		
		m_balls = null;
		m_foulBalls = null;
		m_tweens = null;
		m_game = null;
		m_uiController = null;
	}
	
	public override void Begin(object arg)
	{
		m_game = Main.instance.Player.CurrGame;
		if (m_game == null)
		{
			FSM.ChangeState("Error", "[StateFoulBall] The player doesn't have a current game");
			return;
		}
		
		if (m_game.Players != null)
		{
			foreach (GamePlayer gamePlayer in m_game.Players)
			{
				if (gamePlayer != null && gamePlayer.Ball != null)
				{
					m_balls.Add(gamePlayer.Ball);
				}
			}
		}
		
		if (m_balls.Count == 0)
		{
			FSM.ChangeState("Error", "[StateFoulBall] Can't manage foul balls as we don't have any players");
			return;
		}
		
		// Anything that is not a List<FoulBall>, including null, sends the machine to Error.
		m_foulBalls = arg as List<FoulBall>;
		if (m_foulBalls == null)
		{
			FSM.ChangeState("Error", "[StateFoulBall] The arg passed (" + arg + ") isn't a list of FoulBall objects");
			return;
		}
		
		// The UI controller is optional; when it is missing, the position and kill effects are
		// skipped.
		if (Main.instance.CurrUIController is GameUIController)
		{
			m_uiController = (GameUIController) Main.instance.CurrUIController;
		}
		
		// Easier to put in a foreach loop
		foreach (FoulBall foulBall in m_foulBalls)
		{
			_startAnimation(foulBall);
		}
	}
	
	public override void End()
	{		
		if (m_tweens != null)
		{
			foreach (Tween tween in m_tweens)
			{
				tween.Destroy();
			}
			m_tweens.Clear();
		}
		
		if (m_foulBalls != null)
		{
			foreach (FoulBall foulBall in m_foulBalls)
			{
				foulBall.Destroy();
			}
			m_foulBalls.Clear();
		}
		
		if (m_balls != null)
		{
			m_balls.Clear();
		}
		
		m_foulBalls = null;
		m_game = null;
		m_uiController = null;
	}
	
	public override void Update()
	{
		// Walking backwards lets RemoveAt drop finished tweens without shifting the entries still
		// to be visited.
		for (int i = m_tweens.Count - 1; i >= 0; i--)
		{
			m_tweens[i].Update();
			if (m_tweens[i].IsFinished)
			{
				m_tweens[i].Destroy();
				m_tweens.RemoveAt(i);
			}
		}
		
		// With no water fouls nothing is ever added, so this fires on the first Update.
		if (m_tweens.Count == 0)
		{
			FSM.ChangeState("EndShot");
		}
	}
	
	private void _startAnimation(FoulBall foulBall)
	{
		if (foulBall.TileType == TileType.WATER)
		{
			_fadeIn(foulBall);
		}
		else
		{
			// Non-water fouls skip the tweens and go straight to _endAnimation, which hides the
			// ball.
			foulBall.BallGraphics.Reset(true, true);
			_endAnimation(foulBall);
		}
	}
	
	private void _fadeIn(FoulBall foulBall)
	{
		foulBall.BallGraphics.FadeInFromDeathAnim(M_TWEEN_SPEED * 0.5f, M_TWEEN_SPEED, m_tweens, _onFadeInFinished);
	}
	
	private void _onFadeInFinished(Tween tween)
	{
		FoulBall foulBall = (tween != null ? _getFoulBall(tween.gameObject) : null);
		if (foulBall == null)
		{
			FSM.ChangeState("Error", "[StateFoulBall] We're at the end of one of the fade in tweens, but we can't find the FoulBall object");
			return;
		}
		
		// The parameter is reused for a new tween that moves the ball object itself, not its
		// graphics, to ReturnPos over 0.6.
		tween = new Tween(foulBall.Ball.gameObject);
		tween.SignalOnFinished += _onReturnToPosFinished;
		tween.TweenPos(foulBall.ReturnPos, "easeOut", (1.5f * M_TWEEN_SPEED), 0.0f, false);
		m_tweens.Add(tween);
	}
	
	private void _onReturnToPosFinished(Tween tween)
	{
		FoulBall foulBall = _getFoulBall(tween.gameObject);
		if (foulBall == null)
		{
			Debug.LogError("[StateFoulBall] Returned a foul ball to it's original position, but we couldn't find the FoulBall object for it");
			return;
		}
		
		if (m_uiController != null)
		{
			m_uiController.PlayPositionBallFX(foulBall.ReturnPos);
		}
		_endAnimation(foulBall);
	}
	
	private void _endAnimation(FoulBall foulBall)
	{
		if (foulBall.TileType == TileType.WATER)
		{
			float ballRadius = foulBall.Ball.BallCollider.radius;
			// Two balls overlap when their centres are closer than one diameter; the other ball is
			// taken to have this ball's radius, so a radius of 0.5 gives a limit of 0.999.
			float desiredDistanceMin = ballRadius + ballRadius - 0.001f;		// Rounding error for floats, very important!
			foreach (Ball ball in m_balls)
			{
				if (ball == foulBall.Ball || ball.IsDead || ball.gameObject.activeSelf == false)
				{
					continue;
				}
				
				Vector3 localDiff = foulBall.Ball.BallTransform.localPosition - ball.BallTransform.localPosition;
				// Z is dropped because balls sit at different depths (4 for the main player, 3 for
				// others), so only the distance on the board counts.
				localDiff.z = 0.0f;
				
				float distance = localDiff.magnitude;
				if (distance < desiredDistanceMin)
				{
					Debug.LogWarning("[StateFoulBall] " + foulBall.Ball.Owner + " is coming back from water, but their position is taken by " + ball.Owner + " - setting as if they were in lava");
					// Once the tile is LAVA, the death anim's callback sends the ball back through
					// _startAnimation, which now takes the non-water branch.
					foulBall.TileType = TileType.LAVA;
					foulBall.ReturnPos = foulBall.Ball.StartPosition;
					foulBall.BallGraphics.StartDeathAnim(M_TWEEN_SPEED * 0.5f, m_tweens, _onFadeOutWaterBall);
					
					Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_BLACK_HOLE, 0.5f);

					if (m_uiController != null)
					{
						m_uiController.PlayKillBallFX(foulBall.Ball.BallTransform.localPosition);
					}
					return;
				}
			}
			
			// No overlapping ball was found, so the water ball is back in play.
			foulBall.Ball.IsDead = false;
		}
		else
		{
			foulBall.Ball.gameObject.SetActive(false);
		}
	}
	
	private void _onFadeOutWaterBall(Tween tween)
	{
		FoulBall foulBall = (tween != null ? _getFoulBall(tween.gameObject) : null);
		if (foulBall != null)
		{
			_startAnimation(foulBall);
		}
		else
		{
			Debug.LogError("[StateFoulBall] Got a fade out for a water ball, but we can't find the FoulBall object for it");
		}
	}
	
	private FoulBall _getFoulBall(GameObject gObj)
	{
		foreach (FoulBall fB in m_foulBalls)
		{
			// Both objects are checked because fade callbacks and the return tween can report
			// either the graphics object or the ball object.
			if (fB.BallGraphics.gameObject == gObj || fB.Ball.gameObject == gObj)
			{
				return fB;
			}
		}
		return null;
	}
}
