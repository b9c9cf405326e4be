namespace ObvoVan
{
    /// <summary>
    /// The kinds of REST call CRestlet makes; each has its own connect params, URL stub and port
    /// (CRestletTypeExtensions).
    /// </summary>
    public enum CRestletType
    {
        SERVICE = 0,
        LOG
    }
}
