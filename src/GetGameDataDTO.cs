/*
 * Holds the bulk game data sent on connect: courses, store and in-game products, achievements,
 * leagues, player stats and per-player achievement progress, plus the bonus interval and the
 * current league season. Destroy clears only the reference fields, so the int and long values keep
 * their last values.
 */
using UnityEngine;
using System.Collections.Generic;

/* This file is generated automatically from the server.
 * Don't change it, because the changes would be overridden on the next code generation.
 */
public class GetGameDataDTO : ObvoVan.CDTOBase {
    /// <summary>
    /// 10800000 ms divided by 3600000 ms per hour gives three hours. This is the value used until
    /// the server sends its own.
    /// </summary>
    public int HourlyBonusMS = 10800000;
    public System.Collections.Generic.List<Course> Courses;
    public System.Collections.Generic.List<StoreProduct> StoreProducts;
    public System.Collections.Generic.List<InGameProduct> InGameProducts;
    public System.Collections.Generic.List<GameAchievement> GameAchievements;
    public System.Collections.Generic.List<League> Leagues;
    public PlayerStats PlayerStats;
    public System.Collections.Generic.Dictionary<int, PlayerAchievement> PlayerAchievements;
    public int CurrLeagueSeasonNum = 0;
    /// <summary>
    /// This default is long.MaxValue, so a season end that is never set compares as later than any
    /// real timestamp.
    /// </summary>
    public long CurrLeagueSeasonEnd = 9223372036854775807L;
    
    public GetGameDataDTO() {
        ServerClassName = "com.obvovan.microgolfmulti.server.event.connect.dto.GetGameDataDTO";
    }
    
    public override void Destroy() {
        Courses = null;
        StoreProducts = null;
        InGameProducts = null;
        GameAchievements = null;
        Leagues = null;
        PlayerStats = null;
        PlayerAchievements = null;
    }
}
