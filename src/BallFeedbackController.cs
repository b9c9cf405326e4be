using System;
using UnityEngine;

public class BallFeedbackController : MonoBehaviour
{
	public bool ShouldShowPowerValue;	// show power value above player (boss battles only)


	[HideInInspector]
	public PlayerBall PlayerBall;

	public float ArrowStartOffset = 0.25f;
	public float MaxArrowLength = 6.0f;
	public float ArrowWidth = 0.1f;

	private float m_horLimits = 0.0f, m_vertLimits = 0.0f;

	private Color m_colourStartWhite = Color.white;
	private Color m_colourEndWhite = Color.white;

	private Color m_colourStartBlack = Color.black;
	private Color m_colourEndBlack = Color.black;

	private Transform m_transform;
	private Rigidbody2D m_rigidbody;

	private bool m_arrowIsWhite;


	/// <summary>
	/// Reading reflects the shared arrow in PlayGameObjs, which is not per ball, so any ball's
	/// feedback can change it.
	/// </summary>
	public bool IsVisible
	{
		get
		{
			return Main.instance.PlayGameObjs.IsArrowEnabled;
		}
		set
		{
			// On quit, the game objects might already be gone
			if (!Main.HasInstance || Main.instance.PlayGameObjs == null)
			{
				return;
			}

			Main.instance.PlayGameObjs.IsArrowEnabled = value;

			if (ShouldShowPowerValue)
			{
				Main.instance.PlayGameObjs.IsArrowTxtFeedbackEnabled = value;
			}
			else
			{
				Main.instance.PlayGameObjs.IsArrowTxtFeedbackEnabled = false;
			}
		}
	}

	public void Start()
	{
		m_transform = transform;
		m_rigidbody = GetComponent<Rigidbody2D>();

		IsVisible = false;

		// Used to help calc indicator lengths when preparing a shot for each device's screen size
		if (Main.instance.IsPortrait)
		{
			// Fractions of screen width: portrait keeps feedback 7.5% from the sides and 6.25%
			// vertically, landscape 3% and 2.5%.
			m_horLimits = 3.0f * 0.025f;
			m_vertLimits = 2.5f * 0.025f;
		}
		else
		{
			m_horLimits = 1.2f * 0.025f;
			m_vertLimits = 1.0f * 0.025f;
		}

		// Ensure the background arrow is visible, even if it's really shaded (e.g. in blobby hill)
		float alpha = ShouldShowPowerValue ? 1.0f : 0.65f;
		m_colourStartWhite.a = 1.0f * alpha;
		m_colourEndWhite.a = 0.0f * alpha;

		m_colourStartBlack.a = 0.6f * alpha;
		m_colourEndBlack.a = 0.0f * alpha;


		// Start runs after OnEnable, so the colours just set are pushed again here.
		if (enabled)
		{
			OnEnable();
		}
	}

	public void OnDestroy()
	{
		PlayerBall = null;

		m_transform = null;
		m_rigidbody = null;
	}

	public void OnEnable()
	{
		if (Main.instance.PlayGameObjs != null)
		{
			Main.instance.PlayGameObjs.SetArrowColour(m_colourStartWhite, m_colourEndWhite, m_colourStartBlack, m_colourEndBlack);
		}

		m_arrowIsWhite = true;
	}

	public void OnDisable()
	{
		IsVisible = false;
	}

	public void StartTurn()
	{
		OnEnable();	// Hacky, as sometimes our feedback doesn't appear for our ball in several rounds, as it's permanently disabled. This is an easy "flush" if my assumption is correct.
		HideStartShootPos();
	}

	public void ShowStartShootPos(Vector3 startPos)
	{
		Main.instance.PlayGameObjs.ShowStartShootPos(startPos);
	}

	public void HideStartShootPos()
	{
		Main.instance.PlayGameObjs.HideStartShootPos();
	}

	public void ShowAim(Vec3Int dir, int powerPCI)
	{
		// Zero power or a zero direction hides the arrow instead of drawing it.
		if (powerPCI > 0 && !dir.IsZero)
		{
			Vector3 dirF = (Vector3)dir;
			float powerPC = powerPCI.ToClientFloat();

			IsVisible = true;

			// Power is clamped to 0..MaxPowerPC before the length is derived; e.g. 0.5 power with
			// length 6 gives an arrow 3 units long.
			powerPC = (powerPC < 0.0f ? 0.0f : (powerPC > PlayerBall.MaxPowerPC ? PlayerBall.MaxPowerPC : powerPC));

			// Start the arrow a bit in front of the ball
			Vector3 arrowStart = m_transform.position + (dirF * ArrowStartOffset);

			Vector3 arrowEnd = arrowStart + (dirF * powerPC * MaxArrowLength);

			// Set the z-depth manually - fixes a bug where sometimes we could see the arrow under the maze at a very, very sharp camera angle (e.g. bottom of the maze)
			arrowStart.z = 2.0f;
			arrowEnd.z = 2.0f;

			float arrowWidth = ArrowWidth;

			if (powerPC > PlayerBall.MaxPowerPrecisionPC)
			{
				// 0 at the precision limit and 1 at max power; e.g. precision 0.8, max 1.0, power
				// 0.9 gives 0.5.
				float powerTaperDeviationPC = (powerPC - PlayerBall.MaxPowerPrecisionPC) / (PlayerBall.MaxPowerPC - PlayerBall.MaxPowerPrecisionPC);
				powerTaperDeviationPC = (powerTaperDeviationPC < 0.0f ? 0.0f : (powerTaperDeviationPC > 1.0f ? 1.0f : powerTaperDeviationPC));

				// The taper spreads up to 10 degrees at max power, widening the far end by twice
				// the half-cone offset; e.g. 5 degrees, length 6, power 1: tan(2.5 degrees) * 6 *
				// 2 is about 0.52, plus the base width.
				float maxTaperHalfAngle = 10.0f * powerTaperDeviationPC;

				if (maxTaperHalfAngle > 0.0f)
				{
					float tan = Mathf.Tan(maxTaperHalfAngle * 0.5f * Mathf.Deg2Rad);
					float maxLerp = tan * MaxArrowLength * powerPC;
					arrowWidth = (maxLerp * 2.0f) + ArrowWidth;
				}

				_showPowerDeviationColour(powerTaperDeviationPC);
			}
			else
			{
				_showPowerDeviationColour(0.0f);
			}

			// The start keeps the base width and only the end widens.
			Main.instance.PlayGameObjs.ShowArrow(arrowStart, arrowEnd, ArrowWidth, arrowWidth);

			if (!ShouldShowPowerValue)	// aka if not boss battles, which display a player power meter above the player's head
			{
				return;
			}


			const float offsetDistLen = 6.0f;
			// Extra distance: 0 below 10% power, 2 below full power, 3 at full.
			float offsetAimLen = (powerPC < 0.1f ? 0.0f : powerPC < 1.0f ? 2.0f : 3.0f);


			// 0 when aiming horizontally (e.g. vertical screen, and flicking right/left), 1 as as soon as we flick vertically (e.g. vertical screen and flicking up/down)
			float offsetToFloatInterpolator = Mathf.Abs(Vector3.Dot(dirF, Vector3.right));
			// Increase gradient, so the vertical offset is applied as soon a small direction occurs
			offsetAimLen *= offsetToFloatInterpolator * offsetToFloatInterpolator;
			// NOTE: Not normalized!

			// Once reached, switch to applying a relative vertical offset
			int screenWidth = Screen.width;
			int screenHeight = Screen.height;
			int horLimits = (int)(screenWidth * m_horLimits);
			// Both limits are scaled by screen width, not height.
			int vertLimits = (int)(screenWidth * m_vertLimits);
			int horBottom = (int)(screenHeight * 0.015f);	// the lowest the feedback may go on screen

			// The power readout is placed behind the ball, opposite the aim.
			Vector3 willGoHere = m_transform.position - (dirF * (offsetDistLen + offsetAimLen));
			Vector3 screenPoint = Main.instance.PlayGameObjs.MainCamera.camera.WorldToScreenPoint(willGoHere);

			// Clamp our X coordinate first, so we then can easily clamp our Y to be _offset_ from the player's head
			if (screenPoint.x < horLimits || screenPoint.x > screenWidth - horLimits)
			{
				Vector3 playerScreenPoint = Main.instance.PlayGameObjs.MainCamera.camera.WorldToScreenPoint(m_transform.position);

				screenPoint.x = (screenPoint.x < horLimits ? horLimits : (screenPoint.x > screenWidth - horLimits ? screenWidth - horLimits : screenPoint.x));
				// Important that we only show rel Vert when going towards/away, else we stupidly show when facing towards/away too
				screenPoint.y = (dirF.y > 0.0f && screenPoint.y < playerScreenPoint.y + vertLimits ? playerScreenPoint.y + vertLimits : (dirF.y < 0.0f && screenPoint.y > playerScreenPoint.y - vertLimits ? playerScreenPoint.y - vertLimits : screenPoint.y));
			}

			// Don't damp the vertical off-axis, as we might want to point an arrow upwards

			// Finally, bound the minimum the UI can go, so it doesn't disappear off the bottom of the screen
			if (screenPoint.y < horBottom)
			{
				screenPoint.y = horBottom;
			}

			Main.instance.PlayGameObjs.ShowAimForceFeedback(powerPC, screenPoint);
		}
		else
		{
			IsVisible = false;
		}
	}

	public void Shoot(Vec3Int dir, int force)
	{
		float forceF = force.ToClientFloat();

		// Update the pitch of the putt sound from the shot force
		float pitch = forceF / 18000;
		pitch = (pitch < 0.1f ? 0.1f : (pitch > 1.2f ? 1.2f : pitch));
		ObvoVan.Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_PUTT, pitch);

		IsVisible = false;

		Vector3 dirF = (Vector3)dir;
		// The force is applied only here, and only if this component sits on the ball's
		// Rigidbody2D.
		m_rigidbody.AddForce(dirF * forceF);
	}


	// Colour the arrow depending on how likely the player is to cause the ball to lose control
	// pc 0 is perfect / white, pc 1 is the opposite: adjustable by a future UI but currently red
	private void _showPowerDeviationColour(float pc)
	{
		pc = (pc < 0.0f ? 0.0f : (pc > 1.0f ? 1.0f : pc));

		// The colour is reset to white only on the transition back, to avoid calling
		// SetArrowColour every frame.
		if (pc == 0.0f)
		{
			// NOTE: One-time use, else the arrow will constantly fire new events, which can be slow (a GC is caused if called every frame)
			if (!m_arrowIsWhite)
			{
				m_arrowIsWhite = true;
				Main.instance.PlayGameObjs.SetArrowColour(m_colourStartWhite, m_colourEndWhite, m_colourStartBlack, m_colourEndBlack);
			}
		}
		else if (pc > 0.0f)
		{
			m_arrowIsWhite = false;

			// pc 1 gives pure red; e.g. pc 0.5 gives a pink halfway between red and white, made
			// fully transparent so it fades at the tip.
			Color ptCol = Color.Lerp(Color.red, Color.white, (1.0f - pc));
			ptCol.a = 0.0f;
			Main.instance.PlayGameObjs.SetArrowColour(m_colourStartWhite, ptCol, m_colourStartBlack, m_colourEndBlack);
		}
	}
}
