/*
 * Keeps one client connection to a game server and runs its login handshake: Connect opens a TCP
 * or HTTP socket, and server events then arrive through _onServerEvent and are routed by event
 * name to registered callbacks. A successful connect follows a fixed chain: the Connect event
 * leads to a Version publish, a redirect or an Auth publish, and Auth success sets User and fires
 * SignalOnConnect. Handshake failures go through _handleError, may trigger a maintenance web
 * check, and end in _dispatchError, which disconnects and reports the failure via SignalOnConnect.
 * While connected over TCP, two coroutines act as timers: one pings an idle server and one
 * disconnects when the server goes quiet.
 */
using UnityEngine;
using System.Collections;
namespace ObvoVan{
public class CClient:MonoBehaviour
{
[HideInInspector]
public string Version="1.0.0";
[HideInInspector]
public string MaintenanceCheckJSONURL="http://maintenance.catapult.example";
[HideInInspector]
public string Environment;
public bool ShouldLogEvents=true;
public bool ShouldLogHeartBeatEvents;
public bool ShouldPrefixMsgLen=true;
public bool ShouldUseCompression=true;
[HideInInspector]
public System.DateTime ConnectTimestamp=System.DateTime.MinValue;
[HideInInspector]
public long ServerTimeDiffMS;
[HideInInspector]
public ICUser User;
[HideInInspector]
public string SessionToken;
/// <summary>
/// Holds at most one callback per event name. It is created in the constructor and set to null in
/// OnDestroy, which _onServerEvent checks for.
/// </summary>
protected System.Collections.Generic.Dictionary<string , CCallback> m_eventCallbacks;
protected CConnectParams m_connectParams;
protected CDisconnectReason m_disconnectReason;
protected CConnectResponse m_connectResponse;
protected SocketBase m_socket;
/// <summary>
/// Seconds without any server message before the client disconnects with LOST_SERVER. A value of 0
/// turns this off.
/// </summary>
protected int m_maxServerReceiveWaitTimeS=60;
protected Coroutine m_maxServerReceiveWaitCallback;
/// <summary>
/// Seconds without a successful Publish before an automatic ping is sent. A value of 0 turns this
/// off.
/// </summary>
protected int m_serverPingTimeS=30;
protected Coroutine m_serverPingCallback;
protected MaxTimeWWW m_checkForMaintenanceWWW;
protected CError m_connectError;
public CClient()
{
m_eventCallbacks=new System.Collections.Generic.Dictionary<string , CCallback >();
}
public string Host
{
get
{
return((m_connectParams!=null)?m_connectParams.Host:null);
}
}
public string AppName
{
get
{
return((m_connectParams!=null)?m_connectParams.AppName:null);
}
}
/// <summary>
/// Copied from the connect params on each Connect. When it is true, both timer coroutines are
/// skipped entirely.
/// </summary>
public bool IsHTTPSocket{get;private set;}
public bool IsConnected
{
get
{
return((m_socket!=null)?m_socket.IsConnected:false);
}
}
public bool IsInMaintenance{get;private set;}
public bool IsConnecting{get;private set;}
public bool IsOnPreProd
{
get
{
return((Environment=="preprod"));
}
}
public CRestlet Restlet{get;private set;}
/// <summary>
/// The setter clamps negatives to 0 (for example -5 becomes 0) and restarts the countdown at once
/// with the new value.
/// </summary>
public int MaxServerReceiveWaitTimeS
{
get
{
return m_maxServerReceiveWaitTimeS;
}
set
{
m_maxServerReceiveWaitTimeS=((value<0)?0:value);
_resetWaitForMessageFromServer(m_maxServerReceiveWaitTimeS);
}
}
public int PingServerTimeS
{
get
{
return m_serverPingTimeS;
}
set
{
m_serverPingTimeS=((value<0)?0:value);
_resetPingCallback(m_serverPingTimeS);
}
}
public event SignalOnConnectHandler SignalOnConnect;
public event SignalOnDisconnectHandler SignalOnDisconnect;
public event SignalOnDisconnectCleanUpHandler SignalOnDisconnectCleanUp;
public event SignalOnMaintenanceHandler SignalOnMaintenance;
public event SignalOnErrorHandler SignalOnError;
public event SignalOnSocketExceptionHandler SignalOnSocketException;
public event SignalOnHostRedirectHandler SignalOnHostRedirect;
public delegate void SignalOnErrorHandler(string eventName,CError error);
public delegate void SignalOnSocketExceptionHandler(string message);
public delegate void SignalOnConnectHandler(CConnectResponse response);
public delegate void SignalOnDisconnectHandler(CDisconnectReason reason);
public delegate void SignalOnMaintenanceHandler(CMaintenanceStatus status);
public delegate void SignalOnHostRedirectHandler(string oldHost,string newHost);
public delegate void SignalOnDisconnectCleanUpHandler();
public void Awake()
{
Restlet=new CRestlet();
}
public void Start()
{
// Maps each server-side class name in CConstants to a local type so incoming payloads can be built
// as these classes.
ClassUtil.RegisterClass(typeof(CEntity),CConstants.C_ENTITY);
ClassUtil.RegisterClass(typeof(CError),CConstants.C_ERROR);
ClassUtil.RegisterClass(typeof(CEventDTO),CConstants.C_EVENT_DTO);
ClassUtil.RegisterClass(typeof(CAttachment),CConstants.C_EVENT_ATTACHMENT);
ClassUtil.RegisterClass(typeof(CAuthAttachment),CConstants.C_EVENT_AUTH_ATTACHMENT);
ClassUtil.RegisterClass(typeof(CUserAuthSession),CConstants.C_EVENT_AUTH_USER_SESSION);
ClassUtil.RegisterClass(typeof(CUser),CConstants.C_USER);
ClassUtil.RegisterClass(typeof(CMobileDeviceDTO),CConstants.C_MOBILE_DEVICE_DTO);
ClassUtil.RegisterClass(typeof(CVersionCheckDTO),CConstants.C_VERSION_CHECK_DTO);
ClassUtil.RegisterClass(typeof(CServerEnvironmentDTO),CConstants.C_SERVER_ENVIRONMENT_DTO);
ClassUtil.RegisterClass(typeof(CServerRedirectDTO),CConstants.C_SERVER_REDIRECT_DTO);
ClassUtil.RegisterClass(typeof(CServerMaintenanceDTO),CConstants.C_SERVER_MAINTENANCE_DTO);
}
/// <summary>
/// Kills the socket before the signals are nulled, so SignalOnDisconnect still fires with
/// FROM_CLIENT during teardown.
/// </summary>
public void OnDestroy()
{
if(m_connectParams!=null)
{
m_connectParams.Destroy();
}
if(User!=null)
{
User.Destroy();
}
if(m_socket!=null)
{
_killSocket();
}
if(m_eventCallbacks!=null)
{
RemoveAllCallbacks();
}
StopAllCoroutines();
SignalOnConnect=null;
SignalOnDisconnect=null;
SignalOnDisconnectCleanUp=null;
SignalOnMaintenance=null;
SignalOnError=null;
SignalOnSocketException=null;
SignalOnHostRedirect=null;
if(m_checkForMaintenanceWWW!=null)
{
m_checkForMaintenanceWWW.Destroy();
}
if(m_connectError!=null)
{
m_connectError.Destroy();
}
User=null;
m_eventCallbacks=null;
m_connectParams=null;
m_socket=null;
m_maxServerReceiveWaitCallback=null;
m_serverPingCallback=null;
m_checkForMaintenanceWWW=null;
m_connectError=null;
}
/// <summary>
/// The socket is advanced once per frame here, and it raises SignalOnEvent/SignalOnError into this
/// class.
/// </summary>
public void Update()
{
if(m_socket!=null)
{
m_socket.Update();
}
}
public void OnApplicationPause(bool pauseStatus)
{
if(m_socket!=null)
{
m_socket.OnApplicationPause(pauseStatus);
}
}
/// <summary>
/// Re-adding an existing event name replaces both its handler and its once flag instead of adding a
/// second handler.
/// </summary>
public void AddCallback(string callbackEvent,CCallback.OnCatapultEventHandler callback,bool shouldTriggerOnce=false)
{
CCallback existingCallback=null;
if(!m_eventCallbacks.TryGetValue(callbackEvent,out existingCallback))
{
m_eventCallbacks[callbackEvent]=new CCallback (callback,shouldTriggerOnce);
}
else
{
existingCallback.Callback=callback;
existingCallback.ShouldTriggerOnce=shouldTriggerOnce;
}
}
public bool HasCallback(string callbackEvent)
{
return(m_eventCallbacks.ContainsKey(callbackEvent));
}
/// <summary>
/// An event name with no entry is a no-op. A found callback is destroyed before its entry is
/// removed.
/// </summary>
public void RemoveCallback(string callbackEvent)
{
CCallback callback=null;
m_eventCallbacks.TryGetValue(callbackEvent,out callback);
if(callback!=null)
{
callback.Destroy();
}
m_eventCallbacks.Remove(callbackEvent);
}
public void RemoveAllCallbacks()
{
foreach(System.Collections.Generic.KeyValuePair<string , CCallback >eventAndCallback in m_eventCallbacks)
{
eventAndCallback.Value.Destroy();
}
m_eventCallbacks.Clear();
}
/// <summary>
/// Called repeatedly, this warns and returns while a connect is in progress or already made. A full
/// reconnect needs Disconnect first, which also drops the socket.
/// </summary>
public void Connect(CConnectParams connectParams)
{
IsHTTPSocket=connectParams.IsHTTPSocket;
// The socket type is picked from IsHTTPSocket only when no socket exists, so an existing socket
// keeps its type.
if(m_socket==null)
{
_createNewSocket();
}
if(IsConnecting)
{
Debug.LogWarning("[CClient] Ignoring the call to connect(), as we're currently trying to connect. If this is an error, call disconnect() first");
return;
}
if(IsConnected)
{
Debug.LogWarning("[CClient] Ignoring the call to connect(), as we're already connected. If you'd like to connect to something else, call disconnect() first");
return;
}
// Without a valid auth attachment nothing is stored and no connect starts, though the socket
// created above is kept.
if(connectParams.AuthAttachment==null ||!connectParams.AuthAttachment.isValid)
{
Debug.LogError("[CClient] We can't connect because the auth parameters passed aren't valid. Make sure to set the appName, and call the appropriate AuthWithX() method in CConnectParams");
return;
}
m_connectParams=connectParams;
IsConnecting=true;
m_disconnectReason=CDisconnectReason.NONE;
m_connectResponse=CConnectResponse.NONE;
Debug.Log("[CClient] Connecting to Catapult with the auth plugin type "+m_connectParams.AuthAttachment.AuthPluginName+" and root context "+m_connectParams.AppName);
// The handshake handlers are registered as persistent callbacks. Each Connect re-registers them,
// overwriting any user handler on these names.
AddCallback(CConstants.C_EVENT_CONNECT,_onConnect,false);
AddCallback(CConstants.C_EVENT_VERSION,_onVersion,false);
AddCallback(CConstants.C_EVENT_AUTH,_onAuth,false);
AddCallback(CConstants.C_EVENT_NEED_HEARTBEAT,_onNeedHeartbeat,false);
AddCallback(CConstants.C_EVENT_MAINTENANCE,_onMaintenance,false);
AddCallback(CConstants.C_EVENT_CLIENT_CONFLICT,_onClientsConflict,false);
AddCallback(CConstants.C_EVENT_PING,_onPing,false);
m_socket.Connect(m_connectParams.Host,m_connectParams.Ports);
}
public void Disconnect(CDisconnectReason reason=CDisconnectReason.NONE)
{
_disconnect(reason,true);
}
/// <summary>
/// Returns false with no socket. A callback passed here replaces any handler already on this event
/// name and is removed after its first delivery.
/// </summary>
public bool Publish(string serverEvent,object data=null,CCallback.OnCatapultEventHandler callback=null)
{
if(m_socket==null)
{
return false;
}
if(callback!=null)
{
AddCallback(serverEvent,callback,true);
}
bool success=m_socket.Publish(serverEvent,data);
// Only a successful publish while connected restarts the ping countdown, so regular traffic keeps
// pings from being sent.
if(success && IsConnected)
{
_resetPingCallback(m_serverPingTimeS);
}
return success;
}
/// <summary>
/// Same callback rule as Publish, but this path does not restart the ping countdown.
/// </summary>
public bool PublishToTarget(string serverEvent,string target,string targetClassString,object data=null,CCallback.OnCatapultEventHandler callback=null)
{
if(m_socket==null)
{
return false;
}
if(callback!=null)
{
AddCallback(serverEvent,callback,true);
}
return m_socket.PublishToTarget(serverEvent,target,targetClassString,data);
}
public bool PublishToTargetMethod(string serverEvent,string target,string targetClassString,string methodToCall,object data=null,CCallback.OnCatapultEventHandler callback=null)
{
if(m_socket==null)
{
return false;
}
if(callback!=null)
{
AddCallback(serverEvent,callback,true);
}
return m_socket.PublishToTargetMethod(serverEvent,target,targetClassString,methodToCall,data);
}
public bool PublishWithUID(string serverEvent,string uid,string target=null,string targetClassString=null,string methodToCall=null,object data=null,CCallback.OnCatapultEventHandler callback=null)
{
if(m_socket==null)
{
return false;
}
if(callback!=null)
{
AddCallback(serverEvent,callback,true);
}
return m_socket.PublishWithUID(serverEvent,uid,target,targetClassString,methodToCall,data);
}
/// <summary>
/// Builds an event locally and runs it through the normal dispatch. Origin falls back to the user's
/// key, and Success is false only when the attachment is a CError.
/// </summary>
public void SimulateEvent(string eventName,object attachment=null,string origin=null)
{
CEventDTO dto=new CEventDTO ();
dto.Event=eventName;
dto.Origin=((origin!=null)?origin:((User!=null)?User.Key:null));
dto.Attachment=attachment;
dto.RequestUID="simulation";
dto.Success=!(attachment is CError);
_onServerEvent(dto);
}
/// <summary>
/// Sending a Ping also restarts the ping countdown through Publish. A positive waitTimeS narrows
/// the receive window, for example 5 means disconnect if nothing arrives within 5 seconds.
/// </summary>
public void PingServer(int waitTimeS=0)
{
Publish(CConstants.C_EVENT_PING,null,null);
if(waitTimeS>0)
{
_resetWaitForMessageFromServer(waitTimeS);
}
}
/// <summary>
/// Unsubscribes first so the socket can no longer call back into this client during and after the
/// disconnect that follows.
/// </summary>
protected void _killSocket()
{
if(m_socket!=null)
{
m_socket.SignalOnEvent-=_onServerEvent;
m_socket.SignalOnError-=_onServerError;
m_socket.SignalOnException-=_onServerException;
}
_disconnect(CDisconnectReason.FROM_CLIENT,true);
}
protected void _createNewSocket()
{
if(m_socket!=null)
{
_killSocket();
}
if(IsHTTPSocket)
{
m_socket=new HTTPSocket ();
}
else
{
m_socket=new TCPSocket ();
}
m_socket.SignalOnEvent+=_onServerEvent;
m_socket.SignalOnError+=_onServerError;
m_socket.SignalOnException+=_onServerException;
}
/// <summary>
/// The central dispatch for server events. After a handler returns, its DTO attachment and the dto
/// itself are destroyed, so handlers must copy anything they keep.
/// </summary>
protected void _onServerEvent(CEventDTO dto)
{
if(m_eventCallbacks==null)
{
return;
}
// Handshake events do not restart the receive timer. Every other message, including Ping, proves
// the server is alive.
if(dto.Event!=CConstants.C_EVENT_CONNECT && dto.Event!=CConstants.C_EVENT_VERSION && dto.Event!=CConstants.C_EVENT_AUTH)
{
_resetWaitForMessageFromServer(m_maxServerReceiveWaitTimeS);
}
CCallback callback=null;
if(dto.Event!=null)
{
m_eventCallbacks.TryGetValue(dto.Event,out callback);
}
// A failed event with no handler becomes a general error. A failed event that has a handler goes
// to that handler, which must check Success itself.
if(!dto.Success && callback==null)
{
_handleError(dto.Event,dto.Error);
return;
}
if(callback!=null)
{
CCallback.OnCatapultEventHandler callbackHandler=callback.Callback;
// A one-shot entry is removed before the handler runs, so the handler can register a new callback
// under the same name without it being deleted.
if(callback.ShouldTriggerOnce)
{
callback.Destroy();
m_eventCallbacks.Remove(dto.Event);
}
callbackHandler(dto);
if(dto.Attachment!=null && dto.Attachment is CDTOBase)
{
((CDTOBase)dto.Attachment).Destroy();
}
dto.Destroy();
}
else
{
Debug.LogWarning("[CClient] We don't have a callback specified for the event "+dto.Event);
}
}
/// <summary>
/// Socket-level errors. A bad client version is handled as a connect failure, a closed connection
/// as a disconnect, and anything else as an error with no event name.
/// </summary>
protected void _onServerError(CError error)
{
if(error.Type==(int)CErrorType.CATAPULT_INIT_ERROR_BAD_CLIENT_VERSION)
{
_handleError(CConstants.C_EVENT_CONNECT,error);
}
else
if(error.Type==(int)CErrorType.CLIENT_ERROR_CONNECTION_CLOSED)
{
// A reason set earlier by maintenance or a client conflict is kept, so the close is reported with
// that cause instead of FROM_SERVER.
if(m_disconnectReason==CDisconnectReason.NONE)
{
m_disconnectReason=CDisconnectReason.FROM_SERVER;
}
// A close during the handshake goes through the connect-error path, which can still trigger the
// maintenance check.
if(IsConnecting)
{
Debug.LogError("[CClient] We were disconnected from Catapult (reason: "+m_disconnectReason+") before we've been connected - handling like a normal connection problem. Error: "+error);
_handleError(CConstants.C_EVENT_CONNECT,error);
}
else
{
Debug.LogError("[CClient] We were disconnected from Catapult (reason: "+m_disconnectReason+"), is connected: "+IsConnected+", connecting: "+IsConnecting+", error: "+error);
_disconnect(m_disconnectReason,true);
}
}
else
{
_handleError(null,error);
}
}
protected void _onServerException(string message)
{
if(SignalOnSocketException!=null)
{
SignalOnSocketException(message);
}
}
/// <summary>
/// Step one of the handshake: record the clock difference and answer with our version, platform and
/// app name.
/// </summary>
protected void _onConnect(CEventDTO dto)
{
if(!dto.Validate<CServerEnvironmentDTO>())
{
m_connectResponse=CConnectResponse.FAIL_NO_RESPONSE_FROM_SERVER;
_handleError(CConstants.C_EVENT_CONNECT,dto.Error);
return;
}
CServerEnvironmentDTO environmentDTO=(CServerEnvironmentDTO)dto.Attachment;
ServerTimeDiffMS=environmentDTO.CurrentTimeMS-DateTimeExtensions.GetLocalFlashTimestamp(System.DateTime.UtcNow);
Debug.Log("[CClient] Connected to server (time diff ms: "+ServerTimeDiffMS+"ms). Verifying our version "+Version+", platform: "+Gem.Platform);
Publish(CConstants.C_EVENT_VERSION,new CVersionCheckDTO (Version,Gem.Platform.ToString().ToLower(),m_connectParams.AppName));
}
/// <summary>
/// Step two of the handshake. A failure is classed as the client being older by default, or newer
/// when the server sends its version and ours compares greater.
/// </summary>
protected void _onVersion(CEventDTO dto)
{
if(!dto.Success)
{
m_connectResponse=CConnectResponse.FAIL_BAD_VERSION_CLIENT_OLDER;
CError error=dto.Error;
if(error!=null)
{
string serverVersion=null;
try
{
serverVersion=(string)error.Data;
}
catch
{
Debug.LogError("[CClient] Couldn't get the server version from the error data attachment: "+error.Data);
}
if(serverVersion!=null)
{
Debug.Log("[CClient] Version error on the server: Comparing our version ("+Version+") with the server version ("+serverVersion+")");
CVersion ourVersion=new CVersion (Version);
CVersion serverVersionObject=new CVersion (serverVersion);
if(ourVersion>serverVersionObject)
{
m_connectResponse=CConnectResponse.FAIL_BAD_VERSION_CLIENT_NEWER;
}
}
}
else
{
Debug.LogWarning("[CClient] Our Version event failed, but no Error was passed to the client");
}
_handleError(CConstants.C_EVENT_VERSION,dto.Error);
return;
}
// Redirect case: the host is swapped and the same socket reconnects. The handshake then restarts
// with a new Connect event from the new server.
if(dto.Validate<CServerRedirectDTO>(false))
{
CServerRedirectDTO serverRedirectDTO=(CServerRedirectDTO)dto.Attachment;
string oldHost=Host;
m_connectParams.Host=serverRedirectDTO.NewServerIP;
if(SignalOnHostRedirect!=null)
{
SignalOnHostRedirect(oldHost,m_connectParams.Host);
}
Debug.Log("[CClient] We're being redirected to another server: "+m_connectParams.Host+", with ports: "+m_connectParams.Ports);
m_socket.Disconnect();
m_socket.Connect(m_connectParams.Host,m_connectParams.Ports);
}
else
{
// Otherwise the attachment is read as the environment name (for example "preprod" makes
// IsOnPreProd true), and authentication is sent.
Environment=((dto.Attachment!=null)&&(dto.Attachment is string))?(string)dto.Attachment:null;
Publish(CConstants.C_EVENT_AUTH,m_connectParams.AuthAttachment);
}
}
/// <summary>
/// Final step of the handshake. Each known auth error type narrows the failure response, and any
/// other type keeps the generic FAIL_USER_COULDNT_AUTH.
/// </summary>
protected void _onAuth(CEventDTO dto)
{
if(!dto.Validate<CUserAuthSession>())
{
m_connectResponse=CConnectResponse.FAIL_USER_COULDNT_AUTH;
CError error=dto.Error;
if(error!=null)
{
if(error.TypeEnum==CErrorType.AUTH_ERROR_INVALID_CREDENTIALS)
{
m_connectResponse=CConnectResponse.FAIL_USER_COULDNT_AUTH_INVALID_CREDS;
}
else
if(error.TypeEnum==CErrorType.AUTH_ERROR_USER_ALREADY_EXISTS)
{
m_connectResponse=CConnectResponse.FAIL_USER_COULDNT_AUTH_ALREADY_EXISTS;
}
else
if(error.TypeEnum==CErrorType.AUTH_ERROR_USER_DOES_NOT_EXIST)
{
m_connectResponse=CConnectResponse.FAIL_USER_COULDNT_AUTH_DOESNT_EXIST;
}
else
{
Debug.LogWarning("[CClient] The auth error passed ("+error.Type+" ("+error.TypeEnum+")) doesn't match one of our auth errors");
}
}
else
{
Debug.LogWarning("[CClient] Our Auth event failed, but no Error was passed to the client");
}
_handleError(CConstants.C_EVENT_AUTH,dto.Error);
return;
}
CUserAuthSession session=(CUserAuthSession)dto.Attachment;
// A session without a user becomes a generic error with FAIL_BAD_USER, sent down the normal Auth
// failure path.
if(session.User==null)
{
CError error=new CError ();
error.Type=(int)CErrorType.CATAPULT_GENERIC_ERROR;
error.Message="Bad user data in Auth: Did you forget to register your custom user class?";
m_connectResponse=CConnectResponse.FAIL_BAD_USER;
_handleError(CConstants.C_EVENT_AUTH,error);
return;
}
if(User!=null)
{
User.Destroy();
}
User=session.User;
SessionToken=session.SessionToken;
// Only now does the client stop being in the connecting state, and both timers start because
// IsConnected is now true.
IsConnecting=false;
m_disconnectReason=CDisconnectReason.NONE;
m_connectResponse=CConnectResponse.OK;
ConnectTimestamp=System.DateTime.Now;
_resetWaitForMessageFromServer(m_maxServerReceiveWaitTimeS);
_resetPingCallback(m_serverPingTimeS);
Debug.Log("[CClient] The user "+User+" was authed");
if(SignalOnConnect!=null)
{
SignalOnConnect(m_connectResponse);
}
}
/// <summary>
/// The server asks for a heartbeat, and the reply is a plain publish with no payload.
/// </summary>
protected void _onNeedHeartbeat(CEventDTO dto)
{
Publish(CConstants.C_EVENT_HEARTBEAT);
}
/// <summary>
/// Marks maintenance and records it as the disconnect reason but does not disconnect. A later
/// connection close will report MAINTENANCE.
/// </summary>
protected void _onMaintenance(CEventDTO dto)
{
CMaintenanceStatus status=new CMaintenanceStatus();
CServerMaintenanceDTO maintenanceDTO=null;
if(dto.Validate<CServerMaintenanceDTO>())
{
maintenanceDTO=(CServerMaintenanceDTO)dto.Attachment;
status.FromMaintenanceDTO(maintenanceDTO);
}
else
{
status.IsUnderMaintenance=true;
status.StartTimeMS=DateTimeExtensions.GetLocalFlashTimestamp(System.DateTime.Now);
// Default estimate used when the payload is missing or invalid: 20*60*1000 = 1,200,000 ms, which
// is 20 minutes.
status.EstimatedDurationMS=20*60*1000;
status.IsSoftTransition=true;
}
Debug.Log("[CClient] We're now in maintenance");
IsInMaintenance=true;
m_disconnectReason=CDisconnectReason.MAINTENANCE;
if(SignalOnMaintenance!=null)
{
SignalOnMaintenance(status);
}
}
/// <summary>
/// Only records the reason, so the close that follows from the server is reported as
/// CLIENT_CONFLICT.
/// </summary>
protected void _onClientsConflict(CEventDTO dto)
{
Debug.LogError("[CClient] Another client is connecting with our credentials, disconnecting");
m_disconnectReason=CDisconnectReason.CLIENT_CONFLICT;
}
/// <summary>
/// Left empty on purpose: receiving the Ping already restarted the receive timer in _onServerEvent.
/// </summary>
protected void _onPing(CEventDTO dto)
{
}
/// <summary>
/// Connect errors go to the maintenance web check whenever a check URL is set. All other errors,
/// and connect errors when the URL is null, are dispatched at once.
/// </summary>
protected void _handleError(string serverEvent,CError error)
{
if(serverEvent==CConstants.C_EVENT_CONNECT && MaintenanceCheckJSONURL!=null)
{
_checkForMaintenance(error);
}
else
{
if(serverEvent==CConstants.C_EVENT_CONNECT)
{
Debug.LogError("[CClient] We have an error in the CConnect event, but we don't have a JSON URL to check if the server is under maintenace or not");
}
_dispatchError(serverEvent,error);
}
}
/// <summary>
/// Stores the original error and starts a web request with a 10-second limit. Its result arrives in
/// _onMaintenanceResult.
/// </summary>
protected void _checkForMaintenance(CError error)
{
m_connectError=error;
m_checkForMaintenanceWWW=new MaxTimeWWW (MaintenanceCheckJSONURL,10.0f,_onMaintenanceResult);
}
protected void _onMaintenanceResult(string text,string error)
{
// Returns early without reporting anything if the Gem instance or its Catapult reference is
// missing.
if(!Gem.HasInstance || Gem.Catapult==null)
{
return;
}
// The maintenance check can start with a null error, for example after _onConnect fails without
// one, so an error is built here for the report.
if(m_connectError==null)
{
m_connectError=new CError ();
m_connectError.Type=(int)CErrorType.CATAPULT_INIT_ERROR_BAD_CLIENT_VERSION;
m_connectError.Message="The server isn't responding (checked maintenance url)";
}
// A request error or an empty body counts as no answer and reports FAIL_NO_RESPONSE_FROM_SERVER.
bool gotText=string.IsNullOrEmpty(error) && !string.IsNullOrEmpty(text);
if(!gotText)
{
Debug.LogError("[CClient] Couldn't check our JSON URL '"+MaintenanceCheckJSONURL+"' to see if the server is under maintenance: "+error);
m_connectResponse=CConnectResponse.FAIL_NO_RESPONSE_FROM_SERVER;
_dispatchError(CConstants.C_EVENT_CONNECT,m_connectError);
return;
}
CMaintenanceStatus status=null;
try
{
status=Newtonsoft.Json.JsonConvert.DeserializeObject<CMaintenanceStatus>(text);
}
catch(System.Exception exception)
{
Debug.LogError("[CClient] Couldn't deserialise our maintenance JSON from string ("+text+"): "+exception);
}
// JSON that fails to parse leaves status null, which is treated as not in maintenance. Real
// maintenance is reported without an error log and with the status attached as the error's Data.
bool isInMaintenance=(status!=null)?status.IsUnderMaintenance:false;
m_connectResponse=(isInMaintenance)?CConnectResponse.FAIL_SERVER_MAINTENANCE:CConnectResponse.FAIL_NO_RESPONSE_FROM_SERVER;
bool shouldLogError=!(m_connectResponse==CConnectResponse.FAIL_SERVER_MAINTENANCE);
if(isInMaintenance)
{
m_connectError.Data=status;
}
_dispatchError(CConstants.C_EVENT_CONNECT,m_connectError,shouldLogError);
}
/// <summary>
/// Fires SignalOnError first. For handshake events it then ends the attempt and reports the failure
/// through SignalOnConnect instead of SignalOnDisconnect.
/// </summary>
protected void _dispatchError(string serverEvent,CError error,bool shouldLogError=true)
{
if(shouldLogError)
{
if(serverEvent!=null)
{
Debug.LogError("[CClient] Error on event "+serverEvent+": "+error);
}
else
{
Debug.LogError("[CClient] Error: "+error);
}
}
if(SignalOnError!=null)
{
SignalOnError(serverEvent,error);
}
if(serverEvent==CConstants.C_EVENT_CONNECT || serverEvent==CConstants.C_EVENT_VERSION || serverEvent==CConstants.C_EVENT_AUTH)
{
Debug.LogError("[CClient] Can't connect to the server - response: "+m_connectResponse);
// Copied before _disconnect because the cleanup resets m_connectResponse to NONE.
CConnectResponse response=m_connectResponse;
_disconnect(CDisconnectReason.FROM_CLIENT,false);
if(SignalOnConnect!=null)
{
SignalOnConnect(response);
}
}
}
/// <summary>
/// Restarts the receive-timeout coroutine. It does nothing for HTTP sockets, and it starts nothing
/// when not connected or when time is 0.
/// </summary>
private void _resetWaitForMessageFromServer(int time)
{
if(IsHTTPSocket)
{
return;
}
_stopWaitReceiveCoroutine();
if(IsConnected && time>0)
{
m_maxServerReceiveWaitCallback=StartCoroutine(_disconnectAfterWaiting(time));
}
}
/// <summary>
/// Restarts the idle-ping coroutine under the same rules as the receive timer.
/// </summary>
private void _resetPingCallback(int time)
{
if(IsHTTPSocket)
{
return;
}
_stopPingCoroutine();
if(IsConnected && time>0)
{
m_serverPingCallback=StartCoroutine(_pingServerAfterWaiting(time));
}
}
private void _stopWaitReceiveCoroutine()
{
if(m_maxServerReceiveWaitCallback==null)
{
return;
}
StopCoroutine(m_maxServerReceiveWaitCallback);
m_maxServerReceiveWaitCallback=null;
}
private void _stopPingCoroutine()
{
if(m_serverPingCallback==null)
{
return;
}
StopCoroutine(m_serverPingCallback);
m_serverPingCallback=null;
}
private IEnumerator _disconnectAfterWaiting(int seconds)
{
yield return new WaitForSeconds(seconds);
Debug.LogError("[CClient] It's been too long since we've received a server message, disconnecting");
_disconnect(CDisconnectReason.LOST_SERVER,true);
m_maxServerReceiveWaitCallback=null;
}
private IEnumerator _pingServerAfterWaiting(int seconds)
{
yield return new WaitForSeconds(seconds);
Debug.Log("[CClient] It's been too long since we sent a message to the server, pinging it");
// Cleared before PingServer because the Publish inside it restarts the ping timer and would
// otherwise stop this running coroutine.
m_serverPingCallback=null;
PingServer();
}
/// <summary>
/// NONE becomes FROM_CLIENT. SignalOnDisconnect fires before the cleanup, while the connect params
/// and socket still exist.
/// </summary>
private void _disconnect(CDisconnectReason reason,bool shouldDispatchSignals)
{
if(reason==CDisconnectReason.NONE)
{
reason=CDisconnectReason.FROM_CLIENT;
}
if(m_socket!=null)
{
m_socket.Disconnect();
}
if(shouldDispatchSignals && SignalOnDisconnect!=null)
{
SignalOnDisconnect(reason);
}
_cleanUpAfterDisconnect(shouldDispatchSignals);
}
/// <summary>
/// Resets the connection state, destroys the socket and sets it to null, so the next Connect builds
/// a fresh socket. It also stops both timers and drops any pending maintenance check.
/// </summary>
private void _cleanUpAfterDisconnect(bool shouldDispatchSignal)
{
IsInMaintenance=false;
IsConnecting=false;
m_disconnectReason=CDisconnectReason.NONE;
m_connectResponse=CConnectResponse.NONE;
m_connectParams=null;
if(m_socket!=null)
{
m_socket.Destroy();
}
m_socket=null;
_stopWaitReceiveCoroutine();
_stopPingCoroutine();
if(m_checkForMaintenanceWWW!=null)
{
m_checkForMaintenanceWWW.Destroy();
m_checkForMaintenanceWWW=null;
}
if(m_connectError!=null)
{
m_connectError.Destroy();
m_connectError=null;
}
if((SignalOnDisconnectCleanUp!=null)&& shouldDispatchSignal)
{
SignalOnDisconnectCleanUp();
}
}
}
}
