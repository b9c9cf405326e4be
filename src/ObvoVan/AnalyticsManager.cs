using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace ObvoVan
{
	// @ingroup CatalyticsSDK
	/**
	 *  Manager for the analytics system.
	 * 
	 *	To track an analytics event, call TrackEventWith... anywhere in your code. When you need to track a certain event once only, simply 
	 *	retain the fact that you've tracked a certain event type somehow and only track once. There is currently no caching whatsoever to 
	 * 		prevent duplication of any tracked event.
	 */
	public class AnalyticsManager
	{
		/**
		 * The version of the client who is using this SDK implementation
		 */
		public string ClientVersion;

		// ID of the user we're tracking
		private string m_userID = null;
		private string m_userCountry = null;
		private string m_userLang = null;

		private bool m_shouldUseHTTPS;

		private AnalyticsQueue m_eventQueue;
		private AnalyticsQueue m_eventQueueTest;

		// num events discarded
		private int m_numDiscarded;

		// how long we're sitting idle waiting to send another http request?
		private float m_currTime;
		private float m_eventTime;

		private AnalyticsConstants m_analyticsConstants;


		private string m_bundleIdentifier;
		private string m_bundleVersion;

		public AnalyticsManager()
		{
			m_eventQueue = new AnalyticsQueue();
			m_eventQueueTest = new AnalyticsQueue();
		}

		public AnalyticsConstants Constants
		{
			get { return m_analyticsConstants; }
			set 
			{ 
				m_analyticsConstants = value; 
				// Assigning null leaves m_eventTime at its previous value.
				if(m_analyticsConstants != null)
				{ 
					m_eventTime = m_analyticsConstants.SleepTime; 
				} 
			}
		}

		/**
		 * Adds an events parameter which will be sent with each event
		 * 
		 * @param userID
		 * 		The uniq user ID
		 * @param userCountry 
		 * 		The user "country code", e.g. "DK" or "US" or "SWE".. Available from Locale.getDefault() or Configuration.locale
		 * @param userLang 
		 * 		The user "lang code", e.g. "EN" or "SV" or "DA". Available from Locale.getDefault() or Configuration.locale
		 * @param bundleIdentifier 
		 * 		The iOS specific identifier 
		 * @param bundleVersion
		 * 		The iOS specific version number
		 * @param shouldUseHTTPS 
		 * 		Should we use HTTPS?
		 */
		public void Init(string userID, string userCountry, string userLang, string bundleIdentifier = null, string bundleVersion = null, bool shouldUseHTTPS = true)
		{
			m_userID = userID;
			m_userCountry = userCountry;
			m_userLang = userLang;
			m_bundleIdentifier = bundleIdentifier;
			m_bundleVersion = bundleVersion;
			m_shouldUseHTTPS = shouldUseHTTPS;
		}

		// Called once when the app quits
		public void Destroy()
		{
			// The queues are cleared before the fields are nulled. Coroutines still running check
			// m_eventQueue against null after their request finishes.
			if(m_eventQueue != null)
			{
				m_eventQueue.Destroy();
			}

			if(m_eventQueueTest != null)
			{
				m_eventQueueTest.Destroy();
			}

			m_eventQueue = null;
			m_eventQueueTest = null;
			// With the constants gone, Update returns early and every Track call only logs an
			// error.
			m_analyticsConstants = null;
		}

		/**
		* Track a LoadEvent
		* @param referralCode
		* 		If not null and not empty, this code will be appended to the trackLoad call, can be null
		*/
		public void TrackLoad(string acquisitionRefCode = null, Dictionary<string, string> parameters = null)
		{
			if(m_analyticsConstants == null)
			{
				Debug.LogError("[AnalyticsManager] Can't track load, as we don't have a constants class set - e.g. CatalyticsConstants");
				return;
			}

			string os = null;
			string rawOs = SystemInfo.operatingSystem;
			string device = SystemInfo.deviceModel;
			string platform = Gem.Platform.ToLowerCaseString();
			
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				if (rawOs != null)
				{
					// This strips the OS name prefix, so "iPhone OS 9.3.2" or "iOS 10.1" leaves
					// only the version. Other strings have their spaces turned into dashes.
					if (rawOs.IndexOf("iPhone OS ") > -1)
					{
						os = rawOs.Replace("iPhone OS ", string.Empty);
					}
					else if(rawOs.IndexOf("iOS ") > -1)
					{
						os = rawOs.Replace("iOS ", string.Empty);
					}
					else if (rawOs.IndexOf(" ") > -1)
					{
						os = rawOs.Replace(" ", "-");
					}
					else
					{
						os = rawOs;
					}
				}
				else
				{
					os = platform.Replace(" ", "-");
				}
				
				if(device != null)
				{
					// The model is cut at its first digit, so "iPhone7,2" becomes "iPhone". A
					// model that starts with a digit becomes an empty string.
					int index = device.IndexOfAny("0123456789".ToCharArray());
					if (index > -1)
					{
						device = device.Substring(0, index);
					}
				}
				else
				{
					device = device.Replace(" ", "-");
				}
			}
			else if (Application.platform == RuntimePlatform.Android)
			{
				// Only the first word of the platform string is kept and lower-cased, then
				// followed by "-" and the raw OS string, which holds the version.
				if (platform.IndexOf(" ") > -1)
				{
					os = platform.Substring(0, platform.IndexOf(" ")).ToLower() + "-" + rawOs;
				}
				else
				{
					os = platform.ToLower() + "-" + rawOs;
				}
				
				if(device != null)
				{
					device = device.Replace(" ", "-");
				}
			}
			else
			{
				if (rawOs.IndexOf(" ") > -1)
				{
					os = rawOs.Replace(" ", "-");
				}
				else
				{
					os = rawOs;
				}
				
				if(device != null)
				{
					device = device.Replace(" ", "-");
				}
			}
			
			if(parameters == null)
			{
				parameters = new Dictionary<string, string>();
			}
			
			parameters[m_analyticsConstants.ParamNameLoadPlatform] = platform;
			// The discard count is read into the load event here and reset to zero below. Keep
			// this read before the reset, or every load will report 0.
			parameters[m_analyticsConstants.ParamNameLoadNumDiscared] = m_numDiscarded.ToString();
			
			if(device != null)
			{
				parameters[m_analyticsConstants.ParamNameLoadDevice] = device;
			}
			
			if(os != null)
			{
				parameters[m_analyticsConstants.ParamNameLoadOSVersion] = os;
			}
			
			if(acquisitionRefCode != null)
			{
				parameters[m_analyticsConstants.ParamNameLoadRefCode] = acquisitionRefCode;
			}
			
			if(Gem.Platform == PlatformType.IOS)
			{
				// Both bundle values must be present, or none of the three parameters is added.
				// The same version string fills both the long and short version parameters.
				if(m_bundleVersion != null && m_bundleIdentifier != null)
				{
					parameters[m_analyticsConstants.ParamNameLoadIOSBundleVersion] = m_bundleVersion;
					parameters[m_analyticsConstants.ParamNameLoadIOSBundleVersionShort] = m_bundleVersion;
					parameters[m_analyticsConstants.ParamNameLoadIOSBundleID] = m_bundleIdentifier;
				}
				else
				{
					Debug.LogError("[AnalyticsManager] Can't add parameters ParamLoadIOSBundleVersion: " + m_bundleVersion + 
					               ", ParamLoadIOSBundleVersionShort: " + m_bundleVersion + ", ParamLoadIOSBundleID: " + m_bundleIdentifier +
					               ". Did you forget to add it ? Please use method Init");
				}
			}
			
			// Country and language are always set, even when null because Init was never called.
			parameters[m_analyticsConstants.ParamNameUserCountry] = m_userCountry;
			parameters[m_analyticsConstants.ParamNameUserLang] = m_userLang;
			
			// The counter restarts after each load, so each load reports the events dropped since
			// the previous load.
			_setNumDiscardedEvents(0);
			
			Track(m_analyticsConstants.EventTypeLoad, parameters);
		}

		/**
		 *  Track a specific Link ID for users trough our system
		 *	
		 *	This method is expected to be called ONLY when the iTunes Connect "Click URL" feature is used through fetching parameter "clickId" 
		 *		from UIApplicationLaunchOptionsURLKey on appDelegate didFinishLaunchingWithOptions, e.g. clickId value of 
		 *		https://click.itunes.apple.com/WebObjects/MZClick.woa/wa/clicked?eventID=ABC123&clickId=VzU3NDUzWXF7ImV wPTE6SCJ9&cjevent=abc123ff9eff1425&pds=fc&ct=ab12_eu
		 *		is "VzU3NDUzWXF7ImV wPTE6SCJ9".
		 *		
		 *	You should only track this once per application install, so for normal purposes you should store the fact that you've tracked this successfully 
		 *		and not call trackLinkID.
		 *  
		 *	@param catapultID
		 *		The {@clickId} which can be accessed through 
		 */
		public void TrackLinkID(string catapultID, Dictionary<string, string> parameters = null)
		{
			if(m_analyticsConstants == null)
			{
				Debug.LogError("[AnalyticsManager] Can't track link ID, as we don't have a constants class set - e.g. CatalyticsConstants");
				return;
			}

			if(parameters == null)
			{
				parameters = new Dictionary<string, string>();
			}

			parameters[m_analyticsConstants.ParamNameLinkID] = catapultID;

			Track(m_analyticsConstants.EventTypeLinkID, parameters);
		}

		// Track the revenue, this should be the amount paid in the shops of iOS / Android 
		public void TrackRevenue(string amount, string currencyCode = null, Dictionary<string, string> parameters = null)
		{
			if(m_analyticsConstants == null)
			{
				Debug.LogError("[AnalyticsManager] Can't track revenue, as we don't have a constants class set - e.g. CatalyticsConstants");
				return;
			}

			if(currencyCode != null)
			{
				// for now, let's substring the currency to maximum 3 chars
				if(currencyCode.Length > 3)
				{
					// Currency codes are cut to three characters and upper-cased, so "usdx"
					// becomes "USD". A shorter code such as "eu" is only upper-cased, giving "EU".
					currencyCode = currencyCode.Substring(0, 3);
				}

				// we want it to be all upper case
				currencyCode = currencyCode.ToUpper();
			}

			if(parameters == null)
			{
				parameters = new Dictionary<string, string>();
			}
			
			parameters[m_analyticsConstants.ParamNameRevenueTotal] = amount;

			// When no currency code is given, the parameter is left out entirely rather than sent
			// empty.
			if(currencyCode != null)
			{
				parameters[m_analyticsConstants.ParamNameRevenueCurrCode] = currencyCode;
			}
			
			Track(m_analyticsConstants.EventTypeRevenue, parameters);
		}

		/**
		 *  Track an event
		 *  
		 *  @param eventName
		 *  	The name of the event
		 *  @param parameters
		 *  	Parameters you want to use with the event
		 */
		public void Track(string eventName, Dictionary<string, string> parameters = null)
		{
			// A mode can enable both APIs, and then the event is queued twice, once per URL.
			// OmniataConstants does this in STAGING. CatalyticsConstants in STAGING sends to the
			// test API only.
			if(m_analyticsConstants != null)
			{
				// Both _track calls receive the same parameters dictionary. Neither call modifies
				// it, so the two URLs carry identical extra parameters.
				if(m_analyticsConstants.IsForTestAPI)
				{
					_track(eventName, parameters, true);
				}
				
				if(m_analyticsConstants.IsForNormalAPI)
				{ 
					_track(eventName, parameters, false); 
				}
			}
			else
			{
				Debug.LogError("[AnalyticsManager] Can't track " + eventName + ", as we don't have a constants class set - e.g. CatalyticsConstants");
			}
		}
		
		/**
		 *  This is where we check if we have cached events we need to send back.
		 *  
		 *  If there's a cache and we've been sitten idle for enough (m_eventTime seconds), it'll send the next event of each queue
		 */
		public void Update()
		{
			if(m_analyticsConstants == null) { return; }
			
			m_currTime += Time.deltaTime;

			// m_eventTime is copied from SleepTime only when Constants is assigned. Changing
			// SleepTime on the constants object later has no effect here.
			if(m_currTime < m_eventTime) { return; }

			m_currTime -= m_eventTime;
			
			int numEvents = m_eventQueue.NumEvents + m_eventQueueTest.NumEvents;
			
			if(numEvents == 0) { return; }

			// Each queue is drained separately, so test traffic and live traffic advance side by
			// side. Neither queue waits on the other.
			AnalyticsEvent anEvent = m_eventQueue.GetEvent();
			if(anEvent != null)
			{
				Gem.instance.StartCoroutine(_sendEvent(anEvent));
			}

			anEvent = m_eventQueueTest.GetEvent();
			if(anEvent != null)
			{
				Gem.instance.StartCoroutine(_sendEvent(anEvent));
			}
		}

		/**
		 * This method builds the URL which'll be parsed and sent by WWW.
		 *  
		 * @param eventName
		 * 		Name of the event, used for query string as parameter "eventType"
		 * @param parameters
		 * 		Parameters for the event query paramaters
		 * @param shouldUseTestAPI
		 * 		Should we use the test API?
		 */
		private void _track(string eventName, Dictionary<string, string> parameters = null, bool shouldUseTestAPI = false)
		{
			// A missing API key or user id drops the event at once. Nothing is queued, so events
			// tracked before Init are lost rather than delayed.
			if(m_analyticsConstants == null || m_analyticsConstants.APIKey == null || m_userID == null)
			{
				Debug.LogError("[AnalyticsManager] Can't track event '" + eventName + "' as either our API key (" + (m_analyticsConstants != null && m_analyticsConstants.APIKey != null ? "set" : "null") + ") or userID (" + m_userID + ") is null. Call init() first");
				return;
			}
			
			string url;
			if(m_shouldUseHTTPS)
			{
				// The scheme is chosen by the Init flag, and the host comes from the SSL or plain
				// URL for the chosen API.
				url = "https://";
				url += shouldUseTestAPI ? m_analyticsConstants.TestAPIURLSSL : m_analyticsConstants.APIURLSSL;
			}
			else
			{
				url = "http://";
				url += shouldUseTestAPI ? m_analyticsConstants.TestAPIURL : m_analyticsConstants.APIURL;
			}
			
			url += "?" + m_analyticsConstants.ParamNameAPIKey + "=" + m_analyticsConstants.APIKey;
			url += "&" + m_analyticsConstants.ParamNameUserID + "=" + m_userID;
			url += "&" + m_analyticsConstants.ParamNameEventType + "=" + eventName;
			url += "&" + m_analyticsConstants.ParamNameLoadPlatform + "=" + Gem.Platform.ToLowerCaseString();
			// ClientVersion, when set, takes priority over Gem.Catapult.Version.
			url += "&" + m_analyticsConstants.ParamNameVersion + "=" + (ClientVersion != null ? ClientVersion : Gem.Catapult.Version);
			
			// Caller parameters follow the fixed ones, in dictionary enumeration order. A key that
			// repeats a fixed name, such as the platform name TrackLoad adds, appears twice in the
			// query.
			if(parameters != null)
			{
				foreach(string key in parameters.Keys)
				{
					url += "&" + key + "=" + _escape(parameters[key]);
				}
			}
			
			Debug.Log("[AnalyticsManager] We'll track the event named: " + eventName + " with url " + _safeURL(url));
			
			AnalyticsEvent anEvent = new AnalyticsEvent();
			// The delta and retries parameter names go to the event, which applies them through
			// GetURLRequest when the event is sent.
			anEvent.Init(url, shouldUseTestAPI, m_analyticsConstants.ParamNameDelta, m_analyticsConstants.ParamNameRetries);
			
			_addEvent(anEvent);
		}

		/**
		 *  Returns the given parameter value URL-escaped, or null when it is null
		 */
		private string _escape(string value)
		{
			return value == null ? null : WWW.EscapeURL(value);
		}

		/**
		 *  Returns the given URL with the API key hidden, for logging
		 */
		private string _safeURL(string url)
		{
			if(url == null || m_analyticsConstants == null || string.IsNullOrEmpty(m_analyticsConstants.APIKey))
			{
				return url;
			}

			// Every occurrence of the key is masked, including any inside other parameter values.
			// An empty key is skipped, because Replace would throw on an empty search string.
			return url.Replace(m_analyticsConstants.APIKey, "***");
		}

		/** 
		 *  Method to add an event to the correct queue
		 * 
		 *  @param anEvent
		 *  	The actual event to add to the queue. It's going to be added to teh correct queue based on property IsForTestAPI
		 */
		private void _addEvent(AnalyticsEvent anEvent)
		{
			// The queue is chosen from the event's own flag, so _removeEvent later finds the same
			// queue that received the event.
			if(anEvent.IsForTestAPI)
			{
				m_eventQueueTest.AddEvent(anEvent);
			}
			else
			{
				m_eventQueue.AddEvent(anEvent);
			}
		}

		/**
		 *  To send an event through WWW and coroutine
		 * 
		 *  @param anEvent
		 *  	The actual event to send. 
		 */
		private IEnumerator _sendEvent(AnalyticsEvent anEvent)
		{
			// save this for debugging
			string url = anEvent.GetURLRequest();
			
			// OnSend runs before the request starts, so whatever it records on the event is
			// already in place before a later Update calls GetEvent again.
			anEvent.OnSend();
			
			WWW www = new WWW(url);
			
			yield return www;
			
			// Destroy may have run while the request was in flight. This null check stops the
			// result from reaching queues that no longer exist.
			if(m_eventQueue == null) { yield break;}
			
			if(string.IsNullOrEmpty(www.error))
			{
				Debug.Log("[AnalyticsManager] " + _safeURL(anEvent.Url) + " has been sent successfully");
				_onEventFinished(anEvent, true);
			}
			else
			{
				Debug.LogWarning("[AnalyticsManager] error when sending the  event: " + _safeURL(www.url) + " - " + www.error);
				_onEventFinished(anEvent, false);
			}
		}

		/**
		 * Remove given event based on IsForTestAPI
		 * 
		 * @param anEvent
		 * 		The event to remove
		 */
		private void _removeEvent(AnalyticsEvent anEvent)
		{
			if(anEvent.IsForTestAPI)
			{
				m_eventQueueTest.RemoveEvent(anEvent);
			}
			else
			{
				m_eventQueue.RemoveEvent(anEvent);
			}
		}

		/** 
		 *  After we've sent an event, this method takes the result of the WWW request of sending the event to check if successful or not.
		 *  
		 *  @param anEvent
		 *  	The actual event we're finishing of (either we just successfully sent it or we failed)
		 *  @param wasSuccessful
		 *  	was the sending successful? True if yes, false otherwise
		 */
		private void _onEventFinished(AnalyticsEvent anEvent, bool wasSuccessful)
		{
			if(wasSuccessful)
			{
				_removeEvent(anEvent);
			}
			else
			{
				// A failed event stays in its queue until IsDead is true. GetEvent can then pick
				// it up again on a later interval.
				anEvent.OnSendFailed();
				
				// if we're dead, removed the event
				if(anEvent.IsDead)
				{
					Debug.LogWarning("[AnalyticsManager] Killing event '" + _safeURL(anEvent.Url) + "' as we've hit the maximum number of retries");
					
					// Only events that run out of retries count as discarded. A successful send
					// never changes the counter.
					_setNumDiscardedEvents(m_numDiscarded + 1);
					_removeEvent(anEvent);
				}
			}
		}

		/**
		 * Sets the number of discarded events
		 */
		private void _setNumDiscardedEvents(int num)
		{
			// Negative input is clamped to 0, so the reported count is never below zero.
			m_numDiscarded = num < 0 ? 0 : num;
		}
	}


	/// <summary>
	/// Analytics queue handling.
	/// </summary>
	public class AnalyticsQueue
	{	
		// events for the session
		private List<AnalyticsEvent> m_eventsSession;
		
		// failed events waiting to be sent again
		private List<AnalyticsEvent> m_eventsPending;
		
		public AnalyticsQueue()
		{
			m_eventsSession = new List<AnalyticsEvent>();
			m_eventsPending = new List<AnalyticsEvent>();
		}

		/// <summary>
		/// The total number of events.
		/// </summary>
		internal int NumEvents
		{
			get
			{
				// The null checks keep the count at 0 after Destroy instead of throwing.
				int numSession = m_eventsSession != null ? m_eventsSession.Count : 0;
				int numPending = m_eventsPending != null ? m_eventsPending.Count : 0;
				
				return numSession + numPending;
			}
		}
		
		/// <summary>
		/// The number of pending events.
		/// </summary>
		internal int NumPendingEvents
		{
			get 
			{ 
				return m_eventsPending != null ? m_eventsPending.Count : 0;
			}
		}

		/// <summary>
		/// Raises the destroy event.
		/// </summary>
		public void Destroy()
		{
			if(m_eventsSession != null)
			{
				m_eventsSession.Clear();
			}

			if(m_eventsPending != null)
			{
				m_eventsPending.Clear();
			}
			
			m_eventsSession = null;
			m_eventsPending = null;
		}
		
		
		
		
		/// <summary>
		/// Adds the event.
		/// </summary>
		/// <param name="anEvent">An event.</param>
		internal void AddEvent(AnalyticsEvent anEvent)
		{
			m_eventsSession.Add(anEvent);
		}
		
		/// <summary>
		/// Gets the event.
		/// </summary>
		/// <returns>The event.</returns>
		internal AnalyticsEvent GetEvent()
		{			
			// we prio the session events first, as they fail when discarded as well anway
			foreach(AnalyticsEvent anEvent in m_eventsSession)
			{
				if(anEvent.ShouldSend)
				{
					return anEvent;
				}
			}
			
			foreach(AnalyticsEvent aPending in m_eventsPending)
			{
				if(aPending.ShouldSend)
				{
					return aPending;
				}
			}

			// Null means nothing is ready, even if NumEvents is greater than zero.
			return null;
		}

		/// <summary>
		/// Removes the event.
		/// </summary>
		/// <param name="anEvent">An event.</param>
		internal void RemoveEvent(AnalyticsEvent anEvent)
		{
			// we know we're trying to remove a session event until proven otherwise
			int index = m_eventsSession.IndexOf(anEvent);
			// The session list is searched first, because new events live there. An event found in
			// neither list is still destroyed below.
			if(index != -1)
			{
				m_eventsSession.RemoveAt(index);
			}
			else // ok, we're trying to remove a failed event then
			{
				index = m_eventsPending.IndexOf(anEvent);
				if(index != -1)
				{
					m_eventsPending.RemoveAt(index);
				}
			}
			
			// The event is destroyed whether or not it was found, so callers must not reuse it
			// after removal.
			anEvent.Destroy();
		}
	}

	/**
	 *  Constants base class for the analytics stuff
	 */
	public class AnalyticsConstants
	{
		public AnalyticsConstants() { }

		//---- ACTUAL VARIABLES START
		public AnalyticsMode Mode { get; set; }
		
		// The key you've obtained from your service provider
		public string APIKey { get; set; }
		// ---- ACTUAL VARIABLES END
		
		// Frvequency of attempted flushes, in seconds
		public float SleepTime { get; protected set; }
		
		// The API URL
		public string APIURL { get; protected set; }
		
		// The Test API URL
		public string TestAPIURL { get; protected set; }
		
		// The API URL SSL
		public string APIURLSSL { get; protected set; }
		
		// The Test API URL SSL
		public string TestAPIURLSSL { get; protected set; }
		
		// Is this mode the test API?
		public bool IsForTestAPI { get; protected set; }
		
		// is this mode the normal API? 
		public bool IsForNormalAPI { get; protected set; }
		
		// The name of loads
		public string EventTypeLoad { get; protected set; }
		
		// The name of a link id
		public string EventTypeLinkID { get; protected set; }
		
		// The name of a revenue
		public string EventTypeRevenue { get; protected set; }

		// The name of user related events
		public string EventTypeUser { get; protected set; }
		
		// The api key param name
		public string ParamNameAPIKey { get; protected set; }
		
		// The user id param name
		public string ParamNameUserID { get; protected set; }
		
		// The link id param name
		public string ParamNameLinkID { get; protected set; }
		
		// The lang param name 
		public string ParamNameUserLang { get; protected set; }
		
		// the event name param name
		public string ParamNameEventType { get; protected set; }
		
		// The referral code param name
		public string ParamNameLoadRefCode { get; protected set; }
		
		// The android device param name
		public string ParamNameLoadAndroidDevice { get; protected set; }
		
		// The android hardware param name
		public string ParamNameLoadAndroidHardware { get; protected set; }
		
		// The android serial param name
		public string ParamNameLoadAndroidSerial { get; protected set; }
		
		// The android id param name
		public string ParamNameLoadAndroidID { get; protected set; }
		
		// The iOS bundle ID param name
		public string ParamNameLoadIOSBundleID { get; protected set; }
		
		// The iOS bundle version short param name
		public string ParamNameLoadIOSBundleVersionShort { get; protected set; }
		
		// The iOS bundle version param name
		public string ParamNameLoadIOSBundleVersion { get; protected set; }
		
		// The param name for the number of discarded events due to backed up queue
		public string ParamNameLoadNumDiscared { get; protected set; }
		
		// The device model param name
		public string ParamNameLoadDevice { get; protected set; }
		
		// The platform param name
		public string ParamNameLoadPlatform { get; protected set; }
		
		// The OS version param name
		public string ParamNameLoadOSVersion { get; protected set; }
		
		// The SDK version param name
		public string ParamNameLoadSDKVersion { get; protected set; }
		
		// The revenue amount param name
		public string ParamNameRevenueTotal { get; protected set; }
		
		// The currency code param name
		public string ParamNameRevenueCurrCode { get; protected set; }
		
		// Your users country param name
		public string ParamNameUserCountry { get; protected set; }
		
		// Your users gender param name
		public string ParamNameUserGender { get; protected set; }
		
		// The delta time param name
		public string ParamNameDelta { get; protected set; }
		
		// The retries param name
		public string ParamNameRetries { get; protected set; }
		
		// The version param name 
		public string ParamNameVersion { get; protected set; }
		
		// The default prefix for the event system
		public string DefaultEventPrefix { get; protected set; }
	}

	/**
	 *  Constants used for the Catalystics system
	 * 
	 *  @ingroup OmniataSDK
	 */
	public class CatalyticsConstants : AnalyticsConstants
	{
		public CatalyticsConstants(AnalyticsMode mode, string apiKey)
		{
			Mode = mode;
			APIKey = apiKey;
			
			// The queues are polled every half second.
			SleepTime = 0.5f;
			
			APIURL = "analytics.obvovan.example/trackEvent";
			APIURLSSL = "analytics.obvovan.example/trackEvent";
			// The test endpoints use separate ports for plain and SSL traffic. The live endpoint
			// uses the same host and path for both.
			TestAPIURL = "staging.obvovan.example:8888/trackEvent";
			TestAPIURLSSL = "staging.obvovan.example:8889/trackEvent";
			DefaultEventPrefix = "cp";
			
			// DEBUG and STAGING go to the test API, and only RELEASE goes to the live API.
			IsForTestAPI = Mode == AnalyticsMode.DEBUG || Mode == AnalyticsMode.STAGING;
			IsForNormalAPI = Mode == AnalyticsMode.RELEASE;
			
			EventTypeLoad = "cp_load";
			EventTypeLinkID = "cp_link_id";
			EventTypeRevenue = "cp_revenue";
			EventTypeUser = "cp_user";
			
			ParamNameAPIKey = "apiKey";
			ParamNameUserID = "uid";
			ParamNameLinkID = "extid";

			ParamNameEventType = "eventType";
			
			ParamNameLoadRefCode = "ref_code";
			ParamNameLoadAndroidDevice = "cp_android_device";
			ParamNameLoadAndroidHardware = "cp_android_hardware";
			ParamNameLoadAndroidSerial = "cp_android_serial";
			ParamNameLoadAndroidID = "cp_android_id";
			ParamNameLoadIOSBundleID = "cp_bundle_identifier";
			ParamNameLoadIOSBundleVersionShort = "cp_bundle_short_version_string";
			ParamNameLoadIOSBundleVersion = "cp_bundle_version";
			ParamNameLoadNumDiscared = "cp_discarded";
			ParamNameLoadDevice = "cp_device";
			ParamNameLoadPlatform = "platform";
			ParamNameLoadOSVersion = "cp_os_version";
			ParamNameLoadSDKVersion = "cp_sdk_version";
			
			ParamNameRevenueTotal = "total";
			ParamNameRevenueCurrCode = "currency_code";
			
			ParamNameUserCountry = "country";
			ParamNameUserLang = "lang";
			ParamNameUserGender = "gender";
			
			ParamNameDelta = "cp_delta";
			ParamNameRetries = "cp_retries";
			
			ParamNameVersion = "version";
			
			
		}
	}

	/**
	 *  Constants used for Omniata system
	 * @ingroup OmniataSDK
	 */
	public class OmniataConstants : AnalyticsConstants
	{
		public OmniataConstants(AnalyticsMode mode, string apiKey)
		{
			Mode = mode;
			APIKey = apiKey;
			
			SleepTime = 0.5f;
			
			APIURL = "api.omniata.com/event";
			APIURLSSL = "api.omniata.com/event";
			TestAPIURL = "api-test.omniata.com/event";
			TestAPIURLSSL = "api-test.omniata.com/event";
			DefaultEventPrefix = "om";
			
			IsForTestAPI = Mode == AnalyticsMode.DEBUG || Mode == AnalyticsMode.STAGING;
			// STAGING here sends to both the test and live APIs, so each event is queued twice.
			IsForNormalAPI = Mode == AnalyticsMode.STAGING || Mode == AnalyticsMode.RELEASE;
			
			EventTypeLoad = "om_load";
			EventTypeLinkID = "om_link_id";
			EventTypeRevenue = "om_revenue";
			EventTypeUser = "om_user";
			
			ParamNameAPIKey = "api_key";
			ParamNameUserID = "uid";
			ParamNameLinkID = "extid";
			ParamNameEventType = "om_event_type";
			
			ParamNameLoadRefCode = "ref_code";
			ParamNameLoadAndroidDevice = "om_android_device";
			ParamNameLoadAndroidHardware = "om_android_hardware";
			ParamNameLoadAndroidSerial = "om_android_serial";
			ParamNameLoadAndroidID = "om_android_id";
			ParamNameLoadIOSBundleID = "om_ios_bundle_identifier";
			ParamNameLoadIOSBundleVersionShort = "om_ios_bundle_short_version_string";
			ParamNameLoadIOSBundleVersion = "om_ios_bundle_version";
			ParamNameLoadNumDiscared = "om_discarded";
			ParamNameLoadDevice = "om_device";
			ParamNameLoadPlatform = "om_platform";
			ParamNameLoadOSVersion = "om_os_version";
			ParamNameLoadSDKVersion = "om_sdk_version";
			
			ParamNameRevenueTotal = "total";
			ParamNameRevenueCurrCode = "currency_code";
			
			ParamNameUserCountry = "country";
			ParamNameUserLang = "lang";
			ParamNameUserGender = "gender";
			
			ParamNameDelta = "om_delta";
			ParamNameRetries = "om_retries";
			
			ParamNameVersion = "version";
		}
	}
}
