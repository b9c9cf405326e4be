namespace ObvoVan
{
    /// <summary>
    /// SceneController's screen fade: none, fading in (to cover the screen) or out.
    /// </summary>
    public enum FadeDir
    {
        NONE = 0,
        IN,
        OUT
    }
}
