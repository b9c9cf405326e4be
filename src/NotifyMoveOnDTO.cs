using UnityEngine;

/* This file is generated automatically from the server.
 * Don't change it, because the changes would be overridden on the next code generation.
 */
public class NotifyMoveOnDTO : ObvoVan.CDTOBase {
    /// <summary>
    /// A GameStateType value as an int; valid ones are 0 to 3.
    /// </summary>
    public int StateType = 0;
    
    public NotifyMoveOnDTO() {
        ServerClassName = "com.obvovan.microgolfmulti.server.event.game.notify.dto.NotifyMoveOnDTO";
    }
}
