/*
 * Links the current account to Facebook from Settings. It makes sure the social layer is
 * initialised and logged in, then asks the Catapult user connection whether the Facebook ID
 * already has an account. A new ID goes on to ConnectFacebook; an existing one shows a yes/no
 * dialog that can merge the accounts. Each server request subscribes its handler just before the
 * call and the handler unsubscribes itself, while End and Destroy unsubscribe both handlers in
 * case the state exits mid-request. A merge stores the returned session data and restarts through
 * Disconnect then Init; a null reply or a mismatched ID goes to Error.
 */
using UnionAssets.FLE;
using UnityEngine;
using ObvoVan;

public class StateLinkToFacebook : State
{

	public StateLinkToFacebook() : base("LinkToFacebook")
	{
	}

	public override void Destroy()
	{
        if (Main.instance != null && Main.instance.CatapultUser != null)
        {
            Main.instance.CatapultUser.SignalOnMergeFB -= new UserCatapultConnection.SignalOnMergeFBHandler(this._onMergeFacebook);
            Main.instance.CatapultUser.SignalOnCheckFBExist -= new UserCatapultConnection.SignalOnCheckFBExistHandler(this._onCheckFBExist);
        }

        base.Destroy();
	}

	public override void Begin(object arg)
	{
        if (Main.instance.Social.IsLoggedIn)
        {
            this._checkFacebookAccount();
        }
        else
        {
            // Set before the login flow and cleared by DisconnectedManager.Clear when the login
            // callback returns.
            DisconnectedManager.NEXT_SCENE_NAME = "Settings";
            DisconnectedManager.NEXT_STATE_NAME = "LinkToFacebook";

            if (!Main.instance.Social.IsInited)
            {
                Main.instance.Social.Init(this._onSocialInited);
            }
            else
            {
                this._onSocialInited();
            }
        }
	}

	public override void End()
	{
        if (Main.instance != null && Main.instance.CatapultUser != null)
        {
            Main.instance.CatapultUser.SignalOnMergeFB -= new UserCatapultConnection.SignalOnMergeFBHandler(this._onMergeFacebook);
            Main.instance.CatapultUser.SignalOnCheckFBExist -= new UserCatapultConnection.SignalOnCheckFBExistHandler(this._onCheckFBExist);
        }
	}

    private void _onSocialInited()
    {
        if (!Main.instance.Social.IsLoggedIn)
        {
            Main.instance.Social.Login(this._onSocialLogin);
        }
        else
        {
            this._onSocialLogin(true);
        }
    }

    private void _onSocialLogin(bool success)
    {
        // Login can finish after the FSM has left this state; the late callback then does nothing.
        if (FSM.CurrState != this)
        {
            return;
        }

        DisconnectedManager.Clear();

        if (!success)
        {
            // A failed or cancelled login goes back to the state that opened this one.
            FSM.ReturnToPreviousState();
            return;
        }

        this._checkFacebookAccount();
    }

    private void _checkFacebookAccount()
    {
        Main.instance.CatapultUser.SignalOnCheckFBExist += new UserCatapultConnection.SignalOnCheckFBExistHandler(this._onCheckFBExist);
        Main.instance.CatapultUser.CheckFBExist(Main.instance.Social.UserID);
    }

    private void _onCheckFBExist(string facebookID, bool isExist)
    {
        Main.instance.CatapultUser.SignalOnCheckFBExist -= new UserCatapultConnection.SignalOnCheckFBExistHandler(this._onCheckFBExist);

        // A reply for an ID other than the logged-in user's goes to Error rather than being acted
        // on.
        if (facebookID != Main.instance.Social.UserID)
        {
            Gem.FSM.ChangeState("Error", "[StateLinkToFacebook] Error when we try to check if the fb exist cause the fb returned by server is:" + facebookID + " and the actual facebook id is:" + Main.instance.Social.UserID);
            return;
        }

        if (isExist)
        {
            AndroidDialog dialog = AndroidDialog.Create(
                 Gem.Localise.Get(LocaliseConstants.SETTINGS_MERGE_FB_TITLE),
                Gem.Localise.Get(LocaliseConstants.SETTINGS_MERGE_FB_BODY),
                Gem.Localise.Get(LocaliseConstants.YES),
                Gem.Localise.Get(LocaliseConstants.NO));

            dialog.addEventListener("complete", this._onDialogLinkFacebookClose);
        }
        else
        {
            Main.instance.Tracking.TrackLinkFacebook();
            // The previous state's name is passed as ConnectFacebook's argument.
            Gem.FSM.ChangeState("ConnectFacebook", FSM.PrevState.Name);
        }
    }

    private void _onDialogLinkFacebookClose(CEvent e)
    {
        e.dispatcher.removeEventListener("complete", this._onDialogLinkFacebookClose);

        // The index of the yes button depends on the dispatcher: 0 for an AndroidDialog, 1 for any
        // other dispatcher.
        bool isYesBtn = e.dispatcher is AndroidDialog ? (int)e.data == 0 : (int)e.data == 1;

        if (isYesBtn)
        {
            this._mergeToFacebook();
        }
        else
        {
            // Checked because the dialog can close after the FSM has already moved on.
            if (Gem.FSM.CurrState == this)
            {
                Gem.FSM.ReturnToPreviousState();
            }
        }
    }

    private void _mergeToFacebook()
    {
        FacebookDTO facebook = new FacebookDTO();
        facebook.AccessToken = Main.instance.Social.AccessToken;
        facebook.FacebookID = Main.instance.Social.UserID;

        Main.instance.CatapultUser.SignalOnMergeFB += new UserCatapultConnection.SignalOnMergeFBHandler(this._onMergeFacebook);
        Main.instance.CatapultUser.MergeFBAccount(facebook);
    }

    private void _onMergeFacebook(FacebookDTO facebookDTO)
    {
        Main.instance.CatapultUser.SignalOnMergeFB -= new UserCatapultConnection.SignalOnMergeFBHandler(this._onMergeFacebook);

        if (facebookDTO == null)
        {
			Gem.FSM.ChangeState ("Error", "[StateLinkToFacebook] In _onMergeFacebook, but we don't have a facebookDTO");
            return;
        }

        // The returned session data is applied only if the merge reply matches the logged-in ID.
        if (facebookDTO.FacebookID == Main.instance.Social.UserID)
        {
			Main.instance.Player.FacebookID = facebookDTO.FacebookID;

			PlayerSave playerSave = PlayerSave.Get();
			playerSave.SessionToken = facebookDTO.SessionToken;
			playerSave.UserKey = facebookDTO.Key;
			playerSave.UserGolfUID = facebookDTO.GolfUID;
			playerSave.Save ();

			Main.instance.Tracking.TrackLinkFacebook();

			// The reconnect reason is set on the Disconnect state before entering it, with "Init"
			// as the argument.
			StateDisconnect stateDisconnect = Gem.FSM.GetState<StateDisconnect> ();
			stateDisconnect.DisconnectReason = CDisconnectReason.RECONNECTING;
			Gem.FSM.ChangeState ("Disconnect", "Init");
        }
        else
        {
            Gem.FSM.ChangeState("Error", "[StateLinkToFacebook] Error when we received facebook id(" + facebookDTO.FacebookID + ") from com.obvovan.microgolfmulti.server.event.user.MergeFBAccount, the actual facebook id is:" + Main.instance.Social.UserID);
            return;
        }
    }
}
