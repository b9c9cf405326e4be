namespace ObvoVan
{
    /// <summary>
    /// Which analytics API the events go to. The analytics constants test DEBUG / STAGING /
    /// RELEASE, while Tracking picks DEV or PROD: DEV is DEBUG and PROD is RELEASE.
    /// </summary>
    public enum AnalyticsMode
    {
        DEBUG = 0,
        STAGING = 1,
        RELEASE = 2,
        DEV = DEBUG,
        PROD = RELEASE
    }
}
