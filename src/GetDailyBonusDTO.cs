using UnityEngine;

/* This file is generated automatically from the server.
 * Don't change it, because the changes would be overridden on the next code generation.
 */
public class GetDailyBonusDTO : ObvoVan.CDTOBase {
    /// <summary>
    /// Bonus amounts for both money kinds; IsDailyBonus tells the daily bonus apart from the hourly
    /// one.
    /// </summary>
    public int BonusPrimaryMoney = 0;
    public int BonusSecondaryMoney = 0;
    public bool IsDailyBonus = false;
    
    public GetDailyBonusDTO() {
        ServerClassName = "com.obvovan.microgolfmulti.server.event.connect.dto.GetDailyBonusDTO";
    }
}
