using System.Collections.Generic;
using Newtonsoft.Json;

using ObvoVan;

/// <summary>
/// A league covers an inclusive range of player levels; MaxLevel -1 means no upper bound.
/// </summary>
public class League : CEntity
{
    public int LeagueID;
    public int LeagueNum = -1;      /** our index (in order of our league level ranges) */
    public string LocaTag;
    public int MinLevel;
    public int MaxLevel = -1;       /** -1 == no maximum level */
    public List<int> TopGiftSteps;
    public int GiftMoneyType = (int)MoneyType.PRIMARY;

    /** Constructor */
    public League()
    {
        ServerClassName = "com.obvovan.microgolfmulti.server.model.league.League";
    }

    /** Destructor */
    public override void Destroy()
    {
        base.Destroy();
        TopGiftSteps = null;
    }

    /** Determines if the passed-in level is in our range. */
    public bool IsInLeague(int level)
    {
        // Check if it's less than our minimum
        if (level < MinLevel)
            return false;

        // Check the max. -1 means no maximum, otherwise we need to check if they're under the max level
        return (MaxLevel < 0) ? true : (level <= MaxLevel);
    }
}
