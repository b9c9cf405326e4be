/*
 * Makes the object pulse repeatedly: after TimeDelay seconds of enabled time it tweens the scale
 * up to ScaleCoef, then back to one, then restarts the wait. Update drives both the wait timer and
 * the Tween. _onTweenFinished switches between the two phases and unsubscribes itself each time,
 * so only one handler is attached per tween.
 */
using UnityEngine;
using ObvoVan;
using static ObvoVan.Gem;

public class BumpComponent : MonoBehaviour
{
	public float TimeTween = 1f;
	public float TimeDelay = 2f;
	public float ScaleCoef = 1.5f;
	public bool StartWithDelay = true;
	
	private Tween m_tween;
	private bool m_isPlaying = false;
	private bool m_isReady = false;
	private float m_currentDuration = 0;
	
    // ---------------------------------------------------------------------------------------------------
    // monobehaviour
    // ---------------------------------------------------------------------------------------------------
    public void Awake()
    {
		m_tween = new Tween(this);
    }

	public void OnEnable()
	{
		// With StartWithDelay off the timer begins at 80% of TimeDelay, so a TimeDelay of 2 gives
		// the first bump after 0.4 seconds.
		if (StartWithDelay)
			m_currentDuration = 0;
		else
			m_currentDuration = TimeDelay * 0.8f;

		m_isReady = true;
	}

	public void OnDisable()
	{
		m_isReady = false;
	}

    public void OnDestroy()
    {
        m_tween = null;
    }
	
    public void Update()
    {
		if (!m_isReady)
			return;

		// The timer stops advancing once it reaches TimeDelay and stays there until the scale-down
		// finishes and resets it, so the tween is driven from this branch every frame.
		if (m_currentDuration >= TimeDelay)
		{
			// start the anim if not playing
			if (!m_isPlaying)
				_scaleUp();

			// update the anim if playing
			if (!m_tween.IsFinished)
				m_tween.Update();
		}
		else
		{
			m_currentDuration += Time.deltaTime;
		}
    }
	
    private void _onTweenFinished(Tween tween)
    {
		m_isPlaying = false;
		// The phase is read from the current scale: a scale above one means the scale-up has just
		// ended.
		m_tween.SignalOnFinished -= _onTweenFinished;

		// finished the scale up part of the animation
		if (gameObject.transform.localScale.x > 1)
			_scaleDown();
		else
			m_currentDuration = 0;
    }
	
	private void _scaleUp()
	{
		m_isPlaying = true;
		m_tween.SignalOnFinished += _onTweenFinished;
		m_tween.TweenScale(Vector3.one * ScaleCoef, "easeInOutBack", TimeTween, 0, false);
	}
	
	private void _scaleDown()
	{
		m_isPlaying = true;
		m_tween.SignalOnFinished += _onTweenFinished;
		m_tween.TweenScale(Vector3.one, "easeInBack", TimeTween, 0, false);
	}
}
