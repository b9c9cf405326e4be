/*
 * Popup message that sizes its background to fit the text and slides in from m_startY to m_endY
 * over 0.4 seconds. When m_showTime is positive, it then starts the _moveOn coroutine with that
 * time. A new Show while a message is visible or animating detaches the pending finish handler and
 * hides the old message at once.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvoVan;

public class UIMessageDisplayer: GamePopup
{
	public Text TxtInfo;

    private float m_showTime;

    public string Text{
        set{
            TxtInfo.text = value;
            _updateDisplay();
        }
    }

	public void Start()
    {
		
	}

    public override void OnDestroy()
    {
        if (m_tween != null)
        {
            m_tween.SignalOnFinished -= _onFinalTweensFinished;
        }
        
        base.OnDestroy();
        
        TxtInfo = null;
    }
    
    public void Show(string textInfos, float time = 0.5f, bool canBeSkipped = true)
    {
		if (m_isTweening || (gameObject != null && gameObject.activeSelf))
		{
			m_tween.SignalOnFinished -= _onFinalTweensFinished;
			HideImmediately(false, false);
		}
		
		m_canBeSkipped = canBeSkipped;
		
        m_showTime = time;
        TxtInfo.text = textInfos;
        Show();
    }

    public override void InternalShow()
    {
        _updateDisplay();

        gameObject.SetActive(true);
        BG.rectTransform.localPosition = new Vector3(0, m_startY);

        IsShowing = true;
        m_isTweening = true;
        m_tween.SignalOnFinished += _onFinalTweensFinished;
        m_tween.TweenPos(new Vector3(0, m_endY), "easeOutBack", 0.4f);
    }
    
    private void _updateDisplay()
    {
        RectTransform rectTrans = BG.GetComponent<RectTransform>();
        // Background height is 1.2 times the text's preferred height, so 50 px of text gives a 60
        // px background.
        rectTrans.sizeDelta = new Vector2(0, TxtInfo.preferredHeight * 1.2f);
        gameObject.SetActive(true);
    }
    
	protected override void _onFinalTweensFinished(Tween tween)
    {
        tween.SignalOnFinished -= _onFinalTweensFinished;

        m_isTweening = false;
        if (m_showTime > 0) StartCoroutine(_moveOn(m_showTime));
	}
}
