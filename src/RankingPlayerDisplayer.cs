/*
 * Shows one ranking entry from a PlayerRankingDTO. It highlights the local player's background,
 * sizes the rank font by digit count, colours the top three ranks, fills level, money and
 * nickname, and loads the avatar from a URL through a callback. The Player setter reads
 * m_isCurrentRanking, so IsCurrentRanking should be set first: that decides whether last week's
 * earnings are shown and where the player block starts. Rebinding an already bound row calls Clear
 * before the new values are written.
 */
using Gem = ObvoVan.Gem;
using UnityEngine;
using UnityEngine.UI;

public class RankingPlayerDisplayer : MonoBehaviour {
    public Image BackgroundMainPlayer;
    public Image BackgroundDefaultPlayer;
    public Image ImgAvatar;
    public Text  TxtPlayerName;
    public Text  TxtRank;
    public Image ImageRank;
    public Text  TxtLevel;
    public Text  TxtGold;
    public Text  TxtDiam;
    public Text  TxtGoldWin;
    public GameObject DiamGameObject;
    public GameObject GoldGameObject;
    public GameObject PlayerGameObject;

    public Sprite DefaultPlayerSprite;
    /// <summary>
    /// Avoids reassigning the default sprite when it is already shown.
    /// </summary>
    private bool  m_isDefaultAvatar;

    private RectTransform m_playerRect;
    private RectTransform m_diamRect;

    /// <summary>
    /// -1 means the row is not bound yet. The Player setter only calls Clear when this differs from
    /// -1.
    /// </summary>
    private long m_golfUID = -1;

    private bool m_isCurrentRanking;

    private static Color m_colorFirst   = new Color(0.93333334f, 0.30980393f, 0.30980393f);
    private static Color m_colorSecond  = new Color(0.99215686f, 0.68235296f, 0.27450982f);
    private static Color m_colorThird   = new Color(0.99607843f, 0.9019608f, 0.3882353f);
    private static Color m_colorDefault = new Color(0.0627451f, 0.5254902f, 0.30980393f);

    /// <summary>
    /// Rank text sizes shrink as the rank gains digits. For example, rank 2500 falls under 10000
    /// but not 1000, giving 70 in landscape and 50 in portrait.
    /// </summary>
    private static int m_fontSizeTxtRankDefaultLandscape  = 100;
    private static int m_fontSizeTxtRankUp100Landscape    = 90;
    private static int m_fontSizeTxtRankUp1000Landscape   = 70;
    private static int m_fontSizeTxtRankUp10000Landscape  = 55;
    private static int m_fontSizeTxtRankUp100000Landscape = 50;
    private static int m_fontSizeTxtRankUp1000000Landscape = 40;

    private static int m_fontSizeTxtRankDefaultPortrait  = 70;
    private static int m_fontSizeTxtRankUp100Portrait    = 60;
    private static int m_fontSizeTxtRankUp1000Portrait   = 50;
    private static int m_fontSizeTxtRankUp10000Portrait  = 40;
    private static int m_fontSizeTxtRankUp100000Portrait = 35;
    private static int m_fontSizeTxtRankUp1000000Portrait = 30;


    /* #region Properties */
    public PlayerRankingDTO Player {
        set {
            // Clearing first resets the texts, the backgrounds, both reward objects and the avatar
            // before the new values are written.
            if (-1 != this.m_golfUID) {
                this.Clear();
            }

            // The row is marked as the local player's by matching GolfUID, and exactly one of the
            // two backgrounds ends up enabled.
            if (value.GolfUID == Main.instance.Player.GolfUID) {
                this.BackgroundMainPlayer.enabled = true;
            } else {
                this.BackgroundMainPlayer.enabled = false;
            }
            this.BackgroundDefaultPlayer.enabled = false == this.BackgroundMainPlayer.enabled;

            // Earnings appear only for the previous ranking. Type 0 goes to the gold text, type 1
            // to the diamond text, and any other type logs a warning and hides both.
            if (false == this.m_isCurrentRanking) {
                if (value.LastWeekRankingEarnings > 0) {
                    if (0 == value.LastWeekRankingEarningsType) {
                        this.TxtGoldWin.text = value.LastWeekRankingEarnings + string.Empty;
                        this.GoldGameObject.SetActive(true);
                    } else if(1 == value.LastWeekRankingEarningsType) {
                        this.TxtDiam.text = value.LastWeekRankingEarnings + string.Empty;
                        this.DiamGameObject.SetActive(true);
                    } else {
                        Gem.Log.Warn("[RankinPlayerDisplayer.Player] Error when we want to set awards on ranking, the moneyType isn't valid:" + value.LastWeekRankingEarningsType);
                        this.DiamGameObject.SetActive(false);
                        this.GoldGameObject.SetActive(false);
                    }
                } else {
                    this.DiamGameObject.SetActive(false);
                    this.GoldGameObject.SetActive(false);
                }
            }

            this.m_golfUID              = value.GolfUID;
            if (Main.instance.IsPortrait) {
                this.TxtRank.fontSize = value.Ranking < 100 ? RankingPlayerDisplayer.m_fontSizeTxtRankDefaultPortrait : value.Ranking < 1000 ? RankingPlayerDisplayer.m_fontSizeTxtRankUp100Portrait : value.Ranking < 10000 ? RankingPlayerDisplayer.m_fontSizeTxtRankUp1000Portrait : value.Ranking < 100000 ? RankingPlayerDisplayer.m_fontSizeTxtRankUp10000Portrait : value.Ranking < 1000000 ? RankingPlayerDisplayer.m_fontSizeTxtRankUp100000Portrait : RankingPlayerDisplayer.m_fontSizeTxtRankUp1000000Portrait;
            } else {
                this.TxtRank.fontSize = value.Ranking < 100 ? RankingPlayerDisplayer.m_fontSizeTxtRankDefaultLandscape : value.Ranking < 1000 ? RankingPlayerDisplayer.m_fontSizeTxtRankUp100Landscape : value.Ranking < 10000 ? RankingPlayerDisplayer.m_fontSizeTxtRankUp1000Landscape : value.Ranking < 100000 ? RankingPlayerDisplayer.m_fontSizeTxtRankUp10000Landscape : value.Ranking < 1000000 ? RankingPlayerDisplayer.m_fontSizeTxtRankUp100000Landscape : RankingPlayerDisplayer.m_fontSizeTxtRankUp1000000Landscape;
            }
            this.TxtRank.text           = value.Ranking + string.Empty;
            this.TxtLevel.text          = value.Level + string.Empty;
            // TxtGold holds the player's PrimaryMoney, while last week's gold reward goes to
            // TxtGoldWin.
            this.TxtGold.text           = value.PrimaryMoney + string.Empty;

            this.TxtPlayerName.text     = PlayerNicknameUtil.GetNicknameForDisplay(value.GolfNickname, value.GolfUID);

            // Ranks 1 to 3 each get their own colour, and any other value, including 0, gets the
            // default colour.
            if (1 == value.Ranking) {
                this.ImageRank.color = RankingPlayerDisplayer.m_colorFirst;
            } else if (2 == value.Ranking) {
                this.ImageRank.color = RankingPlayerDisplayer.m_colorSecond;
            } else if (3 == value.Ranking) {
                this.ImageRank.color = RankingPlayerDisplayer.m_colorThird;
            } else {
                this.ImageRank.color = RankingPlayerDisplayer.m_colorDefault;
            }

            // A null URL shows the default sprite. Otherwise the avatar is replaced only when the
            // load callback delivers a texture.
            if (null == value.ImageURL) {
                if (false == this.m_isDefaultAvatar) {
                    this.m_isDefaultAvatar = true;
                    this.ImgAvatar.sprite  = this.DefaultPlayerSprite;
                }
            } else {
                this._loadImageTexture2D(value.ImageURL, this._onProfileImageLoaded);
            }
        }
    }

    public bool IsCurrentRanking {
        set {
            // The RectTransforms are fetched lazily on the first set and cached for later calls.
            this.m_isCurrentRanking = value;

            if (null == this.m_diamRect) {
                this.m_diamRect = this.DiamGameObject.GetComponent<RectTransform>();
            }

            if (null == this.m_playerRect) {
                this.m_playerRect = this.PlayerGameObject.GetComponent<RectTransform>();
            }

            // For the previous ranking, the player block starts where the diamond block ends. For
            // the current ranking, it starts where the diamond block starts, and both reward
            // objects are hidden. For example, diamond anchors 0.1 to 0.2 give a player
            // anchorMin.x of 0.2 or 0.1.
            if (false == value) {
                this.m_playerRect.anchorMin = new Vector2(this.m_diamRect.anchorMax.x, 0);
            } else {
                this.m_playerRect.anchorMin = new Vector2(this.m_diamRect.anchorMin.x, 0);
                this.DiamGameObject.SetActive(false);
                this.GoldGameObject.SetActive(false);
            }
        }
    }
    /* #endregion */


    /* #region Mouseevent method */
    public void Update() {
    }

    public void OnDestroy() {
        this.BackgroundMainPlayer = null;
        this.BackgroundDefaultPlayer = null;
        this.ImgAvatar            = null;
        this.TxtPlayerName        = null;
        this.TxtRank              = null;
        this.ImageRank            = null;
        this.TxtLevel             = null;
        this.TxtGold              = null;

        this.DefaultPlayerSprite  = null;

        this.TxtDiam              = null;
        this.TxtGoldWin           = null;
        this.DiamGameObject       = null;
        this.GoldGameObject       = null;
        this.PlayerGameObject     = null;
        this.m_golfUID            = -1;
        this.m_diamRect           = null;
        this.m_playerRect         = null;
    }
    /* #endregion */

    /* #region Public method */
    public void Clear() {
        // Each field is checked for null, so Clear still works after OnDestroy has nulled the
        // references. The default flag is set even when no image can be assigned.
        this.m_isDefaultAvatar = true;

        if(null != this.ImgAvatar) {
            this.ImgAvatar.sprite  = this.DefaultPlayerSprite;
        }

        if (null != this.TxtPlayerName) {
            this.TxtPlayerName.text = string.Empty;
        }

        if (null != this.TxtRank) {
            this.TxtRank.text = string.Empty;
        }

        if (null != this.TxtLevel) {
            this.TxtLevel.text = string.Empty;
        }

        if (null != this.TxtGold) {
            this.TxtGold.text = string.Empty;
        }

        if (null != this.TxtDiam) {
            this.TxtDiam.text = string.Empty;
        }

        if (null != this.TxtGoldWin) {
            this.TxtGoldWin.text = string.Empty;
        }

        if (null != this.BackgroundMainPlayer) {
            this.BackgroundMainPlayer.enabled = false;
        }

        if (null != this.BackgroundDefaultPlayer) {
            this.BackgroundDefaultPlayer.enabled = false;
        }

        if (null != this.DiamGameObject) {
            this.DiamGameObject.SetActive(false);
        }

        if (null != this.GoldGameObject) {
            this.GoldGameObject.SetActive(false);
        }
    }
    /* #endregion */

    /* #region Local method */

    public Texture2D _loadImageTexture2D(string imageURL, Texture2DUtil.SignalOnTexture2DHandler onTexture = null) {
        // A null URL logs a warning, invokes the callback with null at once, and returns null.
        // Otherwise the call and its return value are delegated to Texture2DUtil.Load.
        if ( null == imageURL) {
            Debug.LogWarning("[PlayerRankingDTO] Can't load the Image texture for " + this.m_golfUID + " as we don't have an ImageURL set");
            if (null != onTexture) {
                onTexture(null);
            }
            return null;
        }

        return Texture2DUtil.Load(imageURL, onTexture);
    }

    private void _onProfileImageLoaded(Texture2D texture) {
        // A failed load keeps the current sprite, which is the default one or an earlier avatar.
        if (null == texture) {
            Debug.LogError("Couldn't load the player's profile image");
            return;
        }

        // Covers a callback arriving after OnDestroy nulled the image.
        if (null == this.ImgAvatar) {
            return;
        }

        this.m_isDefaultAvatar = false;
        // Crops a square of the shorter side from the texture origin. For example, 200x300 gives
        // Rect(0,0,200,200), with the sprite pivot at its centre.
        float min              = texture.width < texture.height ? texture.width : texture.height;
        this.ImgAvatar.sprite  = Sprite.Create(texture, new Rect(0, 0, min, min), new Vector2(0.5f, 0.5f));
    }
    /* #endregion */
}
