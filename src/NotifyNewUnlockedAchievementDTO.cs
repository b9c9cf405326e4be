using UnityEngine;

/* This file is generated automatically from the server.
 * Don't change it, because the changes would be overridden on the next code generation.
 */
public class NotifyNewUnlockedAchievementDTO : ObvoVan.CDTOBase {
    public PlayerAchievement Progression;
    /// <summary>
    /// -1 marks no type set; valid types are 0 to 13.
    /// </summary>
    public int Type = -1;
    
    public NotifyNewUnlockedAchievementDTO() {
        ServerClassName = "com.obvovan.microgolfmulti.server.event.achievements.dto.NotifyNewUnlockedAchievementDTO";
    }
    
    public override void Destroy() {
        base.Destroy();
        Progression = null;
    }
}
