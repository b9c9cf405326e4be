using UnityEngine;

/* This file is generated automatically from the server.
 * Don't change it, because the changes would be overridden on the next code generation.
 */
public class RedeemAchievementGiftDTO : ObvoVan.CDTOBase {
    /// <summary>
    /// Says which step of the achievement gift to claim for the given type.
    /// </summary>
    public int StepToRedeem = 0;
    public int Type = -1;
    
    public RedeemAchievementGiftDTO() {
        ServerClassName = "com.obvovan.microgolfmulti.server.event.achievements.dto.RedeemAchievementGiftDTO";
    }
}
