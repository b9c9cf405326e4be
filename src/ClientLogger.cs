/*
 * Collects log messages with their levels from any caller under a lock, then drains them in
 * arrival order to the Gem.Log sink when Update runs, adding a context suffix to each message. The
 * two queues are filled and emptied in step, so the nth message always pairs with the nth level.
 * Nothing is written out until Update is called, so it must run regularly to flush.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObvoVan;

public class ClientLogger
{
	private Queue<string> m_messages;
    private Queue<LogLevel> m_levels;


	public ClientLogger()
	{
		m_messages = new Queue<string>();
		m_levels = new Queue<LogLevel>();
	}


	public void Destroy()
	{
		m_messages = null;
		m_levels = null;
	}


	/// <summary>
	/// Both queues are enqueued inside one lock so a concurrent Update never dequeues a message
	/// whose level is not yet queued.
	/// </summary>
	public void Send(string message, LogLevel level)
	{
		lock (this)
		{
			m_messages.Enqueue(message);
			m_levels.Enqueue(level);
		}
	}


	public void Update()
	{
		lock (this)
		{
			// The null check turns Update into a no-op once Destroy has cleared the queues.
			if (m_messages != null && m_messages.Count > 0)
			{
				while (m_messages.Count > 0)
				{
					string message = m_messages.Dequeue();
					LogLevel level = m_levels.Dequeue();
					// The context is gathered at flush time, so it reflects the state when Update
					// runs, not when Send was called.
					message += _gatherInfo();

					// Any level other than DEBUG, INFO or WARN is written as an error.
					if (level == LogLevel.DEBUG)
					{
						Gem.Log.Debug(message);
					}
					else if (level == LogLevel.INFO)
					{
						Gem.Log.Info(message);
					}
					else if (level == LogLevel.WARN)
					{
						Gem.Log.Warn(message);
					}
					else
					{
						Gem.Log.Error(message);
					}
				}
			}
		}
	}
	
	
	/// <summary>
	/// Builds the " {golfUID: ..., ...}" suffix, with placeholders for absent sources: no player
	/// gives "-1" and "Guest-1", and missing states or game give "null".
	/// </summary>
	private string _gatherInfo()
	{
		// Player
		Player player = Main.HasInstance && Main.instance.Player != null ? Main.instance.Player : null ;
		string playerUID = player != null ? player.GolfUID + "" : "-1" ;
		string playerName = player != null ? player.GolfNickname : "Guest" + playerUID ;
		
		
		string deviceName = null;
		string os = null;
		// If reading SystemInfo throws, both device and os become "NOMT".
		try
		{
			deviceName = SystemInfo.deviceModel + " - " + SystemInfo.deviceType;
			os = SystemInfo.operatingSystem;
		}
		catch
		{
			deviceName = "NOMT";
			os = "NOMT";
		}
		
		string currStateName = (Gem.HasInstance && Gem.FSM != null && Gem.FSM.CurrState != null) ? Gem.FSM.CurrState.Name : "null";
		string prevStateName = (Gem.HasInstance && Gem.FSM != null && Gem.FSM.PrevState != null) ? Gem.FSM.PrevState.Name : "null";
		
		string currGameKey = (player != null && player.CurrGame != null) ? player.CurrGame.Key : "null" ;
		
		
		string connectTime = "-1";
		// DateTime.MinValue marks an unset timestamp and leaves "-1"; otherwise the value is the
		// seconds elapsed since connecting.
		if (Gem.HasInstance && Gem.Catapult != null && Gem.Catapult.ConnectTimestamp != DateTime.MinValue)
			connectTime = (DateTime.Now - Gem.Catapult.ConnectTimestamp).TotalSeconds + "";
		
		string isConnected = Gem.HasInstance && Gem.Catapult != null && Gem.Catapult.IsConnected ? "true" : "false";
		
		string info = " {golfUID: " + playerUID + ", golfNickname: " + playerName +
					  ", device: " + deviceName + ", os: " + os +
					  ", state: " + currStateName + " - " + prevStateName +
					  ", currGame: " + currGameKey +
					  ", connectTimeS: " + connectTime + ", isConnected: " + isConnected +
					  "}";
		
		return info;
  	}
}
