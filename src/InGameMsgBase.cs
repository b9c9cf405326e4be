/*
 * Base for in-game message panels that appear by sliding, scaling or fading in, stay for a wait
 * time, then leave. Show records the wait time and skip setting and puts the panel at m_startPos.
 * A subclass then starts an entry animation whose finish handler chains a TweenWait on the same
 * Tween. When that wait ends, SignalOnShown fires and, in auto-hide mode, Hide runs. Exits by fade
 * or slide end in HideImmediately, which stops the tween and the fade, deactivates the object and
 * raises SignalOnHidden.
 */
using ObvoVan;
using UnityEngine;
//------------------------------------------------------------------------------
/// <summary>
/// In game message base.
/// </summary>
public class InGameMsgBase : MonoBehaviour
{
	public FadingComponent FadingComponent;
	
	public event SignalOnShownHandler SignalOnShown;
	public event SignalOnHiddenHandler SignalOnHidden;
	
	protected const float M_TWEEN_TIME = 0.75f;
	
	protected Tween m_tween;
	protected Vector3 m_startPos = Vector3.zero;
	protected Vector3 m_endPos = Vector3.zero;
	protected RectTransform m_rectTransform;
	protected float m_tweenTime;
	protected float m_waitTime;
	protected bool m_autoHide;
	protected bool m_canBeSkipped;
	protected bool m_waitAfterFadeIn;

	#region Getters and Setters

	//------------------------------------------------------
	public float Alpha
	{
		get
		{
			// Reads 0 when there is no fading component; the setter stops any running fade and
			// sets the alpha directly.
			return FadingComponent != null ? FadingComponent.Alpha : 0;
		}
		set
		{
			_killFadingComponent(value);
		}
	}

	public float TweenTime
	{
		set
		{
			// Negative times are clamped, e.g. -1 becomes 0.
			m_tweenTime = value < 0 ? 0 : value;
		}
		get
		{
			return m_tweenTime;
		}
	}

	#endregion

	#region Overrides

	//------------------------------------------------------
	public virtual void Awake()
	{
		m_rectTransform = (RectTransform)this.transform;
		
		m_startPos = m_rectTransform.localPosition;
		m_endPos = m_startPos;
		
		// Zero is taken as unset, so the default 0.75 s is used; a TweenTime of 0 set before Awake
		// is also replaced.
		if(m_tweenTime == 0)
		{
			m_tweenTime = M_TWEEN_TIME;
		}
	}
	//------------------------------------------------------	
	public virtual void OnDestroy()
	{
		_killTween();
		_killFadingComponent(1);
		
		SignalOnShown = null;
		SignalOnHidden = null;
		FadingComponent = null;
		m_rectTransform = null;
		m_tween = null;
	}

	#endregion

	#region Public methods

	//------------------------------------------------------
	public virtual void Show(float waitTime, bool canBeSkipped)
	{
		m_waitTime = waitTime;
		// Show clears auto-hide, so ShowAndAutoHide must set it after calling Show or it would be
		// overwritten.
		m_autoHide = false;
		m_canBeSkipped = canBeSkipped;
		
		this.gameObject.SetActive(true);
		// Each Show resets the panel to m_startPos, so every entry tween starts from the same
		// point.
		m_rectTransform.localPosition = m_startPos;
	}

	//------------------------------------------------------
	public virtual void ShowAndAutoHide(float waitTime, bool canBeSkipped = true)
	{
		Show(waitTime, canBeSkipped);
		m_autoHide = true;
	}

	//------------------------------------------------------
	public virtual void Hide()
	{
		// Snaps to m_endPos with no animation; subclasses then start their exit, such as a fade.
		m_rectTransform.localPosition = m_endPos;
	}

	//------------------------------------------------------
	public virtual void HideImmediately()
	{
		_killTween();
		_killFadingComponent(1f);

		// The object is deactivated before the signal, so listeners already see it hidden.
		this.gameObject.SetActive(false);

		// Signal
		if(SignalOnHidden != null)
		{
			SignalOnHidden();
		}
	}
	
	//------------------------------------------------------
	public virtual void Update()
	{
		if(m_tween != null)
		{
			m_tween.Update();
		}
		
		// A left mouse button release while the panel is active and skippable ends the message at
		// once, skipping any remaining wait.
		if(m_canBeSkipped && this.gameObject.activeSelf && Input.GetMouseButtonUp(0))
		{
			HideImmediately();
		}
	}

	#endregion

	#region Protected methods

	//------------------------------------------------------
	protected void _moveIn()
	{
		_killTween();

		// _killTween destroys any running tween first, so only one tween drives the panel at a
		// time.
		m_tween = new Tween(this);
		m_tween.SignalOnFinished += _onTweenMoveInFinished;
		m_tween.TweenPos(m_endPos, "easeOutBack", m_tweenTime, 0, true);
	}

	//------------------------------------------------------
	protected void _moveOut()
	{
		_killTween();

		m_tween = new Tween(this);
		m_tween.SignalOnFinished += _onTweenMoveOutFinished;
		m_tween.TweenPos(m_startPos, "easeInBack", m_tweenTime, 0, true);
	}

	//------------------------------------------------------
	protected void _onTweenMoveInFinished(Tween tween)
	{
		// The same Tween is reused for the wait: handlers are swapped so that finishing the wait
		// calls _onTweenWaitFinished instead of this method again.
		m_tween.SignalOnFinished -= _onTweenMoveInFinished;
		m_tween.SignalOnFinished += _onTweenWaitFinished;
		m_tween.TweenWait(m_waitTime);
	}

	//------------------------------------------------------
	protected void _onTweenMoveOutFinished(Tween tween)
	{
		HideImmediately();
	}

	//------------------------------------------------------
	protected void _scaleIn()
	{
		_killTween();

		// Scale starts at 2 and eases down to 1 over m_tweenTime.
		m_rectTransform.localScale = new Vector3(2, 2, 2);

		m_tween = new Tween(this);
		m_tween.SignalOnFinished += _onTweenScaleInFinished;
		m_tween.TweenScale(Vector3.one, "easeIn", m_tweenTime, 0, true);
	}

	//------------------------------------------------------
	protected void _onTweenScaleInFinished(Tween tween)
	{
		m_tween.SignalOnFinished -= _onTweenScaleInFinished;
		m_tween.SignalOnFinished += _onTweenWaitFinished;
		m_tween.TweenWait(m_waitTime);
	}

	//------------------------------------------------------
	protected void _onTweenWaitFinished(Tween tween)
	{
		// The tween is released first, then SignalOnShown fires, then Hide runs, but only in
		// auto-hide mode.
		_killTween();

		// Signal
		if (SignalOnShown != null)
		{
			SignalOnShown();
		}
		
		if(m_autoHide)
		{
			Hide();
		}
	}

	//------------------------------------------------------
	protected void _fadeIn(bool shouldWait)
	{
		// Read by _onFadeInFinished: true chains a wait that ends in SignalOnShown; false leaves
		// the panel shown with no signal.
		m_waitAfterFadeIn = shouldWait;

		if(FadingComponent != null)
		{
			// Starts the fade from alpha 0 and clears stale handlers before the new one is added.
			_killFadingComponent(0);

			FadingComponent.FadingDuration = m_tweenTime;
			FadingComponent.SignalOnFinished += _onFadeInFinished;
			FadingComponent.enabled = true;
		}
	}

	//------------------------------------------------------
	protected void _fadeOut()
	{
		if(FadingComponent != null)
		{
			_killFadingComponent(1f);

			FadingComponent.FadingDuration = m_tweenTime;
			FadingComponent.SignalOnFinished += _onFadeOutFinished;
			FadingComponent.enabled = true;
		}
		else
		{
			// With no fading component, the panel is hidden at once.
			_onFadeOutFinished();
		}
	}

	//------------------------------------------------------
	protected void _onFadeInFinished()
	{
		_killFadingComponent(1f);

		if(m_waitAfterFadeIn)
		{
			_killTween();

			m_tween = new Tween(this);
			m_tween.SignalOnFinished += _onTweenWaitFinished;
			m_tween.TweenWait(m_waitTime);
		}
	}

	//------------------------------------------------------
	protected void _onFadeOutFinished()
	{
		HideImmediately();
	}

	//------------------------------------------------------
	protected void _killFadingComponent(float alpha)
	{
		if(FadingComponent != null)
		{
			// Both handlers are removed, so a later fade cannot fire a stale in or out callback;
			// removing an absent handler does nothing.
			FadingComponent.SignalOnFinished -= _onFadeInFinished;
			FadingComponent.SignalOnFinished -= _onFadeOutFinished;

			FadingComponent.enabled = false;
			FadingComponent.Alpha = alpha;
		}
	}

	//------------------------------------------------------
	protected void _killTween()
	{
		if (m_tween != null)
		{
			m_tween.Destroy();
		}

		// Set to null after destroying it, so Update stops advancing it.
		m_tween = null;
	}
	#endregion

	#region Signals

	public delegate void SignalOnShownHandler();
	public delegate void SignalOnHiddenHandler();

	#endregion
}
