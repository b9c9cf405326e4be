/*
 * Gathers what a connection needs: app name, host, ports, socket kind and an owned
 * CAuthAttachment. The AuthUsing... methods pick an auth plugin, fill its parameters and return
 * this for chaining, and each call replaces what an earlier one set. Example: new
 * CConnectParams("app").AuthUsingLogin("nick", "hash") leaves plugin LoginAuthPlugin with data
 * class, nickname and hashedpassword.
 */
namespace ObvoVan
{
    public class CConnectParams
    {
        /// <summary>
        /// Proxies the attachment's AppName; once Destroy has cleared the attachment, reads return
        /// null and writes are dropped.
        /// </summary>
        public string AppName
        {
            get
            {
                return AuthAttachment != null ? AuthAttachment.AppName : null;
            }

            set
            {
                if (AuthAttachment != null) AuthAttachment.AppName = value;
            }
        }
        public string Host;
        public int[] Ports;

        /// <summary>
        /// Set once in the constructor and set to null only by Destroy.
        /// </summary>
        public CAuthAttachment AuthAttachment { get; private set; }

        public bool IsHTTPSocket;

        public CConnectParams(string appName, string host = null, int[] ports = null, bool isHTTPSocket = false)
        {
            AuthAttachment = new CAuthAttachment();

            AppName = appName; // As it affects the auth attachment, set it after the attachment is created

            Host = host;
            Ports = ports;

            IsHTTPSocket = isHTTPSocket;
        }

        /// <summary>
        /// After this the AuthUsing... methods would dereference a null attachment, so the instance
        /// must not be reused.
        /// </summary>
        public void Destroy()
        {
            if (AuthAttachment != null) AuthAttachment.Destroy();

            Ports = null;

            // Nullify references
            AuthAttachment = null;
        }

        /// <summary>
        /// Optional arguments are passed on unchanged; null ones leave their keys out of the data.
        /// </summary>
        public CConnectParams AuthUsingFacebook(string facebookID, string accessToken, string nickname = null, string tempUserKey = null, bool createNewAccount = true)
        {
            AuthAttachment.AuthPluginName = "FacebookAuthPlugin";
            AuthAttachment.AddFacebookPluginParams(facebookID, accessToken, nickname, tempUserKey, createNewAccount);

            return this;
        }

        public CConnectParams AuthUsingLogin(string nickname, string hashedPassword, string tempUserKey = null)
        {
            AuthAttachment.AuthPluginName = "LoginAuthPlugin";
            AuthAttachment.AddLoginPluginParams(nickname, hashedPassword, tempUserKey);

            return this;
        }

        public CConnectParams AuthUsingRegister(string nickname, string hashedPassword, string tempUserKey = null, string facebookID = null, string accessToken = null)
        {
            AuthAttachment.AuthPluginName = "RegisterAuthPlugin";
            AuthAttachment.AddRegisterPluginParams(nickname, hashedPassword, tempUserKey, facebookID, accessToken);

            return this;
        }

        public CConnectParams AuthUsingSession(string userKey, string sessionToken, string tempUserKey = null)
        {
            AuthAttachment.AuthPluginName = "SessionAuthPlugin";
            AuthAttachment.AddSessionPluginParams(userKey, sessionToken, tempUserKey);

            return this;
        }

        public CConnectParams AuthUsingTempPlayer(string desiredUserKey = null)
        {
            AuthAttachment.AuthPluginName = "TempAuthPlugin";
            AuthAttachment.AddTempPluginParams(desiredUserKey);

            return this;
        }
    }
}
