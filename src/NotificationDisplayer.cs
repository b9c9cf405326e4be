/*
 * Slides a UI panel in from the right and back out, using an ObvoVan Tween that this component
 * steps in its own Update. On the first Show, _initPositions takes the position set in the editor
 * as the end point and a point one rect width to the right as the start point. Show jumps to the
 * start and tweens to the end. Hide tweens back to the start and then deactivates the object.
 * Subclasses can override any step, and they call _onDispatchClickSignal to raise SignalOnClick.
 */
using UnityEngine;
using ObvoVan;

public class NotificationDisplayer : MonoBehaviour{

	public delegate void SignalOnClickHandler();
	public event SignalOnClickHandler SignalOnClick;
	
	protected RectTransform m_rectTransform;
	protected Tween m_tween;

	/// <summary>
	/// The positions are captured only once, so later layout changes to the panel are not picked
	/// up.
	/// </summary>
	protected bool m_hasGottenPositions;
	protected Vector3 m_posStart = Vector3.zero;
	protected Vector3 m_posEnd = Vector3.zero;
	protected string m_tweenTransitionIn = "easeOut";
	protected string m_tweenTransitionOut = "easeIn";
	protected float m_tweenTimeIn = 0.5f;
	protected float m_tweenTimeOut = 0.5f;

	public virtual void Awake() {
		m_rectTransform = base.gameObject.GetComponent<RectTransform>();
	}
	
	public virtual void Start () {
	
	}
	
	public virtual void Show() {
		if (base.gameObject.activeSelf == false) {
			base.gameObject.SetActive(true);
		}
		
		if (m_hasGottenPositions == false) {
			_initPositions();
		}

		// Drops any running tween first and detaches its finish handlers, so a pending hide cannot
		// deactivate the panel after it is shown again.
		if (m_tween != null) {
			_cleanTween(m_tween);
		}
		
		m_rectTransform.localPosition = m_posStart;
		m_tween = new Tween(this);
		m_tween.SignalOnFinished += _onShow;
		m_tween.TweenPos(m_posEnd, m_tweenTransitionIn, m_tweenTimeIn);
	}

	public virtual void OnDestroy() {
		_cleanTween(m_tween);
		SignalOnClick = null;
		m_rectTransform = null;
		m_tween = null;
	}
	
	/// <summary>
	/// The tween moves only while this Update runs, so it pauses whenever the object is inactive.
	/// </summary>
	public virtual void Update() {
		if (m_tween != null && m_tween.IsFinished == false) {
			m_tween.Update();
		}
	}

	public virtual void Hide() {
		if (m_tween == null) {
			m_tween = new Tween(this);
		}

		m_tween.SignalOnFinished += _onHide;
		// Only the x and y of the start position are used; z is zero.
		m_tween.TweenPos(new Vector3(m_posStart.x, m_posStart.y), m_tweenTransitionOut, m_tweenTimeOut);
	}

	protected virtual void _initPositions() {
		m_posEnd = m_rectTransform.localPosition;
		// For example, an end position of (0, 50) with width 300 gives a start position of (300,
		// 50).
		m_rectTransform.localPosition = new Vector3 (m_rectTransform.localPosition.x + m_rectTransform.rect.width, m_rectTransform.localPosition.y);
		m_posStart = m_rectTransform.localPosition;
		m_hasGottenPositions = true;
	}
	
	protected virtual void _onShow(Tween currentTween) {
		_cleanTween(currentTween);
	}

	protected virtual void _onHide(Tween currentTween) {
		_cleanTween(currentTween);
		base.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Removes both finish handlers from the m_tween field and then clears it.
	/// </summary>
	protected virtual void _cleanTween(Tween tween) {
		if (m_tween != null) {
			m_tween.SignalOnFinished -= _onShow;
			m_tween.SignalOnFinished -= _onHide;
		}
		m_tween = null;
	}

	protected virtual void _onDispatchClickSignal() {
		if (SignalOnClick != null) {
			SignalOnClick();
		}
	}
	
}
