/*
 * Animates a home-menu button's background in from off-screen and forwards its clicks as an event
 * that carries the button's name. Start records where the background was laid out, moves it
 * off-screen and wires up the Button. ShowWithTween runs an optional wait and then a slide-in with
 * a fade. The tween is advanced by hand from Update while m_isTweening is set. The subclasses
 * shown extend Start, Update and OnDestroy and call the base versions.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvoVan;
using static ObvoVan.Gem;

public class BtnHomeDisplayer : MonoBehaviour {

    /// <summary>
    /// Subscribers receive BtnName, so one handler can serve several buttons.
    /// </summary>
    public delegate void SignalOnValidClickHandler(string BtnHomeName);

    public event SignalOnValidClickHandler SignalOnValidClick;
   
    public string BtnName;
	public Text BtnText;
    public ButtonPulse BtnPulse;
	public Image BG;

    public CanvasGroup CanvasGroup;
    public FadingComponent FadingComponent;

    private Button m_button;

    protected float m_endY;
    protected float m_endX;
    protected float m_startY;
    protected float m_startX;

    protected Tween m_tween;
    protected bool m_isTweening = false;
    protected float m_tweenTime;

    /// <summary>
    /// Reads false while no Button has been found, which is the case before Start runs; setting it
    /// then does nothing.
    /// </summary>
    public bool CanClick {
        get { return m_button != null && m_button.interactable; }
        set { if (m_button != null) { m_button.interactable = value; } }
    }

    /// <summary>
    /// Reads false and ignores writes when no ButtonPulse is assigned.
    /// </summary>
    public bool ShouldPulse {
        get { return BtnPulse != null && BtnPulse.enabled; }
        set { if (BtnPulse != null) { BtnPulse.enabled = value; } }
    }

    /// <summary>
    /// Keeps the button invisible from the first frame until it is shown.
    /// </summary>
    public virtual void Awake() {
        if (CanvasGroup != null) {
            CanvasGroup.alpha = 0;
        }
    }

    public virtual void Start() {

        if (BG != null) {
            _resetPosition();
        }
        
        // Without a Button component the method stops here, so no click listener is added and the
        // label keeps its scene text.
        m_button = gameObject.GetComponent<Button>();
        if (m_button == null) {
            Debug.LogError("You seems to have forget to add the button component on the BtnHomeDisplayer");
            return;
        }

        m_button.onClick.AddListener(_onClicked);

        // A name with no branch below, such as ACHIEVEMENTS, leaves the text as it was set in the
        // scene.
        if(BtnText != null) {
            if (BtnHomeNameConstants.GAME == BtnName) {
                BtnText.text = Localise.Get(LocaliseConstants.HOME_GAME);
            } else if (BtnHomeNameConstants.SETTINGS == BtnName) {
                BtnText.text = Localise.Get(LocaliseConstants.HOME_SETTINGS);
            } else if (BtnHomeNameConstants.TOURNAMENT == BtnName) {
                BtnText.text = Localise.Get(LocaliseConstants.HOME_TOURNAMENT);
            } else if (BtnHomeNameConstants.TRAINING == BtnName) {
                BtnText.text = Localise.Get(LocaliseConstants.HOME_TRAINING);
            } else if (BtnHomeNameConstants.RANKING == BtnName) {
                BtnText.text = Localise.Get(LocaliseConstants.HOME_RANKING);
            } else if (BtnHomeNameConstants.FRIENDS == BtnName) {
                BtnText.text = Localise.Get(LocaliseConstants.HOME_FRIENDS);
            } else if (BtnHomeNameConstants.BALLS == BtnName) {
                BtnText.text = Localise.Get(LocaliseConstants.HOME_MY_BALL);
            }
        }
    }

    /// <summary>
    /// With a delay of 0 the slide starts at once. Otherwise a wait tween of delay seconds runs
    /// first, and _onTweenWaitFinished calls back here with delay 0 and the saved time. Without BG
    /// nothing happens.
    /// </summary>
    public void ShowWithTween(float time, float delay) {
        if(BG == null) return;

        m_tween = new Tween(BG);
        if (delay == 0f) {
            m_tween.SignalOnFinished += _onTweenFinished;
            if (FadingComponent != null) {
                // The fade lasts a quarter of the slide; for example, a time of 0.8 gives a 0.2 s
                // fade.
                FadingComponent.FadingDuration = time * 0.25f;
                FadingComponent.enabled = true;
            }
            m_tween.TweenAnchors(Vector3.zero, "easeOutBack", time, 0f);
        } else {
            m_tweenTime = time;
            m_tween.SignalOnFinished += _onTweenWaitFinished;
            m_tween.TweenWait(delay);
        }
		// Update only advances the tween while this is true; both finish handlers clear it.
		m_isTweening = true;
    }

    public virtual void OnDestroy() {
        if (m_button != null) {
            m_button.onClick.RemoveAllListeners();
        }

        SignalOnValidClick = null;

        if(m_tween != null) {
            m_tween.Destroy();
        }

        BtnName = null;
        BtnText = null;
        BG = null;
        CanvasGroup = null;
        FadingComponent = null;
        m_button = null;
        m_tween = null;
    }

    private void _onClicked() {
        if (SignalOnValidClick != null) {
            SignalOnValidClick(BtnName);
        }
    }

    public virtual void Update() {
		if (m_isTweening) {
			m_tween.Update();
		}
    }


    
    /// <summary>
    /// The laid-out position becomes the end. The start is below in portrait and to the left in
    /// landscape. For example, a 200-unit-high background in portrait gets startY = -150 and keeps
    /// its end x. Note that startY is an absolute value, not an offset from endY.
    /// </summary>
    private void _resetPosition() {
        m_endY = BG.rectTransform.localPosition.y;
        m_endX = BG.rectTransform.localPosition.x;

        bool isPortrait = Main.instance.IsPortrait;
		m_startY = isPortrait ? BG.rectTransform.rect.height * -0.75f : m_endY;
		m_startX = isPortrait ? m_endX : BG.rectTransform.rect.width * -1f;

        BG.rectTransform.localPosition = new Vector3(m_startX, m_startY);

        if (CanvasGroup != null) {
            CanvasGroup.alpha = 0;
        }
    }


    /// <summary>
    /// Once the slide ends, sets full opacity and destroys the tween.
    /// </summary>
    protected virtual void _onTweenFinished(Tween tween) {
        m_tween.SignalOnFinished -= _onTweenFinished;
        m_isTweening = false;
        FadingComponent.Alpha = 1f;
        if (m_tween != null) {
            m_tween.Destroy();
        }
    }
    /// <summary>
    /// The wait phase is over, so this restarts as an immediate slide using the time saved by
    /// ShowWithTween.
    /// </summary>
    protected virtual void _onTweenWaitFinished(Tween tween) {
        m_tween.SignalOnFinished -= _onTweenWaitFinished;
        m_isTweening = false;
        ShowWithTween(m_tweenTime, 0f);
    }
}
