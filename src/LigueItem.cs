/*
 * Shows one league row. The League setter fills the title, description, level range and top
 * reward, and IsCurrent highlights the row. InitLigueItem takes that league's players, pops up to
 * six displayers from a shared StackPool into a horizontal ScrollRect, and arms Update. Update
 * then recycles those displayers as the grid scrolls, moving one from one end to the other and
 * rebinding it to the next or previous player, so no more than six exist whatever the list length.
 * Clean pushes the displayers back to the pool and disarms Update. Awake must have run and
 * StackPool must be set before InitLigueItem.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Gem = ObvoVan.Gem;

public class LigueItem : MonoBehaviour {
    public Text TxtLigue;
    public Text TxtLigueName;
    public Text TxtLevels;
    public Text TxtAmount;
    public GameObject IcnPrimaryMoney;
    public GameObject IcnSecondaryMoney;
    public ScrollRect ScrollContainer;
    public GridLayoutGroup FriendsGridLayout;
    public Image BgBlockInfos;
    public Image BgGeneral;
    public PlayerImageDisplayer PlayerImageDisplayer;

    /// <summary>
    /// The maximum number of displayers alive at once. It is also the player count from which
    /// scrolling is enabled.
    /// </summary>
    private static readonly int M_NUM_MAX_DISPLAYED = 6;
    private static readonly Color M_BG_SELECTED_COLOUR = new Color(1.0f, 0.90588236f, 0.39215687f); //#FFE764
    private static readonly Color M_INFOS_SELECTED_COLOUR = new Color(1.0f, 0.78431374f, 0.33333334f); //#FFC855

    private string m_leagueKey;
    /// <summary>
    /// Displayers in on-screen order from left to right; index 0 shows
    /// m_allLogicalObjects[m_currentIndex].
    /// </summary>
    private List<PlayerImageDisplayer> m_playersDisplayed;
    /// <summary>
    /// Holds the list passed to InitLigueItem by reference, so Clean empties the caller's list
    /// itself.
    /// </summary>
    private List<UserDTO> m_allLogicalObjects;

    /// <summary>
    /// Index into m_allLogicalObjects of the leftmost displayed player.
    /// </summary>
    private int m_currentIndex;
    /// <summary>
    /// Grid x recorded at the last recycling step. Update compares the live position against it,
    /// one slot stride either side.
    /// </summary>
    private float m_gridLayoutPosition;
    /// <summary>
    /// Reused vector for writing back the rounded grid position. Its y is set in InitLigueItem and
    /// its z stays 0.
    /// </summary>
    private Vector3 m_horGridLayoutPosition = Vector3.zero;
    /// <summary>
    /// Cell width, read once in Awake. One slot stride is this plus the grid's horizontal spacing.
    /// </summary>
    private float m_sizeObject;
    /// <summary>
    /// Rounded grid x at init, used as the clamp when scrolling past the first player.
    /// </summary>
    private float m_initialGridLayoutPosition;
    /// <summary>
    /// Negative x computed from the full content width, used as the clamp when scrolling past the
    /// last player.
    /// </summary>
    private float m_gridLayoutMaxPosition;
    private int m_numTotalObject;
    private StackPool m_stackPool;
    private bool m_listIsInited;


    /* #region Properties */
    public bool IsCurrent {
        // Only true has an effect: false returns early and leaves the current colours as they are.
        set {
            if (false == value) {
                return;
            }

            this.BgBlockInfos.color = M_INFOS_SELECTED_COLOUR;
            this.BgGeneral.color = M_BG_SELECTED_COLOUR;
        }
    }

    public string LeagueKey {
        get {
            return this.m_leagueKey;
        }
    }

    public StackPool StackPool {
        set {
            // A null pool is ignored and any earlier pool is kept.
            if (null == value) {
                return;
            }

            this.m_stackPool = value;
        }
    }

    public League League {
        set {
            if (null == value) {
                return;
            }

            this.m_leagueKey = value.Key;

            // Title and description are fetched only when LocaTag is set; the matching Text
            // objects are hidden when their string is null.
            string title     = null != value.LocaTag ? Gem.Localise.Get(LocaliseConstants.LEAGUE_TITLE_LEAGUE + value.LocaTag) : null;
            string description     = null != value.LocaTag ? Gem.Localise.Get(LocaliseConstants.LEAGUE_DESC_LEAGUE + value.LocaTag) : null;

            if (null != title) {
                this.TxtLigue.text = title;
            }
            this.TxtLigue.gameObject.SetActive(null != title);
            if (null != description) {
                this.TxtLigueName.text = description;
            }
            this.TxtLigueName.gameObject.SetActive(null != description);

            string titleHorde = string.Empty;
            // A MaxLevel of -1 picks the open-ended template with only the minimum filled in.
            if (-1 == value.MaxLevel) {
                titleHorde = Gem.Localise.Get(LocaliseConstants.LEAGUE_LVL_MIN);
                titleHorde = titleHorde.Replace(LocaliseConstants.LEAGUE_LVL_TAG_MIN, value.MinLevel + string.Empty);
            } else {
                // Equal bounds use the single-level template. Both non-open branches then replace
                // the minimum tag. For example, MinLevel 5 and MaxLevel 10 take the min-max
                // template, where the max tag becomes "10" and the min tag becomes "5".
                if (value.MinLevel == value.MaxLevel) {
                    titleHorde = Gem.Localise.Get(LocaliseConstants.LEAGUE_LVL_SINGLE);
                } else {
                    titleHorde = Gem.Localise.Get(LocaliseConstants.LEAGUE_LVL_MIN_MAX);
                    titleHorde = titleHorde.Replace(LocaliseConstants.LEAGUE_LVL_TAG_MAX, value.MaxLevel + string.Empty);
                }
                titleHorde = titleHorde.Replace(LocaliseConstants.LEAGUE_LVL_TAG_MIN, value.MinLevel + string.Empty);
            }
            this.TxtLevels.text = titleHorde;

            // Only the first gift step is shown. GiftMoneyType 0 shows the primary icon, and any
            // other value shows the secondary one.
            if (null != value.TopGiftSteps && value.TopGiftSteps.Count > 0) {
                this.IcnPrimaryMoney.SetActive(0 == value.GiftMoneyType);
                this.IcnSecondaryMoney.SetActive(false == this.IcnPrimaryMoney.activeSelf);
                this.TxtAmount.text = value.TopGiftSteps[0] + string.Empty;
            } else {
                this.IcnPrimaryMoney.SetActive(false);
                this.IcnSecondaryMoney.SetActive(false);
                this.TxtAmount.text = string.Empty;
            }
        }
    }
    /* #endregion */

    public void Awake() {
        // The cell width is cached here, so later changes to cellSize are not reflected in the
        // recycling stride.
        this.m_sizeObject = this.FriendsGridLayout.cellSize.x;
        this.m_playersDisplayed = new List<PlayerImageDisplayer>();

        // Only for the language code "it" is the league title font size forced to 48; other
        // languages keep the prefab size.
        if (Main.instance.Lang == "it") {
            this.TxtLigue.fontSize = 48;
        }
    }
    /// <summary>
    /// Drives the recycling: whenever the grid moves one slot left of the last recorded position, or
    /// back right past it, a displayer is moved from one end to the other and the recorded position
    /// shifts by one slot.
    /// </summary>
    public void Update() {
        if (false == this.m_listIsInited) {
            return;
        }

        // The grid x is rounded to whole units and written back every frame, so comparisons
        // against the rounded init and max positions stay stable.
        this.m_horGridLayoutPosition.x = Mathf.Round(this.FriendsGridLayout.transform.localPosition.x);
        this.FriendsGridLayout.transform.localPosition = this.m_horGridLayoutPosition;

        // Grid moved right past the recorded position: at index 0 there is nothing further left, so
        // the grid is clamped back to its start and scrolling stops.
        if (this.FriendsGridLayout.transform.localPosition.x > this.m_gridLayoutPosition) {
            if (this.m_currentIndex == 0) {
                if (this.FriendsGridLayout.transform.localPosition.x > this.m_initialGridLayoutPosition) {
                    this.ScrollContainer.velocity = Vector2.zero;
                    // Mathf.Lerp clamps its factor to 1, so a factor of 10.0 returns the target
                    // exactly. The grid snaps to its start, and zeroing the velocity stops the
                    // ScrollRect from pushing it back.
                    this.m_horGridLayoutPosition.x = Mathf.Lerp(this.FriendsGridLayout.transform.localPosition.x, this.m_initialGridLayoutPosition, 10.0f);
                    this.FriendsGridLayout.transform.localPosition = this.m_horGridLayoutPosition;
                }
                return;
            } else {
                // With stride 110, a recorded position of -110 and index 1, the grid reaching -100
                // moves the last displayer to the front showing player 0 and sets the recorded
                // position to 0.
                this._updatePoolObjects(true);
                this.m_gridLayoutPosition += this.m_sizeObject + this.FriendsGridLayout.spacing.x;
            }
        }

        // Triggers once the grid is a full stride or more left of the recorded position.
        if (this.FriendsGridLayout.transform.localPosition.x <= (this.m_gridLayoutPosition - (this.m_sizeObject + this.FriendsGridLayout.spacing.x))) {
            // The window already reaches the last player, so it is clamped instead of recycled.
            // For example, with 8 players and index 2, 2 + 6 >= 8 holds.
            if (this.m_currentIndex + LigueItem.M_NUM_MAX_DISPLAYED >= this.m_numTotalObject) {
                if (this.FriendsGridLayout.transform.localPosition.x < this.m_gridLayoutMaxPosition) {
                    this.ScrollContainer.velocity = Vector2.zero;
                    this.m_horGridLayoutPosition.x = Mathf.Lerp(this.FriendsGridLayout.transform.localPosition.x, this.m_gridLayoutMaxPosition, 10.0f);
                    this.FriendsGridLayout.transform.localPosition = this.m_horGridLayoutPosition;
                }

                return;
            } else {
                this._updatePoolObjects(false);
                this.m_gridLayoutPosition -= this.m_sizeObject + this.FriendsGridLayout.spacing.x;
            }
        }
    }

    public void OnDestroy() {
        this.TxtLigue            = null;
        this.TxtLigueName        = null;
        this.TxtLevels           = null;
        this.TxtAmount           = null;
        this.IcnPrimaryMoney     = null;
        this.IcnSecondaryMoney   = null;
        this.ScrollContainer     = null;
        this.FriendsGridLayout   = null;
        this.BgBlockInfos        = null;
        this.BgGeneral           = null;
        this.PlayerImageDisplayer = null;
        this.m_playersDisplayed  = null;
        this.m_allLogicalObjects = null;
        this.m_stackPool         = null;
    }

    public void InitLigueItem(List<UserDTO> players) {
        // Only the first M_NUM_MAX_DISPLAYED players get displayers. If the pool runs dry,
        // _addPlayer skips a player, so fewer displayers can exist.
        this.m_allLogicalObjects = players;
        this.m_currentIndex      = 0;
        this.m_numTotalObject    = this.m_allLogicalObjects.Count;
        for (int i = 0; i < this.m_numTotalObject; ++i ) {
            if (i < LigueItem.M_NUM_MAX_DISPLAYED) {
                this._addPlayer(players[i]);
            }
        }

        // The scroll is set before the grid x is read, so the recorded, initial and horizontal
        // positions all derive from this scroll state.
        this.ScrollContainer.horizontalNormalizedPosition    = 1.0f;
        this.m_gridLayoutPosition             = this.FriendsGridLayout.transform.localPosition.x;
        this.m_initialGridLayoutPosition      = Mathf.Round(this.m_gridLayoutPosition);
        this.m_horGridLayoutPosition.x        = this.FriendsGridLayout.transform.localPosition.x;
        this.m_horGridLayoutPosition.y        = this.FriendsGridLayout.transform.localPosition.y;
        // Scrolling is disabled when fewer players than the display maximum exist. For example, 5
        // players give false.
        this.ScrollContainer.enabled = LigueItem.M_NUM_MAX_DISPLAYED <= this.m_numTotalObject;
        // Full content width as if every player were laid out. With padding 10 and 10, 8 players
        // and stride 110, the size is 900; an initial x of 0 then gives a max position of -900.
        float size                   = this.FriendsGridLayout.padding.left + this.FriendsGridLayout.padding.right + this.m_numTotalObject * (this.m_sizeObject + this.FriendsGridLayout.spacing.x);
        this.m_gridLayoutMaxPosition = Mathf.Round(this.m_initialGridLayoutPosition + size) * -1.0f;

        // Set last so that Update does not run against half-initialised positions.
        this.m_listIsInited = true;
    }

    public void Clean() {
        if (null != this.m_playersDisplayed) {
            // Each displayer is detached, deactivated and pushed back to the shared pool. The list
            // is emptied only after the loop, because removing inside a foreach would throw.
            foreach (PlayerImageDisplayer displayer in this.m_playersDisplayed) {
                this._removePlayer(displayer.gameObject);
            }
            this.m_playersDisplayed.RemoveRange(0, this.m_playersDisplayed.Count);
        }

        if (null != this.m_allLogicalObjects) {
            this.m_allLogicalObjects.RemoveRange(0, this.m_allLogicalObjects.Count);
        }

        this.m_listIsInited = false;
    }

    private void _updatePoolObjects(bool isRight) {
        if (isRight) {
            // going right if the current left object is greater than 0
            if ((this.m_currentIndex - 1 >= 0) && this.m_allLogicalObjects.Count > this.m_currentIndex) {
                this.m_currentIndex--;

                // The rightmost displayer is reused. It is placed one stride left of the current
                // first displayer and bound to the player before the old window start.
                PlayerImageDisplayer newObj = this.m_playersDisplayed[this.m_playersDisplayed.Count - 1];

                newObj.gameObject.transform.localPosition = new Vector3(this.m_playersDisplayed[0].gameObject.transform.localPosition.x - (this.m_sizeObject + this.FriendsGridLayout.spacing.x), this.m_playersDisplayed[0].gameObject.transform.localPosition.y);
                newObj.SetPlayer(this.m_allLogicalObjects[this.m_currentIndex]);

                // Shifts every entry one slot right; the old last entry, which is newObj, falls
                // off the end. For example, [A,B,C] becomes [A,A,B], then [C,A,B] after the
                // assignment below.
                PlayerImageDisplayer tempObject = this.m_playersDisplayed[0];
                for (int i = 1; i < this.m_playersDisplayed.Count; i++) {
                    PlayerImageDisplayer toPut = this.m_playersDisplayed[i];
                    this.m_playersDisplayed[i] = tempObject;
                    tempObject = toPut;
                }
                
                this.m_playersDisplayed[0] = newObj;
            }
        } else {
            // to the left the maximum objects in the right is not reached
            if (this.m_allLogicalObjects.Count > this.m_currentIndex + LigueItem.M_NUM_MAX_DISPLAYED) {
                // The leftmost displayer is removed from the front, placed one stride right of the
                // new last one, and bound to the player that becomes the window's last. For
                // example, index 0 becomes 1, and player 1 + 5 = 6 is shown.
                this.m_currentIndex++;

                PlayerImageDisplayer newObj = this.m_playersDisplayed[0];

                this.m_playersDisplayed.RemoveAt(0);

                newObj.gameObject.transform.SetParent(this.ScrollContainer.content, false);
                newObj.gameObject.transform.localPosition = new Vector3(this.m_playersDisplayed[this.m_playersDisplayed.Count - 1].gameObject.transform.localPosition.x + (this.m_sizeObject + this.FriendsGridLayout.spacing.x), this.m_playersDisplayed[this.m_playersDisplayed.Count - 1].gameObject.transform.localPosition.y);
                newObj.SetPlayer(this.m_allLogicalObjects[this.m_currentIndex + (LigueItem.M_NUM_MAX_DISPLAYED - 1)]);

                this.m_playersDisplayed.Add(newObj);
            }
        }
    }

    private void _addPlayer(UserDTO userDTO) {
        // An empty pool only logs a warning; the player then gets no displayer in this row.
        GameObject newObj = this.m_stackPool.Pop();
        if (null == newObj) {
            Debug.LogWarning("[_addPlayer] try to add player:" + userDTO.GolfUID + " but the displayer from pool is null");
            return;
        }

        // Passing false keeps the prefab's local values, and the scale is reset to one in case the
        // pooled object carries another.
        newObj.transform.SetParent(this.ScrollContainer.content, false);
        newObj.transform.localScale = Vector3.one;

        PlayerImageDisplayer playerImageDisplayer = newObj.GetComponent<PlayerImageDisplayer>();

        playerImageDisplayer.SetPlayer(userDTO);
        newObj.SetActive(true);

        this.m_playersDisplayed.Add(playerImageDisplayer);
    }

    private void _removePlayer(GameObject playerDisplayer) {
        // Detaching and deactivating before pushing lets another league row pop and reuse the same
        // displayer, because the popup hands one pool to every row.
        playerDisplayer.transform.SetParent(null);
        playerDisplayer.SetActive(false);
        this.m_stackPool.Push(playerDisplayer);
    }
}
