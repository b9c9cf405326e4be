using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using Newtonsoft.Json;

namespace ObvoVan
{
    public class CRestlet
    {
        /// <summary>
        /// Receives the outcome of a call; it runs only when a callback was passed, on success and
        /// on failure alike.
        /// </summary>
        public delegate void SignalOnRestletHandler(CRestletDTO dto);
        
        /// <summary>
        /// Static, so every CRestlet instance shares one log session ID until a Catapult disconnect
        /// clears it.
        /// </summary>
        private static string m_logSessionID;
        /// <summary>
        /// Takes the first run of three digits from the STATUS response header, e.g. 404 from
        /// "HTTP/1.1 404 Not Found".
        /// </summary>
        private static string m_statusCodeRegEx = "\\d{3}";

        /// <summary>
        /// Used as the log user ID while no user, or no usable nickname or key, is known.
        /// </summary>
        public string LogTempUserID;
        /// <summary>
        /// Created on first read as five random ID characters, a dot and the current UTC time in
        /// yyyy.MM.dd.HH.mm.ss form, then reused for every log until the disconnect handler nulls
        /// it.
        /// </summary>
        public string LogSessionID { get {
                if (m_logSessionID == null) {
                    var dt = System.DateTime.UtcNow;
                    m_logSessionID = CEntityUtil.GenerateRandomID(5, true) + "." + dt.ToString("yyyy.MM.dd.HH.mm.ss");
                }
                return m_logSessionID;
            }}

        /// <summary>
        /// Set to null by Destroy; _call checks this after its request returns to detect that the
        /// instance was destroyed meanwhile.
        /// </summary>
        private List<CRestletParams> m_connectParams;
        /// <summary>
        /// Last redirect seen, kept so that parameters added after the redirect are rewritten too.
        /// </summary>
        private string m_oldCatapultHost;
        private string m_newCatapultHost;

        public CRestlet()
        {
            m_connectParams = new List<CRestletParams>();
            LogTempUserID = CEntityUtil.GenerateTempEntityKey("CUser");
            // Subscribes only when Gem has an instance with a Catapult; otherwise this object gets
            // no redirect or disconnect handling.
            _addCatapultSignals();
        }

        public void Destroy()
        {
            if (m_connectParams != null) {
                m_connectParams.Clear();
            }
            _removeCatapultSignals();
            // Nulling the list makes pending _call coroutines stop without invoking their
            // callbacks.
            m_connectParams = null;
        }

        public void AddConnectParams(CRestletParams connectParams) {
            // Only the most recent redirect is remembered, so a host matching an older redirect's
            // source is kept as is.
            if (m_oldCatapultHost != null&& connectParams.Host == m_oldCatapultHost) {
                Debug.Log("[CRestlet] Our host was redirected, and it matches the connect params for type " + connectParams.Type + ". Changing '" + m_oldCatapultHost + "' to '" + m_newCatapultHost + "'");
                connectParams.Host = m_newCatapultHost;
            }
            m_connectParams.Add(connectParams);
        }

        public bool HasConnectParams(CRestletType type)
        {
            if (m_connectParams != null) {
                foreach (var cp in m_connectParams) {
                    if (cp.Type == type) {
                        return true;
                    }
                }
            }
            return false;
        }

        public void RemoveConnectParams(CRestletType type)
        {
            if (m_connectParams == null) {
                return;
            }
            var cnt = m_connectParams.Count;
            // Removes only the first entry of the type; the loop breaks straight after RemoveAt,
            // so the shifted indices are never visited.
            for (var i = 0; i < cnt; i++) {
                if (m_connectParams[i].Type == type) {
                    m_connectParams.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Nothing is sent until the coroutine runs, and the result reaches the caller only through
        /// the callback.
        /// </summary>
        public void GET(string urlStub, SignalOnRestletHandler callback = null, CRestletType type = CRestletType.SERVICE) {
            Gem.Catapult.StartCoroutine(_call(false, urlStub, null, callback, type));
        }

        public void POST(string urlStub, object data = null, SignalOnRestletHandler callback = null, CRestletType type = CRestletType.SERVICE) {
            Gem.Catapult.StartCoroutine(_call(true, urlStub, data, callback, type));
        }

        public void LogToServer(LogMsg msg, SignalOnRestletHandler callback = null)
        {
            LogToServer(msg.Format(null, true, LogDateOutput.FULL), msg.Level, msg.Timestamp, callback);
        }

        public void LogToServer(string message, LogLevel level, System.DateTime timestamp, SignalOnRestletHandler callback = null)
        {
            // The user ID is the nickname when the user doesn't need one, otherwise the CEntity
            // key, otherwise the temporary ID.
            var user = Gem.Catapult.User;
            string userID = null;
            if (user == null) {
                Debug.LogWarning("[CRestlet] When sending a log to the server, we don't have our user yet, so using a temporary userID");
                userID = LogTempUserID;
            } else {
                if (!user.NeedsNickname) {
                    userID = user.Nickname;
                } else if (user is CEntity) {
                    userID = (user as  CEntity).Key;
                } else {
                    Debug.LogWarning("[CRestlet] When sending a log to the server, the user doesn't have a nickname, as they're not a CEntity, so using a temporary userID");
                    userID = LogTempUserID;
                }
            }
            // Gives a stub of the form /<level>/<userID>/<sessionID>/<timestamp>/<version>/,
            // placed after the LOG type's /logs/Catapult/add/ and the app name; the message is
            // posted as the data field.
            var urlStub = "/" + level + "/" + userID + "/" + LogSessionID + "/" + timestamp.GetUTCFlashTimestamp() + "/" + Gem.Catapult.Version + "/";
            Gem.Catapult.StartCoroutine(_call(true, urlStub, message, callback, CRestletType.LOG));
        }

        private CRestletParams _getConnectParams(CRestletType type) {
            // Returns the first entry of the type, or null.
            foreach (var cp in m_connectParams) {
                if (cp.Type == type) {
                    return cp;
                }
            }
            return null;
        }

        private IEnumerator _call(bool isPost, string urlStub, object data = null, SignalOnRestletHandler callback = null, CRestletType type = CRestletType.SERVICE)
        {
            var connectParams = _getConnectParams(type);
            // Without parameters the call is dropped and the callback never runs.
            if (connectParams == null) {
                Debug.LogError("[CRestlet] Can't call restlet '" + urlStub + "' as we don't have any connect params for type " + type + " (call AddConnectParams() first), is POST: " + isPost);
                yield break;
            }
            if (urlStub[0] != '/') {
                urlStub = "/" + urlStub;
            }
            var protocal = connectParams.ShouldUseHTTPS ? "https://" : "http://";
            var bits = new [] { protocal, connectParams.Host, ":", connectParams.Port.ToString(), type.GetURLStub(), connectParams.AppName, urlStub };
            var url = string.Concat(bits);
            var hasAuth = connectParams.Username != null && connectParams.Password != null;
            WWWForm form = null;
            Dictionary<string, string> headers = null;
            // A form is built for every POST and also for a GET with credentials; since WWW posts
            // whenever it gets post data, such a GET goes out as a POST carrying "{}".
            if (isPost || hasAuth) {
                form = new WWWForm();
                if (data == null) {
                    data = "{}";
                } 
                // Primitives and strings go into the data field as their text; other objects are
                // sent as JSON, and if serialisation throws, the form has no data field at all.
                if (data.GetType().IsPrimitive || data.GetType() == typeof(string)) {
                    form.AddField("data", data + string.Empty);
                } else {
                    string json = null;
                    try {
                        json = JsonConvert.SerializeObject(data);
                    } catch (System.Exception e) {
                        Debug.LogError("[CRestlet] Can't serialise the data '" + data + "': " + e.Message);
                    }
                    if (json != null) {
                        form.AddField("data", json);
                    }
                }
            }
            if (hasAuth) {
                var authString = connectParams.Username + ":" + connectParams.Password;
                var authData = Encoding.ASCII.GetBytes(authString);
                headers = new Dictionary<string, string> ();
                // Basic auth: base64 of the ASCII bytes of username:password.
                headers["Authorization"] = "Basic " + System.Convert.ToBase64String (authData);
                // The form's own headers are copied in, so its content type is still sent
                // alongside the Authorization header.
                foreach (var kvp in form.headers) {
                    headers.Add(kvp.Key, kvp.Value);
                }
            } else if (connectParams.Username != null || connectParams.Password != null) {
                Debug.LogWarning("[CRestlet] Not passing authentication credentials for restlet '" + urlStub + "' as either username (" + connectParams.Username + ") or password (" + (connectParams.Password != null ? "<set>" : "null") + ") is null");
            }
            Debug.Log("[CRestlet] Calling '" + url + "' with data '" + data + "', isPost: " + isPost);
            var postData = form != null ? form.data : null;
            // The header dictionary is only used together with post data, and it exists only when
            // credentials are set.
            var request = (postData != null && headers != null) ? new WWW(url, postData, headers) : (postData != null) ? new WWW(url, postData) : new WWW(url);
            yield return request;
            if (m_connectParams == null) { // we've been destroyed while waiting for a request
                yield break;
            }
            // Success means WWW reported no error text; the HTTP status is parsed separately.
            var success = string.IsNullOrEmpty(request.error);
            if (!success) {
                Debug.LogError("[CRestlet] There was a problem when calling restlet '" + request.url + "': " + request.error);
            } else {
                Debug.Log("[CRestlet] Restlet call '" + url + "' completed");
            }
            if (callback != null) {
                string statusString = string.Empty;
                // Stays 0 when the STATUS header is missing or has no three-digit run.
                int status = 0;
                if (request.responseHeaders != null) {
                    request.responseHeaders.TryGetValue("STATUS", out statusString);
                    if (!string.IsNullOrEmpty(statusString)) {
                        var match = Regex.Match(statusString, m_statusCodeRegEx);
                        var str = match.Value;
                        if (!string.IsNullOrEmpty(str)) {
                            status = int.Parse(str);
                        } else {
                            Debug.LogError("[CRestlet] Couldn't Regex the status code from string '" + statusString + "' for restlet '" + request.url + "'");
                        }
                    }
                }
                var dto = new CRestletDTO();
                dto.Success = success;
                dto.URL = request.url;
                dto.HTTPStatusCode = status;
                // Data stays null on failure, on an empty body, or when the body isn't valid JSON,
                // so callers must check both Success and Data.
                if (dto.Success) {
                    if (!string.IsNullOrEmpty(request.text)) {
                        try {
                            // Untyped deserialisation, so Data holds Json.NET's generic JSON
                            // objects rather than a specific type.
                            dto.Data = JsonConvert.DeserializeObject(request.text);
                        } catch (System.Exception e) {
                            Debug.LogError("[CRestlet] Can't deserialise json '" + request.text + "': " + e.Message);
                        }
                    }
                }
                callback(dto);
            }
        }

        private void _addCatapultSignals() {
            if (Gem.HasInstance && Gem.Catapult != null) {
                Gem.Catapult.SignalOnHostRedirect += _onHostRedirect;
                Gem.Catapult.SignalOnDisconnectCleanUp += _onCatapultDisconnectCleanUp;
            }
        }

        private void _removeCatapultSignals() {
            if (Gem.HasInstance && Gem.Catapult != null) {
                Gem.Catapult.SignalOnHostRedirect -= _onHostRedirect;
                Gem.Catapult.SignalOnDisconnectCleanUp -= _onCatapultDisconnectCleanUp;
            }
        }

        private void _onCatapultDisconnectCleanUp() {
            // Removing before re-adding keeps at most one subscription per signal, since += would
            // otherwise stack duplicates.
            m_logSessionID = null;
            _removeCatapultSignals();
            _addCatapultSignals();
        }

        private void _onHostRedirect(string oldHost, string newHost) {
            // Recorded for AddConnectParams; the loop then rewrites every stored parameter whose
            // host equals the old host.
            m_oldCatapultHost = oldHost;
            m_newCatapultHost = newHost;
            foreach (var cp in m_connectParams) {
                if (cp.Host == oldHost) {
                    Debug.Log("[CRestlet] Our host was redirected, and it matches one of our connect params (type: " + cp.Type + "). Changing '" + oldHost + "' to '" + newHost + "'");
                    cp.Host = newHost;
                }
            }
        }
    }
}
