/*
 * A two-state check button. Each click flips between a checked and an unchecked look, then raises
 * SignalOnClick with the new state. The checked state is stored nowhere but the active state of
 * IconCheckOn. Init sets the label and the starting state. Check can also be called directly to
 * change the look without raising the event.
 */
using static ObvoVan.Gem;
using UnityEngine;
using UnityEngine.UI;

public class BtnCheck : MonoBehaviour {
    public Text Title;
    public Image IconCheckOn;
    public Image IconCheckOff;
    public Button Button;
    public Image Background;

    public event SignaOnClickHandler SignalOnClick;
    public delegate void SignaOnClickHandler(bool isChecked);

    private static Color COLOR_GREEN_WHITE     = new Color(0.9490196f, 0.99215686f, 0.9372549f); //#F2FDEF
    private static Color COLOR_TXT_SELECTED    = new Color(0.19607843f, 0.34901962f, 0.20392157f); //#325934
    private static Color COLOR_BG_UNSELECTED   = new Color(0.23529412f, 0.79607844f, 0.4745098f); //#3CCB79


    /// <summary>
    /// Unlike BtnAction, the Button is an inspector field here rather than looked up, so it must be
    /// assigned in the prefab for clicks to register.
    /// </summary>
    public void Start() {
        if(null != this.Button) {
            this.Button.onClick.AddListener(this._onClick);
        }
    }

    public void OnDestroy() {
        if (null != this.Button) {
            this.Button.onClick.RemoveListener(this._onClick);
        }
        this.SignalOnClick = null;
        this.Title         = null;
        this.Button        = null;
        this.IconCheckOn   = null;
        this.IconCheckOff  = null;
        this.Background    = null;
    }

    /// <summary>
    /// Title, Background and both icons are used without null checks, so all four must be assigned
    /// before Init or Check is called.
    /// </summary>
    public void Init(string title, bool isChecked) {
        this.Title.text = title;
        this.Check(isChecked);
    }

    public void Check(bool isChecked) {
        // The checked look uses a light background with dark title text. The unchecked look swaps
        // to a saturated background and reuses the light colour for the text.
        if (isChecked) {
            this.Background.color = COLOR_GREEN_WHITE;
            this.Title.color      = COLOR_TXT_SELECTED;

            this.IconCheckOn.gameObject.SetActive(true);
            this.IconCheckOff.gameObject.SetActive(false);
        } else {
            this.Background.color = COLOR_BG_UNSELECTED;
            this.Title.color      = COLOR_GREEN_WHITE;

            this.IconCheckOn.gameObject.SetActive(false);
            this.IconCheckOff.gameObject.SetActive(true);
        }
    }

    private void _onClick() {
        // The new state is the opposite of the icon's current activeSelf. For example, with
        // IconCheckOn active, Check(false) runs and the handler then receives false.
        this.Check(!this.IconCheckOn.gameObject.activeSelf);

        if (null != this.SignalOnClick) {
            this.SignalOnClick(this.IconCheckOn.gameObject.activeSelf);
        }
    }
}
