/*
 * Per-type logger that filters by the global ObvoVan.Gem.Log settings, formats each message with
 * the owning type's name and the time, and writes it to the Unity console by level. Message
 * objects come from a fixed set of M_MAX_MSGS instances. Fresh ones are taken from a pool first,
 * and once the pool is empty the oldest queued message is reused, so a LogMsg returned to a caller
 * is overwritten after five further logged messages.
 */
using System.Collections.Generic;
using UnityEngine;

public class Log
{
	private const int M_MAX_MSGS		= 5;		// Max num stored log messages
	

	System.Type m_type;
	/// <summary>
	/// Messages handed out so far, oldest first; together with m_msgPool it holds exactly
	/// M_MAX_MSGS objects until Destroy.
	/// </summary>
	Queue<LogMsg> m_msgs;
	List<LogMsg> m_msgPool;



	//------------------------------------------------------
	public Log ( System.Type forType )
	{
		m_type = forType;

		m_msgs = new Queue<LogMsg>(M_MAX_MSGS);
		m_msgPool = new List<LogMsg>(M_MAX_MSGS);
		for(int idx = 0; idx < M_MAX_MSGS; idx++)
		{
			m_msgPool.Add(new LogMsg());
		}
	}


	//--------------------------------------
	public void Destroy()
	{
		if(m_msgs != null)
		{
			m_msgs.Clear();
		}
		if(m_msgPool != null)
		{
			m_msgPool.Clear();
		}
		m_msgs = null;
		m_msgPool = null;
		m_type = null;
	}
	

	//------------------------------------------------------
	public LogMsg Debug( string msg )
	{
		return _log( LogLevel.DEBUG, msg );
	}

	
	//------------------------------------------------------
	public LogMsg Info( string msg )
	{
		return _log( LogLevel.INFO, msg );
	}


	//------------------------------------------------------
	public LogMsg Warn( string msg )
	{	
		return _log( LogLevel.WARN, msg );

	}


	//------------------------------------------------------
	public LogMsg Error( string msg )
	{
		return _log( LogLevel.ERROR, msg );

	}

	//------------------------------------------------------
	private LogMsg _log( LogLevel level, string msg )
	{
		// Filters on the global ObvoVan.Gem.Log settings. WARN and ERROR always pass while
		// logging is enabled; DEBUG and INFO must reach the global level.
		if(!ObvoVan.Gem.Log.IsEnabled || ((int)level < (int)ObvoVan.Gem.Log.LogLevel && (int)level < (int)LogLevel.WARN))
		{
			return null;
		}

		LogMsg logMsg = _getLogMsg();
		if(logMsg == null)
		{
			return null;
		}

		logMsg.Init(level, msg);

		m_msgs.Enqueue(logMsg);


		string stringToOutput = logMsg.Format(m_type.Name, true, LogDateOutput.TIME_ONLY);
		// DEBUG and INFO share Debug.Log; any level other than these and WARN goes to LogError.
		if(level == LogLevel.DEBUG || level == LogLevel.INFO)
		{
			UnityEngine.Debug.Log( stringToOutput );
		}
		else if(level == LogLevel.WARN)
		{
			UnityEngine.Debug.LogWarning( stringToOutput );
		}
		else
		{
			// error
			UnityEngine.Debug.LogError( stringToOutput );
		}

		return logMsg;
	}

	//------------------------------------------------------
	private LogMsg _getLogMsg()
	{
		LogMsg logMsg = null;

		int poolIdx = m_msgPool.Count;
		if(poolIdx > 0)
		{
			logMsg = m_msgPool[poolIdx-1];
			m_msgPool.RemoveAt(poolIdx-1);
			return logMsg;
		}
		else
		{
			// The pool is empty only after five messages were queued, so the queue is non-empty
			// here.
			logMsg = m_msgs.Dequeue();
		}
		return logMsg;
	}
}
