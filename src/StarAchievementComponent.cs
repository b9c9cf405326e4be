/*
 * Plays a star intro each time the component is enabled. It starts at ScaleCoef times its size and
 * tweens to size 1 over TimeTween, after a delay of 5% of that time, while the FadingComponent
 * starts from alpha 0 over 90% of that time. Disabling resets alpha to 1 and scale to 1, so
 * toggling enabled replays the intro, and SignalOnFinished fires when the tween ends.
 */
using UnityEngine;

using ObvoVan;

public class StarAchievementComponent : MonoBehaviour {
	[SerializeField]
	public FadingComponent FadingComponent;

	private Tween m_tween;
	private bool m_isPlaying;
	
	public float TimeTween = 1f;
	public float ScaleCoef = 1.6f;

	public delegate void SignalOnFinishedHandler();
	public event SignalOnFinishedHandler SignalOnFinished;

	// Use this for initialization
	public void OnEnable() {
		if(m_tween == null) {
			// Created once on first enable and reused on later enables.
			m_tween = new Tween(this);
		}

		FadingComponent.Alpha = 0f;
		FadingComponent.FadingDuration = TimeTween * 0.9f;
		FadingComponent.enabled = true;

		transform.localScale = Vector3.one * ScaleCoef;
		// Subscribed on each enable and removed on disable or finish, so handlers do not pile up.
		m_tween.SignalOnFinished += _onTweenFinished;
		m_tween.TweenScale(Vector3.one, "easeIn", TimeTween, TimeTween * 0.05f, false);
		m_isPlaying = true;
	}

	public void OnDisable() {
		if(m_tween != null) {
			m_tween.SignalOnFinished -= _onTweenFinished;
		}

		m_isPlaying = false;
		FadingComponent.enabled = false;
		FadingComponent.Alpha = 1f;
		transform.localScale = Vector3.one;
	}

	public void OnDestroy() {
		if(m_tween != null) {
			m_tween.SignalOnFinished -= _onTweenFinished;
		}

		SignalOnFinished = null;
		FadingComponent = null;
		m_tween = null;
	}
	
	// Update is called once per frame
	public void Update () {
		// The tween is advanced here each frame and only while playing.
		if(m_isPlaying && !m_tween.IsFinished) {
			m_tween.Update();
		}
	}

	// ================================================================================================
	// PRIVATE METHODS
	// ================================================================================================

	private void _onTweenFinished(Tween tween) {
		if(m_tween != null) {
			m_tween.SignalOnFinished -= _onTweenFinished;
		}
		// Clears the playing flag so Update stops advancing the finished tween.
		m_isPlaying = false;
		if(SignalOnFinished != null) {
			SignalOnFinished();
		}
	}
}
