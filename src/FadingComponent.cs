/*
 * Fades a CanvasGroup's alpha between MinAlpha and 1 over FadingDuration seconds, taking the
 * direction from the alpha it has when enabled. Update advances the fade each frame. With Repeat
 * it reverses at each end; otherwise it disables itself and raises SignalOnFinished.
 * SignalOnFadedOut fires on any frame where the alpha lands on MinAlpha.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class FadingComponent : MonoBehaviour
{
	public bool Repeat = false;
	public float FadingDuration = 1f;
	public float MinAlpha = 0;
	public bool ResetAlphaOnDisable = true;
	
	private CanvasGroup m_canvasGroup;
	
	private float m_currentDuration = 0;
	private bool m_isFinished = false;
	private bool m_isFadingIn = false;
	
	private float m_startAlpha = 0;
	private float m_endAlpha = 0;
	
	/// <summary>
	/// The setter fetches the CanvasGroup on demand, so assigning Alpha works even before Awake,
	/// and it clamps the value into MinAlpha to 1.
	/// </summary>
	public float Alpha {
		get { return m_canvasGroup != null ? m_canvasGroup.alpha : 0; }
		set {
			if (m_canvasGroup == null)
				m_canvasGroup = GetComponent<CanvasGroup>();

			if (m_canvasGroup != null)
				m_canvasGroup.alpha = value < MinAlpha ? MinAlpha : value > 1f ? 1f : value;
		}
	}
	
	public event SignalOnFinishedHandler SignalOnFinished;
	public delegate void SignalOnFinishedHandler();

	public event SignalOnFadedOutHandler SignalOnFadedOut;
	public delegate void SignalOnFadedOutHandler();
	
	// ---------------------------------------------------------------------------------------------------
	// monobehavior
	// ---------------------------------------------------------------------------------------------------
	public void Awake()
	{
		if (m_canvasGroup == null)
			m_canvasGroup = GetComponent<CanvasGroup>();

		if (m_canvasGroup == null)
			Debug.LogError("[FadingComponent] There's no CanvasGroup on the GameObject " + gameObject + " (name: " + gameObject.name + ")");
	}

	public virtual void OnDestroy()
	{
		SignalOnFinished = null;
		SignalOnFadedOut = null;
		m_canvasGroup = null;
	}
	
	public void OnEnable()
	{
		m_isFinished = false;
		m_currentDuration = 0;
		
		m_startAlpha = Alpha;
		// Ends at the opposite extreme: alpha MinAlpha goes to 1 and any other start goes to MinAlpha.
		m_endAlpha = m_startAlpha == MinAlpha ? 1f : MinAlpha;
		
		// Uses an exact comparison: only a start alpha equal to MinAlpha fades in.
		m_isFadingIn = m_startAlpha == MinAlpha;
	}
	
	public void OnDisable()
	{
		// Disabling itself at the end of a non-repeating fade also runs this, so with
		// ResetAlphaOnDisable the alpha returns to its starting value.
		if (ResetAlphaOnDisable)
			Alpha = m_startAlpha;
	}
	
	public void Update()
	{
		if (m_canvasGroup == null)
			return;
			
		m_currentDuration += Time.deltaTime;

		// A finish detected on the previous frame is handled here; a repeat restarts the timer at
		// this frame's delta and flips direction.
		if (m_isFinished)
		{
			if (!Repeat)
			{
				this.enabled = false;
		
				if (SignalOnFinished != null)
					SignalOnFinished();
				
				return;
			}
			else
			{
				m_currentDuration = Time.deltaTime;
				m_isFadingIn = !m_isFadingIn;
				m_isFinished = false;
			}
		}
		
		// we update the alpha based on the elapsed time and the fading direction
		float alpha = !m_isFadingIn ? 1 - m_currentDuration / FadingDuration : m_currentDuration / FadingDuration + MinAlpha;
		
		// Check if we reach an extreme (MinAlpha or 1), then clamp it, or use the end value if we don't repeat the animation
		if (alpha <= MinAlpha || alpha >= 1)
		{
			// The alpha snaps to m_endAlpha only when nothing will undo the final value; otherwise
			// values below MinAlpha become MinAlpha and all others become 1.
			if (!Repeat && !ResetAlphaOnDisable)
				alpha = m_endAlpha;
			else
				alpha = alpha < MinAlpha ? MinAlpha : 1;
			
			m_isFinished = true;
		}
		
		Alpha = alpha;
		
		if (alpha == MinAlpha && SignalOnFadedOut != null)
			SignalOnFadedOut();
	}
}
