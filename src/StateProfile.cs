/*
 * Runs the profile screen. Begin tracks the visit, plays the home music, initialises the profile
 * UI and wires the back button. Escape or the back button plays a click and returns to the Home
 * scene, and End removes the button listeners.
 */
using UnityEngine;
using ObvoVan;

public class StateProfile : State
{
    private ProfileUIController m_profileUIController;

    public StateProfile()
        : base("Profile")
    {
    }

    public override void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            this._onClickBack();
        }
    }

    public override void Begin(object arg = null)
    {
        Main.instance.Tracking.TrackVisitProfile();
        Gem.SoundManager.PlayMusic(Main.instance.MainSounds.MUSIC_HOME, 0.8f);

        this.m_profileUIController = (ProfileUIController)Main.instance.CurrUIController;
        this.m_profileUIController.Init();

        this.m_profileUIController.BtnBack.onClick.AddListener(new UnityEngine.Events.UnityAction(this._onClickBack));
    }

    public override void End()
    {
        if (this.m_profileUIController != null)
        {
            this.m_profileUIController.BtnBack.onClick.RemoveAllListeners();
        }
        this.m_profileUIController = null;
    }

    private void _onClickBack()
    {
        Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1);

        if (this.m_profileUIController != null)
        {
            this.m_profileUIController.BtnBack.onClick.RemoveAllListeners();
        }

        if (!Gem.Scene.IsChangingScene)
        {
            Gem.Scene.ChangeScene("Home", false);
        }
    }
}
