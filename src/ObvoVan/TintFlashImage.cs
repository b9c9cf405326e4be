using UnityEngine;
using UnityEngine.UI;

namespace ObvoVan
{
/// <summary>
/// Class for tinting Image's with a flashing colour.
/// </summary>
public class TintFlashImage : MonoBehaviour
{
	/// <summary>
	/// The tint image where the flashing tint should be applied on to.
	/// </summary>
	public Image TintImage;
	/// <summary>
	/// Speed of the flashing animation.
	/// </summary>
	public float Speed = 13; // just the right amount of speed for looking "nice"
	/// <summary>
	/// The tint colour.
	/// </summary>
	public Color Tint = Color.white;
	/// <summary>
	/// The original colour of the Image.
	/// </summary>
	public Color OriginalColour = Color.white;

	/// <summary>
	/// Current colour rotation of the flashing.
	/// </summary>
	protected float m_currColourRadians = 0f;
	/// <summary>
	/// The current time used for timed tinting.
	/// </summary>
	protected float m_currTime = 0f;
	/// <summary>
	/// The maximum time of timed tinting.
	/// </summary>
	protected float m_maxTime = -1;
	/// <summary>
	/// Flag whether the timed tinting should be only displayed once.
	/// </summary>
	protected bool m_isFadeOnce = false;

	public virtual void OnDestroy()
	{
		TintImage = null;
	}
	
	public virtual void OnEnable()
	{
		// Each enable restarts at the original colour and runs untimed until a duration is set.
		m_currColourRadians = 0f;
		m_currTime = 0f;
		m_maxTime = -1;
		m_isFadeOnce = false;
	}
	
	public virtual void OnDisable()
	{
		// Stopping restores the original colour, except after a fade-once, which keeps the full
		// tint.
		if ( TintImage != null && !m_isFadeOnce )
			_setTint( 0f );
	}

	/// <summary>
	/// Flashing tint for the given seconds.
	/// </summary>
	/// <param name="seconds">Seconds.</param>
	public virtual void EnableForSeconds( float seconds )
	{
		// Enable first: OnEnable resets m_maxTime to -1, so the duration must be set after it.
		this.enabled = true;
		m_maxTime = seconds;
	}

	/// <summary>
	/// Only flash once for the given seconds.
	/// </summary>
	/// <param name="tintColour">Tint colour.</param>
	/// <param name="seconds">Seconds.</param>
	public virtual void EnableFadeOnce( Color tintColour, float seconds )
	{
		this.enabled = true;
		m_isFadeOnce = true;
		Tint = tintColour;

		// Zero or negative seconds become 0.01, so the division below never divides by zero.
		m_maxTime = ( seconds <= 0f ) ? 0.01f : seconds;
		// The phase reaches PI, which is full tint, just as time runs out. For example, 0.5 s
		// gives a speed of about 6.28 rad/s.
		Speed = Mathf.PI / m_maxTime;
	}

	public virtual void Update()
	{
		if ( TintImage == null )
			return;

		// calc new colour
		m_currColourRadians += Time.deltaTime * Speed;

		// Wrapping keeps the phase within one turn so the float does not keep growing.
		if ( m_currColourRadians > Mathf.PI * 2f )
		{
			m_currColourRadians -= Mathf.PI * 2f;
		}

		// Tint is 1 - pc: 0 (original) at phase 0, 1 (full tint) at PI, and back to 0 at 2 PI.
		float pc = ( Mathf.Cos( m_currColourRadians ) + 1f ) * 0.5f;
		_setTint( 1f - pc );

		// check if time is up
		if ( m_maxTime > 0 )
		{
			m_currTime += Time.deltaTime;
			if ( m_currTime >= m_maxTime )
			{
				if ( m_isFadeOnce )
				{
					// Snap to full tint and make it the new base colour, so it stays after
					// disabling.
					_setTint( 1f );
					OriginalColour = Tint;
				}
				this.enabled = false;
			}
		}
	}

	/// <summary>
	/// Sets the tint.
	/// </summary>
	/// <param name="pc">Percentage in the range of [0..1], with 0 being the original colour, and 1 being full tint colour.</param>
	protected void _setTint( float pc )
	{
		TintImage.color = Color.Lerp( OriginalColour, Tint, pc );
	}
}

}
