/*
 * Carries the end-of-game request to the server: the game key, an end reason that defaults to -1
 * (no reason set), and the scores with their keys. AddScores stores each list in a two-element
 * wrapper, a Java type name followed by the list itself. Destroy drops both wrappers.
 */
using UnityEngine;
using System.Collections.Generic;

/* This file is generated automatically from the server.
 * Don't change it, because the changes would be overridden on the next code generation.
 */
public class EndGameDTO : ObvoVan.CDTOBase {
    public string GameKey;
    public System.Collections.Generic.List<object> Scores {get; private set;}
    public System.Collections.Generic.List<object> ScoreKeys {get; private set;}
    public int EndReason = -1;
    
    public EndGameDTO() {
        ServerClassName = "com.obvovan.microgolfmulti.server.event.game.dto.EndGameDTO";
    }
    
    public override void Destroy () {
        Scores = null;
        ScoreKeys = null;
    }
    
    /// <summary>
    /// Calling this again replaces the old contents rather than appending. For example,
    /// AddScores([3, 5], ["a", "b"]) leaves Scores = ["java.util.ArrayList", [3, 5]] and ScoreKeys
    /// = ["java.util.ArrayList", ["a", "b"]]. The caller's lists are stored by reference, so later
    /// edits to them show up in the DTO.
    /// </summary>
    public void AddScores(List<int> scores, List<string> scoreKeys) {
        if(Scores == null) {
            Scores = new System.Collections.Generic.List<object>();
        } else {
            Scores.Clear();
        }
        
        if(ScoreKeys == null) {
            ScoreKeys = new System.Collections.Generic.List<object>();
        } else {
            ScoreKeys.Clear();
        }
        
        Scores.Add("java.util.ArrayList");
        ScoreKeys.Add("java.util.ArrayList");
        
        Scores.Add(scores);
        ScoreKeys.Add(scoreKeys);
    }
}
