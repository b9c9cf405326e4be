using UnityEngine;

/* This file is generated automatically from the server.
 * Don't change it, because the changes would be overridden on the next code generation.
 */
public class NotifyChatDTO : ObvoVan.CDTOBase {
    public string GameKey;
    /// <summary>
    /// -1 and -1 mark a sender and message type not yet set.
    /// </summary>
    public long GolfUID = -1L;
    public int ChatMsgType = -1;
    
    public NotifyChatDTO() {
        ServerClassName = "com.obvovan.microgolfmulti.server.event.game.notify.dto.NotifyChatDTO";
    }
}
