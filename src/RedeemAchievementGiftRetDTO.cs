using UnityEngine;

/* This file is generated automatically from the server.
 * Don't change it, because the changes would be overridden on the next code generation.
 */
public class RedeemAchievementGiftRetDTO : ObvoVan.CDTOBase {
    public PlayerAchievement PlayerAchievement;
    public bool Success = false;
    /// <summary>
    /// The secondary money amount the server returns after redeeming.
    /// </summary>
    public long MoneySecondary = 0L;
    /// <summary>
    /// -1 marks no type set.
    /// </summary>
    public int Type = -1;
    
    public RedeemAchievementGiftRetDTO() {
        ServerClassName = "com.obvovan.microgolfmulti.server.event.achievements.dto.RedeemAchievementGiftRetDTO";
    }
    
    public override void Destroy() {
        base.Destroy();
        PlayerAchievement = null;
    }
}
