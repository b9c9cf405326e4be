/*
 * Static league season fields shared process-wide; the season end starts at Int64.MaxValue.
 */
using System;

public class RankingUtil
{
    public static int CURR_LEAGUE_SEASON_NUM;

    public static Int64 CURR_LEAGUE_SEASON_END = Int64.MaxValue;

    public RankingUtil()
    {
    }
}
