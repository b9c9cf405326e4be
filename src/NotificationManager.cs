/*
 * Schedules and clears the Android local notification for the daily bonus, and registers the
 * device for remote push with Google Cloud Messaging, reporting both outcomes through signals.
 * ScheduleDailyBonusNotification and the Clear methods share the HasScheduledDailyBonusNotif flag,
 * which keeps the notification from being scheduled twice. GetRemotePushKey attaches two listeners
 * to the messaging service before registering. Whichever listener fires first detaches both in
 * _finishRemoteNotifications and raises SignalOnRemotePushKey. Destroy detaches those listeners
 * too and drops all subscribers.
 */
using System;
using UnityEngine;
using ObvoVan;
using static ObvoVan.Gem;
using UnionAssets.FLE;

public class NotificationManager
{
	public delegate void SignalOnNotificationScheduledHandler(bool accepted);
	public delegate void SignalOnRemotePushKeyHandler(string key);

	private string m_remotePushKey;
	private int m_dailyBonusNotifID;

	/// <summary>
	/// Delay before the daily bonus notification fires: 48 × 60 × 60 = 172800 seconds.
	/// </summary>
	private int m_notifyDelayS = 48 * 60 * 60; // 48 hours

	// Signals
	public event SignalOnNotificationScheduledHandler SignalOnNotificationScheduled;
	public event SignalOnRemotePushKeyHandler SignalOnRemotePushKey;

	// Getters/Setters
	public bool HasScheduledDailyBonusNotif { get; private set; }
	public bool HasGottenRemotePushKey { get; private set; }

	// Public functions

	public void Destroy()
	{
		if(SA_Singleton<GoogleCloudMessageService>.HasInstance)
		{
			SA_Singleton<GoogleCloudMessageService>.instance.removeEventListener("cloud_message_service_registration_failed",  _onAndroidPushRegFailed);
			SA_Singleton<GoogleCloudMessageService>.instance.removeEventListener("cloud_message_service_registration_recived", _onAndroidPushReceived);
		}

		SignalOnNotificationScheduled = null;
		SignalOnRemotePushKey         = null;
	}

	public void ScheduleDailyBonusNotification()
	{
		// A repeat call still raises SignalOnNotificationScheduled with true, so a caller waiting
		// on it gets an answer.
		if (HasScheduledDailyBonusNotif)
		{
			Debug.Log("[NotificationManager] Not scheduling the daily bonus notification as we've already done it");
			_finishLocalNotifications(true);
			return;
		}

		Debug.Log("[NotificationManager] Scheduling our daily bonus notification");

		// The flag is set before scheduling, so only ClearDailyBonusNotification or
		// ClearAllNotifications let a later call schedule again.
		HasScheduledDailyBonusNotif = true;

		// Cancels any pending notification under the same ID before the new one is scheduled.
		ClearNotificationByID(m_dailyBonusNotifID);

		string notificationBody  = Localise.Get(LocaliseConstants.NOTIFICATION_DAILYBONUS_BODY);
		string notificationTitle = Localise.Get(LocaliseConstants.NOTIFICATION_DAILYBONUS_TITLE);

		// Records in the PlayerSave that the player has answered and accepted the daily bonus
		// notification.
		_updatePlayerSave(true, true);

		// Scheduling a notification
		AndroidNotificationBuilder nb = new AndroidNotificationBuilder(m_dailyBonusNotifID, notificationTitle, notificationBody, m_notifyDelayS);
		SA_Singleton<AndroidNotificationManager>.instance.ScheduleLocalNotification(nb);

		_finishLocalNotifications(true);
	}

	public void ClearDailyBonusNotification()
	{
		ClearNotificationByID(m_dailyBonusNotifID);
		HasScheduledDailyBonusNotif = false;
	}

	public void ClearNotificationByID(int notifID)
	{
		Debug.Log("[NotificationManager] Clearing local notification " + notifID + ", total notifications pending: " + SA_Singleton<AndroidNotificationManager>.instance.LoadPendingNotifications(false).Count);
		SA_Singleton<AndroidNotificationManager>.instance.CancelLocalNotification(notifID, true);
	}

	public void ClearAllNotifications()
	{
		Debug.Log("[NotificationManager] Clearing all " + SA_Singleton<AndroidNotificationManager>.instance.LoadPendingNotifications(false).Count + " local notification(s)");
		SA_Singleton<AndroidNotificationManager>.instance.CancelAllLocalNotifications();

		HasScheduledDailyBonusNotif = false;
	}

	// Remote notifications

	// This function should only be called once
	public void GetRemotePushKey()
	{
		// Later calls do not register again. They re-raise the signal with the stored key, which
		// is still null while registration is pending or after it failed.
		if (HasGottenRemotePushKey)
		{
			if (SignalOnRemotePushKey != null)
			{
				SignalOnRemotePushKey(m_remotePushKey);
			}
			return;
		}

		// Set before registering, so a second call cannot attach the listeners twice.
		HasGottenRemotePushKey = true;

		SA_Singleton<GoogleCloudMessageService>.instance.InitPushNotifications();

		SA_Singleton<GoogleCloudMessageService>.instance.addEventListener("cloud_message_service_registration_failed",  _onAndroidPushRegFailed);
		SA_Singleton<GoogleCloudMessageService>.instance.addEventListener("cloud_message_service_registration_recived", _onAndroidPushReceived);
		SA_Singleton<GoogleCloudMessageService>.instance.RgisterDevice();
	}

	// Internal functions

	private void _updatePlayerSave(bool hasAnswered, bool hasAccepted)
	{
		Debug.Log("[NotificationManager] Updating the PlayerSave - hasAnswered: " + hasAnswered + ", hasAccepted: " + hasAccepted);
		PlayerSave.Get().UpdateDailyBonusNotificationSettings(hasAnswered, hasAccepted);
	}

	private void _finishLocalNotifications(bool accepted)
	{
		if (SignalOnNotificationScheduled != null)
		{
			SignalOnNotificationScheduled(accepted);
		}
	}

	/// <summary>
	/// On failure m_remotePushKey is left as it was, so subscribers receive whatever was stored,
	/// which is null on a first attempt.
	/// </summary>
	private void _onAndroidPushRegFailed(CEvent e)
	{
		Debug.LogError("[NotificationManager] Couldn't get the remote push key: " + e.data);
		_finishRemoteNotifications();
	}

	private void _onAndroidPushReceived(CEvent e)
	{
		m_remotePushKey = SA_Singleton<GoogleCloudMessageService>.instance.registrationId;
		Debug.Log("[NotificationManager] Received the remote push key: " + m_remotePushKey);
		_finishRemoteNotifications();
	}

	private void _finishRemoteNotifications()
	{
		// Listeners are detached after the first result, so registration reports once. Detaching
		// is skipped when the service singleton has no instance.
		if(SA_Singleton<GoogleCloudMessageService>.HasInstance)
		{
			SA_Singleton<GoogleCloudMessageService>.instance.removeEventListener("cloud_message_service_registration_failed",  _onAndroidPushRegFailed);
			SA_Singleton<GoogleCloudMessageService>.instance.removeEventListener("cloud_message_service_registration_recived", _onAndroidPushReceived);
		}

		if (SignalOnRemotePushKey != null)
		{
			SignalOnRemotePushKey(m_remotePushKey);
		}
	}
}
