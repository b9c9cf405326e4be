/*
 * Defines string constants for the client. The class names are matched against the server's
 * "class" field and registered in CClient.Start. The event names double as callback keys in
 * CClient, and the plugin names identify auth plugins.
 */
using UnityEngine;
namespace ObvoVan{
public class CConstants
{
public const string C_ENTITY="com.obvovan.catapult.entity.Entity";
public const string C_ERROR="com.obvovan.catapult.entity.Error";
public const string C_EVENT_DTO="com.obvovan.catapult.entity.event.EventDTO";
public const string C_EVENT_ATTACHMENT="com.obvovan.catapult.entity.event.utils.AttachmentWrapper";
public const string C_EVENT_AUTH_ATTACHMENT="com.obvovan.catapult.server.auth.AuthAttachment";
public const string C_EVENT_AUTH_USER_SESSION="com.obvovan.catapult.server.auth.UserAuthSession";
public const string C_USER="com.obvovan.catapult.entity.User";
public const string C_VERSION_CHECK_DTO="com.obvovan.catapult.server.dtos.VersionCheckDTO";
public const string C_SERVER_ENVIRONMENT_DTO="com.obvovan.catapult.server.dtos.ServerEnvironmentDTO";
public const string C_SERVER_REDIRECT_DTO="com.obvovan.catapult.server.dtos.ServerRedirectDTO";
public const string C_MOBILE_DEVICE_DTO="com.obvovan.catapult.server.push.MobileDeviceDTO";
public const string C_SERVER_MAINTENANCE_DTO="com.obvovan.catapult.server.dtos.ServerMaintenanceDTO";
/// <summary>
/// These event names are the keys under which CClient registers its handshake and keep-alive
/// handlers.
/// </summary>
public const string C_EVENT_CONNECT="Connect";
public const string C_EVENT_HEARTBEAT="Heartbeat";
public const string C_EVENT_NEED_HEARTBEAT="NeedHeartbeat";
public const string C_EVENT_MAINTENANCE="Maintenance";
public const string C_EVENT_AUTH="Auth";
public const string C_EVENT_VERSION="Version";
public const string C_EVENT_PING="Ping";
public const string C_EVENT_CLIENT_CONFLICT="ClientsConflict";
/// <summary>
/// Auth plugin identifiers that an auth attachment can carry as its plugin name.
/// </summary>
public const string C_AUTH_FACEBOOK_PLUGIN="FacebookAuthPlugin";
public const string C_AUTH_LOGIN_PLUGIN="LoginAuthPlugin";
public const string C_AUTH_REGISTER_PLUGIN="RegisterAuthPlugin";
public const string C_AUTH_SESSION_PLUGIN="SessionAuthPlugin";
public const string C_AUTH_TEMP_PLUGIN="TempAuthPlugin";
public CConstants()
{
}
}
}
