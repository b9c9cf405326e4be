/*
 * Home button that shows the player's league number, found by league key, and leaves the text
 * blank when the key has no match.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static ObvoVan.Gem;

public class BtnHomeLeagueDisplayer : BtnHomeDisplayer {

    public Text TxtLeague;

    public override void Start() {
        if (Main.HasInstance && Main.instance.Player != null) {
            int leagueNum = _findLeagueNum(Main.instance.Player.League);
            if (leagueNum != -1) {
                TxtLeague.text = leagueNum + "";
            } else {
                TxtLeague.text = string.Empty;
            }
        }
        base.Start();
    }

    public override void OnDestroy() {
        TxtLeague = null;
        base.OnDestroy();
    }

    #region Private Methods

    /// <summary>
    /// Scans the League entries from LocalDB and returns the LeagueNum of the first one whose Key
    /// matches; -1 means no match.
    /// </summary>
    private int _findLeagueNum(string leagueKey) {
        List<League> allLeagues = LocalDB.GetByLocation<League>("League.", null);    
        foreach (League league in allLeagues) {
            if (league.Key == leagueKey) {
                return league.LeagueNum;
            }
        }
        
        return -1;
    }

    #endregion
}
