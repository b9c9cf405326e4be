/*
 * Runs the pre-play countdown. StartCountdown shows the starting number and enables the
 * FadingComponent. Each fade-out then starts a coroutine on Gem that shows the next number, then
 * GO in a smaller font, and finally hides the object and raises SignalOnCountdownFinished. Reset
 * stops the sound and coroutine, detaches from the fader and restores the font; OnDestroy calls
 * it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using ObvoVan;

public class CountdownDisplayer : MonoBehaviour 
{
	public delegate void SignalOnCountdownFinishedHandler();
	public event SignalOnCountdownFinishedHandler SignalOnCountdownFinished;
	
	public Text TxtCountdown;

	private int m_seconds;
	private Coroutine m_countdownRoutine;

	public FadingComponent FadingComponent;

	private Tween m_currentTween;
	private bool m_isScaleUp;

	private static Vector3 M_SCALE_UP = new Vector3(1.10f, 1.10f);
	private static float M_SCALE_FONT_SIZE = 0.80f;

	private int m_defaultFontSize;
	private int m_goFontSize; // Smaller size used for the "GO" message

	public void Awake()
	{
		m_defaultFontSize = TxtCountdown.fontSize;
		// GO uses 80% of the default size, floored, so a font size of 100 gives 80.
		m_goFontSize = Mathf.FloorToInt(m_defaultFontSize * M_SCALE_FONT_SIZE);
	}

	public void StartCountdown(int numSeconds)
	{
		m_currentTween = new Tween (GetComponent<Image> () as MonoBehaviour);
		m_seconds = numSeconds;
		TxtCountdown.text = m_seconds + string.Empty;
		// The first number is already shown, so the counter moves to the next one. With 3, the
		// text starts at 3 and later fades show 2, 1, then GO.
		m_seconds--;

		FadingComponent.SignalOnFadedOut += _onFaded;
		FadingComponent.enabled = true;

		Gem.SoundManager.PlaySound (Main.instance.MainSounds.SOUND_COUNTDOWN);
	}

	public void Reset()
	{
		// stop the last sound
		if(Gem.HasInstance)
		{
			if (Gem.SoundManager != null)
			{
				Gem.SoundManager.StopSFX();
			}

			if (m_countdownRoutine != null)
			{
				// The coroutine runs on Gem's instance rather than on this object, so it must be
				// stopped there.
				Gem.instance.StopCoroutine(m_countdownRoutine);
			}
		}

		if (FadingComponent != null)
		{
			FadingComponent.enabled = false;
			FadingComponent.SignalOnFadedOut -= _onFaded;
		}

		TxtCountdown.fontSize = m_defaultFontSize;
		m_countdownRoutine = null;
		m_seconds = 0;
		m_currentTween = null;

	}
	
	public void OnDestroy()
	{
		Reset ();

		SignalOnCountdownFinished = null;

		TxtCountdown = null;

		FadingComponent = null;

		m_countdownRoutine = null;
	}

	public void Update()
	{
	}

	private IEnumerator _displayCountdown()
	{
		// A counter below zero means GO has been shown, so this fade ends the countdown.
		if (m_seconds < 0)
		{
			FadingComponent.enabled = false;
			if (SignalOnCountdownFinished != null)
			{
				SignalOnCountdownFinished();
			}
			// this is a smooth transition now ., so remove IE "Go" as you can start swiping now before the smoothish transition happens
			gameObject.SetActive(false);

			yield break;
		}
		else if (m_seconds > 0)
		{
			TxtCountdown.text = m_seconds + string.Empty;
		}
		else
		{
			// For the last "Go" part, show the go message at the correct size
			// and use the game object pos etc
			TxtCountdown.fontSize = m_goFontSize;
			TxtCountdown.text = "GO";
		}
		m_seconds--;

		yield return new WaitForSeconds(0.20f);

	}

	private void _onFaded()
	{
		// The handle is kept so Reset can stop the coroutine.
		m_countdownRoutine = Gem.instance.StartCoroutine(_displayCountdown());
	}

	private void _addTween(bool scaleUp)
	{
		m_isScaleUp = scaleUp;
		m_currentTween.SignalOnFinished += _onTweenFinished;
		m_currentTween.TweenScale (m_isScaleUp ? M_SCALE_UP : Vector3.one, "easeOut", 0.4f);
	}

	private void _onTweenFinished(Tween tween)
	{
		m_currentTween.SignalOnFinished -= _onTweenFinished;

		if (m_isScaleUp)
		{
			_addTween (false);
		}
	}

}
