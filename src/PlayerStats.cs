/*
 * Keeps a player's game statistics in two buckets, 1v1 and 1v3, plus running totals of primary and
 * secondary money won. Derived counts add the two buckets and treat a missing bucket as zero.
 * UpdateQuitStats records a quit in the bucket for the game type, and UpdateFrom merges a server
 * copy without lowering any local total.
 */
using ObvoVan;

public class PlayerStats : CEntity {
    public long TotalMoneyPrimaryWon;
    public long TotalMoneySecondaryWon;
    public PlayerStatsGameType Stats1v1 = new PlayerStatsGameType();
    public PlayerStatsGameType Stats1v3 = new PlayerStatsGameType();

    /// <summary>
    /// A shared empty instance, so callers can use it instead of null.
    /// </summary>
    public static PlayerStats NULL = new PlayerStats();

    public bool HasPlayedAGame {
        get { 
            if (Stats1v1 != null) {
                // Quits, including quits before the game started, count as having played, not just
                // completed games.
                if (Stats1v1.NumGames > 0 || Stats1v1.NumQuits > 0 || Stats1v1.NumQuitsPreGame > 0) {
                    return true;
                }
            }

            if (Stats1v3 != null) {
                if (Stats1v3.NumGames > 0 || Stats1v3.NumQuits > 0 || Stats1v3.NumQuitsPreGame > 0) {
                    return true;
                }
            }

            return false;
        }
    }

    public long NumGames {
        get { 
            // A null bucket counts as zero.
            long numGames1v1 = Stats1v1 != null ? Stats1v1.NumGames : 0;
            long numGames1v3 = Stats1v3 != null ? Stats1v3.NumGames : 0;
            return numGames1v1 +  numGames1v3;
        }
    }

    public long NumVictories {
        get { 
            // Victories come from each bucket's first-place count.
            long numWins1v1 = Stats1v1 != null ? Stats1v1.NumVictories : 0;
            long numWins1v3 = Stats1v3 != null ? Stats1v3.NumVictories : 0;
            return numWins1v1 + numWins1v3;
        }
    }

    public PlayerStats() {
			ServerClassName = "com.obvovan.microgolfmulti.server.model.user.PlayerStats";
    }



    public override void Destroy() {
        base.Destroy();

        if (Stats1v1 != null) {
            // Each bucket is destroyed before its reference is dropped.
            Stats1v1.Destroy();
        }
        if (Stats1v3 != null) {
            Stats1v3.Destroy();
        }

        Stats1v1 = null;
        Stats1v3 = null;
    }


    public void UpdateQuitStats(GameType gameType, bool hasGameStarted) {
        // Types for which ShouldUseStats is false are ignored without logging.
        if (!gameType.ShouldUseStats()) {
            return;
        }

        // Main statistics process, 1 v 1 game.
        if (gameType == GameType.ONE_V_ONE || gameType == GameType.AI) {
            Stats1v1.UpdateQuitGameStats(hasGameStarted);
        }
            // Main statistics process, 1 v 3 game.
        else if (gameType == GameType.ONE_V_THREE) {
            Stats1v3.UpdateQuitGameStats(hasGameStarted);
        }
        else {
            UnityEngine.Debug.LogError("[PlayerStats] Trying to update the quit stats, but the game type passed (" + gameType + ") isn't recognised");
        }
    }


    public void UpdateFrom(PlayerStats serverStats) {
        // The larger value wins, so server data never lowers a local total. For example, local 500
        // and server 450 leave 500.
        if (serverStats.TotalMoneyPrimaryWon > TotalMoneyPrimaryWon) {
            TotalMoneyPrimaryWon = serverStats.TotalMoneyPrimaryWon;
        }

        if (serverStats.TotalMoneySecondaryWon > TotalMoneySecondaryWon) {
            TotalMoneySecondaryWon = serverStats.TotalMoneySecondaryWon;
        }

        // A bucket is merged only when both sides have it.
        if (Stats1v1 != null && serverStats.Stats1v1 != null) {
            Stats1v1.UpdateFrom(serverStats.Stats1v1);
        }

        if (Stats1v3 != null && serverStats.Stats1v3 != null) {
            Stats1v3.UpdateFrom(serverStats.Stats1v3);
        }
    }
}
