/// <summary>
/// Server notice of coming maintenance: milliseconds until the server goes down and the estimated
/// downtime, read from camelCase JSON keys by CMaintenanceStatus.FromMaintenanceDTO.
/// </summary>
public class CServerMaintenanceDTO : ObvoVan.CDTOBase
{
    [Newtonsoft.Json.JsonProperty(PropertyName = "serverTimeLeftAliveMs")]
    public long ServerTimeLeftAliveMS;
    [Newtonsoft.Json.JsonProperty(PropertyName = "estimatedMaintenanceDurationMs")]
    public long EstimatedMaintenanceDurationMS;
    public bool IsSoftTransition;

    public CServerMaintenanceDTO() { ServerClassName = "com.obvovan.catapult.server.dtos.ServerMaintenanceDTO"; }
}
