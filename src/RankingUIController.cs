/*
 * Drives a ranking screen with four parts: a scrolling list of players built from a small pool of
 * reused displayer objects, a pinned row for the main player, tabs for world, country, friends and
 * league rankings, and a switch between the current and previous season. InitRankingPlayers stores
 * the full player list, fills up to twelve displayers, records where the grid starts and computes
 * the scroll limits. Update then checks the grid position each frame and calls _updatePoolObjects
 * to move one displayer from one end of the list to the other whenever the content scrolls a full
 * row. Clear returns the displayers to StackPool and resets the scroll index, so it belongs
 * between successive InitRankingPlayers calls. Selecting the league tab shrinks the scroll mask to
 * make room for LeagueContainer; a failed load shows an error message whose dismissal returns to
 * the Home scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using ObvoVan;
using static ObvoVan.Gem;

public class RankingUIController : UIControllerBase {

    #region VARIABLES
    // Editor
    public Button BtnBack;
    public Button BtnLastRanking;
    public Shadow ShadowLastRanking;
    public Button BtnCurrentRanking;
    public Shadow ShadowCurrentRanking;
    public Text TxtCurrentRankingTitle;
    public Text TxtCurrentRankingSubTitle;
    public Text TxtLastRankingTitle;
    public Text TxtLastRankingSubTitle;
    /// <summary>
    /// Its RectTransform is cached on the first tab change and resized when the league tab opens or
    /// closes.
    /// </summary>
    public GameObject ScrollContainerMask;
    public ScrollRect ScrollContainer;
    public GridLayoutGroup GridLayout;
    /// <summary>
    /// Hands out and takes back the displayer GameObjects. When recycling, PooledAmount is also
    /// used as the length of the visible window.
    /// </summary>
    public StackPool              StackPool;
    public RankingPlayerDisplayer MainPlayerRanking;
    public Image ImgDropShadow;
    public Button BtnRankingLeague;
    public Button BtnRankingWorld;
    public Button BtnRankingCountry;
    public Image  ImgRankingCountry;
    public Image  ImgRankingWorld;
    public Button BtnRankingFriends;

    public FacebookConnectDisplayer ConnectToFacebookContainer;
    public Button BtnFacebookConnect;

    /// <summary>
    /// Shown only while the league tab is selected; its height is then taken off the scroll mask.
    /// </summary>
    public LigueContainer LeagueContainer;

    private RectTransform m_scrollMaskRectTransform;
    /// <summary>
    /// Full mask height, captured on the first tab change and restored when the league tab closes.
    /// </summary>
    private float m_scrollMaskSize;
    /// <summary>
    /// Top-left corner of the mask: half the width left and half the height up from zero. A 600 by
    /// 800 mask gives (-300, 400).
    /// </summary>
    private Vector2 m_scrollMaskStartPos = Vector2.zero;

    // Private utils
    private Image m_btnBgRankingCountry;
    private Image m_btnBgRankingWorld;
    private Image m_btnBgRankingFriends;
    private Image m_btnBgRankingLeague;

    // Pool objects
    private List<RankingPlayerDisplayer> m_rankingPlayersDisplayed;
    /// <summary>
    /// False until InitRankingPlayers finishes, and false again after Clear; Update does nothing
    /// while it is false.
    /// </summary>
    private bool m_listIsInited;

    /// <summary>
    /// Upper bound on the displayers InitRankingPlayers creates, and the smallest player count for
    /// which scrolling is enabled.
    /// </summary>
    private static int M_NUM_MAX_DISPLAYED = 12;

    private RankingType m_currentRankingMode;

    // Limits for objects pool
    private float m_gridLayoutPositionY;
    /// <summary>
    /// m_gridLayoutPositionY above is the moving recycle threshold. This field is the rounded grid
    /// y at the top of the list and is the smallest y allowed; m_gridLayoutMaxPositionY is the
    /// largest.
    /// </summary>
    private float m_initialGridLayoutPositionY;
    private float m_gridLayoutMaxPositionY;
    private int   m_numTotalObject;
    /// <summary>
    /// Index in m_allLogicalObjects of the player shown in the first displayer row.
    /// </summary>
    private int   m_currentIndex;
    /// <summary>
    /// Cell height taken from the grid; adding GridLayout.spacing.y gives the row pitch used
    /// throughout.
    /// </summary>
    private float m_sizeObjectY;

    private Vector3 m_vecGridLayoutPosition = Vector3.zero;

    // Colour constants
    private static Color M_BUTTON_SELECTED_BACKGROUND_COLOUR   = new Color(1.0f, 0.90588236f, 0.3882353f);
    private static Color M_SHADOW_SELECTED_BACKGROUND_COLOUR   = new Color(0.7019608f, 0.42352942f, 0.0627451f);
    private static Color M_BUTTON_SELECTED_TEXT_COLOUR         = new Color(0.6431373f, 0.27058825f, 0.09019608f);
    private static Color M_BUTTON_UNSELECTED_BACKGROUND_COLOUR = new Color(0.05882353f, 0.5294118f, 0.30588236f);
    private static Color M_SHADOW_UNSELECTED_BACKGROUND_COLOUR = new Color(0.039215688f, 0.34901962f, 0.2f);
    private static Color M_BUTTON_UNSELECTED_TEXT_COLOUR       = Color.white;
    private static Color M_BUTTON_TOP_SELECTED_COLOUR          = new Color(0.26666668f, 0.8980392f, 0.5294118f);
    private static Color M_BUTTON_TOP_UNSELECTED_COLOUR        = new Color(0.17254902f, 0.59607846f, 0.3529412f);

    /// <summary>
    /// Every player passed to InitRankingPlayers, in order; the displayers show a window of it that
    /// starts at m_currentIndex.
    /// </summary>
    private List<PlayerRankingDTO> m_allLogicalObjects;

    private Image      m_btnCurrentRankingBG;
    private Image      m_btnLastRankingBG;
    private bool m_isCurrentRanking = true;
    /// <summary>
    /// The drop shadow that scrolling shows and hides: ImgDropShadow normally,
    /// LeagueContainer.ImgDropShadow while the league tab is open.
    /// </summary>
    private GameObject m_currentShadow;
    #endregion

    #region GETTERS_SETTERS
    public RankingType CurrentRankingType {
        get { return m_currentRankingMode; }
    }
    #endregion

    #region PUBLIC_METHODS
    /// <summary>
    /// Sets up the fixed parts of the screen: hides the main player row and the league panel, greys
    /// and disables every tab and season button, picks the country flag, and fills in the season
    /// titles and countdown.
    /// </summary>
    public void Awake()
    {
        if(MainPlayerRanking != null)
        {
            MainPlayerRanking.gameObject.SetActive(false);
        }

        if(LeagueContainer != null)
        {
            LeagueContainer.gameObject.SetActive(false);
        }

        // Bgs
        m_btnBgRankingWorld   = BtnRankingWorld.GetComponent<Image>();
        m_btnBgRankingCountry = BtnRankingCountry.GetComponent<Image>();
        m_btnBgRankingFriends = BtnRankingFriends.GetComponent<Image>();
        m_btnBgRankingLeague  = BtnRankingLeague.GetComponent<Image>();

        m_btnBgRankingWorld.color   = M_BUTTON_TOP_UNSELECTED_COLOUR;
        m_btnBgRankingCountry.color = M_BUTTON_TOP_UNSELECTED_COLOUR;
        m_btnBgRankingFriends.color = M_BUTTON_TOP_UNSELECTED_COLOUR;
        m_btnBgRankingLeague.color  = M_BUTTON_TOP_UNSELECTED_COLOUR;

        // All tabs start disabled; _onSelectToRanking later enables every tab except the selected
        // one.
        BtnRankingWorld.interactable   = false;
        BtnRankingCountry.interactable = false;
        BtnRankingFriends.interactable = false;
        BtnRankingLeague.interactable  = false;

        BtnCurrentRanking.interactable = false;
        BtnLastRanking.interactable    = false;

        ImgRankingCountry.gameObject.SetActive(false);
        ImgRankingWorld.gameObject.SetActive(false);

        // When no sprite exists for the player's country code, the world icon is shown in place of
        // the flag.
        Sprite countryFlagSprite = SpriteUtil.LoadSprite(FlagConstants.FLAG_SPRITESHEET_PATH, Main.instance.Country.ToLower());
        if(countryFlagSprite == null)
        {
            ImgRankingWorld.gameObject.SetActive(true);
        }
        else
        {
            ImgRankingCountry.sprite = countryFlagSprite;
            ImgRankingCountry.gameObject.SetActive(true);
        }

        // The cell height is read only here, so later changes to GridLayout.cellSize do not reach
        // the recycling maths.
        m_sizeObjectY = GridLayout.cellSize.y;

        m_allLogicalObjects = new List<PlayerRankingDTO>();

        m_currentShadow = ImgDropShadow.gameObject;

        string season_title_txt = Localise.Get(LocaliseConstants.RANKING_SEASON_TITLE);
        // Both buttons use the same template. If CURR_LEAGUE_SEASON_NUM is 5, the current button
        // shows season 5 and the last button shows season 4.
        TxtCurrentRankingTitle.text = season_title_txt.Replace(LocaliseConstants.RANKING_SEASON_TITLE_TAG, RankingUtil.CURR_LEAGUE_SEASON_NUM + string.Empty);
        TxtLastRankingTitle.text    = season_title_txt.Replace(LocaliseConstants.RANKING_SEASON_TITLE_TAG, (RankingUtil.CURR_LEAGUE_SEASON_NUM - 1) + string.Empty);

        // world ranking doesn't have end season time
        if (RankingUtil.CURR_LEAGUE_SEASON_END == long.MaxValue)
        {
            TxtCurrentRankingSubTitle.gameObject.SetActive(false);
        }
        else
        {
            DateTime endDateTime = DateTimeExtensions.FromUTCMSTimestamp(RankingUtil.CURR_LEAGUE_SEASON_END);
            // Only the Days and Hours parts of the remaining span fill the template, so 2 days 5
            // hours 40 minutes shows as 2 and 5.
            TimeSpan endRemain   = endDateTime.Subtract(DateTime.Now);
            string subtitle_txt  = Localise.Get(LocaliseConstants.RANKING_END_SEASON);
            subtitle_txt = subtitle_txt.Replace(LocaliseConstants.RANKING_END_SEASONE_DAYS_TAG, endRemain.Days.GetTimeNumberFormat());
            subtitle_txt = subtitle_txt.Replace(LocaliseConstants.RANKING_END_SEASON_HOURS_TAG, endRemain.Hours.GetTimeNumberFormat());
            TxtCurrentRankingSubTitle.text       = subtitle_txt;
            // For these languages the subtitle is centred and given a smaller font.
            if (Main.instance.Lang == "it" || Main.instance.Lang == "de")
            {
                TxtCurrentRankingSubTitle.alignment = TextAnchor.MiddleCenter;
                TxtCurrentRankingSubTitle.fontSize  = 32;
            }
            else if (Main.instance.Lang == "ru")
            {
                TxtCurrentRankingSubTitle.alignment = TextAnchor.MiddleCenter;
                TxtCurrentRankingSubTitle.fontSize  = 26;
            }

            TxtCurrentRankingSubTitle.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Unsubscribes the error-message handler before the base teardown, so a hide after destruction
    /// cannot trigger the Home scene change; the references are dropped afterwards.
    /// </summary>
    public override void OnDestroy()
    {
        if(UIMessageInfo != null)
        {
            UIMessageInfo.SignalOnHide -= _onErrorMsgHide;
        }
        base.OnDestroy();

        BtnBack            = null;
        BtnLastRanking     = null;
        ShadowLastRanking  = null;
        BtnCurrentRanking  = null;
        ShadowCurrentRanking = null;
        ScrollContainerMask = null;
        ScrollContainer    = null;
        GridLayout         = null;
        MainPlayerRanking  = null;
        ImgDropShadow      = null;
        BtnRankingLeague   = null;
        BtnRankingWorld    = null;
        BtnRankingCountry  = null;
        ImgRankingCountry  = null;
        BtnRankingFriends  = null;
        ConnectToFacebookContainer = null;
        BtnFacebookConnect         = null;

        TxtCurrentRankingTitle    = null;
        TxtCurrentRankingSubTitle = null;
        TxtLastRankingTitle       = null;
        TxtLastRankingSubTitle    = null;

        LeagueContainer = null;

        m_btnBgRankingCountry = null;
        m_btnBgRankingWorld   = null;
        m_btnBgRankingFriends = null;
        m_allLogicalObjects   = null;
        m_btnCurrentRankingBG = null;
        m_btnLastRankingBG    = null;
        m_scrollMaskRectTransform = null;
        m_currentShadow       = null;
    }

    /// <summary>
    /// Passes to _onSelectToRanking, which ignores a repeat selection except to refresh the
    /// league's season flag.
    /// </summary>
    public void SelectRanking(RankingType rankingType)
    {
        _onSelectToRanking(rankingType);
    }

    /// <summary>
    /// Inits the ranking players.
    /// </summary>
    /// <param name="players">Players.</param>
    /// <param name="mainPlayer">Main player.</param>
    public void InitRankingPlayers(bool currentRanking, RankingType rankingType, List<PlayerRankingDTO> players, PlayerRankingDTO mainPlayer)
    {
        // The season buttons are restyled first, so they show currentRanking even when loading
        // fails.
        m_isCurrentRanking = currentRanking;
        _updateTopButtons();

        if(players == null || mainPlayer == null)
        {
            // Null data counts as a load failure. The handler subscribed here sends the player
            // Home once the message hides, and the method returns before touching the list or the
            // limits.
            UIMessageInfo.SignalOnHide += _onErrorMsgHide;
            UIMessageInfo.Show(Localise.Get(LocaliseConstants.RANKING_ERROR_GET_RANKING), 5.0f);
            return;
        }
        else
        {
            //hide message
            if(UIMessageInfo != null && UIMessageInfo.isActiveAndEnabled)
            {
                // A message left from an earlier failure is closed without its hide handler, so a
                // successful load does not leave the screen.
                UIMessageInfo.SignalOnHide -= _onErrorMsgHide;
                UIMessageInfo.Hide(true, true);
            }
        }

        // A fresh list is created; the displayers held by the old one go back to StackPool only
        // through Clear.
        m_rankingPlayersDisplayed = new List<RankingPlayerDisplayer>();

        m_allLogicalObjects.RemoveRange(0, m_allLogicalObjects.Count);

        for(int i = 0; i < players.Count; i++)
        {
            // Only the first twelve players get displayers; Update reaches the rest by recycling.
            // With 30 players, entries 0 to 11 are shown and 12 to 29 wait in m_allLogicalObjects.
            if(i < M_NUM_MAX_DISPLAYED)
            {
                _addPlayer(players[i]);
            }

            m_allLogicalObjects.Add(players[i]);
        }

        if(MainPlayerRanking != null && mainPlayer != null)
        {
            MainPlayerRanking.IsCurrentRanking = m_isCurrentRanking;
            MainPlayerRanking.Player = mainPlayer;
            MainPlayerRanking.gameObject.SetActive(true);
        }

        //set up limits
        ScrollContainer.verticalNormalizedPosition = 1.0f;

        m_numTotalObject            = players.Count();

        m_gridLayoutPositionY       = GridLayout.transform.localPosition.y;
        m_initialGridLayoutPositionY = Mathf.Round(m_gridLayoutPositionY);
        // x is fixed here and z is set to zero; Update only ever replaces y.
        m_vecGridLayoutPosition = new Vector3(GridLayout.transform.localPosition.x, GridLayout.transform.localPosition.y);

        // Scrolling is off for short lists: 11 players disables it, 12 or more enable it.
        ScrollContainer.enabled = M_NUM_MAX_DISPLAYED <= m_numTotalObject;

        float totalHeight = GridLayout.padding.top + GridLayout.padding.bottom;
        totalHeight += m_numTotalObject * (m_sizeObjectY + GridLayout.spacing.y);
        // Content height minus the starting position gives the largest grid y allowed. With no
        // padding, 20 players, cell 100 and spacing 10, the height is 2200; with a starting y of 0
        // the limit is 2200.
        m_gridLayoutMaxPositionY = Mathf.Round(totalHeight - m_initialGridLayoutPositionY);

        m_listIsInited = true;
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    public void Update()
    {
        // Works only after InitRankingPlayers and before Clear.
        if(m_rankingPlayersDisplayed == null || !m_listIsInited)
        {
            return;
        }

        float verticalValue = ScrollContainer.verticalNormalizedPosition;

        if(m_currentShadow != null)
        {
            // The shadow hides while the list is at or near the top (a normalized position of 0.99
            // or more, where 1 is the top) and shows once the list is scrolled.
            if(verticalValue >= 0.99f && m_currentShadow.activeSelf)
            {
                m_currentShadow.SetActive(false);
            }
            else if(verticalValue < 0.99f && !m_currentShadow.activeSelf)
            {
                m_currentShadow.SetActive(true);
            }
        }

        // Rounding the grid y to a whole unit each frame keeps comparisons against the rounded
        // baseline and limit steady.
        m_vecGridLayoutPosition.y = Mathf.Round(GridLayout.transform.localPosition.y);
        GridLayout.transform.localPosition = m_vecGridLayoutPosition;

        // Recycling threshold: once the grid sits below the tracked position, the list has
        // scrolled back far enough to bring one earlier player into view. A row pitch is the cell
        // height plus spacing. Example: cell 100 and spacing 10 give a pitch of 110, so each
        // recycle moves the tracked position by 110.
        if(GridLayout.transform.localPosition.y < m_gridLayoutPositionY)
        {
            // At the first player there is nothing earlier to recycle in. If the grid is dragged
            // past the top baseline, motion stops and it snaps back: Lerp clamps t to 1, so the
            // result is the baseline itself. Returning here also skips the downward check for this
            // frame.
            if(m_currentIndex == 0)
            {
                if(GridLayout.transform.localPosition.y < m_initialGridLayoutPositionY)
                {
                    ScrollContainer.velocity = Vector2.zero;
                    m_vecGridLayoutPosition.y = Mathf.Lerp(GridLayout.transform.localPosition.y, m_initialGridLayoutPositionY, 10.0f);
                    GridLayout.transform.localPosition = m_vecGridLayoutPosition;
                }
                return;
            }

            _updatePoolObjects(true);
            // The threshold moves by one row pitch, so the next earlier player is recycled only
            // after another full row of scrolling.
            m_gridLayoutPositionY = m_gridLayoutPositionY - (m_sizeObjectY + GridLayout.spacing.y);
        }

        if(GridLayout.transform.localPosition.y > m_gridLayoutPositionY + (m_sizeObjectY + GridLayout.spacing.y))
        {
            // The window already reaches the last player, so nothing is recycled. Scrolling past
            // the computed limit is stopped and snapped back to it.
            if((m_currentIndex + StackPool.PooledAmount) >= m_numTotalObject)
            {
                if(GridLayout.transform.localPosition.y > m_gridLayoutMaxPositionY)
                {
                    ScrollContainer.velocity = Vector2.zero;
                    m_vecGridLayoutPosition.y = Mathf.Lerp(GridLayout.transform.localPosition.y, m_gridLayoutMaxPositionY, 10.0f);
                    GridLayout.transform.localPosition = m_vecGridLayoutPosition;
                }

                return;
            }

            _updatePoolObjects(false);
            // Example: tracked value 0 and pitch 110. Once the grid passes 110, one row is
            // recycled and the tracked value becomes 110, so the next recycle waits until the grid
            // passes 220.
            m_gridLayoutPositionY = m_gridLayoutPositionY + (m_sizeObjectY + GridLayout.spacing.y);
        }
    }

    /// <summary>
    /// Clear this instance.
    /// </summary>
    public void Clear()
    {
        // Resets m_currentIndex to zero, which InitRankingPlayers does not do. The error handler
        // is dropped so that a later hide does not leave the screen.
        if(UIMessageInfo != null)
        {
            UIMessageInfo.SignalOnHide -= _onErrorMsgHide;
        }

        if(m_rankingPlayersDisplayed != null)
        {
            foreach(RankingPlayerDisplayer item in m_rankingPlayersDisplayed)
            {
                _removePlayer(item.gameObject);
            }
        }

        if(MainPlayerRanking != null)
        {
            MainPlayerRanking.gameObject.SetActive(false);
        }

        if(ImgDropShadow != null)
        {
            ImgDropShadow.gameObject.SetActive(false);
        }

        m_rankingPlayersDisplayed = null;
        m_listIsInited            = false;
        m_currentIndex            = 0;
    }

    // Facebook connect

    public void ActiveFacebookConnect(bool active)
    {
        // A call that asks for the state already shown does nothing, so the tab switch below runs
        // only on a real change.
        if(ConnectToFacebookContainer.gameObject.activeSelf == active)
        {
            return;
        }

        if(ScrollContainer != null)
        {
            // The connect prompt takes the place of the list and the main player row; hiding the
            // prompt shows both again.
            ScrollContainer.gameObject.SetActive(!active);
        }

        if(MainPlayerRanking != null)
        {
            MainPlayerRanking.gameObject.SetActive(!active);
        }

        if(ConnectToFacebookContainer != null)
        {
            ConnectToFacebookContainer.gameObject.SetActive(active);
        }

        if(active)
        {
            _onSelectToRanking(RankingType.FRIENDS);
        }
    }
    #endregion

    #region PRIVATE_METHODS
    /// <summary>
    /// Updates the pool objects.
    /// </summary>
    /// <param name="isTop">If set to <c>true</c> is top.</param>
    private void _updatePoolObjects(bool isTop)
    {
        if(isTop)
        {
            // Moving up needs an earlier player. The last displayer is placed one row pitch above
            // the first, given player m_currentIndex, and the list is rotated right by one so it
            // becomes element 0: [A, B, C, D] becomes [D, A, B, C].
            if(m_currentIndex - 1 >= 0 && m_allLogicalObjects.Count > m_currentIndex)
            {
                m_currentIndex--;

                RankingPlayerDisplayer temp = m_rankingPlayersDisplayed[m_rankingPlayersDisplayed.Count - 1];

                temp.gameObject.transform.localPosition = new Vector3(m_rankingPlayersDisplayed[0].gameObject.transform.localPosition.x,
                                                                      m_rankingPlayersDisplayed[0].gameObject.transform.localPosition.y + (m_sizeObjectY + GridLayout.spacing.y));
                temp.IsCurrentRanking = m_isCurrentRanking;
                temp.Player = m_allLogicalObjects[m_currentIndex];

                RankingPlayerDisplayer auxAccess = m_rankingPlayersDisplayed[0];
                RankingPlayerDisplayer auxUpdate;
                // Shifts each element one slot right; the old last element is overwritten, which
                // is why it was kept in temp.
                for(int i = 1; i < m_rankingPlayersDisplayed.Count; i++)
                {
                    auxUpdate = m_rankingPlayersDisplayed[i];
                    m_rankingPlayersDisplayed[i] = auxAccess;
                    auxAccess = auxUpdate;
                }

                m_rankingPlayersDisplayed[0] = temp;
            }
        }
        else
        {
            // Moving down needs a player beyond the window. With 30 players, PooledAmount 12 and
            // index 0, 30 > 12 holds, the index becomes 1, and the recycled displayer shows player
            // 1 + 11 = 12.
            if(m_allLogicalObjects.Count > (m_currentIndex + (StackPool.PooledAmount)))
            {
                m_currentIndex++;

                RankingPlayerDisplayer temp = m_rankingPlayersDisplayed[0];
                // The first displayer is removed, placed one pitch below the current last one and
                // appended, so list order keeps matching screen order.
                m_rankingPlayersDisplayed.RemoveAt(0);
                temp.gameObject.transform.SetParent(ScrollContainer.content, false);
                temp.gameObject.transform.localPosition = new Vector3(m_rankingPlayersDisplayed[m_rankingPlayersDisplayed.Count - 1].gameObject.transform.localPosition.x,
                                                                      m_rankingPlayersDisplayed[m_rankingPlayersDisplayed.Count - 1].gameObject.transform.localPosition.y - (m_sizeObjectY + GridLayout.spacing.y));
                temp.IsCurrentRanking = m_isCurrentRanking;
                temp.Player = m_allLogicalObjects[(m_currentIndex + (StackPool.PooledAmount - 1))];

                m_rankingPlayersDisplayed.Add(temp);
            }
        }
    }

    /// <summary>
    /// Adds the player.
    /// </summary>
    /// <param name="playerDTO">Player D.</param>
    private void _addPlayer(PlayerRankingDTO playerDTO)
    {

        // An empty pool gives null. The player is then left without a displayer but stays in
        // m_allLogicalObjects.
        GameObject playerDisplayerObj = StackPool.Pop();
        if(playerDisplayerObj == null)
        {
            Debug.LogWarning("[_addPlayer] try to add player:" + playerDTO.GolfUID + " ranked:" + playerDTO.Ranking + " but the displayer from pool is null");
            return;
        }

        // worldPositionStays false places the object in the content's local space, and the scale
        // is reset to one.
        playerDisplayerObj.transform.SetParent(ScrollContainer.content, false);
        playerDisplayerObj.transform.localScale = Vector3.one;

        RankingPlayerDisplayer playerDisplayer = playerDisplayerObj.GetComponent<RankingPlayerDisplayer>();
        playerDisplayer.IsCurrentRanking       = m_isCurrentRanking;
        playerDisplayer.Player                 = playerDTO;

        playerDisplayerObj.SetActive(true);

        m_rankingPlayersDisplayed.Add(playerDisplayer);
    }

    /// <summary>
    /// Removes the player.
    /// </summary>
    /// <param name="playerDisplayer">Player displayer.</param>
    private void _removePlayer(GameObject playerDisplayer)
    {
        // Detached and deactivated before it goes back, so a later _addPlayer can Pop, reparent
        // and reactivate it.
        playerDisplayer.transform.SetParent(null);
        playerDisplayer.SetActive(false);
        StackPool.Push(playerDisplayer);
    }
    #endregion

    #region CALLBACKS
    /// <summary>
    /// One-shot handler: it unsubscribes itself first, then changes to the Home scene.
    /// </summary>
    void _onErrorMsgHide()
    {
        if(UIMessageInfo != null)
        {
            UIMessageInfo.SignalOnHide -= _onErrorMsgHide;
        }
        Scene.ChangeScene("Home", false);
    }

    /// <summary>
    /// Selecting the tab already active changes no layout. For the league tab it only passes on the
    /// season flag, since that can change while the tab stays the same.
    /// </summary>
    void _onSelectToRanking(RankingType rankingSelected)
    {
        if(rankingSelected == m_currentRankingMode)
        {
            if(rankingSelected == RankingType.LEAGUE)
            {
                LeagueContainer.IsCurrentRanking = m_isCurrentRanking;
            }
            
            return;
        }

        // Runs once, before this method has ever resized the mask, so the cached height and corner
        // describe the full mask that later restores rely on.
        if(m_scrollMaskRectTransform == null)
        {
            m_scrollMaskRectTransform = ScrollContainerMask.GetComponent<RectTransform>();

            m_scrollMaskStartPos   = Vector2.zero;
            m_scrollMaskStartPos.x -= m_scrollMaskRectTransform.rect.width * 0.5f;
            m_scrollMaskStartPos.y += m_scrollMaskRectTransform.rect.height * 0.5f;
            m_scrollMaskSize    = m_scrollMaskRectTransform.GetHeight();
        }

        // Leaving the league tab: the mask gets back its full height and start corner,
        // ImgDropShadow again follows scrolling, and the league panel hides.
        if(m_currentRankingMode != RankingType.NONE && m_currentRankingMode == RankingType.LEAGUE)
        {
            float scrollMaskHeight = m_scrollMaskRectTransform.GetHeight();
            if(scrollMaskHeight != m_scrollMaskSize)
            {
                m_scrollMaskRectTransform.SetHeight(m_scrollMaskSize);
            }

            m_scrollMaskRectTransform.SetLeftTopPosition(m_scrollMaskStartPos);
            m_currentShadow = ImgDropShadow.gameObject;

            LeagueContainer.gameObject.SetActive(false);
        }
        else if(rankingSelected == RankingType.LEAGUE)
        {
            // Entering the league tab: the mask loses the league panel's height, and its top moves
            // down by the same amount. A mask 800 high with its top at 400 and a panel 200 high
            // give height 600 and top 200.
            Vector2 newScrollMaskPos  = Vector3.zero;
            RectTransform rectTransform = LeagueContainer.GetComponent<RectTransform>();

            newScrollMaskPos.x = m_scrollMaskStartPos.x;
            newScrollMaskPos.y = m_scrollMaskStartPos.y - rectTransform.rect.height;

            m_scrollMaskRectTransform.SetHeight(m_scrollMaskSize - rectTransform.rect.height);
            m_scrollMaskRectTransform.SetLeftTopPosition(newScrollMaskPos);

            // The list's own shadow is hidden, and the league panel's shadow takes over the
            // scroll-driven toggle in Update.
            ImgDropShadow.gameObject.SetActive(false);

            m_currentShadow = LeagueContainer.ImgDropShadow;
            LeagueContainer.IsCurrentRanking = m_isCurrentRanking;
            LeagueContainer.gameObject.SetActive(true);
        }

        m_currentRankingMode = rankingSelected;

        // The selected tab is highlighted and made non-interactable; every other tab gets the
        // unselected colour and is enabled.
        m_btnBgRankingCountry.color = m_currentRankingMode == RankingType.COUNTRY ? M_BUTTON_TOP_SELECTED_COLOUR : M_BUTTON_TOP_UNSELECTED_COLOUR;
        m_btnBgRankingFriends.color = m_currentRankingMode == RankingType.FRIENDS ? M_BUTTON_TOP_SELECTED_COLOUR : M_BUTTON_TOP_UNSELECTED_COLOUR;
        m_btnBgRankingWorld.color   = m_currentRankingMode == RankingType.WORLD   ? M_BUTTON_TOP_SELECTED_COLOUR : M_BUTTON_TOP_UNSELECTED_COLOUR;
        m_btnBgRankingLeague.color  = m_currentRankingMode == RankingType.LEAGUE  ? M_BUTTON_TOP_SELECTED_COLOUR : M_BUTTON_TOP_UNSELECTED_COLOUR;

        BtnRankingCountry.interactable = m_currentRankingMode != RankingType.COUNTRY;
        BtnRankingFriends.interactable = m_currentRankingMode != RankingType.FRIENDS;
        BtnRankingWorld.interactable   = m_currentRankingMode != RankingType.WORLD;
        BtnRankingLeague.interactable  = m_currentRankingMode != RankingType.LEAGUE;
    }

    /// <summary>
    /// Restyles the two season buttons from m_isCurrentRanking: the chosen one at full scale with
    /// the selected colours, the other at 0.9 scale. Their Images are fetched on first use.
    /// </summary>
    void _updateTopButtons()
    {
        if(m_btnCurrentRankingBG == null)
        {
            m_btnCurrentRankingBG = BtnCurrentRanking.GetComponent<Image>();
        }

        if(m_btnLastRankingBG == null)
        {
            m_btnLastRankingBG = BtnLastRanking.GetComponent<Image>();
        }

        if(m_isCurrentRanking)
        {
            BtnCurrentRanking.gameObject.transform.localScale = Vector3.one;
            BtnLastRanking.gameObject.transform.localScale    = Vector3.one * 0.9f;

            TxtCurrentRankingTitle.color    = M_BUTTON_SELECTED_TEXT_COLOUR;
            TxtCurrentRankingSubTitle.color = M_BUTTON_SELECTED_TEXT_COLOUR;
            TxtLastRankingTitle.color       = M_BUTTON_UNSELECTED_TEXT_COLOUR;
            TxtLastRankingSubTitle.color    = M_BUTTON_UNSELECTED_TEXT_COLOUR;

            m_btnCurrentRankingBG.color = M_BUTTON_SELECTED_BACKGROUND_COLOUR;
            m_btnLastRankingBG.color    = M_BUTTON_UNSELECTED_BACKGROUND_COLOUR;

            if(ShadowLastRanking != null)
                ShadowLastRanking.effectColor = M_SHADOW_UNSELECTED_BACKGROUND_COLOUR;

            if(ShadowCurrentRanking != null)
                ShadowCurrentRanking.effectColor = M_SHADOW_SELECTED_BACKGROUND_COLOUR;
        }
        else
        {
            BtnLastRanking.gameObject.transform.localScale    = Vector3.one;
            BtnCurrentRanking.gameObject.transform.localScale = Vector3.one * 0.9f;

            TxtLastRankingTitle.color       = M_BUTTON_SELECTED_TEXT_COLOUR;
            TxtLastRankingSubTitle.color    = M_BUTTON_SELECTED_TEXT_COLOUR;
            TxtCurrentRankingTitle.color    = M_BUTTON_UNSELECTED_TEXT_COLOUR;
            TxtCurrentRankingSubTitle.color = M_BUTTON_UNSELECTED_TEXT_COLOUR;

            m_btnLastRankingBG.color     = M_BUTTON_SELECTED_BACKGROUND_COLOUR;
            m_btnCurrentRankingBG.color  = M_BUTTON_UNSELECTED_BACKGROUND_COLOUR;

            if(ShadowCurrentRanking != null)
                ShadowCurrentRanking.effectColor = M_SHADOW_UNSELECTED_BACKGROUND_COLOUR;

            if(ShadowLastRanking != null)
                ShadowLastRanking.effectColor = M_SHADOW_SELECTED_BACKGROUND_COLOUR;
        }

        // The active season's button is disabled and the other is enabled, so only a switch to the
        // other season can be pressed.
        BtnCurrentRanking.interactable = !m_isCurrentRanking;
        BtnLastRanking.interactable = m_isCurrentRanking;
    }
    #endregion
}
