/*
 * Holds one log entry's level, time and text, and renders it as a single line; instances are
 * reused via Init, which clears the cached timestamp strings.
 */
using UnityEngine;
using System;

public class LogMsg
{
	public LogLevel Level;
	public DateTime Timestamp = DateTime.Now;
	string	m_msg;

	//local timestamp
	string m_strTimestamp;
	string m_strTimestampTimeOnly;

	//------------------------------------------------------
	public LogMsg()
	{
	}

	//------------------------------------------------------
	public void Init( LogLevel level, string msg )
	{
		Level = level;
		Timestamp = DateTime.Now;
		m_msg = msg;
	
		m_strTimestamp = null;
		m_strTimestampTimeOnly = null;
	}	

	//------------------------------------------------------
	public string Format( string classStr, bool showLevel=false, LogDateOutput showDate=LogDateOutput.NONE )
	{
		if(m_strTimestamp == null)
		{
			m_strTimestamp = Timestamp.ToString("dd/MM/yyyy HH:mm:ss:fff - ");
			// Skips the 11 characters of "dd/MM/yyyy ", leaving "HH:mm:ss:fff - ".
			m_strTimestampTimeOnly = m_strTimestamp.Substring(11);
		}
		
		string str = string.Empty;

		if(showDate == LogDateOutput.FULL)
		{
			str += m_strTimestamp;
		}
		else if(showDate == LogDateOutput.TIME_ONLY)
		{
			str += m_strTimestampTimeOnly;
		}

		// With TIME_ONLY, showLevel and class "Foo", the result reads "HH:mm:ss:fff - [WARN] - Foo
		// - text", with the level printed by its enum name.
		if(showLevel)		str += "[" + Level + "] - ";

		if(classStr != null)	str += classStr  + " - ";

		str += m_msg;

		return str;
	}

}
