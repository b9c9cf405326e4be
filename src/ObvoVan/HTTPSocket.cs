/*
 * Implements the socket with plain HTTP requests: each published event is a POST to the host's
 * /catapult/json/ endpoint through Unity's WWW on Gem.Catapult. Connect normalises the host, picks
 * a port list and publishes a Connect event; a failed Connect moves on to the next port until the
 * list runs out. Publish adds app and user headers, encodes the message as UTF-8, and optionally
 * zlib-compresses and length-prefixes it. _send waits for the reply and turns a failure into a
 * CError whose type depends on the event. Otherwise it decodes the body into a CEventDTO, marks
 * the socket connected and dispatches it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Ionic.Zlib;

namespace ObvoVan
{
    public class HTTPSocket : SocketBase
    {
        private const string M_URL_STUB = "/catapult/json/";
        private const string M_HEADER_APP_NAME = "xap";
        private const string M_HEADER_USER_ID = "xid";
        private const string M_HEADER_USER_SESSION_TOKEN = "xat";
        private const string m_statusCodeRegEx = "\\d{3}";

        protected string m_host;
        protected int[] m_ports;
        /// <summary>
        /// Index of the port being tried; only a failed Connect advances it.
        /// </summary>
        protected int m_currPortIndex;
        /// <summary>
        /// Reused across responses: created on the first reply, then reset for each later one.
        /// </summary>
        protected CByteBuffer m_receiveBuffer;
        /// <summary>
        /// Read from Catapult at Connect time and used both for sending and for decoding.
        /// </summary>
        protected bool m_useCompression;

        public HTTPSocket()
        {
        }

        public override void Destroy()
        {
            base.Destroy();
            if (m_receiveBuffer != null) {
                m_receiveBuffer.Destroy();
            }
            m_ports = null;
            m_receiveBuffer = null;
        }

        public override void Connect(string host, int[] ports)
        {
            if (IsConnected) {
                Debug.LogError("[HTTPSocket] Connect() was called, but we're already connected");
                return;
            }
            if (host != null) {
                if (host.IndexOf("https://") != -1) {
                    m_host = host;
                } else if (host.IndexOf("http://") != -1) {
                    m_host = host;
                } else {
                    m_host = "http://" + host;
                }
            } else {
                m_host = "http://localhost";
            }
            // An absent or empty list falls back to port 8083.
            m_ports = (ports != null && ports.Length > 0) ? ports : new int[] {8083};
            m_currPortIndex = 0;
            if (m_ports == null || m_ports.Length == 0) {
                var error = new CError();
                error.Type = CErrorCode.CONNECTION_FAILED;
                error.Message = "No ports were passed";
                _dispatchError(error);
                return;
            }
            m_useCompression = Gem.Catapult.ShouldUseCompression;
            // Not connected yet: IsConnected becomes true only when _send dispatches a reply.
            Publish("Connect");
        }

        public override bool Disconnect()
        {
            // Once this is false, _send drops replies to non-handshake events that are still in
            // flight.
            IsConnected = false;
            m_host = null;
            m_ports = null;
            return true;
        }

        public override bool Publish(string serverEvent, object data = null)
        {
            // The body sent is m_msgToSend, which is read after the base call; a false result from
            // the base stops the send.
            if (!base.Publish(serverEvent, data)) {
                return false;
            }
            var app = Gem.Catapult.AppName;
            // Handshake events and heartbeats are always addressed to the Catapult app, as is
            // every event while no app name is set.
            if (app == null || serverEvent == "Connect" || serverEvent == "Version" || serverEvent == "Auth" || serverEvent == "Heartbeat") {
                app = "Catapult";
            }
            var headers = new Dictionary<string, string> ();
            headers[M_HEADER_APP_NAME] = app;
            headers["Content-Type"] = "application/json; charset=utf-8";
            // User ID and session token headers are sent only once a user exists.
            if (Gem.Catapult.User != null) {
                headers[M_HEADER_USER_ID] = Gem.Catapult.User.Key;
                headers[M_HEADER_USER_SESSION_TOKEN] = Gem.Catapult.SessionToken;
            }
            var buffer = Encoding.UTF8.GetBytes(m_msgToSend.ToCharArray());
            if (m_useCompression) {
                buffer = ZlibStream.CompressBuffer(buffer);
            }
            byte[] postData = null;
            if (Gem.Catapult.ShouldPrefixMsgLen) {
                // The bytes from _getLengthBytes go first, followed by the body, which may be
                // compressed, all in one array.
                var lenBytes = _getLengthBytes(buffer, true);
                postData = new byte[lenBytes.Length + buffer.Length];
                Buffer.BlockCopy(lenBytes, 0, postData, 0, lenBytes.Length);
                Buffer.BlockCopy(buffer, 0, postData, lenBytes.Length, buffer.Length);
            } else {
                postData = buffer;
            }

            var url = m_host + ":" + m_ports[m_currPortIndex] + M_URL_STUB;
            if (serverEvent == "Connect") {
                Debug.Log("[HTTPSocket] Trying to connect to host url " + url);
            }
            Gem.Catapult.StartCoroutine(_send(serverEvent, url, postData, headers));
            return true;
        }

        private IEnumerator _send(string serverEvent, string url, byte[] postData, Dictionary<string, string> headers)
        {
            var request = new WWW(url, postData, headers);
            yield return request;
            // Replies to handshake events are handled even before the socket counts as connected.
            var isConnectEvent = serverEvent == "Connect" || serverEvent == "Version" || serverEvent == "Auth";
            // Read as (not connected and not a handshake) or no publish DTO.
            if (!IsConnected && !isConnectEvent || m_publishDTO == null) { // NOTE: m_publishDTO may be null after the socket is destroyed
                yield break;
            }
            var success = string.IsNullOrEmpty(request.error);
            if (success) {
                // An empty body counts as a failure even without a WWW error.
                success = request.bytes != null && request.bytes.Length > 0;
            }
            if (!success) {
                if (serverEvent == "Connect") {
                    _logAndDispatchException("Error when trying to connect to host " + m_host + ":" + m_ports[m_currPortIndex] + ": " + request.error);
                    // The next port is tried by publishing Connect again; once every port has
                    // failed, the code falls through and dispatches a CONNECTION_FAILED error.
                    ++m_currPortIndex;
                    if (m_ports != null && m_currPortIndex < m_ports.Length) {
                        Publish("Connect");
                        yield break;
                    }
                }
                // With no error listeners the failure is dropped without a CError.
                if (!_hasErrorListeners()) {
                    yield break;
                }
                var error = new CError();
                error.Message = request.error;
                // Appends a description when the STATUS header holds a known code, e.g. " -
                // Missing auth data (headers)" for 403.
                var additional = _getErrorMessageFromStatus(request);
                if (additional != null) {
                    error.Message += " - " + additional;
                }
                error.Type = CErrorCode.UNKNOWN;
                if (serverEvent == "Connect") {
                    error.Type = CErrorCode.CONNECTION_FAILED;
                } else if (serverEvent == "Version") {
                    error.Type = CErrorCode.VERSION_MISMATCH;
                } else if (serverEvent == "Auth") {
                    error.Type = CErrorCode.AUTH_FAILED;
                }
                _dispatchError(error);
                yield break;
            }

            // Without event listeners the reply isn't decoded at all.
            if (!_hasEventListeners()) {
                yield break;
            }
            // The first four bytes of the reply are skipped; the rest is copied into the receive
            // buffer.
            var intSize = 4;
            if (m_receiveBuffer == null) {
                m_receiveBuffer = new CByteBuffer(request.bytes.Length - intSize);
            } else {
                m_receiveBuffer.Reset();
            }
            m_receiveBuffer.Append(request.bytes, intSize, request.bytes.Length - intSize);
            var retMsgBytes = m_useCompression ? ZlibStream.UncompressBuffer(m_receiveBuffer.Buffer) : m_receiveBuffer.Buffer;
            // Decodes the whole decompressed array, or m_receiveBuffer.Length bytes when uncompressed.
            var retMsg = Encoding.UTF8.GetString(retMsgBytes, 0, m_useCompression ? retMsgBytes.Length : m_receiveBuffer.Length);
            retMsg = _cleanJavaCollections(retMsg);
            CEventDTO retDTO = null;
            try {
                // A deserialisation failure is reported through _logAndDispatchException and
                // leaves retDTO null, which ends the coroutine.
                retDTO = JsonConvert.DeserializeObject<CEventDTO>(retMsg, m_receiveConverter);
            } catch (System.Exception e) {
                _logAndDispatchException("[HTTPSocket] Couldn't deserialise the response to " + serverEvent + ": " + e);
            }
            if (retDTO == null) {
                yield break;
            }
            if (Gem.Catapult.ShouldLogEvents) {
                // Heartbeat traffic is logged only when ShouldLogHeartBeatEvents is on.
                var dontLog = (serverEvent == "Heartbeat" || serverEvent == "NeedHeartbeat") && !Gem.Catapult.ShouldLogHeartBeatEvents;
                if (!dontLog) {
                    Debug.Log("[HTTPSocket] Received event '" + serverEvent + "': " + retDTO);
                }
            }
            // Set before dispatch, so listeners already see the socket as connected.
            IsConnected = true;
            _dispatchEvent(retDTO);
        }

        /// <summary>
        /// Returns a description for 400, 401, 403, 406, 422 or 500, using the first three-digit
        /// run in the STATUS header, and null for any other code or a missing header.
        /// </summary>
        private string _getErrorMessageFromStatus(WWW request) {
            if (request.responseHeaders != null) {
                string statusString = string.Empty;
                int status = 0;
                request.responseHeaders.TryGetValue("STATUS", out statusString);
                if (!string.IsNullOrEmpty(statusString)) {
                    var match = Regex.Match(statusString, m_statusCodeRegEx);
                    var str = match.Value;
                    if (!string.IsNullOrEmpty(str)) {
                        status = int.Parse(str);
                        switch (status) {
                        case 400: return "Application name is invalid OR Event isn't an EventDTO";
                        case 401: return "Invalid event called (ServerSide) OR Invalid auth - User does not exist OR Invalid auth token";
                        case 403: return "Missing auth data (headers)";
                        case 406: return "Invalid protocol (name)";
                        case 422: return "Could not decode event";
                        case 500: return "Failed to encode response OR Can't create new IEvent from DTO";
                        default: return null;
                        }
                    }
                }
            }
            return null;
        }
    }
}
