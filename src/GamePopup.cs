#region
using ObvoVan;
using UnityEngine;
using UnityEngine.UI;
#endregion

/// <summary>
/// Popup that slides its BG in from above the screen, can be skipped with a mouse click, and hides
/// through FadingComponent when one is assigned. Showing goes through PopupManager's queue.
/// </summary>
public class GamePopup : MonoBehaviour
{
    public event SignalOnHiddenHandler SignalOnHide;

    public Image BG;
    public Image ScreenBg;

    public FadingComponent FadingComponent;

    protected float m_endY;
    protected float m_startY;
    protected Tween m_tween;

    protected bool m_isTweening;
    protected bool m_canBeSkipped = true;
    protected bool m_shouldDeactivateGO = true;
    protected bool m_shouldDispatchSignal = true;

    public virtual void Awake()
    {
        // Must run before the tween is created, because it records the designed Y as the end
        // position and then moves the object off-screen.
        _resetPosition();
        m_tween = new Tween(gameObject);
        IsShowing = false;
    }

    public virtual void OnDestroy()
    {
        // Unhooks _onFaded so a fade that finishes during teardown cannot call back into a
        // destroyed popup.
        _setFading(false);
        SignalOnHide = null;
        if (m_tween != null) {
            m_tween.Destroy();
        }
        BG = null;
        ScreenBg = null;
        FadingComponent = null;
        m_tween = null;
    }

    // This will always be called when the popup is hide by whatever methods
    public virtual void OnDisable()
    {
        // Deactivation from any source, including a parent being disabled, reports here, so
        // PopupManager hears about it even when Hide was never called.
        PopupManager.PopupDisabled(this);
    }

    public bool IsShowing { get; protected set; }
    public bool IsFading { get; private set; }

    public virtual void OnPointerClickOnScreenBg()
    {
        if (gameObject.activeSelf) {
            Hide();
            _resetPosition();
        }
    }

    public void Show()
    {
        // Only queues the popup; the slide-in starts when PopupManager calls InternalShow.
        PopupManager.QueuePopup(this);
    }

    public virtual void InternalShow()
    {
        // activate the GO first, because Tween component needs to be activated before calling Tween.TweenPos
        gameObject.SetActive(true);
        BG.rectTransform.localPosition = new Vector3(0.0f, m_startY);
        if (FadingComponent != null) {
            FadingComponent.enabled = false;
        }
        IsShowing = true;

        m_isTweening = true;
        if (m_tween != null) {
            m_tween.SignalOnFinished += _onTweenFinished;
            // The completion handler is added again on each show, so every exit path must remove
            // it to stop it being attached twice.
            m_tween.TweenPos(new Vector3(0, m_endY), "easeOutBack", 0.4f, 0.0f, true);
        }
        else {
            BG.rectTransform.localPosition = new Vector3(0, m_endY);
        }
    }

    public virtual void Hide(bool shouldDeactivateGO = true, bool shouldDispatchSignal = true)
    {
        // Clearing IsShowing, coroutines and the tween handler first keeps a pending _moveOn or
        // tween callback from acting after the hide has begun.
        _cleanUpForHide();
        _hideFadeOut(shouldDeactivateGO, shouldDispatchSignal);
    }

    public virtual void HideImmediately(bool shouldDeactiveGO = true, bool shouldDispatchSignal = true)
    {
        _cleanUpForHide();
        _hideImmediately(shouldDeactiveGO, shouldDispatchSignal);
    }

    public virtual void Update()
    {
        // A popup whose tween is gone, for example after OnDestroy, hides itself on the next frame
        // rather than stay stuck on screen.
        if (m_tween == null) {
            Hide();
            return;
        }

        if (m_isTweening) {
            m_tween.Update();
        }

        // The tween still advances while inactive, but clicks are ignored.
        if (!gameObject.activeSelf) {
            return;
        }

        // we want to allow the tween to skip to the finish only when the tween is playing. After tween has finished, we want to close the popup immediately
        if (m_canBeSkipped && Input.GetMouseButtonUp(0)) {
            if (m_isTweening) {
                // When skipping, we need to tell tween to skip to the end, and stop tweening.
                m_isTweening = false;

                // Removed before AdvanceToFinish so finishing the tween early does not also run
                // _onTweenFinished.
                m_tween.SignalOnFinished -= _onTweenFinished;
                m_tween.AdvanceToFinish();
            }
            Hide();
        }
    }

    protected virtual void _onFinalTweensFinished(Tween tween)
    {
        tween.SignalOnFinished -= _onFinalTweensFinished;
        // Leaves the final tween visible for two seconds before the popup hides itself.
        StartCoroutine(_moveOn(2.0f));
    }

    protected virtual System.Collections.IEnumerator _moveOn(float waitingSeconds = 1.0f)
    {
        yield return new WaitForSeconds(waitingSeconds);
        Hide();
    }

    protected virtual void _onTweenFinished(Tween tween)
    {
        m_tween.SignalOnFinished -= _onTweenFinished;
        m_isTweening = false;
    }

    protected virtual void _onFaded()
    {
        // Reuses the flags saved in _hideFadeOut, because the fade callback takes no arguments.
        _hideImmediately(m_shouldDeactivateGO, m_shouldDispatchSignal);
    }


    private void _cleanUpForHide()
    {
        IsShowing = false;
        StopAllCoroutines();
        if (m_tween != null) {
            m_tween.SignalOnFinished -= _onTweenFinished;
        }
    }

    private void _setFading(bool isFading)
    {
        if (FadingComponent != null) {
            // Always removed first, so enabling the fade twice never subscribes _onFaded twice.
            FadingComponent.SignalOnFinished -= _onFaded;
            if (isFading) {
                FadingComponent.SignalOnFinished += _onFaded;
            }
            FadingComponent.enabled = isFading;
        }
        IsFading = isFading;
    }

    private void _hideFadeOut(bool shouldDeactivateGO = true, bool shouldDispatchSignal = true)
    {
        // Hiding a popup that is already inactive does nothing, so the hide signal is not sent
        // twice.
        if (!gameObject.activeSelf) {
            return;
        }
        if (FadingComponent != null) {
            // Saved so the choices made at Hide time still apply when the fade completes later.
            m_shouldDeactivateGO = shouldDeactivateGO;
            m_shouldDispatchSignal = shouldDispatchSignal;
            _setFading(true);
        }
        else {
            _hideImmediately(shouldDeactivateGO, shouldDispatchSignal);
        }
    }

    private void _hideImmediately(bool shouldDeactivateGO = true, bool shouldDispatchSignal = true)
    {
        _setFading(false);
        if (!gameObject.activeSelf) {
            return;
        }

        PopupManager.PopupHidden(this);
        if (shouldDeactivateGO) {
            gameObject.SetActive(false);
        }
        // Sent after deactivation, so listeners find the popup already hidden.
        if (shouldDispatchSignal && SignalOnHide != null) {
            SignalOnHide();
        }
    }

    private void _resetPosition()
    {
        m_endY = gameObject.transform.localPosition.y;
        // Puts the BG fully above the reference screen: half the screen height plus half the BG
        // height from the centre.
        m_startY = UIConstants.REFERENCE_SCREEN_H * 0.5f + BG.rectTransform.rect.height * 0.5f;
        gameObject.transform.localPosition = new Vector3(0, m_startY);
    }

    #region Delegates
    public delegate void SignalOnHiddenHandler();

    #endregion
}
