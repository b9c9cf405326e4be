using UnityEngine;
using System.Collections.Generic;

/* This file is generated automatically from the server.
 * Don't change it, because the changes would be overridden on the next code generation.
 */
public class NotifyGameFinishedDTO : ObvoVan.CDTOBase {
    public string GameKey;
    public int FinalPosition = 0;
    public bool IsDraw = false;
    public int MoneyWon = 0;
    public int MoneyWonType = 0;
    public int NewMoneyAmount = 0;
    /// <summary>
    /// Sent as "xpWon", so renaming the field keeps the JSON name.
    /// </summary>
    [Newtonsoft.Json.JsonProperty(PropertyName="xpWon")]
    public int XPWon = 0;
    public int NewXPAmount = 0;
    public PlayerStats PlayerStats;
    public System.Collections.Generic.List<int> FinalPositions;
    public System.Collections.Generic.List<int> Scores;
    /// <summary>
    /// Scores, indexes and keys are parallel lists that share one order.
    /// </summary>
    public System.Collections.Generic.List<int> ScoresIndexes;
    public System.Collections.Generic.List<string> ScoreKeys;
    
    public NotifyGameFinishedDTO() {
        ServerClassName = "com.obvovan.microgolfmulti.server.event.game.notify.dto.NotifyGameFinishedDTO";
    }
    
    public override void Destroy() {
        PlayerStats = null;
        FinalPositions = null;
        Scores = null;
        ScoresIndexes = null;
        ScoreKeys = null;
    }
}
