/*
 * Front end that routes messages by level to a per-type Log, creating each Log on first use and
 * falling back to the ObvoVan.Gem type when no type is given. Each message passes two filters:
 * this instance's IsEnabled and LogLevel, then the global ObvoVan.Gem.Log settings inside Log.
 * Messages flagged sendToServer are also forwarded to the Catapult Restlet when those objects
 * exist. After Destroy, _log returns early, so nothing more is logged.
 */
using System.Collections.Generic;

public class Logger
{
	Dictionary<System.Type, Log> m_logs;
	System.Type m_defaultLogType;

	/// <summary>
	/// Turning this off makes GetLog return null and _log return immediately; existing Log objects
	/// are kept.
	/// </summary>
	public bool IsEnabled = true;
	/// <summary>
	/// Threshold for DEBUG and INFO only; levels at or above WARN are never dropped by it.
	/// </summary>
	public LogLevel LogLevel = LogLevel.INFO;

	public Logger()
	{
		m_logs = new Dictionary<System.Type,Log>();
		// Messages without an explicit type go to the Log for ObvoVan.Gem.
		m_defaultLogType = typeof(ObvoVan.Gem);
	}

	public void Destroy()
	{
		if(m_logs != null)
		{
			foreach(KeyValuePair<System.Type, Log> kvp in m_logs)
			{
				kvp.Value.Destroy();
			}

			m_logs.Clear();
		}

		m_logs = null;
		m_defaultLogType = null;
	}

	//---------------------------------------
	public Log GetLog ( System.Type type )
	{
		if(!IsEnabled)
		{	// if we are not enabled, all our logs are null
			return null;
		}

		Log log = null;
		// TryGetValue plus indexer assignment caches one Log per type, so repeated calls return
		// the same instance.
		if(!m_logs.TryGetValue(type, out log))
		{	// Create a new log for this type
			log = new Log ( type );
			m_logs[type] = log;
		}

		return log;
	}
	
	//---------------------------------------
	public void DestroyLog( System.Type type )
	{
		Log log = null;
		// Unknown types are ignored; the next GetLog for a removed type builds a new, empty Log.
		if(m_logs.TryGetValue(type, out log))
		{
			log.Destroy();
			m_logs.Remove(type);
		}
	}
	
	//---------------------------------------
	public void Debug ( string message, System.Type ownLogType = null )
	{
        // Plain overloads pass sendToServer as false, so they are subject to the full level
        // filter.
        Debug(message, false, ownLogType);
	}

    public void Debug(string message, bool sendToServer, System.Type ownLogType = null)
    {
        if (ownLogType == null)
        {
            ownLogType = m_defaultLogType;
        }

        _log(LogLevel.DEBUG, message, sendToServer, ownLogType);
    }

	//---------------------------------------
	public void Info( string message, System.Type ownLogType = null )
	{
        Info(message, false, ownLogType);
    }

    public void Info(string message, bool sendToServer, System.Type ownLogType = null)
    {
        if (ownLogType == null)
        {
            ownLogType = m_defaultLogType;
        }

        _log(LogLevel.INFO, message, sendToServer, ownLogType);
    }

	//---------------------------------------
	public void Warn( string message, System.Type ownLogType = null )
	{
        Warn(message, false, ownLogType);
    }

    public void Warn(string message, bool sendToServer, System.Type ownLogType = null)
    {
        if (ownLogType == null)
        {
            ownLogType = m_defaultLogType;
        }

        _log(LogLevel.WARN, message, sendToServer, ownLogType);
    }
	
	//---------------------------------------
	public void Error( string message, System.Type ownLogType = null )
	{
        Error(message, false, ownLogType);
    }

    public void Error(string message, bool sendToServer, System.Type ownLogType = null)
    {
        if (ownLogType == null)
        {
            ownLogType = m_defaultLogType;
        }

        _log(LogLevel.ERROR, message, sendToServer, ownLogType);
    }

    //---------------------------------------
    private LogMsg _log( LogLevel level, string message, bool sendToServer, System.Type type )
	{
		if(!IsEnabled || m_logs == null)
		{
			return null;
		}

		// sendToServer lets a below-threshold DEBUG or INFO past this check. Log._log then applies
		// its own check against ObvoVan.Gem.Log, so logMsg below can still be null.
		if((int)level < (int)LogLevel && (int)level < (int)LogLevel.WARN && !sendToServer)
		{	// we should not even send this through the system
			return null;
		}


		Log log = GetLog( type );
		if(log == null)
		{
			return null;
		}


		LogMsg logMsg = null;
		// Any level not matched below, including DEBUG, is logged as debug.
		if(level == LogLevel.INFO)
		{
			logMsg = log.Info( message );
		}
		else if(level == LogLevel.WARN)
		{
			logMsg = log.Warn( message );
		}
		else if(level == LogLevel.ERROR)
		{
			logMsg = log.Error( message );
		}
		else
		{
			logMsg = log.Debug( message );
		}

        // Only messages that survived both filters are forwarded; each link of the chain is
        // checked because any of them may be absent.
        if (sendToServer && logMsg != null && ObvoVan.Gem.HasInstance && ObvoVan.Gem.Catapult != null && ObvoVan.Gem.Catapult.Restlet != null)
        {
            ObvoVan.Gem.Catapult.Restlet.LogToServer(logMsg);
        }

		return logMsg;
	}

}
