namespace ObvoVan
{
    using System;

    /// <summary>
    /// Timestamps as the server and Flash count them: milliseconds since 1970-01-01 00:00 UTC.
    /// </summary>
    public static class DateTimeExtensions
    {
        private static readonly DateTime m_epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The moment's timestamp; a time of unspecified kind is taken as UTC (a UTC time, e.g.
        /// DateTime.UtcNow, is used as it is, a local one converted).
        /// </summary>
        public static long GetUTCFlashTimestamp(this DateTime dateTime)
        {
            DateTime utc = dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime;
            return (utc.Ticks - m_epoch.Ticks) / TimeSpan.TicksPerMillisecond;
        }

        /// <summary>
        /// The moment's timestamp; a time of unspecified kind is taken as this machine's local
        /// time (a UTC time is used as it is, a local one converted).
        /// </summary>
        public static long GetLocalFlashTimestamp(this DateTime dateTime)
        {
            DateTime utc = dateTime.Kind == DateTimeKind.Utc ? dateTime : dateTime.ToUniversalTime();
            return (utc.Ticks - m_epoch.Ticks) / TimeSpan.TicksPerMillisecond;
        }

        /// <summary>
        /// The local time (DateTimeKind.Local) of a UTC millisecond timestamp, so that it compares
        /// with DateTime.Now.
        /// </summary>
        public static DateTime FromUTCMSTimestamp(this long timestampMS)
        {
            return m_epoch.AddMilliseconds(timestampMS).ToLocalTime();
        }
    }
}
