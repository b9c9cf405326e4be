/*
 * Shows a popup that cannot be skipped, telling the player that a new version is available. Init
 * wires the single button and fills both labels with localised text. Clicking the button opens a
 * store page in the browser, logs a message and hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using static ObvoVan.Gem;

public class BadVersionDisplayer : GamePopup {
    public Text TxtDesc;
    public Button BtnNewVersion;
    public Text TxtButton;

    public override void Awake() {
        base.Awake();

        // This is set after base.Awake, so it replaces any value the base class set there.
        m_canBeSkipped = false;
    }

    public override void OnDestroy() {
        base.OnDestroy();

        if(BtnNewVersion != null) {
            BtnNewVersion.onClick.RemoveAllListeners();
        }

        TxtDesc = null;
        TxtButton = null;
        BtnNewVersion = null;
    }

    public void Init() {
        if(BtnNewVersion != null) {
            // Existing listeners are cleared first, so calling Init more than once still leaves
            // exactly one click handler.
            BtnNewVersion.onClick.RemoveAllListeners();
            BtnNewVersion.onClick.AddListener(_onClickButton);
        }

        if(TxtDesc != null) {
            TxtDesc.text = ObvoVan.Gem.Localise.Get(LocaliseConstants.LOGIN_NEW_VERSION_AVAILABLE);
        }

        if(TxtButton != null) {
            TxtButton.text = ObvoVan.Gem.Localise.Get(LocaliseConstants.LOGIN_DOWNLOAD);
        }
    }

	private void _onClickButton() {

		UnityEngine.Application.OpenURL("https://play.google.com/store/apps/details?id=com.obvovan.MicroGolfMulti");
		UnityEngine.Debug.LogError("[BadVersionDisplayer] Not doing anything, as all other responses are platform specific");
        this.Hide(true, true);
    }
}
