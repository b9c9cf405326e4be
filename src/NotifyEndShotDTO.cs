/*
 * Builds the end-of-shot notification: the game key, an optional proxy player key and the state of
 * the balls. AddBallStates can store the states in two layouts, chosen by IsForSimulation, which
 * is left out of the JSON. EndShot fills the plain case. EndShotProxy switches the flag only for
 * that one call, then puts it back.
 */
using UnityEngine;
using System.Collections.Generic;

/* This file is generated automatically from the server.
 * Don't change it, because the changes would be overridden on the next code generation.
 */
public class NotifyEndShotDTO : ObvoVan.CDTOBase {
    public string GameKey;
    public string ProxyPlayerKey;
    public System.Collections.Generic.List<object> BallStates;
    [Newtonsoft.Json.JsonIgnore] public bool IsForSimulation = false;
    
    public NotifyEndShotDTO() {
        ServerClassName = "com.obvovan.microgolfmulti.server.event.game.notify.dto.NotifyEndShotDTO";
    }
    
    public override void Destroy () {
        BallStates = null;
    }
    
    public void AddBallStates(List<BallState> states) {
        if(BallStates == null) {
            BallStates = new System.Collections.Generic.List<object>();
        } else {
            BallStates.Clear();
        }
        
        // When sending normally, the list is wrapped as a Java type name followed by the list
        // itself. For simulation, the BallState objects are copied in one by one, so three states
        // give a list of three elements instead of two.
        if(!IsForSimulation) {
            BallStates.Add("java.util.ArrayList");
            BallStates.Add(states);
        } else {
            foreach(BallState st in states) {
                BallStates.Add(st);
            }
        }
    }
    
    public void ClearBallStates() {
        BallStates = null;
    }
    
    /// <summary>
    /// ProxyPlayerKey is reset to null so that a reused instance doesn't carry an older proxy key
    /// into a plain end-of-shot notification.
    /// </summary>
    public void EndShot(string gameKey, List<BallState> ballStates) {
        GameKey = gameKey;
        ProxyPlayerKey = null;
        
        AddBallStates(ballStates);
    }
    
    /// <summary>
    /// The order of steps matters. EndShot clears ProxyPlayerKey, so the key is set only after it
    /// returns. IsForSimulation is restored afterwards, so a later plain AddBallStates call uses
    /// the caller's own setting.
    /// </summary>
    public void EndShotProxy(string gameKey, List<BallState> ballStates, string proxyPlayerKey, bool isForSimulation) {
        bool prevValue = IsForSimulation;
        IsForSimulation = isForSimulation;
        EndShot(gameKey, ballStates);
        IsForSimulation = prevValue;
        ProxyPlayerKey = proxyPlayerKey;
    }
}
