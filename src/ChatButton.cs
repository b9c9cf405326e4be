/*
 * Shows one canned chat message on a button and reports clicks. Setting Type re-translates the
 * label, and OnClickButton raises SignalOnClick with the current type.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatButton : MonoBehaviour 
{
	public delegate void SignaOnClickHandler(ChatMsgType type);
	public event SignaOnClickHandler SignalOnClick;

	public static float Width = 434.0f;
	public static float Height = 100.0f;

	public Text TextMsg;

	public Button Button;

	private ChatMsgType m_type;

	public ChatMsgType Type
	{
		get {return m_type;}
		set 
		{
			// Equal types return early. Because m_type starts at the enum's default, assigning
			// that value first leaves the label as it is.
			if (m_type == value)
			{
				return;
			}
			m_type = value;
			_updateMessage();
		}
	}

	public void OnDestroy()
	{
		SignalOnClick = null;

		if (Button != null)
		{
			Button.onClick = null;
		}

		TextMsg = null;
		Button = null;
	}

	public void OnClickButton()
	{
		if (SignalOnClick != null)
		{
			SignalOnClick (m_type);
		}
	}
	private void _updateMessage ()
	{
		string msg = m_type.Translate ();

		if (msg == null)
		{
			Debug.LogError ("Couldn't find text for ChatMsgType " + m_type);
			return;
		}

		TextMsg.text = msg;
	}

}
