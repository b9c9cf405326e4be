using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Class for managing Texture2D, the Texture2D are being cached in memory for faster access.
/// </summary>
public class Texture2DUtil
{
	/// <summary>
	/// Signal that gets called when a Texture2D is ready.
	/// </summary>
	public delegate void SignalOnTexture2DHandler( Texture2D texture );

	/// <summary>
	/// Cache of the Texture2D objects.
	/// </summary>
	private static Dictionary<string, Texture2D> m_texCache = new Dictionary<string, Texture2D>();

	//---------------------
	//- Public Methods
	//---------------------
	/// <summary>
	/// Clear the specified texture from the cache.
	/// </summary>
	/// <param name="url">The URL or resource path of the texture.</param>
	public static void Clear( string url )
	{
		Texture2D tex = null;
		if ( m_texCache.TryGetValue( url, out tex ) )
		{
			// Cleanup the texture from memory if it was a locally loaded file
			if ( tex != null ) 
			{
				// Only keys not starting with "http" came from Resources, so only those are
				// unloaded there. Every cached texture is then destroyed.
				if ( url.IndexOf( "http" ) != 0 )
					Resources.UnloadAsset( tex );
				MonoBehaviour.Destroy( tex );
			}
			// A cached null, from a failed load, is simply removed, so the next Load tries again.
			m_texCache.Remove( url );
		}
	}

	/// <summary>
	/// Loads the given texture.
	/// </summary>
	/// <returns>The texture. When it was not cached it will return null.</returns>
	/// <param name="url">The URL or resource path of the texture.</param>
	/// <param name="onTexture">Callback when the the texture is ready.</param>
	public static Texture2D Load( string url, SignalOnTexture2DHandler onTexture = null )
	{
		Texture2D tex = null;
		// A cached null is returned and passed to the callback as it stands. It is not retried
		// until Clear removes it.
		if ( m_texCache.TryGetValue( url, out tex ) )
		{
			if ( onTexture != null )
				onTexture( tex );
			return tex;
		}

		// Any key starting with "http", which includes "https", is downloaded. Everything else is
		// a Resources path.
		if ( url.IndexOf( "http" ) != 0 )
		{
			// load it via Resources
			tex = Resources.Load<Texture2D>( url );
			// This is stored even when null, so a missing resource is not looked up again.
			m_texCache[ url ] = tex;

			if ( onTexture != null )
				onTexture( tex );
			return tex;
		}
		
		// load via WWW
		ObvoVan.Gem.instance.StartCoroutine( _loadFromWeb( url, onTexture ) );
		// Web loads are asynchronous: the caller gets null and must use the callback. Repeated
		// calls before the first download finishes each start their own download.
		return null;
	}

	//---------------------
	//- Private Methods
	//---------------------
	/// <summary>
	/// Coroutine for loading the Texture2D using WWW.
	/// </summary>
	/// <returns>The enumerator required for the coroutine.</returns>
	/// <param name="url">The URL or resource path of the texture.</param>
	/// <param name="onTexture">Callback when the the texture is ready.</param>
	private static IEnumerator _loadFromWeb( string url, SignalOnTexture2DHandler onTexture )
	{
		WWW www = new WWW( url );
		yield return www;

		// If the coroutine host is gone, stop here; the callback then never fires.
		if ( !ObvoVan.Gem.HasInstance )
			yield break;
		
		// likely that another coroutine already managed to download the texture from the web... so use the cached version
		Texture2D tex = null;
		// An earlier download of the same url may have finished first. Its texture is used and
		// this one is dropped.
		if ( m_texCache.TryGetValue( url, out tex ) )
		{
			if ( onTexture != null )
				onTexture( tex );
			yield break;
		}
		
		// A failed download is cached as null, so later Load calls return null without retrying.
		tex = ( www.error == null ) ? www.texture : null;
		if ( tex == null )
		{
			Debug.LogError( "[Texture2DUtil] Couldn't download the Texture2D from '"+url+"': "+www.error );
		}
		// store the texture in the cache
		m_texCache[ url ] = tex;
		
		// notify anyone it's ready
		if ( onTexture != null )
			onTexture( tex );
	}

}
