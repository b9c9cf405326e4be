using UnityEngine;

/* This file is generated automatically from the server.
 * Don't change it, because the changes would be overridden on the next code generation.
 */
public class LeaveGameDTO : ObvoVan.CDTOBase {
    public string GameKey;
    /// <summary>
    /// Defaults to reason 1 when the caller sets none.
    /// </summary>
    public int Reason = 1;
    
    public LeaveGameDTO() {
        ServerClassName = "com.obvovan.microgolfmulti.server.event.game.dto.LeaveGameDTO";
    }
}
