using UnityEngine;

/// <summary>
/// AITargetArea is an Rectangle where it tells the AIPlayer where it should target and what force (in case the AI e.g. goes in
/// circles) it should use.
/// Each AITargetArea exists in an level. It shares similar functionality to the TutoRect, but is coded a differently (add members when you need them and not nessasarily
/// thinking into extensions)
/// </summary>
public class AITargetArea
{
    // Members
    public string LevelName;
    public Rect Bounds;
    public Vector2 AimTile;
    public float ForcePC = -1f;

    #region - Constructor

    /// <summary>
    /// Takes rows and columns as top, left, bottom, right; the Rect stores columns as x and rows as
    /// y.
    /// </summary>
    public AITargetArea(int top, int left, int bottom, int right, int aimRow = -1, int aimCol = -1, float forcePC = -1f)
    {
        Bounds = new Rect(left, top, right - left, bottom - top);
        AimTile = new Vector2(aimCol, aimRow);
        ForcePC = forcePC;
    }

    #endregion - Constructor

    #region - Public

    /// <summary>
    /// Gets if a tile is in this area
    /// </summary>
    /// <param name="tile">The tile: you can get it by using the unity positional value of the AIPlayers gameobject with the level.GetTile() func</param>
    /// <returns>if we're in the bounds</returns>
    public bool IsInBounds(Tile tile)
    {
        // Both edges are inclusive, so AddArea(9, 9, 9, 9, …) matches exactly one tile.
        return tile.Col >= Bounds.xMin && tile.Col <= Bounds.xMax
            && tile.Row >= Bounds.yMin && tile.Row <= Bounds.yMax;
    }

    /// <summary>
    /// Gets the aim tile in this area
    /// </summary>
    /// <param name="level">The level to give valid tiles</param>
    /// <returns>the aim tile</returns>
    public Tile GetAimTile(Level level)
    {
        // Either coordinate below zero (the -1 default) means the area gives no aim tile, only an
        // optional force.
        if (AimTile.x < 0 || AimTile.y < 0)
        {
            return null;
        }

        // GetTile is called as row first, then column.
        return level.GetTile((int)AimTile.y, (int)AimTile.x);
    }
    #endregion - Public
}
