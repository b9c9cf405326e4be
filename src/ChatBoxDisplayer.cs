using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ObvoVan;

/// <summary>
/// Box of preset chat phrases; rebuilding its buttons is driven by setting Type, and hiding or
/// showing it also toggles every button.
/// </summary>
public class ChatBoxDisplayer : MonoBehaviour
{
	public delegate void SignalOnVisibleChangeHandler(bool isVisible);
	public event SignalOnVisibleChangeHandler SignalOnVisibleChange;

	public delegate void SignaOnBtnHandler(ChatMsgType type);
	public event SignaOnBtnHandler SignalOnClickBtn;

	public Image BG;
	public Image Arrow;
	public Image BgItems;

	public GameObject ChatBtnPrefab;

	public ChatToggleButton ChatToggleButton;

	private float m_minHeight;
	private float m_btnHeight;
	private float m_padding;

	private List<ChatButton> m_btns;

	private MenuType m_type;

	// Add more chat if more are added

	private static ChatMsgType[] M_GAME_CHAT = new ChatMsgType[]
	{
		ChatMsgType.HELLO,
		ChatMsgType.GOOD_LUCK,
		ChatMsgType.GOOD_GAME,
		ChatMsgType.NICE_TRIED,
		ChatMsgType.LOL,
		ChatMsgType.LUCKY_SHOT,
		ChatMsgType.OH_NO,
		ChatMsgType.SORRY,
		ChatMsgType.THANK_YOU,
		ChatMsgType.NICE_GAME
	};

	public bool IsVisible 
	{
		get { return (BG != null) && BG.gameObject.activeSelf; }
		set 
		{
			// Means they are trying to open it before coins displayer can close a menu
			if (value && (Gem.FSM.CurrState != null) && (Gem.FSM.CurrState.Name == "EndLevel"))
			{
				return;
			}

			if (BG != null)
			{
				BG.gameObject.SetActive(value);
			}

			if (Arrow != null) 
			{
				Arrow.gameObject.SetActive (value);
			}

			if (BgItems != null) 
			{
				BgItems.gameObject.SetActive (value);
			}

			foreach (ChatButton btn in m_btns) 
			{
				btn.gameObject.SetActive (value);
			}

			// Fires on every set, even when the value is unchanged, so listeners can see repeated
			// values.
			if (SignalOnVisibleChange != null)
			{
				SignalOnVisibleChange (value);
			}
		}
	}

	public MenuType Type 
	{
		get {return m_type;} 
		set {
			// Setting the same type again skips the rebuild, so the buttons are only recreated
			// when the menu kind changes.
			if (m_type == value)
			{
				return;
			}

			m_type = value; 
			// update the chat buttons
			_createButtons();
		}
	}

	public void Awake()
	{
		// Falls back to an Image on this object; without one the list is never created and later
		// calls that use m_btns will fail.
		if (BG == null) 
		{
			BG = gameObject.GetComponent<Image>();
			if (BG == null) 
			{
				Debug.LogError ("Can't find the BG component for the Chat");
				return;
			}
		}

		m_btns = new List<ChatButton>();

		// The unexpanded background height is taken here, before any buttons stretch it, and is
		// the base for every later layout.
		m_minHeight = BG.rectTransform.rect.height;

		// Starts hidden; this goes through the setter and so fires SignalOnVisibleChange once.
		IsVisible = false;
	}

	public void OnDestroy()
	{
		SignalOnClickBtn = null;
		SignalOnVisibleChange = null;

		foreach (ChatButton btn in m_btns) 
		{
			btn.SignalOnClick -= _onClickButton;
		}

		BG = null;
		Arrow = null;

		m_btns = null;

	}

	public void Update()
	{
		if (!IsVisible)
		{
			return;
		}
	}

	/// <summary>
	/// Reuses existing buttons by index, destroys any extra and instantiates the missing ones, then
	/// lays them out in a column below BG.
	/// </summary>
	private void _createButtons()
	{
		ChatMsgType[] types = null;
		// Only GAME has a phrase list; any other type clears every button.
		if (m_type == MenuType.GAME)
		{
			types = M_GAME_CHAT;
		}

		// Destroy all current buttons
		if (types == null || types.Length == 0)
		{
			foreach (ChatButton btn in m_btns) 
			{
				Destroy (btn.gameObject);
			}
			m_btns.Clear();
			return;
		}

		int numElem = m_btns.Count;
		int newNumElem = types.Length;

		// Destroy any old buttons that are not used
		for (int i = numElem - 1; i >= newNumElem; --i)
		{
			Destroy (m_btns [i].gameObject);
			m_btns.RemoveAt (i);
		}

		int index = 0;
		foreach(ChatMsgType type in types)
		{
			if (index < m_btns.Count)
			{
				m_btns[index].Type = type;
			}
			else
			{
				_createButton (type);
			}
			++index;
		}

		// Update the position of the item button background
		// first btn Y pos
		float firstBtnYPos = BG.transform.localPosition.y + (-m_minHeight * 0.5f - ChatButton.Height * 0.5f) - m_padding;

		// Height of the BG
		float heightOfBg = (-BG.transform.localPosition.y + ((m_btnHeight + m_padding) * m_btns.Count + m_padding)) + m_minHeight * 0.5f;

		if (BgItems != null) 
		{
			BgItems.rectTransform.offsetMin = new Vector2(BgItems.rectTransform.offsetMin.x, ((m_btnHeight + m_padding) * m_btns.Count - m_padding) * -1);
			BgItems.rectTransform.offsetMax = new Vector2(BgItems.rectTransform.offsetMax.x, 0);

			BgItems.transform.localPosition = new Vector3 (BgItems.transform.localPosition.x, firstBtnYPos + m_btnHeight * 0.5f);
		}

		// Move all buttons to the position
		bool isVisible = IsVisible;
		foreach (ChatButton btn in m_btns)
		{
			if (btn.gameObject != null)
			{
				btn.gameObject.transform.localPosition = new Vector3 (BG.transform.localPosition.x, firstBtnYPos);
			}
			firstBtnYPos -= m_btnHeight + m_padding;
			btn.gameObject.SetActive (isVisible);
		}

		BG.rectTransform.offsetMin = new Vector2 (BG.rectTransform.offsetMin.x, -heightOfBg);

	}

	/// <summary>
	/// m_btnHeight and m_padding stay zero until the first button is made here, so the layout needs
	/// at least one button.
	/// </summary>
	private void _createButton (ChatMsgType type)
	{
		// Create the object
		GameObject newObj = (GameObject) Instantiate (ChatBtnPrefab, Vector3.zero, Quaternion.identity);
		newObj.transform.SetParent (gameObject.transform, true);

		// Grab the chat button
		ChatButton btnComponent = newObj.GetComponent<ChatButton> ();
		if (btnComponent == null)
		{
			Debug.LogError ("Can't create a ChatButton as the prefab " + ChatBtnPrefab + " didn't contain one");
			return;
		}

        // Chat button keeps the scale no matter what,
        // such a silly approach.
        if (btnComponent.gameObject != null)
        {
            btnComponent.gameObject.transform.localScale = Vector3.one;
        }

        // Add the height to the game object
        if (m_btnHeight == 0.0f)
        {
            m_btnHeight = ChatButton.Height;
            // Padding is 2.5% of the button height, so 2.5 with the default height of 100.
            m_padding = m_btnHeight * 0.025f;
        }

		// Set the type
		btnComponent.Type = type;

		// Add a listener
		btnComponent.SignalOnClick += _onClickButton;

		// Add the item
		m_btns.Add (btnComponent);
	}

	private void _onClickButton (ChatMsgType type)
	{
		Gem.SoundManager.PlaySound (Main.instance.MainSounds.SOUND_CLICK);

		// Dispatch a signal to the top level that user has clickw an option and wants to chat , they stay with the listeners
		if (SignalOnClickBtn != null)
		{
			SignalOnClickBtn(type);
		}

		// Hide the chat after its tapped
		if (ChatToggleButton != null)
		{
			ChatToggleButton.ToggleMenu();
		}

	}

}
