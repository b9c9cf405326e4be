/*
 * Drives the login screen. At start it hides the login buttons, the reconnect button and the info
 * text, then fills the localised labels. Callers then use ShowText or HideText for status
 * messages, ShowBadVersionDisplayer for the version panel, and ShowButtonReconnect to swap the
 * login options for the reconnect button. Start runs only Init and does not call base.Start.
 */
using ObvoVan;
using UnityEngine;
using UnityEngine.UI;
//------------------------------------------------------------------------------
public class LoginUIController : UIControllerBase
{
	public Button BtnFacebookConnect;
	public Button BtnPlayAsGuest;
	public Button BtnReconnect;
	public Text TxtButtonFacebook;
	public Text TextPlayAsGuest;
	public Text TxtInfo;
	public Text TxtReconnect;
	public BadVersionDisplayer BadVersionDisplayer;
	public GameObject FacebookBtnContainer;

	public Text TxtRecommended;
	public Text TxtFacebookPost;
	
	public override void Start()
	{
		Init ();
	}
	//------------------------------------------------------	
	public override void Init()
	{
		// The screen starts with the login options, the reconnect button and the info text hidden.
		FacebookBtnContainer.gameObject.SetActive( false );
		BtnPlayAsGuest.gameObject.SetActive(false);
		BtnReconnect.gameObject.SetActive(false);
		TxtInfo.gameObject.SetActive(false);
		
		SetLocalisedText ();
	}	

	//------------------------------------------------------	
	public void SetLocalisedText()
	{
		TxtButtonFacebook.text = Gem.Localise.Get(LocaliseConstants.LOGIN_FACEBOOK_CONNECT);
		TextPlayAsGuest.text = Gem.Localise.Get(LocaliseConstants.LOGIN_AS_GUEST);
		TxtReconnect.text = Gem.Localise.Get(LocaliseConstants.LOGIN_RECONNECT);
		
		// Only these two labels are optional; the other labels and BadVersionDisplayer must be
		// assigned, or this method fails.
		if (TxtRecommended != null) {
			TxtRecommended.text = Gem.Localise.Get (LocaliseConstants.LOGIN_FACEBOOK_RECOMMENDED);
		}

		if (TxtFacebookPost != null) {
			TxtFacebookPost.text = Gem.Localise.Get (LocaliseConstants.LOGIN_FACEBOOK_POST_INFO);
		}

		BadVersionDisplayer.Init (); // Localised text
	}
	//------------------------------------------------------	
	public override void OnDestroy()
	{
		base.OnDestroy ();
		BtnFacebookConnect = null;
		BtnPlayAsGuest = null;
		BtnReconnect = null;
		TxtButtonFacebook = null;
		TextPlayAsGuest = null;
		TxtInfo = null;		
		TxtReconnect = null;
		BadVersionDisplayer = null;
		FacebookBtnContainer = null;		

		TxtRecommended = null;
		TxtFacebookPost = null;
	}
	//------------------------------------------------------
	public void ShowText(string msg)
	{
		TxtInfo.text = msg;
		TxtInfo.gameObject.SetActive(true);
	}
	//------------------------------------------------------	
	public void HideText()
	{
		TxtInfo.gameObject.SetActive(false);
	}
	//------------------------------------------------------
	public void ShowBadVersionDisplayer()
	{
		// The displayer is activated before Show is called on it.
		this.BadVersionDisplayer.gameObject.SetActive(true);
		this.BadVersionDisplayer.Show();
	}
	//------------------------------------------------------	
	public void ShowButtonReconnect(bool show = true)
	{
		// true hides the login options and shows reconnect; false only hides reconnect and leaves
		// the other buttons as they are.
		if(show)
		{
			FacebookBtnContainer.gameObject.SetActive( false );
			BtnPlayAsGuest.gameObject.SetActive(false);
		}		
		
		BtnReconnect.gameObject.SetActive(show);
	}
}
