using UnityEngine;
using System.Collections.Generic;

/* This file is generated automatically from the server.
 * Don't change it, because the changes would be overridden on the next code generation.
 */
public class NotifyChatPlayersRoomDTO : ObvoVan.CDTOBase {
    public long GolfUID = -1L;
    public int ChatMsgType = -1;
    public System.Collections.Generic.List<object> PlayersKeys;
    /// <summary>
    /// Not serialised; it only switches how AddPlayersKeys fills the list.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore] public bool IsForSimulation = false;
    
    public NotifyChatPlayersRoomDTO() {
        ServerClassName = "com.obvovan.microgolfmulti.server.event.game.notify.dto.NotifyChatPlayersRoomDTO";
    }
    
    public void AddPlayersKeys(List<string> playersKeys) {
        if(PlayersKeys == null) {
            PlayersKeys = new System.Collections.Generic.List<object>();
        } else {
            PlayersKeys.Clear();
        }
        
        // For the server the list holds a Java type name and then the whole list; for simulation
        // it holds the keys flat.
        if(!IsForSimulation) {
            PlayersKeys.Add("java.util.ArrayList");
            PlayersKeys.Add(playersKeys);
        } else {
            foreach(string pk in playersKeys) {
                PlayersKeys.Add(pk);
            }
        }
    }
}
