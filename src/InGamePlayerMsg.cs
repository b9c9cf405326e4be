/*
 * Shows a message about one player, or a generic message when no player is given. SetMessage
 * toggles the player image, puts the nickname in place of the name tag, and tints the background
 * and shadow with the player's colours at 0.8 alpha, or with fixed generic colours otherwise. The
 * panel appears either by sliding from its start position or by fading in at its final position,
 * and it hides by fading out through the base class.
 */
using ObvoVan;
using UnityEngine;
using UnityEngine.UI;
//------------------------------------------------------------------------------
public class InGamePlayerMsg : InGameMsgBase
{
	public PlayerImageDisplayer PlayerImage;
	public Text TxtMsg;
	public Image BGMessage;
	public Image BGShadow;

	const float M_COLOUR_ALPHA = 0.8f; 
	/// <summary>
	/// Generic colours used when no player is passed; components are given on a 0–255 scale.
	/// </summary>
	private static Color m_genericBackground = ColourUtil.FromUint (38, 138, 72, 255);
	private static Color m_genericShadow = ColourUtil.FromUint (17, 73, 39, 255);

	#region Overrides
	
	//------------------------------------------------------
	public override void Awake()
	{
		base.Awake();

		// The start position sits at the reference screen height minus the panel height; m_endPos
		// keeps the placed position, and _moveIn slides between the two.
		m_startPos.y = UIConstants.REFERENCE_SCREEN_H - m_rectTransform.rect.height;
		
		if(PlayerImage == null){Debug.LogError("[InGamePlayerMsg] The PlayerImage hasn't been set");}
		if(TxtMsg == null){Debug.LogError("[InGamePlayerMsg] The TxtMsg hasn't been set");}
		if(BGMessage == null){Debug.LogError("[InGamePlayerMsg] The BGMessage hasn't been set");}
		if(BGShadow == null){Debug.LogError("[InGamePlayerMsg] The BGShadow hasn't been set");}
	}
	//------------------------------------------------------	
	public override void OnDestroy()
	{		
		base.OnDestroy();
		
		PlayerImage = null;
		TxtMsg = null;
		BGMessage = null;
		BGShadow = null;
	}

	#endregion
	
	#region Public methods
	
	//------------------------------------------------------
	public void SetMessage(GamePlayer gamePlayer, string msg)
	{
		if(PlayerImage != null)
		{
			// The image shows only when a player is given; SetActive is called only when the state
			// changes.
			bool isActive = gamePlayer != null;
			
			if (PlayerImage.gameObject.activeSelf != isActive)
			{
				PlayerImage.gameObject.SetActive(isActive);
			}
			
			if(gamePlayer != null && isActive)
			{
				PlayerImage.SetPlayer(gamePlayer);
			}
		}

		if (TxtMsg != null)
		{
			if(gamePlayer != null)
			{
				// The tag is replaced only when a player is given, and msg must not be null then;
				// without a player, msg is shown unchanged.
				msg = msg.Replace(LocaliseConstants.GAME_MSG_PLAYER_NAME_TAG, PlayerNicknameUtil.GetNicknameForDisplay (gamePlayer));
			}

			TxtMsg.text = msg;
		}

		// Colours
		Color colourBackground = m_genericBackground; 
		Color colourShadow = m_genericShadow;

		if (gamePlayer != null)
		{
			PlayerScoresColoursBase player = gamePlayer.CurrentPlayerColour;
			// A player with no colour set gets a white background and a black shadow.
			colourBackground = player != null ? player.COLOR_BACKGROUND_GAME: Color.white;
			colourShadow = player != null ? player.COLOR_BASE: Color.black;
		}
    
		// Alpha is forced to 0.8 whatever the source alpha, e.g. the generic colours' 255 becomes
		// 0.8.
		colourBackground.a = M_COLOUR_ALPHA;
		colourShadow.a = M_COLOUR_ALPHA;

		if (BGMessage != null)
		{
            BGMessage.color = colourBackground;
		}

		if (BGShadow != null)
		{
			BGShadow.color = colourShadow;
		}
	}
	
	//------------------------------------------------------
	public override void Show(float waitTime, bool canBeSkipped)
	{
		base.Show(waitTime, canBeSkipped);

        // Setting Alpha to 1 stops any fade left from an earlier Hide, so the slide-in shows fully
        // opaque.
        Alpha = 1;        
		_moveIn();        
	}

	//------------------------------------------------------
	public void ShowByFade(float waitTime, bool canBeSkipped)
	{
		// Calls base.Show directly to skip this class's slide; the panel is placed at m_endPos and
		// fades in, and true makes it wait and then raise SignalOnShown.
		base.Show(waitTime, canBeSkipped);
		m_rectTransform.localPosition = m_endPos;
		
		_fadeIn(true);
	}
	
	//------------------------------------------------------
	public override void Hide()
	{
		base.Hide();
		_fadeOut();
	}
	#endregion

}
