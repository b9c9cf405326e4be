/*
 * Runs the startup step of the login screen. It makes sure the Login scene is loaded, reads the
 * player's country and language from the device, and registers connect parameters for the LOG
 * restlet. Three readiness flags gate _init, which both the scene-change callback and the locale
 * callback call, so the work runs only when the later of the two arrives. _init sets up tracking,
 * localisation and sound from the saved player data. With a valid save it moves straight to
 * ConnectCatapult; otherwise it shows Facebook and guest buttons whose clicks lead to
 * ConnectFacebook or ConnectCatapult. End releases the scene subscription, button listeners and
 * tweens.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ObvoVan;

public class StateInit : State
{
    private const float M_TWEEN_SPEED = 1f;

    private LoginUIController m_loginUIController;

    /// <summary>
    /// Tweens that Update advances every frame; each is destroyed once finished, or by End.
    /// </summary>
    private List<Tween> m_tweens;

    /// <summary>
    /// Readiness flags read by _init; all three must be true before it does anything.
    /// </summary>
    private bool m_hasSceneChanged;
    private bool m_hasGottenLang;
    private bool m_hasGottenCountry;

    public StateInit()
        : base("Init")
    {
        this.m_tweens = new List<Tween>();
    }

    /// <summary>
    /// Calls End first so the scene subscription, button listeners and tweens are released before
    /// the references are dropped; End checks m_tweens for null, so it can run again after this.
    /// </summary>
    public override void Destroy()
    {
        base.Destroy();
        this.End();
        this.m_loginUIController = null;
        this.m_tweens = null;
    }

    public override void Begin(object arg)
    {
        // Reset on every Begin, so a re-entered state waits again for both the scene and the
        // locale.
        this.m_hasSceneChanged = false;
        this.m_hasGottenLang = true;
        this.m_hasGottenCountry = true;
        this.m_hasGottenLang = false;
        this.m_hasGottenCountry = false;

        // If Login is already loaded no change signal will come, so the handler is called
        // directly; otherwise the handler is subscribed before ChangeScene so the signal cannot be
        // missed.
        if (Gem.Scene.CurrSceneName != "Login")
        {
            Gem.Scene.SignalOnSceneChanged += new SceneController.SignalOnSceneChangedHandler(this._onSceneChanged);
            Gem.Scene.ChangeScene("Login", false);
        }
        else
        {
            this._onSceneChanged(Gem.Scene.CurrSceneName);
        }

        // A country found by location takes priority, because setting m_hasGottenCountry stops the
        // locale callback from overwriting it.
        string country = AndroidLocationUtil.GetCountry2CharISO();
        if (country != null)
        {
            Debug.Log("[StateInit] Got the player's country via the AndroidLocationUtil: " + country);
            Main.instance.Country = country;
            this.m_hasGottenCountry = true;
        }

        // Subscribed before LoadLocaleInfo so a callback that fires at once is still caught; the
        // handler removes itself after one call.
        AndroidNativeUtility.instance.LocaleInfoLoaded += new Action<AN_Locale>(this._onLocaleInfoLoaded);
        AndroidNativeUtility.instance.LoadLocaleInfo();

        // Connect parameters are added only once, so a repeated Begin leaves the existing LOG
        // entry in place.
        if (!Gem.Catapult.Restlet.HasConnectParams(CRestletType.LOG))
        {
            CRestletParams restletParams = new CRestletParams(
                CRestletType.LOG,
                CatapultConstants.GAME_ROOT_CONTEXT,
                CatapultConstants.IP,
                CRestletType.LOG.GetDefaultPort(),
                CatapultConstants.CLIENT_LOG_USERNAME,
                CatapultConstants.CLIENT_LOG_PASSWORD,
                false);
                Gem.Catapult.Restlet.AddConnectParams(restletParams);
        }

    }

    public override void Update()
    {
        // Walks backward so RemoveAt(i) never shifts an element that has not been visited yet.
        for (int i = this.m_tweens.Count - 1; i >= 0; --i)
        {
            Tween tween = this.m_tweens[i];
            tween.Update();
            if (tween.IsFinished)
            {
                tween.Destroy();
                this.m_tweens.RemoveAt(i);
            }
        }
    }

    public override void End()
    {
        // Guarded because End also runs from Destroy, when Gem or its scene controller may already
        // be gone.
        if (Gem.HasInstance && Gem.Scene != null)
        {
            Gem.Scene.SignalOnSceneChanged -= new SceneController.SignalOnSceneChangedHandler(this._onSceneChanged);
        }

        if (this.m_loginUIController != null)
        {
            if (this.m_loginUIController.BtnFacebookConnect != null)
            {
                this.m_loginUIController.BtnFacebookConnect.onClick.RemoveAllListeners();
            }
            if (this.m_loginUIController.BtnPlayAsGuest != null)
            {
                this.m_loginUIController.BtnPlayAsGuest.onClick.RemoveAllListeners();
            }
        }

        if (this.m_tweens != null)
        {
            foreach (Tween tween in this.m_tweens)
            {
                tween.Destroy();
            }
            this.m_tweens.Clear();
        }

        this.m_loginUIController = null;
    }

    /// <summary>
    /// Signals for other scenes are ignored; only Login marks the scene as ready.
    /// </summary>
    private void _onSceneChanged(string sceneName)
    {
        if (sceneName != "Login")
        {
            return;
        }

        this.m_hasSceneChanged = true;
        this._init();
    }

    private void _onLocaleInfoLoaded(AN_Locale locale)
    {
        // Unsubscribes first, so the locale is handled at most once per subscription.
        AndroidNativeUtility.instance.LocaleInfoLoaded -= new Action<AN_Locale>(this._onLocaleInfoLoaded);

        if (locale != null)
        {
            Debug.Log(string.Format(
                  "[StateInit] Got the player's locale info - language code: {0}, country code: {1} (have we already gotten the country code: {2})",
                  locale.LanguageCode,
                  locale.CountryCode,
                  this.m_hasGottenCountry));

            if (locale.LanguageCode != null)
            {
                Main.instance.Lang = locale.LanguageCode;
            }
            // The locale's country is used only if the location lookup found none, e.g. location
            // "FR" and locale "CA" keeps "FR".
            if (locale.CountryCode != null && !this.m_hasGottenCountry)
            {
                Main.instance.Country = locale.CountryCode;
            }
        }

        // Both flags are set even when the locale or its codes are null, so a failed lookup never
        // blocks _init; Main keeps its previous Lang and Country.
        this.m_hasGottenLang = true;
        this.m_hasGottenCountry = true;
        this._init();
    }

    private void _init()
    {
        if (!this.m_hasSceneChanged || !this.m_hasGottenLang || !this.m_hasGottenCountry)
        {
            return;
        }

        string lang = Main.instance.Lang;
        string country = Main.instance.Country;

        PlayerSave playerSave = PlayerSave.Get();
        bool isDirty = false;
        // Creates the tracking ID only once, from the UTC timestamp and a random number, and then
        // keeps it in the save.
        if (playerSave.TrackingUID == null)
        {
            playerSave.TrackingUID = "UID_" + DateTime.Now.GetUTCFlashTimestamp() + "_" + UnityEngine.Random.Range(0, int.MaxValue);
            isDirty = true;
        }

        if (Main.instance.SessionNum == -1)
        {
            // Post-increment: Main gets the stored count and the save keeps count+1, e.g. stored 4
            // gives session 4 and saves 5. Once set, SessionNum is no longer -1, so this runs once
            // per run.
            Main.instance.SessionNum = playerSave.SessionNum++;
            isDirty = true;
        }

        // Writes the save only when a tracking ID or session number was assigned.
        if (isDirty)
        {
            playerSave.Save();
        }

        Main.instance.Tracking.Init(playerSave.TrackingUID, country, lang, CurrentiOSBundleVersion.IPhoneBundleIdentifier, CurrentiOSBundleVersion.Version, true);
        Main.instance.Tracking.TrackLoad();

        // Only the bare "zh" becomes "zh-CN" for localisation; tracking has already received the
        // unmapped code.
        if (lang == "zh")
        {
            lang = "zh-CN";
        }
        Gem.Localise.ChangeLang(lang);

        // The saved on/off settings map to full volume (1) or mute (0).
        Gem.SoundManager.SFXVol = playerSave.SoundOn ? 1 : 0;
        Gem.SoundManager.MusicVol = playerSave.MusicOn ? 1 : 0;

        // The cast needs the current UI controller to be the Login scene's LoginUIController, or
        // it throws InvalidCastException.
        this.m_loginUIController = (LoginUIController)Main.instance.CurrUIController;
        this.m_loginUIController.SetLocalisedText();
        this.m_loginUIController.HideText();

        if (!playerSave.IsValid)
        {
            this._showConnectButtons();
        }
        else
        {
            Debug.Log("[StateInit] We already have a session; connecting directly");
            ConnectCatapultData arg = new ConnectCatapultData();
            arg.PlayerSave = playerSave;
            FSM.ChangeState("ConnectCatapult", arg);
        }
    }

    /// <summary>
    /// Enables, shows and wires both buttons; End removes these listeners with RemoveAllListeners.
    /// </summary>
    private void _showConnectButtons()
    {
        this._enableButtons(true);

        this.m_loginUIController.FacebookBtnContainer.gameObject.SetActive(true);
        this.m_loginUIController.BtnPlayAsGuest.gameObject.SetActive(true);

        this.m_loginUIController.BtnFacebookConnect.onClick.AddListener(new UnityEngine.Events.UnityAction(this._onClickFB));
        this.m_loginUIController.BtnPlayAsGuest.onClick.AddListener(new UnityEngine.Events.UnityAction(this._onClickGuest));

        Main.instance.ManageRaycasts(true);
    }

    private void _onClickFB()
    {
        // Both buttons are disabled before the state change so a second tap cannot start another
        // transition.
        this._enableButtons(false);
        Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1f);
        Debug.Log("[StateInit] Logging in to Facebook to connect using our social profile");
        FSM.ChangeState("ConnectFacebook", "ConnectCatapult");
    }

    private void _onClickGuest()
    {
        this._enableButtons(false);
        Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1f);
        Debug.Log("[StateInit] Connecting as a guest");
        // Guest connect passes a ConnectCatapultData with no PlayerSave, unlike the valid-save
        // path in _init.
        ConnectCatapultData arg = new ConnectCatapultData();
        FSM.ChangeState("ConnectCatapult", arg);
    }

    /// <summary>
    /// The null checks let this run before the controller is set or after End has cleared it.
    /// </summary>
    private void _enableButtons(bool enable)
    {
        if (this.m_loginUIController != null)
        {
            if (this.m_loginUIController.BtnFacebookConnect != null)
            {
                this.m_loginUIController.BtnFacebookConnect.interactable = enable;
            }
            if (this.m_loginUIController.BtnPlayAsGuest != null)
            {
                this.m_loginUIController.BtnPlayAsGuest.interactable = enable;
            }
        }
    }
}
