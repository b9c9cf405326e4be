using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Specifies an level where the AIPlayer can take a shot and where it should aim towards (target tile), plus how to kick
/// the ball towards the target tile.
/// Use AddArea if there is multiple deterministic areas in the level and AddForce if special taking on force is needed.
/// IMPORTANT: If multiple AddForce's is defined these gets executed in chronological order. Once the specified amount of AddForce's
/// is reached the AI will proceed with tile targeting and force measurements.
/// </summary>
public class AITargetLevel
{
    // Members
    public string LevelName { get; private set; }
    private List<AITargetArea> m_areas;
    private List<float> m_forces;

    #region - Constructor

    public AITargetLevel(string levelName)
    {
        LevelName = levelName;
        m_areas = new List<AITargetArea>();
        m_forces = new List<float>();
    }

    #endregion - Constructor

    #region - Public

    public void Destroy()
    {
        // Only the areas are released; later calls to GetAimTile would fail.
        m_areas = null;
    }

    /// <summary>
    /// Add's an aimtile target with specified force.
    /// IMPORTANT: If no tile is returned (-1, -1) the bot will switch to a randomly determined aiming tile. You can combine
    /// specific aiming tiles and pre-determined ones.
    /// </summary>
    /// <param name="top">the top row of the area</param>
    /// <param name="left">the left column of the area</param>
    /// <param name="bottom">the bottom row of the area</param>
    /// <param name="right">the right column of the area</param>
    /// <param name="aimRow">the row of the aim tile for the bot in this area</param>
    /// <param name="aimCol">the column of the aim tile for the bot in this area</param>
    /// <param name="forcePC">the force to use in this area</param>
    public void AddArea(int top, int left, int bottom, int right, int aimRow = -1, int aimCol = -1, float forcePC = -1f)
    {
        AITargetArea area = new AITargetArea(top, left, bottom, right, aimRow, aimCol, forcePC);
        m_areas.Add(area);
    }

    /// <summary>
    /// Add's a force in chronological order of the shots
    /// </summary>
    /// <param name="forcePC">the amount of force to be used by the specified index</param>
    public void AddForce(float forcePC)
    {
        // Scripted forces are clamped to 0..1; GetForce's -1 "none" value cannot come from this
        // list.
        forcePC = (forcePC < 0 ? 0 : (forcePC > 1 ? 1 : forcePC));
        m_forces.Add(forcePC);
    }

    /// <summary>
    /// Gets the aim tile to target towards and the force to use for that target tile.
    /// Use if you want the force to be decided by the bot itself - AddForce otherwise.
    /// </summary>
    /// <param name="level">the level to return valid tiles</param>
    /// <param name="currTile">the tile we're currently on</param>
    /// <param name="forcePC">the force to be used out the area's force setting</param>
    /// <returns>the tile to aim towards</returns>
    public Tile GetAimTile(Level level, Tile currTile, out float forcePC)
    {
        forcePC = -1f;

        // 1) Is there an area the currTile is within?
        AITargetArea foundArea = null;
        // Does not stop at the first match: the last matching area added wins.
        foreach (AITargetArea area in m_areas)
        {
            if (area.IsInBounds(currTile))
            {
                foundArea = area;
            }
        }

        // 2) Return null if the currTile doesn't reside within any areas
        if (foundArea == null)
        {
            return null;
        }

        // 3) Determine force and return the Tile we're meant to aim towards
        forcePC = foundArea.ForcePC;
        return foundArea.GetAimTile(level);
    }

    /// <summary>
    /// Gets the force to use with this shot, use if you want AddForce to decide the force
    /// </summary>
    /// <param name="currShot">the current shot - aka index in the m_forces list</param>
    /// <returns>the force to use if it exists - else -1</returns>
    public float GetForce(int currShot)
    {
        // Returns -1 for negative shot counts or once the scripted forces are used up.
        return (currShot >= 0 && currShot < m_forces.Count) ? m_forces[currShot] : -1;
    }

    #endregion - Public
}
