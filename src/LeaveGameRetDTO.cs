using UnityEngine;

/* This file is generated automatically from the server.
 * Don't change it, because the changes would be overridden on the next code generation.
 */
public class LeaveGameRetDTO : ObvoVan.CDTOBase {
    public int Type = 0;
    public bool HasGameStarted = false;
    /// <summary>
    /// Money totals after leaving, for both kinds.
    /// </summary>
    public long MoneyPrimary = 0L;
    public long MoneySecondary = 0L;
    
    public LeaveGameRetDTO() {
        ServerClassName = "com.obvovan.microgolfmulti.server.event.game.dto.LeaveGameRetDTO";
    }
}
