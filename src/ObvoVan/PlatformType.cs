namespace ObvoVan
{
    /// <summary>
    /// The platform the game runs on (Gem.Platform); sent to the server as a number in purchase
    /// checks and as a lower-case name elsewhere.
    /// </summary>
    public enum PlatformType
    {
        WEB = 0,
        FACEBOOK,
        IOS,
        ANDROID,
        DESKTOP
    }
}
