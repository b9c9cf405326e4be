/*
 * Score row whose background can fade in over two seconds through a Tween that this component
 * steps each frame in Update. It also has an optional overlay that marks a disabled player. The
 * tween exists only until it finishes, then is dropped so the next fade builds a new one.
 */
using UnityEngine;
using UnityEngine.UI;
using static ObvoVan.Gem;
using ObvoVan;

public class ScoresDisplayer: MonoBehaviour
{
	public Font FontNormal;
	public Font FontLight;
    public Image Background;
    
    public Text TxtScore;
    public TintFlashImage TintFlashImage;
    public Image BgPlayerDisable = null;
    
    private Tween m_tween = null;

    private void Awake()
    {
        // The overlay starts hidden; IsPlayerDisable shows or hides it later.
        if (BgPlayerDisable != null)
        {
            BgPlayerDisable.gameObject.SetActive(false);
        }
    }

    public void OnDestroy()
    {
        Background = null;
        TxtScore = null;
        TintFlashImage = null;
        BgPlayerDisable = null;
        m_tween = null;
    }
    
    public void Update()
    {
        // The tween is advanced here once per frame until it reports finished.
        if (m_tween != null && !m_tween.IsFinished)
        {
            m_tween.Update();
        }
    }
    
	/// <summary>
	/// Alpha is forced to zero first so the fade always starts from transparent. The tween is
	/// reused while alive, and its finish handler is attached only once.
	/// </summary>
	public void FadeBackground(float delay)
    {
		Background.color = new Color(Background.color.r, Background.color.g, Background.color.b, 0f);
        if (m_tween == null)
        {
            m_tween = new Tween(Background);
        }
        
        m_tween.TweenAlpha(1f, "easeInOut", 2f, delay);
        m_tween.SignalOnFinished -= _onTweenFinished;
        m_tween.SignalOnFinished += _onTweenFinished;
    }
    
    public void IsPlayerDisable(bool isDisable)
    {
        if (BgPlayerDisable != null)
        {
            BgPlayerDisable.gameObject.SetActive(isDisable);
        }
    }
    
    private void _onTweenFinished(Tween tween)
    {
        // Clearing m_tween makes the next FadeBackground build a fresh Tween on the same image.
        m_tween.SignalOnFinished -= _onTweenFinished;
        m_tween = null;
    }
}
