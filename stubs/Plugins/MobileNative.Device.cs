// Stand-in for the mobile native plug-in family's device services: locale info (from this machine's
// culture), preloader and immersive mode (no screen: nothing to do), local notifications (kept in
// memory) and push registration (no push service here: registration fails).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class AN_Locale
{
	public string CountryCode;
	public string LanguageCode;
}

public class AndroidNativeUtility : SA_Singleton<AndroidNativeUtility>
{
	public event Action<AN_Locale> LocaleInfoLoaded;

	/// <summary>
	/// Answers LocaleInfoLoaded next frame with this machine's current culture: its language and, for a
	/// culture of a country, its country (the invariant culture has neither: both are null).
	/// </summary>
	public void LoadLocaleInfo()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		AN_Locale locale = new AN_Locale();
		if (culture.Name.Length > 0)
		{
			locale.LanguageCode = culture.TwoLetterISOLanguageName;
			if (!culture.IsNeutralCulture)
			{
				locale.CountryCode = new RegionInfo(culture.Name).TwoLetterISORegionName;
			}
		}

		callNextFrame(() =>
		{
			if (LocaleInfoLoaded != null) LocaleInfoLoaded(locale);
		});
	}

	public static void ShowPreloader(string title, string message)
	{
	}

	public static void HidePreloader()
	{
	}
}

public class ImmersiveMode : SA_Singleton<ImmersiveMode>
{
	public void EnableImmersiveMode()
	{
	}
}

public class AndroidNotificationBuilder
{
	public AndroidNotificationBuilder(int id, string title, string message, int time)
	{
		Id = id;
		Title = title;
		Message = message;
		Time = time;
	}

	public int Id { get; private set; }
	public string Title { get; private set; }
	public string Message { get; private set; }

	/// <summary>Seconds from scheduling to showing.</summary>
	public int Time { get; private set; }
}

/// <summary>
/// Keeps the scheduled notifications in memory; nothing is ever shown.
/// </summary>
public class AndroidNotificationManager : SA_Singleton<AndroidNotificationManager>
{
	private readonly List<AndroidNotificationBuilder> m_scheduled = new List<AndroidNotificationBuilder>();
	private readonly Dictionary<int, DateTime> m_dueTimes = new Dictionary<int, DateTime>();

	/// <summary>
	/// Schedules the notification; one already scheduled with the same id is replaced.
	/// </summary>
	public void ScheduleLocalNotification(AndroidNotificationBuilder builder)
	{
		CancelLocalNotification(builder.Id, true);
		m_scheduled.Add(builder);
		m_dueTimes[builder.Id] = DateTime.Now.AddSeconds(builder.Time);
	}

	public void CancelLocalNotification(int id, bool clearFromPrefs)
	{
		m_scheduled.RemoveAll(n => n.Id == id);
		m_dueTimes.Remove(id);
	}

	public void CancelAllLocalNotifications()
	{
		m_scheduled.Clear();
		m_dueTimes.Clear();
	}

	/// <summary>
	/// The scheduled notifications not yet due, or with includeAll every one not cancelled.
	/// </summary>
	public List<AndroidNotificationBuilder> LoadPendingNotifications(bool includeAll)
	{
		DateTime now = DateTime.Now;
		return m_scheduled.FindAll(n => includeAll || m_dueTimes[n.Id] > now);
	}
}

/// <summary>
/// No push service here: there is never a registration id, and registering answers
/// "cloud_message_service_registration_failed" next frame.
/// </summary>
public class GoogleCloudMessageService : SA_Singleton<GoogleCloudMessageService>
{
	public string registrationId
	{
		get { return null; }
	}

	public void InitPushNotifications()
	{
	}

	public void RgisterDevice()
	{
		callNextFrame(() => dispatch("cloud_message_service_registration_failed", "No push service on this machine"));
	}
}
