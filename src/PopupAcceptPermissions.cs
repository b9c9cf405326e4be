/*
 * Popup that cannot be skipped and asks the player to grant social permissions again. Accepting
 * deletes the current permissions through Main.instance.Social, and the deletion callback logs out
 * if still logged in. Update then waits until FB.IsLoggedIn is false before switching the FSM to
 * the "ConnectFacebook" state.
 */
using UnityEngine;
using static ObvoVan.Gem;
using UnityEngine.UI;

public class PopupAcceptPermissions : GamePopup 
{
	#region Attributes
	public Text		TxtInstruction;

	public Text		TxtBtnAccept;
	public Button	BtnAccept;
	
	/// <summary>
	/// Set once the deletion callback has run; Update polls it together with the login state and
	/// resets it when the state change fires.
	/// </summary>
	private bool				m_startLogout;
	#endregion
	
	#region MonoBehaviour methods
	public override void Awake()
	{
		base.Awake();
		m_canBeSkipped			= false;

		TxtInstruction.text		= Localise.Get(LocaliseConstants.FRIENDS_PERMISSION_NOT_GRANDED);

		TxtBtnAccept.text		= Localise.Get(LocaliseConstants.FRIENDS_ACCEPT_PERMISSIONS);
		BtnAccept.onClick.AddListener(_onClickToAcceptPermissions);
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
		if(BtnAccept != null)
			BtnAccept.onClick.RemoveAllListeners();
		if(Main.HasInstance && Main.instance.Social != null)
			Main.instance.Social.SignalOnPermissionsDeleted		-= _onPermissionsDeleted;
		TxtInstruction			= null;

		TxtBtnAccept			= null;
		BtnAccept				= null;
	}

	public override void Update()
	{
		base.Update();
		if(m_startLogout && !FB.IsLoggedIn)
		{
			m_startLogout		= false;
			FSM.ChangeState("ConnectFacebook", "Friends");
		}
	}
	#endregion
	
	#region Callback
	private void	_onClickToAcceptPermissions()
	{
		// Listeners are removed so a second click cannot start another deletion.
		BtnAccept.onClick.RemoveAllListeners();
		Main.instance.Social.SignalOnPermissionsDeleted		+= _onPermissionsDeleted;
		Main.instance.Social.DeletePermissions();
	}

	/// <summary>
	/// The success flag is not checked, so logout and the later state change follow either way.
	/// </summary>
	private void	_onPermissionsDeleted(bool success)
	{
		Main.instance.Social.SignalOnPermissionsDeleted		-= _onPermissionsDeleted;
		if(Main.instance.Social.IsLoggedIn)
			Main.instance.Social.Logout();
		m_startLogout		= true;
	}
	#endregion
}
