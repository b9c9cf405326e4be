/*
 * Logs the player out: it disconnects Catapult with a RECONNECTING reason, logs out of the social
 * layer if logged in, clears saved player data and reloads the Login scene.
 */
using ObvoVan;

public class StateLogoutFacebook : State
{
    public StateLogoutFacebook()
        : base("LogoutFacebook")
    {
    }

    public override void Begin(object arg = null)
    {
        if (Main.HasInstance && Main.instance.CatapultConnect != null)
        {
			Main.instance.CatapultConnect.Disconnect(CDisconnectReason.RECONNECTING);
        }

        if (Main.instance.Social.IsInited && Main.instance.Social.IsLoggedIn)
        {
            Main.instance.Social.Logout();
        }

        PlayerSave.Get().Clear();

        Gem.Scene.ChangeScene("Login", false);
    }
}
