using UnityEngine;
using System.Collections;
using ObvoVan;

/// <summary>
/// Only supports WWW.text request, but can be upgraded to Unity5 soon.
/// Returns the text of the WWW request or error if the timeout is over.
/// Allows usage of callbacks, or external coroutine waits.
/// </summary>
public class MaxTimeWWW
{
	//--------------------------------------------------------------------//
	// SIGNALS
	//--------------------------------------------------------------------//
	public delegate void SignalOnResultHandler(string text, string error);
	public event SignalOnResultHandler SignalOnResult;

	//--------------------------------------------------------------------//
	// CORE VARIABLES                                                     //
	//--------------------------------------------------------------------//
	private Coroutine m_timeoutCallback;
	private Coroutine m_wwwCallback;
	private WWW m_request;

	//--------------------------------------------------------------------//
	// BCS FUNCTIONS                                                      //
	//--------------------------------------------------------------------//
	public MaxTimeWWW(string url, float maxTime=0f, SignalOnResultHandler callback=null)
	{
		// register an initial callback? 
		if (callback != null) {
			SignalOnResult += callback;
		}

		// Using a max time to retireive response?
		if (maxTime > 0f) {
			// Both coroutines run on Gem.instance. Whichever finishes first stops the other
			// through _cleanUpAndDispatch. A maxTime of zero or less means there is no timeout at
			// all.
			m_timeoutCallback = Gem.instance.StartCoroutine(_startTimeout(maxTime));
		}

		// start the REAL www request
		m_wwwCallback = Gem.instance.StartCoroutine(_startRequest(url));
	}

	public void Destroy()
	{
		_stopAllCoroutines();
		// Listeners are dropped without being called, so no result arrives after Destroy.
		SignalOnResult = null;
	}

	//--------------------------------------------------------------------//
	// Internal methods                                                   //
	//--------------------------------------------------------------------//
	private IEnumerator _startTimeout(float time)
	{
		yield return new WaitForSeconds(time);

		// time over, user's failed
		string url = m_request != null ? m_request.url : null;
		Debug.LogWarning("[MaxTimeWWW] Killing the WWW request to " + url + " as it's taking too much time");
				
		// Listeners get null text and the "OVER_MAX_TIME" error. The request is disposed before
		// they are called.
		_cleanUpAndDispatch(null, "OVER_MAX_TIME");
	}

	private IEnumerator _startRequest(string url)
	{
		m_request = new WWW(url);

		// wait until we've got the response back
		yield return m_request; 

		// raise the data! or error
		string text = m_request != null ? m_request.text : null;
		// "REQUEST_DELETED" marks a request that was cleared before its response could be read.
		string error = m_request != null ? m_request.error : "REQUEST_DELETED";
		_cleanUpAndDispatch(text, error);
	}

	private void _cleanUpAndDispatch(string text, string error)
	{
		// stop any ongoing coroutines
		_stopAllCoroutines();

		// notify listerners
		if (SignalOnResult != null) {
			// This runs after _stopAllCoroutines has disposed the request, so listeners only get
			// the text and error already read. Clearing the event afterwards means handlers fire
			// at most once.
			SignalOnResult(text, error);
		}

		// clear up callbacks
		SignalOnResult = null;
	}

	private void _stopAllCoroutines()
	{
		// Without a Gem instance, nothing is stopped or disposed and the fields keep their
		// references.
		if (!Gem.HasInstance) {
			return;
		}

		if (m_timeoutCallback != null) {
			Gem.instance.StopCoroutine(m_timeoutCallback);
		}

		if(m_wwwCallback != null) {
			Gem.instance.StopCoroutine(m_wwwCallback);
		}

		if (m_request != null) {
			m_request.Dispose();
		}

		m_timeoutCallback = null;
		m_wwwCallback = null;
		m_request = null;
	}
}
