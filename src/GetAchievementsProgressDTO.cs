using UnityEngine;
using System.Collections.Generic;

/* This file is generated automatically from the server.
 * Don't change it, because the changes would be overridden on the next code generation.
 */
public class GetAchievementsProgressDTO : ObvoVan.CDTOBase {
    /// <summary>
    /// Progress is keyed by achievement type as an int.
    /// </summary>
    public System.Collections.Generic.Dictionary<int, PlayerAchievement> Progression;
    
    public GetAchievementsProgressDTO() {
        ServerClassName = "com.obvovan.microgolfmulti.server.event.achievements.dto.GetAchievementsProgressDTO";
    }
    
    /// <summary>
    /// Drops the reference so the DTO can be reused or collected.
    /// </summary>
    public override void Destroy() {
        base.Destroy();
        Progression = null;
    }
}
