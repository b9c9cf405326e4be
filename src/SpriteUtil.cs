using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Utility class for loading Sprites from spritesheets.
/// </summary>
public class SpriteUtil
{
	//-----------------
	//- Private Vars
	//-----------------
	/// <summary>
	/// Dictionary containing all the spritesheets and their Sprites, where the key is the name of the spritesheet.
	/// </summary>
	private static Dictionary<string, Dictionary<string, Sprite>> m_sprites = null;

	//---------------------
	//- Public Methods
	//---------------------
	/// <summary>
	/// Loads a Sprite from a spritesheets bundled in the Resources folder.
	/// </summary>
	/// <returns>The Sprite, when it does not exists will return null.</returns>
	/// <param name="spritesheet">Name of the Spritesheet.</param>
	/// <param name="spriteName">Name of the Sprite inside the Spritesheet.</param>
	public static Sprite LoadSprite( string spritesheet, string spriteName )
	{
		// The cache is created on first call and kept for the rest of the run. Nothing in this
		// class ever empties it.
		if ( m_sprites == null )
			m_sprites = new Dictionary<string, Dictionary<string, Sprite>>();

		// now find the actual sprite and store it
		Dictionary<string, Sprite> sSheet = null;
		Sprite s = null;
		// A sheet is read from Resources only once. Later lookups for that sheet, even for a
		// missing sprite, are answered from the cache.
		if ( m_sprites.TryGetValue( spritesheet, out sSheet ) ) 	// has the spritesheet already been loaded?
		{
			if ( ! sSheet.TryGetValue( spriteName, out s ) )				// has the sprite already been loaded?
			{
				// spritesheet exists and sprite didn't exist with that name
				Debug.LogError( "[SpriteUtil] The sprite '"+spriteName+"' doesn't exist in the spritesheet '"+spritesheet+"'" );
			}
			return s;
		}

		Sprite[] sprites = Resources.LoadAll<Sprite>( spritesheet );
		int spriteCnt = ( sprites != null ) ? sprites.Length : 0;
		if ( spriteCnt == 0 )
		{
			// the spritesheet didn't exist!
			Debug.LogError( "[SpriteUtil] The spritesheete '"+spritesheet+"' couldn't be loaded or didn't contain any sprites" );
			// An empty entry is cached so a missing sheet is not loaded again. Later calls for it
			// return null and log the missing-sprite error instead.
			m_sprites[ spritesheet ] = new Dictionary<string, Sprite>();
			return null;
		}


		// store all the sprites to be reused again later
		sSheet = new Dictionary<string, Sprite>();
		for ( int i = 0; i < spriteCnt; ++i )
		{
			// If two sprites share a name, the last one wins, both in the cache and as the result.
			sSheet[ sprites[ i ].name ] = sprites[ i ];
			if ( sprites[ i ].name == spriteName )
			{
				s = sprites[ i ];
			}
		}

		// also store the spritesheet under the correct name
		m_sprites[ spritesheet ] = sSheet;
		if ( s == null )
		{
			// sprite didn't exist!
			Debug.LogError( "[SpriteUtil] The sprite '"+spriteName+"' doesn't exist in the spritesheet '"+spritesheet+"'" );
		}
		return s;
	}

	/// <summary>
	/// Creates a Sprite from the given Texture2D.
	/// </summary>
	/// <returns>The Sprite.</returns>
	/// <param name="tex">The Texture2D.</param>
	public static Sprite FromTexture2D( Texture2D tex )
	{
		// The rect covers the whole texture, and pivot (0.5, 0.5) puts the origin at its centre.
		return Sprite.Create( tex, new Rect( 0.0f, 0.0f, tex.width, tex.height ), new Vector2( 0.5f, 0.5f ) );
	}
	
	/// <summary>
	/// Creates a Sprite from the given Texture2D.
	/// </summary>
	/// <returns>The Sprite.</returns>
	/// <param name="tex">The Texture2D.</param>
	/// <param name="rect">The rect of the Texture2D to use.</param>
	public static Sprite FromTexture2D( Texture2D tex, Rect rect )
	{
		return Sprite.Create( tex, rect, new Vector2( 0.5f, 0.5f ) );
	}
	
}
