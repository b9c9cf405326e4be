/*
 * Shows one player in a tie-break: avatar, colour-tinted background, flag and gauge, plus the
 * player's TieBreakDistPC. The Player setter drives everything, loading the avatar and applying
 * colours; Clear hides the flag, gauge and target and empties the gauge.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvoVan;

public class PlayerTieBreakDisplayer : MonoBehaviour 
{
    public Image                        PlayerAvatar;
    public Image                        BackgroundColourPlayer;
    public Image                        ImgFlag;
    public Image                        ImgJauge;
    public Image                        ImgTarget;
    private RectTransform               m_rectTransform;
    private GamePlayer                  m_gamePlayer;

    public float                        TieBreakDistPC { get; private set;}

    public GamePlayer  Player
    {
        get
        {
            return m_gamePlayer;
        }
        set
        {
            if (value == null)
            {
                return;
            }
            m_gamePlayer                                    = value;
            m_gamePlayer.LoadImageTexture2D (_onProfileImageLoaded);
            // Players without a current colour fall back to PlayerScoresColoursRed.
            PlayerScoresColoursBase playerScoreColour       = m_gamePlayer.CurrentPlayerColour != null ? m_gamePlayer.CurrentPlayerColour : new PlayerScoresColoursRed ();
            BackgroundColourPlayer.color                    = playerScoreColour.COLOR_BACKGROUND;
            ImgFlag.color                                   = playerScoreColour.COLOR_BASE;
            ImgJauge.color                                  = playerScoreColour.COLOR_BASE;
            TieBreakDistPC                                  = m_gamePlayer.TieBreakDistPC;
        }
    }

    public void Awake()
    {
        // Runs before m_rectTransform is cached, so the offset reset in Clear is skipped on this
        // first call.
        Clear ();
        m_rectTransform = this.gameObject.GetComponent<RectTransform>();
    }

    public void OnDestroy()
    {
        PlayerAvatar                               = null;
        BackgroundColourPlayer                     = null;
        ImgFlag                                    = null;
        ImgJauge                                   = null;
        ImgTarget                                  = null;
        m_rectTransform                            = null;
        m_gamePlayer                               = null;
    }

    public void Clear ()
    {
        ImgFlag.gameObject.SetActive    (false);
        ImgJauge.gameObject.SetActive   (false);
        ImgTarget.gameObject.SetActive  (false);
        // Zero x scale leaves the gauge empty until it is rescaled.
        ImgJauge.transform.localScale   = new Vector3 (0f, 1f);

        if (m_rectTransform != null)
        {
            // Keeps horizontal offsets but zeroes vertical ones, pinning the rect to its anchors
            // vertically.
            m_rectTransform.offsetMin = new Vector2 (m_rectTransform.offsetMin.x, 0);
            m_rectTransform.offsetMax = new Vector2 (m_rectTransform.offsetMax.x, 0);
        }
    }

    void _onProfileImageLoaded(Texture2D texture)
    {
        if (texture == null)
        {
            Debug.LogError("Couldn't load the player's profile image");
            return;
        }
        if (PlayerAvatar == null)
        {
            return;
        }

        // Same square crop as the score row: the bottom-left square whose side is the shorter
        // dimension.
        float size = texture.width < texture.height ? texture.width : texture.height;
        PlayerAvatar.sprite = Sprite.Create (texture, new Rect (0f, 0f, size, size), new Vector2 (0.5f, 0.5f) );
    }
}
