/*
 * Builds, lays out and shows a drop-down list of MenuButton objects under a background Image, and
 * reports button clicks through SignalOnClickBtn. Setting Type calls _createButtons, which reuses
 * existing buttons, destroys extra ones and instantiates missing ones from MenuBtnPrefab, then
 * stacks them downward and stretches the background to fit. IsVisible shows or hides the
 * background and every button together and raises SignalOnVisibleChange. While the menu is
 * visible, Update closes it when the left mouse button is held over a selection outside the menu.
 * Awake creates the button list, so it must run before Type is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using static ObvoVan.Gem;

public class Menu : MonoBehaviour {

	private const string M_MENU_NAME_STUB = "Menu";

	/// <summary>
	/// Button order for the GAME menu; at build time SOUND_ON and MUSIC_ON become their OFF
	/// variants when SoundManager reports that sound is muted.
	/// </summary>
	private static MenuBtnType[] M_GAME_MENU = new MenuBtnType[] {
		MenuBtnType.CHAT_ON,
		MenuBtnType.MUSIC_ON,
		MenuBtnType.SOUND_ON,
		MenuBtnType.LEAVE
	};

	/// <summary>
	/// Buttons are named this prefix plus their index, e.g. "MenuButton0". Because the name
	/// contains "Menu", selecting a button does not trigger the outside-click close in Update.
	/// </summary>
	private const string M_MENU_BUTTON_NAME_STUB = "MenuButton";

	public delegate void SignalOnVisibleChangeHandler(bool isVisible);
    public event SignalOnVisibleChangeHandler SignalOnVisibleChange;

	public delegate void SignaOnBtnHandler(MenuBtnType type);
    public event SignaOnBtnHandler SignalOnClickBtn;

	public Image BG;

	public GameObject MenuBtnPrefab;

	/// <summary>
	/// Background height read in Awake before any button exists; it is the base that the button
	/// layout and the final background size are built on.
	/// </summary>
	private float m_minHeight;
	/// <summary>
	/// Height and padding stay zero until the first button is created in _createButton, which sets
	/// them from MenuButton's size.
	/// </summary>
	private float m_btnHeight = 0f;
	private float m_padding = 0f;
	private List<MenuButton> m_btns;


	private MenuType m_type;
	public MenuType Type {
		get {	return m_type; }
		set {
			// Setting the type it already has returns early, so the buttons are not rebuilt.
			if (m_type == value) {
				return;
			}
			m_type = value;
			_createButtons();
		}
	}

	public bool IsVisible {
		get {
			return (BG != null && BG.gameObject.activeSelf);
		}
		set {

			//Do not show the menu during the game's end as FacebookReportDialog is bigger and this leads to several issues.
			if (value && FSM.CurrState != null && FSM.CurrState.Name == "EndLevel") {
				return;
			}

			if (BG != null) {

				BG.gameObject.SetActive(value);
			}
			foreach(MenuButton btn in m_btns) {
				btn.gameObject.SetActive(value);
			}
			if (SignalOnVisibleChange != null) {
				SignalOnVisibleChange(value);
			}
		}
	}	

	public void Awake() {
		if (BG == null) {
			BG = this.gameObject.GetComponent<Image>();
			if(BG == null) {
                Debug.LogError("Can't find the BG component for the Menu");
                return;
			}
		}

		m_btns = new List<MenuButton>();
		m_minHeight = BG.rectTransform.rect.height;
		// Hides the background and raises SignalOnVisibleChange(false) for any subscriber already
		// attached; no buttons exist yet.
		IsVisible = false;
	}

	public void OnDestroy() {

		SignalOnClickBtn = null;
		SignalOnVisibleChange = null;

		foreach(MenuButton btn in m_btns) {
			btn.SignalOnClick -= _onClickButton;
		}

		BG = null;
		MenuBtnPrefab = null;
		m_btns = null;
	}

	public void Update() {

		if (IsVisible == false) {
			return;
		}
		// Checks on every frame while the left button is held, not just on the first frame of the
		// press.
		if (Input.GetMouseButton(0) == false) {
			return;
		}

		GameObject selectedGO = EventSystem.current.currentSelectedGameObject;
		// Detects a selection outside the menu by name: a selection whose name contains "Menu"
		// keeps the menu open, and no selection or any other object closes it.
		if (selectedGO == null || selectedGO.name.IndexOf(M_MENU_NAME_STUB) == -1) {
			IsVisible = false;
			return;
		}

	}

	private void _createButtons() {
		MenuBtnType[] menu = null;
		if (m_type == MenuType.GAME) {
			menu = M_GAME_MENU;
		}

		// Only GAME has a button list, so any other type destroys every button and leaves the list
		// empty.
		if (menu == null || menu.Length == 0) {

			foreach(MenuButton btn in m_btns) {
				GameObject.Destroy(btn.gameObject);
			}
			m_btns.Clear();
			return;
		}

		int currMenuBtns = m_btns.Count;
		// Removes extra buttons from the end; for example, 6 existing and 4 wanted removes index 5
		// and then index 4.
		for(int i = currMenuBtns - 1, n = menu.Length; i >= n; i--) {
			GameObject.Destroy(m_btns[i].gameObject);
			m_btns.RemoveAt(i);
		}

		int idx = 0;
		foreach(MenuBtnType btn in menu) {
			MenuBtnType btnType = btn;
			if (btn == MenuBtnType.SOUND_ON && SoundManager.IsSFXAudible == false) {
				btnType = MenuBtnType.SOUND_OFF;
			}
			else if (btn == MenuBtnType.MUSIC_ON && SoundManager.IsMusicAudible == false) {
				btnType = MenuBtnType.MUSIC_OFF;
			}

			// Existing buttons get the new type in place, and only the ones still missing are
			// instantiated.
			if (idx < m_btns.Count) {
				m_btns[idx].Type = btnType;
			}
			else {
                _createButton(btnType);
			}

            idx++;
		}

		float y = 0f;

		// In portrait the first button sits one padding below the origin; in landscape it also
		// drops half the background height and half a button height.
		if (Main.instance.IsPortrait) {
			y = -m_padding;
		}
		else {
			y = -m_minHeight * .5f - MenuButton.Height * .5f - m_padding;
		}

        
        bool isVisible = IsVisible;
		foreach(MenuButton btn in m_btns) {
			if (btn.Image != null) {
				btn.Image.rectTransform.localPosition = new Vector3(0, y);
			}
			// Each later button moves down by one step; a 40-unit button gives 16 padding, so the
			// step is 56.
			y -= m_btnHeight + m_padding;
			btn.gameObject.SetActive(isVisible);
		}

		// For example, 4 buttons with height 40, padding 16 and minimum height 100 give 56*4 + 50
		// = 274, or 290 in landscape. The background's bottom offset is set to the negative of
		// this, so it grows downward to cover the buttons.
		float targetY = (m_btnHeight + m_padding)*m_btns.Count + m_minHeight*.5f;
		if (Main.instance.IsPortrait == false) {
			targetY += m_padding;
		}
		BG.rectTransform.offsetMin = new Vector2(BG.rectTransform.offsetMin.x, -targetY); 
	}

	private void _createButton(MenuBtnType type) {
		// The new object is parented while keeping its world position, so the image scale is reset
		// to one just after.
		GameObject go = (GameObject)GameObject.Instantiate(MenuBtnPrefab, Vector3.zero, Quaternion.identity);
		go.name = M_MENU_BUTTON_NAME_STUB + m_btns.Count;
		go.transform.SetParent(this.gameObject.transform, true);

		MenuButton btn = go.GetComponent<MenuButton>();
		if (btn == null) {
			Debug.LogError("Can't create a MenuButton as the prefab "+MenuBtnPrefab+" didn't contain one");
			return;
		}

		if (btn.Image != null) {
			btn.Image.rectTransform.localScale = Vector3.one;
		}

		// Only the first button created sets these: the height is the larger of MenuButton.Width
		// and MenuButton.Height, and the padding is 40% of it.
		if (m_btnHeight == 0f) {
			m_btnHeight = MenuButton.Width > MenuButton.Height ? MenuButton.Width:MenuButton.Height;
			m_padding = m_btnHeight*.4f;
		}

        btn.Type = type;
        btn.SignalOnClick += _onClickButton;
        m_btns.Add(btn);
	}

	/// <summary>
	/// Passes the clicked button's type on to SignalOnClickBtn subscribers.
	/// </summary>
	private void _onClickButton(MenuBtnType type) {
		if (SignalOnClickBtn != null) {
			SignalOnClickBtn(type);
		}
	}
}
