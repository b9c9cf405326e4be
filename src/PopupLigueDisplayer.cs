/*
 * A popup that lists every league with the friends in each. InitLeagues instantiates one LigueItem
 * per League under the grid, gives all rows the same StackPool, and highlights the local player's
 * current or previous league. When the popup is shown and players are marked stale, each row is
 * cleaned and refilled with the local player and the friends whose league key matches.
 * IsCurrentRanking chooses between current and previous league keys. InitLeagues must run before
 * the first show, because the refill iterates the rows it builds.
 */
using System.Collections.Generic;
using Gem = ObvoVan.Gem;
using UnityEngine;
using UnityEngine.UI;

public class PopupLigueDisplayer : GamePopup {
    public Text TxtTitle;
    public GridLayoutGroup GridLayoutGroup;
    public GameObject LigueItem;
    public Button BtnCancel;
    public StackPool StackPool;

    private List<LigueItem> m_leagues;
    private List<UserDTO> m_allFriends;
    private Player m_player;
    private bool m_isCurrentRanking = true;
    /// <summary>
    /// Starts true so the first show fills every row.
    /// </summary>
    private bool m_isNeedToUpdatePlayers = true;


    /* #region Properties */
    public bool IsCurrentRanking {
        // Assigning the same value does not force a refill, and the highlight set in InitLeagues
        // is not recomputed here.
        set {
            if (value != this.m_isCurrentRanking) {
                this.m_isNeedToUpdatePlayers = true;
            }

            this.m_isCurrentRanking = value;
        }
    }
    /* #endregion */

    /* #region Mouse event method */
    public override void Awake() {
        base.Awake();

        // Turns off the base popup's m_canBeSkipped setting; the popup is then closed only through
        // _onCancel, reached from the cancel button or the background click.
        this.m_canBeSkipped = false;
        this.m_player = Main.instance.Player;
        // Friends are copied once at Awake, so friends added to the player later are not shown in
        // this popup.
        this.m_allFriends = new List<UserDTO>(Main.instance.Player.Friends.AllSocialFriendsInstalled.Count);
        this.m_allFriends.AddRange(Main.instance.Player.Friends.AllSocialFriendsInstalled);
        this.TxtTitle.text = Gem.Localise.Get(LocaliseConstants.LEAGUE_TITLE_POPUP);
    }

    public void Start() {
        this.BtnCancel.onClick.AddListener(this._onCancel);
    }

    public override void OnDestroy() {
        base.OnDestroy();
        this.BtnCancel.onClick.RemoveAllListeners();

        this.TxtTitle        = null;
        this.GridLayoutGroup = null;
        this.LigueItem       = null;
        this.BtnCancel       = null;
        this.StackPool       = null;
        this.m_leagues       = null;
        this.m_allFriends    = null;
        this.m_player        = null;
    }
    /* #endregion */

    /* #region Public method */
    public void InitLeagues(List<League> leagues) {
        this.m_leagues = new List<LigueItem>();
        // The highlight uses the ranking mode at the time of this call.
        string leagueToFind = this.m_isCurrentRanking ? Main.instance.Player.League : Main.instance.Player.PreviousLeague;
        foreach (League league in leagues) {
            
            var go          = (GameObject) Object.Instantiate(this.LigueItem, Vector3.zero, Quaternion.identity);
            go.transform.SetParent(this.GridLayoutGroup.transform, false);
            go.transform.localScale = Vector3.one;

            var ligueItem = go.GetComponent<LigueItem>();
            ligueItem.League = league;
            ligueItem.IsCurrent = league.Key == leagueToFind;
            ligueItem.StackPool = this.StackPool;

            this.m_leagues.Add(ligueItem);
        }
    }
    /* #endregion */

    /* #region Override method */
    public override void Hide(bool shouldDeactivateGO = true, bool shouldDispatchSignal = true) {
        base.Hide(shouldDeactivateGO, shouldDispatchSignal);
    }

    public override void InternalShow() {
        base.InternalShow();

        // Skips the refill when the mode has not changed since the last show, keeping the existing
        // rows and their scroll state.
        if (false == this.m_isNeedToUpdatePlayers) {
            return;
        }
        this.m_isNeedToUpdatePlayers = false;
        // Cleaning first returns every displayer to the shared pool before any row pops new ones;
        // otherwise the pool could run dry for later rows.
        this._cleanLeaguesItem();
        this._addPlayers();
    }

    public override void OnPointerClickOnScreenBg() {
        this._onCancel();
    }
    /* #endregion */

    /* #region Local methods */
    private void _addPlayers() {
        foreach (LigueItem item in this.m_leagues) {
            item.InitLigueItem(this._findPlayersByLeagueKey(item.LeagueKey));
        }
    }

    private void _onCancel() {
        Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1.0f);
        // Deactivates the popup without dispatching the hide signal.
        this.Hide(true, false);
    }

    private List<UserDTO> _findPlayersByLeagueKey(string leagueKey) {
        var players = new List<UserDTO>();
        // The local player is added first, so it occupies the leftmost slot of its league row.
        if (this.m_isCurrentRanking && leagueKey == this.m_player.League) {
            players.Add(this.m_player);
        } else if(false == this.m_isCurrentRanking && this.m_player.PreviousLeague == leagueKey) {
            players.Add(this.m_player);
        }

        foreach (UserDTO userDTO in this.m_allFriends) {
            // Friends follow in the order of the copied list, matched on League or PreviousLeague
            // depending on the mode.
            if (this.m_isCurrentRanking && userDTO.League == leagueKey) {
                players.Add(userDTO);
            } else if(false == this.m_isCurrentRanking && userDTO.PreviousLeague == leagueKey) {
                players.Add(userDTO);
            }
        }

        return players;
    }

    private void _cleanLeaguesItem() {
        foreach (LigueItem item in this.m_leagues) {
            item.Clean();
        }
    }
    /* #endregion */
}
