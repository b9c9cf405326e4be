/*
 * Declares the operations a platform implementation supplies for push registration, tags, logging
 * and notification events; every method returns void.
 */
using System.Collections;
using System.Collections.Generic;

public interface OneSignalPlatform
{
	void SetLogLevel(OneSignal.LOG_LEVEL logLevel, OneSignal.LOG_LEVEL visualLevel);
	void RegisterForPushNotifications();
	void SendTag(string tagName, string tagValue);
	void SendTags(IDictionary<string, string> tags);
	void GetTags();
	void DeleteTag(string key);
	void DeleteTags(IList<string> keys);
	void OnApplicationPause(bool paused);
	void IdsAvailable();
	/// <summary>
	/// Takes the raw JSON string together with the handler it is to be delivered to.
	/// </summary>
	void FireNotificationReceivedEvent(string jsonString, OneSignal.NotificationReceived notificationReceived);
}
