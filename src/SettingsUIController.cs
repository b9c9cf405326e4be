using UnityEngine;
using UnityEngine.UI;
using static ObvoVan.Gem;
/// <summary>
/// Screen of settings of the settings overlay screen; it displays the specific UI elements; it gets the messages of the system and shows it to user
/// </summary>
public class SettingsUIController : UIControllerBase
{
	//============================================================================
	// public
	//============================================================================

	/// <summary>
	/// The back button
	/// </summary>
	public Button BtnBack;

	/// <summary>
	/// The money bar prefab
	/// </summary>
	public MoneyBarDisplayer MoneyBar;

	/// <summary>
	/// The music check button
	/// </summary>
	public BtnCheck BtnMusic;

	/// <summary>
	/// The sounds check button
	/// </summary>
	public BtnCheck BtnSounds;

	/// <summary>
	/// The notifications check button
	/// </summary>
	public BtnCheck BtnNotifications;

	/// <summary>
	/// The accept challenge check button
	/// </summary>
	public BtnCheck BtnAcceptChallenge;

	/// <summary>
	/// The facebook button
	/// </summary>
	public BtnAction BtnFacebook;

	/// <summary>
	/// The support button
	/// </summary>
	public BtnAction BtnSupport;

	/// <summary>
	/// The version
	/// </summary>
	public Text TxtVersion;

	//============================================================================
	// public methods
	//============================================================================

	/// <summary>
	/// Inits this instance of the settings UI
	/// </summary>
	public override void Start()
	{
		// Base Start subscribes the incoming challenge popup before this screen fills its own
		// widgets.
		base.Start();

		// Init check buttons (with true or false)
		// Check if the setting music is enable at the Start through the SoundManager
		this.BtnMusic.Init(Localise.Get(LocaliseConstants.SETTINGS_MUSIC), SoundManager.MusicVol != 0f);
		// Check if the setting sounds is enable at the Start through the SoundManager
		this.BtnSounds.Init(Localise.Get(LocaliseConstants.SETTINGS_SOUNDS), SoundManager.SFXVol != 0f);
		// The notification toggle reads the saved player preference, while music and sounds read
		// the live volumes, so a zero volume shows as off.
		PlayerSave playerSave = PlayerSave.Get();
		this.BtnNotifications.Init(Localise.Get(LocaliseConstants.SETTINGS_NOTIFICATIONS), playerSave.HasAcceptedDailyBonusNotification);
		// Only ACCEPT_ALL shows as checked; any other invitation status leaves the toggle off.
		this.BtnAcceptChallenge.Init(Localise.Get(LocaliseConstants.SETTINGS_ACCEPT_CHALLENGE), Main.instance.Player.InvitationStatusAsInvitationUserStatus == InvitationUserStatus.ACCEPT_ALL);

		// Update text of facebook (connect or disconect) according to the player's status
		this.UpdateFacebookBtnText();

		// Support
		this.BtnSupport.SetTitle(Localise.Get(LocaliseConstants.SETTINGS_SUPPORT));

		// Version (vXX)
		string textVersion = Localise.Get(LocaliseConstants.SETTINGS_VERSION);
		// The version tag inside the localised text is replaced by the bundle version; if the tag
		// is missing the text stays unchanged.
		textVersion = textVersion.Replace(LocaliseConstants.SETTINGS_VERSION_TAG, CurrentiOSBundleVersion.Version);
		this.TxtVersion.text = textVersion;

		// Money bar from the Main.Init()
		this.MoneyBar.Init(0f); // It's init with no delay as the currency's views are setted in the Awake()
	}

	/// <summary>
	/// Updates the facebook button text.
	/// </summary>
	public void UpdateFacebookBtnText()
	{
		// Connected players see the disconnect label and others the connect label; call this again
		// after a login change, because Start sets it only once.
		this.BtnFacebook.SetTitle(Main.instance.Player.IsFacebookUser ? Localise.Get(LocaliseConstants.SETTINGS_FACEBOOK_DISCONNECT) : Localise.Get(LocaliseConstants.LOGIN_FACEBOOK_CONNECT));
	}

	/// <summary>
	/// Callback when this instance is destroyed
	/// </summary>
	public override void OnDestroy()
	{
		// BtnMusic and TxtVersion are not cleared here, unlike the other references.
		base.OnDestroy();

		this.BtnBack = null;
		this.MoneyBar = null;
		this.BtnSounds = null;
		this.BtnNotifications = null;
		this.BtnFacebook = null;
		this.BtnSupport = null;
		this.BtnAcceptChallenge = null;
	}
}
