/*
 * Forwards clicks from the Button component on the same GameObject to the SignalOnClick event, and
 * lets callers set an optional label text.
 */
using UnityEngine;
using UnityEngine.UI;

public class BtnAction : MonoBehaviour {
    public Text Title;

    public event SignaOnClickHandler SignalOnClick;
    public delegate void SignaOnClickHandler();

    public Button Button {
        get;
        private set;
    }
    
    public void Start() {
        // The Button is looked up in Start, so it stays null until Start runs, and stays null on
        // objects without a Button. In that case no click is ever forwarded.
        this.Button = this.GetComponent<Button>();
        if (null != this.Button) {
            this.Button.onClick.AddListener(this._onClick);
        }
    }

    public void OnDestroy() {
        if (null != this.Button) {
            this.Button.onClick.RemoveListener(this._onClick);
        }
        // Setting the event to null drops every subscriber in one step, so handlers are released
        // without needing their own removal.
        this.SignalOnClick = null;
        this.Title         = null;
    }

    public void SetTitle(string title) {
        if (null != this.Title) {
            this.Title.text = title;
        }
    }

    private void _onClick() {
        if (null != this.SignalOnClick) {
            this.SignalOnClick();
        }
    }
}
