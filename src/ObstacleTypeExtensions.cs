/// <summary>
/// Some extension methods for ObstacleType
/// </summary>
public static class ObstacleTypeExtensions
{
    // Returns true if the type is a valid ObstacleType value
    public static bool IsValid(this ObstacleType type)
    {
        // This relies on the enum values staying in the range 0 to 17. Adding or reordering values
        // means changing this bound.
        return (int)type >= 0 && (int)type <= 17;
    }

    // Returns true if the type is a valid half tile type
    public static bool IsHalfTile(this ObstacleType type)
    {
        // The half-tile values must stay contiguous from 5 to 15.
        return (int)type >= 5 && (int)type <= 15;
    }
    
    // ObstacleTypes can be half tiles, as well as normal tiles, so this converts a HALF_ type to the proper enum value
    public static TileType ToTileType(this ObstacleType type)
    {
        if (type == ObstacleType.HALF_SAND)
        {
            return TileType.SAND;
        }
        if (type == ObstacleType.HALF_WATER)
        {
            return TileType.WATER;
        }
        if (type == ObstacleType.HALF_LAVA)
        {
            return TileType.LAVA;
        }
        if (type == ObstacleType.HALF_ICE)
        {
            return TileType.ICE;
        }
        if (type == ObstacleType.HALF_GLUE)
        {
            return TileType.GLUE;
        }
        if (type == ObstacleType.HALF_FLOWERS)
        {
            return TileType.FLOWERS;
        }
        if (type == ObstacleType.HALF_ACCEL)
        {
            return TileType.ACCEL;
        }
        if (type == ObstacleType.HALF_ACCEL_DIAG)
        {
            return TileType.ACCEL_DIAG;
        }

        return TileType.EMPTY;
    }
}
