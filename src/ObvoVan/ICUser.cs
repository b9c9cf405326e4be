namespace ObvoVan
{
    /// <summary>
    /// The signed-in user as CClient holds it (CUser, or the game's own Player).
    /// </summary>
    public interface ICUser
    {
        string Key { get; set; }
        string Nickname { get; }
        bool NeedsNickname { get; }

        void Destroy();
    }
}
