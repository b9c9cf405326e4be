/*
 * Tracks one analytics request for resending. Init sets the URL and submit time, and GetURLRequest
 * appends the seconds since submission and the try count. OnSend marks the event in flight and
 * doubles the wait before the next attempt, and OnSendFailed clears the in-flight flag. ShouldSend
 * and IsDead let a caller decide when to retry or drop it.
 */
using System;
using UnityEngine;

namespace ObvoVan
{

	public class AnalyticsEvent
	{
		/// <summary>
		/// Resend waits are compared against DateTime tick differences (100 ns each), so these
		/// values are 2 seconds and 60 seconds.
		/// </summary>
		private static int M_DEFAULT_RESEND_TIME_MS	= 20000000;
		private static int M_MAX_RESEND_TIME_MS		= 600000000;
		private static int M_MAX_RETRIES			= 50;		// by default, we will try to send this event 50 times. After that, it is dead

		public string Url;
		public int NumTries;
		public DateTime TimeSubmitted;
		public bool IsForTestAPI;

		int m_resendTime;
		long m_lastSendTS;

		string m_paramNameDelta			= string.Empty;
		string m_paramNameRetries		= string.Empty;

		public AnalyticsEvent()
		{
		}

		internal bool ShouldSend
		{
			get 
			{
				if(IsSending)
				{	// we are waiting for a reply. Don't send
					return false;
				}

				// Before the first OnSend both values are zero, so a new event is sendable
				// immediately.
				if(DateTime.Now.Ticks - m_lastSendTS < m_resendTime)
				{
					return false;
				}
				return true;
			}
		}

		internal bool IsDead
		{
			get { return NumTries >= M_MAX_RETRIES; }
		}

		internal bool IsSending
		{
			get;
			private set;
		}

		
		//-------------------------------------------------
		internal void Init( string url, bool isForTestAPI, string paramNameDelta, string paramNameRetries ) 
		{
			Url 							= url;
			NumTries 						= 0;
			TimeSubmitted 					= DateTime.Now;
			IsForTestAPI 					= isForTestAPI;

			m_paramNameDelta				= paramNameDelta;
			m_paramNameRetries				= paramNameRetries;
		}


		//-------------------------------------------------
		public void Destroy()
		{
		}

		//-------------------------------------------------
		internal string GetURLRequest()
		{
			if(null == this.Url || IsSending)
			{
				return null;
			}

			double delta;
			string url;
			
			TimeSpan t = (DateTime.Now - TimeSubmitted);
			delta = Math.Round(t.TotalSeconds);
			url = Url;
			url += "&" + m_paramNameDelta + "=" + delta;
			url += "&" + m_paramNameRetries + "=" + NumTries;
			return url;
		}

		internal void OnSend()
		{
			if(IsSending)
			{
				return;
			}

			IsSending = true;
			m_lastSendTS = DateTime.Now.Ticks;
			NumTries++;

			// Successive sends wait 2, 4, 8, 16 and 32 seconds; on the sixth send the doubled 64
			// seconds is capped at 60.
			m_resendTime = (m_resendTime == 0) ? M_DEFAULT_RESEND_TIME_MS : m_resendTime * 2;
			if(m_resendTime > M_MAX_RESEND_TIME_MS)
			{
				m_resendTime = M_MAX_RESEND_TIME_MS;
			}
		}

		internal void OnSendFailed()
		{
			IsSending = false;
		}
	}
}
