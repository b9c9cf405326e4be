namespace ObvoVan
{
    /// <summary>
    /// Puts a game's own (custom) error code into words; CError.ToString uses the one registered
    /// in CError.CustomErrorParser.
    /// </summary>
    public interface ICErrorParser
    {
        string Parse(int error);
    }
}
