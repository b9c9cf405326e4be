/*
 * Times one chat message on screen. Assigning a displayer starts the clock, Update adds frame time
 * while unpaused and sets IsTimeOut at five seconds, and DestroyChatMsg resets everything for
 * reuse.
 */
using UnityEngine;

public class ChatMsgDisplayed 
{
	private static int M_TIME_LIFE_SEC = 5;
	public bool IsTimeOut;

	private float m_currTime;

	private ChatMsgDisplayer m_chatMsgDisplayer;
	public ChatMsgDisplayer ChatMsgDisplayer
	{
		set {
			// An earlier displayer's object is destroyed before the new one is taken.
			if (m_chatMsgDisplayer != null)
			{
				DestroyChatMsg ();
			}
			m_chatMsgDisplayer = value; 
			IsPaused = false;
		}
	}

	public bool IsPaused = true;

	public ChatMsgDisplayed()
	{
		IsPaused = true;
		m_currTime = 0.0f;
	}

	public void Update()
	{
		if (IsPaused)
		{
			return;
		}

		m_currTime += Time.deltaTime;
		if (m_currTime >= M_TIME_LIFE_SEC)
		{
			IsTimeOut = true;
		}

	}

	public void DestroyChatMsg()
	{
		if(m_chatMsgDisplayer != null)
		{
			GameObject.Destroy(m_chatMsgDisplayer.gameObject);
		}
		m_chatMsgDisplayer = null;
		IsPaused = true;
		IsTimeOut = false;
		m_currTime = 0.0f;
	}

}
