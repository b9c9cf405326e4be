/*
 * Carries one player's data to PlayerScoresDisplayer.SetDatas, which reads it and then calls
 * Destroy.
 */
using System.Collections.Generic;

public  class  PlayerScoresObject 
{
    public GamePlayer                   Player;
    public bool                         IsCurrentPlayer;
    public List<ScoreStatus>            ScoresStatus;
    public PlayerScoresColoursBase      PlayerScoreColours;
    public bool                         IsWinning;                  // true if the player is winning the match

    public PlayerScoresObject ()
    {
    }
    
    /// <summary>
    /// Clears the reference fields only; IsCurrentPlayer and IsWinning keep their values.
    /// </summary>
    public void     Destroy ()
    {
        ScoresStatus    = null;
        PlayerScoreColours  = null;
        Player              = null;
    }
}
