/*
 * Defines colour sets for a player's score and game UI. The base class fixes the text and score
 * colours that every set shares. Each subclass constructor fills in the background, game and timer
 * colours and copies COLOR_BACKGROUND into both win backgrounds. COLOR_BASE returns
 * COLOR_BACKGROUND, which PlayerImageDisplayer paints behind a player.
 */
#region
using UnityEngine;
using static ObvoVan.Gem;
#endregion
public class PlayerScoresColoursBase
{
	public Color COLOR_TXT_SCORE_WIN = Color.white;
	public Color COLOR_TXT_SCORE_LOSE = ColourUtil.FromFlashRGB( 3916161 );
	public Color COLOR_TXT_SCORE_NOT_PLAYED = ColourUtil.FromFlashRGB( 4300595 );
	public Color COLOR_TXT_SCORE_DRAWN = ColourUtil.FromFlashRGB( 3916161 );
	
	/// <summary>
	/// These stay at the default transparent black in the base class; only the subclass
	/// constructors assign them.
	/// </summary>
	public Color COLOR_BACKGROUND;
	public Color COLOR_BACKGROUND_GAME;
	public Color COLOR_BACKGROUND_TIMER;

	
	public Color COLOR_BACKGROUND_SCORE_WIN;
	public Color COLOR_BACKGROUND_SCORE_LOSE = ColourUtil.FromFlashRGB( 13888206 );
	public Color COLOR_BACKGROUND_SCORE_NOT_PLAYED = ColourUtil.FromFlashRGB( 13888206 );
	public Color COLOR_BACKGROUND_SCORE_DRAWN = ColourUtil.FromFlashRGB( 13888206 );
	
	public Color COLOR_BACKGROUND_SCORE_FINAL_WIN;
	public Color COLOR_BACKGROUND_SCORE_FINAL_LOSE = Color.white;
	public Color COLOR_BACKGROUND_SCORE_FINAL_NOT_FINISHED = new Color(211/255f, 234/255f, 206/255f);
	
	public Color COLOR_TXT_SCORE_FINAL_WIN = ColourUtil.FromFlashRGB( 3175718 );
	public Color COLOR_TXT_SCORE_FINAL_LOSE = ColourUtil.FromFlashRGB( 3175718 );
	public Color COLOR_TXT_SCORE_FINAL_NOT_PLAYED = ColourUtil.FromFlashRGB( 3175718 );
	public Color COLOR_TXT_SCORE_FINAL_DRAWN = ColourUtil.FromFlashRGB( 3175718 );

	public Color COLOR_BASE
	{
		get 
		{ 
			return COLOR_BACKGROUND;
		}
	}
}
public class PlayerScoresColoursBlue : PlayerScoresColoursBase
{
	public PlayerScoresColoursBlue()
	{
		COLOR_BACKGROUND = new Color(63/255f, 144/255f, 244/255f); 
		COLOR_BACKGROUND_GAME = new Color( 138/255f, 192/255f, 254/255f ); 
		COLOR_BACKGROUND_TIMER = new Color( 63/255f, 144/255f, 244/255f ); 
		
		// Color is a struct, so these copies do not follow later changes to COLOR_BACKGROUND.
		COLOR_BACKGROUND_SCORE_WIN = COLOR_BACKGROUND;
		COLOR_BACKGROUND_SCORE_FINAL_WIN = COLOR_BACKGROUND;

	}

}
public class PlayerScoresColoursCustom : PlayerScoresColoursBase
{
	public PlayerScoresColoursCustom(Color colour)
	{
		COLOR_BACKGROUND = colour;
		// The game and timer backgrounds are derived from the given colour rather than fixed, by
		// blending it with white at 0.2 and 0.35.
		COLOR_BACKGROUND_GAME = ColourUtil.Blend(colour, Color.white, .2f);
		COLOR_BACKGROUND_TIMER = ColourUtil.Blend(colour, Color.white, .35f);
		
		COLOR_BACKGROUND_SCORE_WIN = COLOR_BACKGROUND;
		COLOR_BACKGROUND_SCORE_FINAL_WIN = COLOR_BACKGROUND;
	}
}
public class PlayerScoresColoursGreen : PlayerScoresColoursBase
{
	public PlayerScoresColoursGreen()
	{
		COLOR_BACKGROUND = new Color( 15/255f, 135/255f, 78/255f ); 
		COLOR_BACKGROUND_GAME = new Color( 58/255f, 182/255f, 110/255f ); 
		COLOR_BACKGROUND_TIMER = new Color( 15/255f, 135/255f, 78/255f ); 
		
		COLOR_BACKGROUND_SCORE_WIN = COLOR_BACKGROUND;
		COLOR_BACKGROUND_SCORE_FINAL_WIN = COLOR_BACKGROUND;
	}
}
public class PlayerScoresColoursRed : PlayerScoresColoursBase
{
	public PlayerScoresColoursRed()
	{
		COLOR_BACKGROUND = new Color(246/255f, 105/255f, 101/255f); 
		COLOR_BACKGROUND_GAME = new Color( 250/255f, 168/255f, 172/255f ); 
		// Unlike the other fixed sets, this timer background is not this set's COLOR_BACKGROUND;
		// it uses the same values as the blue set's.
		COLOR_BACKGROUND_TIMER = new Color(63/255f, 144/255f, 244/255f); 
		
		COLOR_BACKGROUND_SCORE_WIN = COLOR_BACKGROUND;
		COLOR_BACKGROUND_SCORE_FINAL_WIN = COLOR_BACKGROUND;
	}
}
