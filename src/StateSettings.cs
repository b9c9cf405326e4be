/*
 * Runs the settings screen. Begin binds the back button and each toggle's SignalOnClick to
 * handlers for audio volume, daily bonus notifications, Facebook linking, the support email and
 * challenge invitations, and PlayerSave keeps the audio and notification choices. End unsubscribes
 * all of these, plus any pending notification callback. If DisconnectedManager recorded
 * LinkToFacebook as the next state, Begin moves straight to it and clears that record.
 */
using System;
using UnityEngine;
using static ObvoVan.Gem;

public class StateSettings : ObvoVan.State {
	private SettingsUIController m_settingsUIController;

	public StateSettings() : base("Settings") {
	}

	public override void Update() {
		if(Input.GetKeyDown(KeyCode.Escape)) {
			_onClickBack();
		}
	}

	/// <summary>
	/// Destroy also runs End, so every handler is detached when the state is torn down.
	/// </summary>
	public override void Destroy() {
		base.Destroy();
		End();
	}

	public override void Begin(object arg = null) {
		Main.instance.Tracking.TrackVisitParameters();
		SoundManager.PlayMusic(Main.instance.MainSounds.MUSIC_HOME, 0.8f);
		m_settingsUIController = (SettingsUIController)Main.instance.CurrUIController;
		m_settingsUIController.Init();
		m_settingsUIController.BtnBack.onClick.AddListener(_onClickBack);
		m_settingsUIController.BtnMusic.SignalOnClick += _onClickMusic;
		m_settingsUIController.BtnSounds.SignalOnClick += _onClickSounds;
		m_settingsUIController.BtnNotifications.SignalOnClick += _onClickNotifications;
		m_settingsUIController.BtnFacebook.SignalOnClick += _onClickFacebook;
		m_settingsUIController.BtnSupport.SignalOnClick += _onClickSupport;
		m_settingsUIController.BtnAcceptChallenge.SignalOnClick += _onClickAcceptChallenge;
		// Re-enabled on every entry because _onClickFacebook disables it before leaving for
		// another state.
		m_settingsUIController.BtnFacebook.Button.interactable = true;
		m_settingsUIController.UpdateFacebookBtnText();
		// Resumes a Facebook link that DisconnectedManager left pending; clearing it afterwards
		// keeps the jump from repeating on the next entry.
		if(DisconnectedManager.NEXT_STATE_NAME != null && DisconnectedManager.NEXT_STATE_NAME == "LinkToFacebook") {
			FSM.ChangeState("LinkToFacebook");
			DisconnectedManager.Clear();
		}
	}

	public override void End() {
		if(m_settingsUIController != null) {
			m_settingsUIController.BtnBack.onClick.RemoveAllListeners();
			if(m_settingsUIController.BtnMusic != null) {
				m_settingsUIController.BtnMusic.SignalOnClick -= _onClickMusic;
			}
			if(m_settingsUIController.BtnSounds != null) {
				m_settingsUIController.BtnSounds.SignalOnClick -= _onClickSounds;
			}
			if(m_settingsUIController.BtnNotifications != null) {
				m_settingsUIController.BtnNotifications.SignalOnClick -= _onClickNotifications;
			}
			if(m_settingsUIController.BtnFacebook != null) {
				m_settingsUIController.BtnFacebook.SignalOnClick -= _onClickFacebook;
			}
			if(m_settingsUIController.BtnSupport != null) {
				m_settingsUIController.BtnSupport.SignalOnClick -= _onClickSupport;
			}
			if(m_settingsUIController.BtnAcceptChallenge != null) {
				m_settingsUIController.BtnAcceptChallenge.SignalOnClick -= _onClickAcceptChallenge;
			}
		}

		if(Main.HasInstance && Main.instance.NotificationManager != null) {
			Main.instance.NotificationManager.SignalOnNotificationScheduled -= _onNotificationScheduled;
		}

		m_settingsUIController = null;
	}

	private void _onClickBack() {
		SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK);
		if(m_settingsUIController != null) {
			m_settingsUIController.BtnBack.onClick.RemoveAllListeners();
		}
		if(!Scene.IsChangingScene) {
			Scene.ChangeScene("Home");
		}
	}

	private void _onClickSounds(bool isChecked) {
		SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK);
		// Sound is all or nothing: checked gives volume 1, unchecked gives 0, and the choice is
		// saved at once.
		SoundManager.SFXVol = isChecked ? 1f : 0f;

		PlayerSave save = PlayerSave.Get();
		save.SoundOn = isChecked;
		save.Save();
	}

	private void _onClickMusic(bool isChecked) {
		SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK);
		SoundManager.MusicVol = isChecked ? 1f : 0f;

		PlayerSave save = PlayerSave.Get();
		save.MusicOn = isChecked;
		save.Save();
	}

	private void _onClickNotifications(bool isChecked) {
		SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK);

		// Turning off saves the setting and clears the scheduled notification right away. Turning
		// on subscribes first, then schedules, and the saved value waits for
		// _onNotificationScheduled.
		if(!isChecked) {
			PlayerSave.Get().UpdateDailyBonusNotificationSettings(true, false);

			Main.instance.NotificationManager.ClearDailyBonusNotification();
		} else {
			Main.instance.NotificationManager.SignalOnNotificationScheduled += _onNotificationScheduled;

			Main.instance.NotificationManager.ScheduleDailyBonusNotification();
		}
	}

	private void _onClickFacebook() {
		if(m_settingsUIController != null && m_settingsUIController.BtnFacebook != null) {
			m_settingsUIController.BtnFacebook.Button.interactable = false;
		}
		SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK);

		if(Main.instance.Player.IsFacebookUser) {
			ObvoVan.Gem.FSM.ChangeState("LogoutFacebook");
		} else {
			ObvoVan.Gem.FSM.ChangeState("LinkToFacebook");
		}
	}

	private void _onClickSupport() {
		SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK);

		Player player = Main.instance.Player;

		string lineSpace1 = "\n\n\n";
		string lineSpace2 = String.Empty;

		// Only these assignments count: the body starts directly with the info block and ends with
		// three newlines.
		lineSpace1 = String.Empty;
		lineSpace2 = "\n\n\n";

		// Without a player, uid is -1 and the nickname becomes "Guest-1"; a player with uid 42 and
		// no nickname gives "Guest42".
		long uid = (player != null) ? player.GolfUID : -1;
		string nickname = (player != null && player.GolfNickname != null) ? player.GolfNickname : "Guest" + uid;
		string deviceInfo = SystemInfo.deviceModel + " - " + SystemInfo.deviceType;
		string osInfo = SystemInfo.operatingSystem;
		string memoryInfo = SystemInfo.systemMemorySize + "MB (system) - " + SystemInfo.graphicsMemorySize + "MB (graphics)";
		string separatorInfos = "----------------------------------------";

		string subject = "MicroGolf support query from " + nickname + " (" + uid + ")";
		string body =
			 lineSpace1
			+ separatorInfos
			+ "\nNecessary Info:"
			+ "\n- Nickname: " + nickname
			+ "\n- GolfUID: " + uid
			+ "\n- Device: " + deviceInfo
			+ "\n- OS: " + osInfo
			+ "\n- Memory: " + memoryInfo
			+ "\n"
			+ separatorInfos
			+ lineSpace2;

		ObvoVan.GUIUtil.SendEmail("support@helpdesk.example", subject, body);
	}

	private void _onClickAcceptChallenge(bool isChecked) {
		SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK);

		// Checked accepts all invitations and unchecked refuses all of them.
		Main.instance.CatapultUser.UpdateInvitationStatus(isChecked ? InvitationUserStatus.ACCEPT_ALL : InvitationUserStatus.REFUSE_ALL);
	}

	/// <summary>
	/// Runs once per subscription: it unsubscribes itself, saves whether the player accepted, and
	/// sets the toggle to that answer, so a refusal unchecks it.
	/// </summary>
	private void _onNotificationScheduled(bool wasAccepted) {
		if(Main.HasInstance && Main.instance.NotificationManager != null) {
			Main.instance.NotificationManager.SignalOnNotificationScheduled -= _onNotificationScheduled;
		}

		PlayerSave.Get().UpdateDailyBonusNotificationSettings(true, wasAccepted);

		if(m_settingsUIController != null && m_settingsUIController.BtnNotifications != null) {
			m_settingsUIController.BtnNotifications.Check(wasAccepted);
		}
	}
}
