namespace ObvoVan
{
	using UnityEngine;
	using ObvoVan;
	using System;
	using System.Collections;
	using System.Text;
	using Newtonsoft.Json;
	
/**
 * Abstract class with common functionality for the different sockets
 */
public abstract class SocketBase
{

	public delegate void SignalOnEventHandler(CEventDTO dto);
	public delegate void SignalOnErrorHandler(CError error);
	public delegate void SignalOnExceptionHandler(string exception);

	/// <summary>
	/// Matched literally, including the opening bracket of the inner array; any whitespace between
	/// the tokens defeats the match.
	/// </summary>
	protected const string M_JAVA_ARRAYLIST = "\"java.util.ArrayList\",[";
	/// <summary>
	/// Matched literally; _cleanJavaCollections strips it together with one trailing comma.
	/// </summary>
	protected const string M_JAVA_HASHMAP = "\"class\":\"java.util.HashMap\"";

	/// <summary>
	/// One DTO is reused for every publish and reset afterwards; target fields set before Publish
	/// travel with the next message.
	/// </summary>
	protected CEventDTO m_publishDTO;
	protected CAttachment m_publishAttachment;

	protected string m_msgToSend;

	protected JsonSerializerSettings m_serialiseSettings;
	protected CDTODeserialiser m_receiveConverter;

	/**
	 * Constructor
	 */
	public SocketBase()
	{
		m_publishDTO = new CEventDTO();
		m_publishAttachment = new CAttachment();
		m_serialiseSettings = new JsonSerializerSettings();
		// Outgoing property names are camelCased.
		m_serialiseSettings.ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver();
		m_receiveConverter = new CDTODeserialiser();
	}



	/**
	 * Fired when we receive an event
	 */
	public event SignalOnEventHandler SignalOnEvent;

	/**
	 * Fired when we receive an error
	 */
	public event SignalOnErrorHandler SignalOnError;

	/**
	 * Fired when there's a major exception when trying to do something
	 */
	public event SignalOnExceptionHandler SignalOnException;



	/**
	 * Are we connected
	 */
	public bool IsConnected { get; protected set; }


	/**
	 * De-constructor
	 */
	public virtual void Destroy()
	{
		// Events are cleared first, so errors raised while tearing down are only logged.
		SignalOnEvent = null;
		SignalOnError = null;
		SignalOnException = null;
		IsConnected = false;

		if (m_publishDTO != null) { m_publishDTO.Destroy(); }
		if (m_publishAttachment != null) { m_publishAttachment.Destroy(); }
		if (m_receiveConverter != null) { m_receiveConverter.Destroy(); }

		m_publishDTO = null;
		m_publishAttachment = null;
		m_serialiseSettings = null;
		m_receiveConverter = null;
	}


	/**
	 * Update
	 */
	public virtual void Update()
	{

	}


	/**
	 * Called when our application is paused / unpaused
	 */
	public virtual void OnApplicationPause(bool pauseStatus)
	{
	}


	/**
	 * Connect
	 */
	public abstract void Connect(string host, int[] ports);


	/**
	 * Disconnect
	 */
	public abstract bool Disconnect();


	/**
	 * Publish an event to the server
	 */
	public virtual bool Publish(string serverEvent, object data = null)
	{
		// check state - only allowed to send 'Connect', 'Version' and 'Auth' messages when we're not logged in yet
		if ((serverEvent != "Connect" && serverEvent != "Version" && serverEvent != "Auth" && !IsConnected) ||
			m_publishDTO == null)
		{
			// Only Connect, Version and Auth may be sent before IsConnected is set.
			_logAndDispatchException("[SocketBase] Can't publish event " + serverEvent + ", as we're not connected");
			return false;
		}

		// add attachment to wrapper
		m_publishDTO.Event = serverEvent;
		// Data is wrapped in an attachment only when both target fields are set; only one of them
		// set gives just a warning.
		if (m_publishDTO.TargetKey != null && m_publishDTO.TargetClassString != null)
		{
			m_publishAttachment.TargetKey = m_publishDTO.TargetKey;
			m_publishAttachment.TargetClassString = m_publishDTO.TargetClassString;
			m_publishAttachment.Data = data;
			m_publishDTO.Attachment = m_publishAttachment;
		}
		else if (m_publishDTO.TargetKey != null || m_publishDTO.TargetClassString != null)
		{
			Debug.LogWarning("[SocketBase] When publishing to a target, both targetKey and targetClassString must be set. Event " + serverEvent + ", targetKey: " + m_publishDTO.TargetKey + ", targetClassString: " + m_publishDTO.TargetClassString);
		}
		else
		{
			m_publishDTO.Attachment = data;
		}

		// ensure we have a request uid
		if (m_publishDTO.RequestUID == null) { m_publishDTO.RequestUID = _getRequestUID(); }

		// serialise to string
		m_msgToSend = null;
		try
		{
			// Only serialises; subclasses send m_msgToSend after this returns true.
			m_msgToSend = JsonConvert.SerializeObject(m_publishDTO, Formatting.None, m_serialiseSettings);
		}
		catch (Exception e)
		{
			_logAndDispatchException("[SocketBase] Can't publish event '" + serverEvent + "', as we couldn't convert our CEventDTO to JSON: " + e.Message);
			return false;
		}

		// log?
		if (Gem.Catapult.ShouldLogEvents)
		{
			bool skipLog = ((serverEvent == "Heartbeat" || serverEvent == "NeedHeartbeat") && !Gem.Catapult.ShouldLogHeartBeatEvents);
			if (!skipLog)
			{
				Debug.Log("[SocketBase] Calling event '" + serverEvent + "' (method: " + m_publishDTO.Method + ", uid: " + m_publishDTO.RequestUID + ") with target context " + ((m_publishDTO.TargetKey != null) ? m_publishDTO.TargetKey : "null") + " [data: " + data + "]");
			}
		}

		// reset wrapper & message
		m_publishDTO.Reset();
		// Resetting after serialising keeps targets, method and uid from leaking into the next
		// publish; m_msgToSend is kept.
		m_publishAttachment.Reset();

		return true;
	}


	/**
	 * Publish an event to a specific server-side target
	 */
	public virtual bool PublishToTarget(string serverEvent, string target, string targetClassString, object data = null)
	{
		// can only publish if we've got everything we need
		if (!IsConnected || m_publishDTO == null)
		{
			_logAndDispatchException("Can't publish event " + serverEvent + " to target " + target + ", as we're not connected");
			return false;
		}

		// append target info
		m_publishDTO.TargetKey = target;
		m_publishDTO.TargetClassString = targetClassString;

		// publish data
		return Publish(serverEvent, data);
	}


	/**
	 * Publish an event to a specific server-side target (and access a specific method)
	 */
	public virtual bool PublishToTargetMethod(string serverEvent, string target, string targetClassString, string methodToCall, object data = null)
	{
		// can only publish if we've got everything we need
		if (!IsConnected || m_publishDTO == null)
		{
			_logAndDispatchException("Can't publish event " + serverEvent + " to target " + target + " (method: " + methodToCall + "), as we're not connected");
			return false;
		}

		// append target info
		m_publishDTO.TargetKey = target;
		m_publishDTO.TargetClassString = targetClassString;
		m_publishDTO.Method = methodToCall;

		// publish data
		return Publish(serverEvent, data);
	}


	/**
	 * Publish an event to a specific server-side target with a set unique request id (and (optional) access a method on the target)
	 */
	public virtual bool PublishWithUID(string serverEvent, string uid, string target=null, string targetClassString=null, string methodToCall=null, object data = null)
	{
		// can only publish if we've got everything we need
		if (!IsConnected || m_publishDTO == null)
		{
			_logAndDispatchException("Can't publish event " + serverEvent + " to target " + target + " (method: " + methodToCall + ", uid: " + uid + "), as we're not connected");
			return false;
		}

		// append target info
		m_publishDTO.TargetKey = target;
		m_publishDTO.TargetClassString = targetClassString;
		m_publishDTO.Method = methodToCall;
		// A preset uid is kept, because Publish only generates one when it is null.
		m_publishDTO.RequestUID = uid;

		// publish data
		return Publish(serverEvent, data);
	}




	/**
	 * Get the 4 length bytes for a message (big endian, unless the message is for HTTP)
	 */
	protected byte[] _getLengthBytes(byte[] msg, bool isForHTTP)
	{
		// work out message lengths
		byte[] lenBytes = BitConverter.GetBytes(msg.Length);
		// HTTP keeps the host order; otherwise big endian, e.g. 300 becomes 00 00 01 2C.
		if (BitConverter.IsLittleEndian && !isForHTTP)
		{
			Array.Reverse(lenBytes);
		}

		// all done
		return lenBytes;
	}


	/**
	 * Check if we have any listeners for SignalOnEvent
	 */
	protected bool _hasEventListeners()
	{
		return (SignalOnEvent != null);
	}


	/**
	 * Check if we have any listeners for SignalError
	 */
	protected bool _hasErrorListeners()
	{
		return (SignalOnError != null);
	}


	/**
	 * Check if we have any listeners for SignalOnException
	 */
	protected bool _hasExceptionListeners()
	{
		return (SignalOnException != null);
	}



	/**
	 * Dispatch an event
	 */
	protected void _dispatchEvent(CEventDTO dto)
	{
		if (SignalOnEvent != null) { SignalOnEvent(dto); }
	}


	/**
	 * Dispatch an error
	 */
	protected void _dispatchError(CError error)
	{
		if (SignalOnError != null) { SignalOnError(error); }
	}


	/**
	 * Dispatch an exception
	 */
	protected void _dispatchException(string message)
	{
		if (SignalOnException != null) { SignalOnException(message); }
	}


	/**
	 * Log and dispatch an exception
	 */
	protected void _logAndDispatchException(string message)
	{
		Debug.LogError(message);
		_dispatchException(message);
	}



	/**
	 * Generate a pseudo-unique request id from a random hex number
	 */
	protected string _getRequestUID()
	{
		// The upper bound is exclusive, so the value is 0 to 7ffffffe.
		int randomNumber = UnityEngine.Random.Range(0, int.MaxValue);
		string number16 = Convert.ToString(randomNumber, 16);	// maximum possible = 7fffffff, which is 8 hex chars
		// Hex has no leading zeros, e.g. 1a2b3c4d gives "2b3c4d" after dropping the first two
		// chars.
		int len = (number16.Length >= 11) ? 9 : (number16.Length - 2);
		return number16.Substring(2, len);
	}




	/**
	 * Catapult can send JSON strings that have a lot of different ways of encoding array and dictionary data, which normally confuses the heck out
	 * of JSON.Net. As a result, this method removes those two types of Java encoding info, and tries to make the JSON strings more compliant.
	 */
	protected string _cleanJavaCollections(string rawJSON)
	{
		// setup
		string javaArrayListString = M_JAVA_ARRAYLIST;
		string javaHashMapString = M_JAVA_HASHMAP;

		// remove java arraylist encodings
		int startIdx = rawJSON.IndexOf(javaArrayListString);
		// Removing the marker from ["java.util.ArrayList",[1,2]] leaves [1,2]], and the loop below
		// finds the extra bracket to drop.
		int innerStartIdx = startIdx;
		int innerEndIdx = startIdx;
		int innerArrCount = 0;
		bool foundEndOfFullString = false;
		while (startIdx != -1)
		{
			innerArrCount = 0;
			foundEndOfFullString = false;
			rawJSON = rawJSON.Remove(startIdx, javaArrayListString.Length);
			innerStartIdx = rawJSON.IndexOf("[", startIdx);
			innerEndIdx = rawJSON.IndexOf("]", startIdx);

			// Counts '[' found before each ']' so nested arrays are skipped until the bracket that
			// closes the removed one.
			while (!foundEndOfFullString && innerEndIdx != -1)
			{
				if (innerStartIdx != -1 && innerStartIdx < innerEndIdx)
				{
					innerArrCount++;
					innerStartIdx = rawJSON.IndexOf("[", innerStartIdx+1);
				}
				else if (innerArrCount > 0)
				{
					innerArrCount--;
					innerEndIdx = rawJSON.IndexOf("]", innerEndIdx+1);
				}
				else
				{
					foundEndOfFullString = true;
				}
			}

			if (innerEndIdx == -1)
			{
				// Unbalanced input is returned partly cleaned rather than thrown.
				_logAndDispatchException("[SocketBase] Missing end tag for an array: '" + rawJSON + "' (starting char at " + innerStartIdx + ")");
				return rawJSON;
			}
			else
			{
				rawJSON = rawJSON.Remove(innerEndIdx, 1);
				// Searching again from the same spot also catches encodings nested inside the
				// contents just unwrapped.
				startIdx = rawJSON.IndexOf(javaArrayListString, startIdx);
			}
		}


		// remove java hashmap encodings
		startIdx = rawJSON.IndexOf(javaHashMapString);
		while (startIdx != -1)
		{
			// Takes the following comma too, e.g. {"class":"java.util.HashMap","a":1} becomes
			// {"a":1}.
			int numCharToRemove = (rawJSON[startIdx + javaHashMapString.Length] == ',') ? javaHashMapString.Length+1 : javaHashMapString.Length;
			rawJSON = rawJSON.Remove(startIdx, numCharToRemove);
			startIdx = rawJSON.IndexOf(javaHashMapString, startIdx);
		}

		// all done
		return rawJSON;
	}
}

}
