/*
 * Shows the number of coins won and slides the panel to a fixed spot. Init sets the text and Show
 * starts a position tween. Update advances that tween each frame while the object is active, and
 * SignalOnTweensFinished is raised when the tween ends.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvoVan;

public class CoinsWinDisplayer : MonoBehaviour
{
	public delegate void SignalOnTweensFinishedHandler();
	public event SignalOnTweensFinishedHandler SignalOnTweensFinished;

	public Text TxtNumCoinsWin;

	protected Tween m_tweenPosition;
	protected Tween m_tweenFadeOut;

	protected bool m_isTweening;

	public void Init(int numCoinsWin)
	{
		TxtNumCoinsWin.text = numCoinsWin + string.Empty;
		gameObject.SetActive (true);
	}

	public void OnDestroy()
	{
		TxtNumCoinsWin = null;
	}
	
	public virtual void Update ()
	{
		if (!gameObject.activeSelf)
		{
			return;
		}

		if (m_isTweening)
		{
			m_tweenPosition.Update();
		}
	}

	public void Show()
	{
		gameObject.SetActive (true);

		m_tweenPosition = new Tween (gameObject);
		m_tweenPosition.SignalOnFinished += _onTweenPosFinished;

		Vector3 pos = new Vector3 (0, 0);
		// Target and duration depend on orientation: portrait goes to (-213, 86) over 1 second,
		// landscape to (-600, 264) over 1.5 seconds.
		pos.x = Main.instance.IsPortrait ? -213.0f : -600.0f;
		pos.y = Main.instance.IsPortrait ? 62.0f + 24.0f : 184.0f + 80.0f;

		m_tweenPosition.TweenPos(pos, "easeOutBack", Main.instance.IsPortrait ? 1.0f : 1.5f);
		m_isTweening = true;
	}

	private void _onTweenPosFinished(Tween tween)
	{
		// The tween is dropped and the flag cleared before signalling, so Update stops calling it.
		m_tweenPosition.SignalOnFinished -= _onTweenPosFinished;
		m_tweenPosition = null;
		m_isTweening = false;

		if (SignalOnTweensFinished != null)
		{
			SignalOnTweensFinished ();
		}
	}

	private void _onTweenFadeOutFinished(Tween tween)
	{
		m_tweenFadeOut.SignalOnFinished -= _onTweenFadeOutFinished;
		m_tweenFadeOut = null;

		if (m_tweenPosition == null && SignalOnTweensFinished != null)
		{
			m_isTweening = false;
			SignalOnTweensFinished ();
		}

	}

}
