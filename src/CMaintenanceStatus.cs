/*
 * Describes a maintenance window: whether it is active, when it starts in UTC milliseconds and how
 * long it should last, with start and end dates derived from those numbers on first read.
 * FromMaintenanceDTO builds it from a server maintenance notice.
 */
using Newtonsoft.Json;

public class CMaintenanceStatus
{
    [JsonProperty(PropertyName = "maintenance_active")]
    public bool IsUnderMaintenance;
    public long StartTimeMS;
    public long EstimatedDurationMS;

    [JsonIgnore]
    public bool IsSoftTransition;

    /// <summary>
    /// Computed once and cached, with MinValue meaning not yet computed; later changes to
    /// StartTimeMS are not picked up.
    /// </summary>
    public System.DateTime StartDate { get {if (m_startDate == System.DateTime.MinValue) m_startDate = ObvoVan.DateTimeExtensions.FromUTCMSTimestamp(StartTimeMS); return m_startDate; } }
    public System.DateTime EstimatedEndDate { get {if (m_endDate == System.DateTime.MinValue) m_endDate = StartDate.AddSeconds(System.Math.Round(EstimatedDurationMS / 1000d)); return m_endDate; } }

    private System.DateTime m_startDate = System.DateTime.MinValue;
    private System.DateTime m_endDate = System.DateTime.MinValue;

    public void FromMaintenanceDTO(CServerMaintenanceDTO dto)
    {
        IsUnderMaintenance = true;

        // Start is now plus the server's time left minus ServerTimeDiffMS, e.g. 1,000,000 + 60,000
        // - 500 = 1,059,500.
        StartTimeMS = ObvoVan.DateTimeExtensions.GetUTCFlashTimestamp(System.DateTime.Now) + dto.ServerTimeLeftAliveMS - ObvoVan.Gem.Catapult.ServerTimeDiffMS;
        EstimatedDurationMS = dto.EstimatedMaintenanceDurationMS;

        IsSoftTransition = dto.IsSoftTransition;
    }
}
