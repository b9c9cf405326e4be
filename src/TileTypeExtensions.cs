/// <summary>
/// Some extension methods for TileType
/// </summary>
public static class TileTypeExtensions
{
    // Returns true if the type is a valid TileType value
    public static bool IsValid(this TileType type)
    {
        // The upper bound 10 must follow the last TileType value.
        return (int)type >= 0 && (int)type <= 10;
    }
}
