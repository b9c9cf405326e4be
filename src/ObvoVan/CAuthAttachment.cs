/*
 * Builds and checks the credentials sent when connecting: an app name, the name of a server auth
 * plugin and a string dictionary of that plugin's parameters. Each Add...PluginParams method wipes
 * the dictionary, re-adds the "class" entry and writes the keys its plugin needs, and isValid then
 * checks that the plugin name is known and those keys are present. CConnectParams drives this by
 * setting AuthPluginName and calling the matching Add method.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObvoVan
{
    public class CAuthAttachment : CDTOBase
    {
        [Newtonsoft.Json.JsonIgnore]
        public bool isValid
        {
            // Checks that keys are present, not their values, so a key stored with a null value
            // still passes. Each failing case logs why before returning false; e.g. plugin
            // LoginAuthPlugin with only nickname set fails on the missing hashedpassword.
            get
            {
                // First, check the params
                if (AppName == null || AuthPluginName == null)
                {
                    Debug.LogError("The CAuthAttachment isn't valid as either our app name (" + AppName + ") or authPluginName (" + AuthPluginName + ") haven't been set");
                    return false;
                }
                else if (AuthPluginName == "FacebookAuthPlugin")
                {
                    if (!Data.ContainsKey(KEY_ACCESS_TOKEN))
                    {
                        Debug.LogError("The 'access_token' param is necessary for the " + AuthPluginName); ;
                        return false;
                    }
                    if (!Data.ContainsKey(KEY_FACEBOOK_ID))
                    {
                        Debug.LogError("The 'facebook_id' param is necessary for the " + AuthPluginName); ;
                        return false;
                    }
                }
                else if (AuthPluginName == "LoginAuthPlugin" || AuthPluginName == "RegisterAuthPlugin")
                {
                    if (!Data.ContainsKey(KEY_NICKNAME))
                    {
                        Debug.LogError("The 'nickname' param is necessary for the " + AuthPluginName); ;
                        return false;
                    }
                    if (!Data.ContainsKey(KEY_HASHED_PASSWORD))
                    {
                        Debug.LogError("The 'hashedpassword' param is necessary for the " + AuthPluginName); ;
                        return false;
                    }
                }
                else if (AuthPluginName == "SessionAuthPlugin")
                {
                    if (!Data.ContainsKey(KEY_USER_KEY))
                    {
                        Debug.LogError("The 'user_id' param is necessary for the " + AuthPluginName); ;
                        return false;
                    }
                    if (!Data.ContainsKey(KEY_SESSION_TOKEN))
                    {
                        Debug.LogError("The 'session_token' param is necessary for the " + AuthPluginName); ;
                        return false;
                    }
                }
                else if (AuthPluginName == "TempAuthPlugin")
                {
                    // The temp plugin needs no parameters, so only the two names are checked.
                    return true;
                }
                else
                {
                    Debug.LogError("The authPluginName set (" + AuthPluginName + ") isn't a valid plugin");
                    return false;
                }

                // Reached only by the Facebook, login, register and session branches once both of
                // their keys are found.
                return true;
            }
        }

        private const string KEY_ACCESS_TOKEN = "access_token";
        private const string KEY_DESIRED_USER_KEY = "desired_id"; //Note: only works when logging in as a temporary user
        private const string KEY_FACEBOOK_ID = "facebook_id";
        private const string KEY_HASHED_PASSWORD = "hashedpassword";
        private const string KEY_NICKNAME = "nickname";
        private const string KEY_SESSION_TOKEN = "session_token";
        private const string KEY_TEMP_USER_KEY = "temp_user_id";
        private const string KEY_USER_KEY = "user_id";
        /// <summary>
        /// Stored as the string "true" or "false" by AddFacebookPluginParams.
        /// </summary>
        private const string KEY_CREATE_NEW_ACCOUNT = "create_new_account";

        public string AppName;
        public string AuthPluginName;

        /// <summary>
        /// Starts empty, without the "class" entry; that entry appears only after Clear or an
        /// Add...PluginParams call, and Destroy sets the field to null.
        /// </summary>
        public Dictionary<string, string> Data = new Dictionary<string, string>();

        public CAuthAttachment() { ServerClassName = "com.obvovan.catapult.server.auth.AuthAttachment"; }

        /// <summary>
        /// After this Data is null; a later Clear or Add...PluginParams call creates a new
        /// dictionary.
        /// </summary>
        public override void Destroy()
        {
            Clear();

            Data = null;
        }

        /// <summary>
        /// Leaves Data holding only the "class" entry.
        /// </summary>
        public void Clear()
        {
            AppName = null;
            AuthPluginName = null;

            _clearData();
        }

        /// <summary>
        /// Add another custom param to this attachment
        /// </summary>
        public void AddDataParam(string key, string value)
        {
            // Indexer assignment, so an existing key is overwritten instead of throwing. Call this
            // after the Add...PluginParams methods, since those wipe any custom params.
            Data[key] = value;
        }

        /// <summary>
        /// Always writes facebook_id, access_token and create_new_account; nickname and
        /// temp_user_id only when they are non-null.
        /// </summary>
        public void AddFacebookPluginParams(string facebookID, string accessToken, string nickname = null, string tempUserKey = null, bool createNewAccount = true)
        {
            _clearData();

            Data[KEY_FACEBOOK_ID] = facebookID;
            Data[KEY_ACCESS_TOKEN] = accessToken;
            Data[KEY_CREATE_NEW_ACCOUNT] = createNewAccount ? "true" : "false";

            if (nickname != null) Data[KEY_NICKNAME] = nickname;

            if (tempUserKey != null) Data[KEY_TEMP_USER_KEY] = tempUserKey;
        }

        public void AddLoginPluginParams(string nickname, string hashedPassword, string tempUserKey = null)
        {
            _clearData();

            Data[KEY_NICKNAME] = nickname;
            Data[KEY_HASHED_PASSWORD] = hashedPassword;

            if (tempUserKey != null) Data[KEY_TEMP_USER_KEY] = tempUserKey;
        }

        /// <summary>
        /// Register also takes Facebook credentials; they are stored only when given, and isValid
        /// does not require them.
        /// </summary>
        public void AddRegisterPluginParams(string nickname, string hashedPassword, string tempUserKey = null, string facebookID = null, string accessToken = null)
        {
            _clearData();

            Data[KEY_NICKNAME] = nickname;
            Data[KEY_HASHED_PASSWORD] = hashedPassword;

            if (tempUserKey != null) Data[KEY_TEMP_USER_KEY] = tempUserKey;

            if (facebookID != null) Data[KEY_FACEBOOK_ID] = facebookID;
            if (accessToken != null) Data[KEY_ACCESS_TOKEN] = accessToken;
        }

        public void AddSessionPluginParams(string userKey, string sessionToken, string tempUserKey = null)
        {
            _clearData();

            Data[KEY_USER_KEY] = userKey;
            Data[KEY_SESSION_TOKEN] = sessionToken;

            if (tempUserKey != null) Data[KEY_TEMP_USER_KEY] = tempUserKey;
        }

        /// <summary>
        /// Leaves only the "class" entry, plus desired_id when one is given.
        /// </summary>
        public void AddTempPluginParams(string desiredUserKey = null)
        {
            _clearData();

            if (desiredUserKey != null) Data[KEY_DESIRED_USER_KEY] = desiredUserKey;
        }

        /// <summary>
        /// Reuses the dictionary when there is one, else creates it, then adds class =
        /// java.util.HashMap, so every plugin parameter set carries that entry.
        /// </summary>
        private void _clearData()
        {
            if (Data != null) Data.Clear();
            else Data = new Dictionary<string, string>();

            AddDataParam("class", "java.util.HashMap");
        }

    }
}
