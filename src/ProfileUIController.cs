/*
 * Fills a profile screen with the current player's ID, victory count, win percentage and total
 * primary-money winnings. Awake writes the player ID line once, and Init writes the localised
 * labels and the stat values read from the player's Stats after the base initialisation. Init then
 * hands the player to the XP bar and starts the money bar. OnDestroy clears every editor reference
 * after the base cleanup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using static ObvoVan.Gem;

public class ProfileUIController : UIControllerBase
{
    #region Editor Fields

    public UnityEngine.UI.Button BtnBack;
    public MoneyBarDisplayer MoneyBar;
    public XPBarDisplayer XPBarDisplayer;

    /// <summary>
    /// PROFILE_VICTORIES
    /// </summary>
    public UnityEngine.UI.Text TxtVictoriesDesc;
    public UnityEngine.UI.Text TxtVictories;
    /// <summary>
    /// PROFILE_RATIO
    /// </summary>
    public UnityEngine.UI.Text TxtRatioDesc;
    public UnityEngine.UI.Text TxtRatio;
    /// <summary>
    /// PROFILE_TOTAL_WINNINGS
    /// </summary>
    public UnityEngine.UI.Text TxtTotalPrimaryMoneyDesc;
    public UnityEngine.UI.Text TxtTotalPrimaryMoney;

    public UnityEngine.UI.Text TxtPlayerID;

    #endregion

    #region Unity

    public void Awake()
    {
        string strPlayerID = ObvoVan.Gem.Localise.Get(LocaliseConstants.FRIENDS_PLAYER_ID);
        // The localised template holds a placeholder tag that is replaced by the player's UID, and
        // appending string.Empty turns the UID into text.
        strPlayerID = strPlayerID.Replace(LocaliseConstants.FRIENDS_PLAYER_ID_TAG, Main.instance.Player.GolfUID + string.Empty);
        TxtPlayerID.text = strPlayerID;
    }

    #endregion

    #region Public Methods

    public override void Init()
    {
        base.Init();

        TxtVictoriesDesc.text = ObvoVan.Gem.Localise.Get(LocaliseConstants.PROFILE_VICTORIES);
        TxtRatioDesc.text = ObvoVan.Gem.Localise.Get(LocaliseConstants.PROFILE_RATIO);
        TxtTotalPrimaryMoneyDesc.text = ObvoVan.Gem.Localise.Get(LocaliseConstants.PROFILE_TOTAL_WINNINGS);

        if (Main.instance != null &&
            Main.instance.Player != null &&
            Main.instance.Player.Stats != null)
        {
            // Get stats
            long victories = Main.instance.Player.Stats.NumVictories;
            long games = Main.instance.Player.Stats.NumGames;

            TxtVictories.text = victories + string.Empty;

            // Skips the division when there are no victories, where the ratio is zero anyway, or
            // no games, which would otherwise divide by zero.
            if (victories != 0 && games != 0)
            {
                // Multiplying by 1f makes this a float division, and the int cast truncates rather
                // than rounds: 2 victories in 3 games gives 66.67, shown as "66%".
                TxtRatio.text = (int)((victories * 1f / games) * 100) + "%";
            }
            else
            {
                TxtRatio.text = "0%";
            }

            TxtTotalPrimaryMoney.text = Main.instance.Player.Stats.TotalMoneyPrimaryWon + string.Empty;
        }
        else
        {
            // Each flag is true only for the first null link in the Main, Player, Stats chain, so
            // the log shows where the chain broke.
            Debug.LogError("[Init] We can't init profile values, the instance is null:" + (Main.instance == null) + ", the player is null:" + (Main.instance != null && Main.instance.Player == null) + ", stats are null:" + (Main.instance != null && Main.instance.Player != null && Main.instance.Player.Stats == null));
        }

        XPBarDisplayer.Player = Main.instance.Player;
        XPBarDisplayer.InitPlayerXp(false);

        MoneyBar.Init(0f);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        BtnBack = null;
        MoneyBar = null;
        XPBarDisplayer = null;

        TxtVictoriesDesc = null;
        TxtVictories = null;
        TxtRatioDesc = null;
        TxtRatio = null;
        TxtTotalPrimaryMoneyDesc = null;
        TxtTotalPrimaryMoney = null;
        TxtPlayerID = null;
    }

    #endregion
}
