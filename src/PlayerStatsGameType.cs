/*
 * Counts games, draws and quits for one game type, and how many times the player finished in each
 * position. Index 0 of NumFinalPositions is the first-place count reported as victories. Quits are
 * recorded locally, and UpdateFrom merges a server copy.
 */
using System;
using System.Collections.Generic;
using ObvoVan;

public class PlayerStatsGameType : CDTOBase {
    public long NumGames;
    public long NumDraws;
    public long NumQuits;
    public long NumQuitsPreGame;
    /// <summary>
    /// -1 means not set; UpdateFrom copies Type only when the server's value is set.
    /// </summary>
    public int Type = -1;
    public List<long> NumFinalPositions = new List<long>();

    public PlayerStatsGameType() {
			ServerClassName = "com.obvovan.microgolfmulti.server.model.user.PlayerStatsGameType";
    }


    public long NumVictories {
        get { 
            // Missing or empty position counts give zero victories.
            return NumFinalPositions != null && NumFinalPositions.Count > 0 ? NumFinalPositions[0] : 0;
        }
    }
    
    public override void Destroy() {
        NumFinalPositions = null;
    }

    public void UpdateQuitGameStats(bool hasGameStarted) {
        // Update the number of games played. Only if the game has started.
        if (hasGameStarted) {
            NumGames++;
            NumQuits++;
        }
        else {
            NumQuitsPreGame++;
        }
    }

    public void UpdateFrom(PlayerStatsGameType serverStats) {
        if (serverStats.Type != -1) {
            Type = serverStats.Type;
        }
        // Counters merge by taking the larger value, so they never decrease.
        if (serverStats.NumGames > NumGames) {
            NumGames = serverStats.NumGames;
        }
        if (serverStats.NumDraws > NumDraws) {
            NumDraws = serverStats.NumDraws;
        }

        if (serverStats.NumQuits > NumQuits) {
            NumQuits = serverStats.NumQuits;
        }

        if (serverStats.NumQuitsPreGame > NumQuitsPreGame) {
            NumQuitsPreGame = serverStats.NumQuitsPreGame;
        }
        if (serverStats.NumFinalPositions != null && NumFinalPositions != null) {
            int numBeforeUpdate = serverStats.NumFinalPositions.Count;
            int num = NumFinalPositions.Count;

            // The local list is padded with zeros up to the server's length so every server index
            // exists locally.
            if (numBeforeUpdate > num) {
                for (int i = num; i < numBeforeUpdate; i++) {
                    NumFinalPositions.Add(0);
                }
            }

            // Unlike the counters, positions are copied over even when the server value is lower.
            // For example, local [3, 1] and server [2, 4, 1] become [2, 4, 1]; local entries
            // beyond the server's length are kept.
            for (int i = 0; i < numBeforeUpdate; i++) {
                if (serverStats.NumFinalPositions[i] != NumFinalPositions[i]) {
                    NumFinalPositions[i] = serverStats.NumFinalPositions[i];
                }
            }
        }
    }
}
