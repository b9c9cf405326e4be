/*
 * Shows the player's current or previous league on a panel and opens a league popup on tap. Awake
 * loads every League record under the "League." location from LocalDB once. Start then wires the
 * button, fills the title, description, reward icon and amount from the league whose Key matches
 * the player's, and hands the same list to the popup. IsCurrentRanking must be set before Start,
 * because the panel is filled only once there. The setter also forwards the flag to the popup.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using static ObvoVan.Gem;

public class LigueContainer : MonoBehaviour {
    #region Fields
    public Text TxtLigue;
    public Text TxtLigueName;
    public Text TxtInfoLigue;
    public Text TxtAmount;

    public GameObject IcnPrimaryMoney;
    public GameObject IcnSecondaryMoney;

    public GameObject ImgDropShadow;

    public Button BtnShowPopupLigue;
    public PopupLigueDisplayer PopupLigueDisplayer;

    /// <summary>
    /// This is the full league list, looked up by Key. It is shared with PopupLigueDisplayer and
    /// released in OnDestroy.
    /// </summary>
    private List<League> m_leagues;
    /// <summary>
    /// When true, Player.League is shown. When false, Player.PreviousLeague is shown.
    /// </summary>
    private bool m_isCurrentRanking = true;
    #endregion

    #region Properties
    public bool IsCurrentRanking {
        // The setter dereferences PopupLigueDisplayer, so the popup must already be assigned.
        set { m_isCurrentRanking = value; PopupLigueDisplayer.IsCurrentRanking = value; }
    }
    #endregion

    #region Inherited
    public void Awake() {
        // The guard keeps an already loaded list from being fetched again.
        if(m_leagues == null) {
            m_leagues = LocalDB.GetByLocation<League>("League.");
        }
    }

    public void Start() {
        BtnShowPopupLigue.onClick.AddListener(_onOpenPopup);

        // The boolean result is ignored. When no league matches, the labels keep whatever the
        // scene gave them.
        _initCurrentLeague();
        PopupLigueDisplayer.InitLeagues(m_leagues);
    }

    public void Update() {
    }

    public void OnDestroy() {
        BtnShowPopupLigue.onClick.RemoveAllListeners();

        TxtLigue = null;
        TxtLigueName = null;
        TxtInfoLigue = null;
        TxtAmount = null;
        IcnPrimaryMoney = null;
        IcnSecondaryMoney = null;
        ImgDropShadow = null;

        BtnShowPopupLigue = null;
        PopupLigueDisplayer = null;

        m_leagues = null;
    }
    #endregion

    #region Callback
    private void _onOpenPopup() {
        SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1);
        PopupLigueDisplayer.Show();
    }
    #endregion
    #region Utils
    private bool _initCurrentLeague() {
        // With no Main or no Player, it returns false and touches no widget.
        if (!Main.HasInstance || Main.instance.Player == null) { return false; }

        string leagueName = m_isCurrentRanking ? Main.instance.Player.League : Main.instance.Player.PreviousLeague;
        League currentLeague = _findLeagueByKey(leagueName);

        if (currentLeague == null) return false;

        // LocaTag is appended to the title and description key prefixes. A null tag yields no
        // text, and the matching label is hidden below.
        string txtTitle = currentLeague.LocaTag != null ? Localise.Get(LocaliseConstants.LEAGUE_TITLE_LEAGUE + currentLeague.LocaTag) : null;
        string txtName = currentLeague.LocaTag != null ? Localise.Get(LocaliseConstants.LEAGUE_DESC_LEAGUE + currentLeague.LocaTag) : null;

		if (txtTitle != null) {
            TxtLigue.text = txtTitle;
        }
        TxtLigue.gameObject.SetActive(txtTitle != null);

        if (txtName != null) {
            TxtLigueName.text = txtName;
        }
        TxtLigueName.gameObject.SetActive(txtName != null);

        // Only the first TopGiftSteps entry is shown. For example, steps [500, 200] with
        // GiftMoneyType equal to (int)MoneyType.PRIMARY show the primary icon and "500". With no
        // steps, both icons are hidden and the amount is blank.
        if(currentLeague.TopGiftSteps != null && currentLeague.TopGiftSteps.Count > 0) {
            IcnPrimaryMoney.SetActive(currentLeague.GiftMoneyType == (int)MoneyType.PRIMARY);
            // This reads the state just set on the primary icon, so exactly one of the two icons
            // is active.
            IcnSecondaryMoney.SetActive(!IcnPrimaryMoney.activeSelf);
            TxtAmount.text = currentLeague.TopGiftSteps[0] + string.Empty;
        } else {
            IcnPrimaryMoney.SetActive(false);
            IcnSecondaryMoney.SetActive(false);
            TxtAmount.text = string.Empty;
        }

        return true;
    }

    private League _findLeagueByKey(string key) {
        // A null key, such as a player without a previous league, finds nothing, and the panel is
        // not filled.
        if(key == null) { return null; }

        // This is a linear scan that returns the first league whose Key equals the given string.
        foreach(League league in m_leagues) {
            if(league.Key == key) {
                return league;
            }
        }
        return null;
    }
#endregion

}
