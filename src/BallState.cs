using UnityEngine;

/* This file is generated automatically from the server.
 * Don't change it, because the changes would be overridden on the next code generation.
 */
public class BallState : ObvoVan.CDTOBase {
    public Vec3Int Position;
    public bool IsPutted = false;
    /// <summary>
    /// Shot count for this ball; IsPutted is true once it is in the hole.
    /// </summary>
    public int CurrShots = 0;
    
    public BallState() {
        ServerClassName = "com.obvovan.microgolfmulti.server.event.game.notify.dto.BallState";
    }
    
    public override void Destroy() {
        Position = null;
    }
}
