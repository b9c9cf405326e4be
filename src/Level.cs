/*
 * Holds one level's tile grid, walls and sizes, parsed from lines of text, and answers tile
 * lookups by index, grid cell or world position. FromFileStr reads the version line, hands the
 * rest to the v0 parser, then derives Width, Height and TileSizeUnity, so the lookups give useful
 * results only after a load. Tiles are stored row-major, which GetTile(row, col) relies on.
 * Destroy tears down tiles, walls and the Game, while Reset only empties the controller lists and
 * detaches the Game.
 */
using System.Collections.Generic;
using ObvoVan;
using UnityEngine;

public class Level
{
    // Class representing a level
    public int Par;
    public int TileSizePixels;
    public List<Tile> Tiles;
    public List<Wall> Walls;
    public float Width, Height;
    public string DisplayName;
    public int Rows, Cols;
    public string Name;
    public float TileSizeUnity;
    public Game Game;
    public List<TileTintFlashController> StartingTilesTintControllers = new List<TileTintFlashController>();
    public List<TieBreakController> TieBreakControllers = new List<TieBreakController>();           // Controllers for the whole tie-break area
    /// <summary>
    /// FromFileStr returns true at once when this is false, so a level with tiles is never parsed
    /// twice.
    /// </summary>
    public bool NeedsToBeLoaded { get { return (Tiles == null) || (Tiles.Count == 0); } }
    /// <summary>
    /// Reference comparison: true only when the Game's tie-break level is this very instance.
    /// </summary>
    public bool IsTieBreaker { get { return Game != null && Game.TieBreakLevel == this; } }
    public bool IsLastLevel
    {
        get
        {
            if (Game == null || Game.Levels == null || Game.Levels.Count <= 0)
            {
                return false;
            }
            
            return this == Game.Levels[Game.Levels.Count - 1];
        }
    }

    /// <summary>
    /// Divides the pixel tile size into Unity units, e.g. a 64 pixel tile becomes 6.4 units.
    /// </summary>
    private const float SCALE_COMPENSATION = 10f;
    
    public void Destroy()
    {
        if (Tiles != null)
        {
            foreach (Tile tile in Tiles)
            {
                tile.Destroy();
            }
        }

        if (Walls != null)
        {
            foreach (Wall wall in Walls)
            {
                wall.Destroy();
            }
        }

        if (Game != null)
        {
            Game.Destroy();
        }
        
        Tiles = null;
        Walls = null;
        StartingTilesTintControllers = null;
        TieBreakControllers = null;
        Game = null;
    }
    
    /// <summary>
    /// Unlike Destroy, this keeps tiles and walls and drops the Game reference without calling
    /// Game.Destroy.
    /// </summary>
    public void Reset()
    {
        ResetStartingTiles();
        ResetTieBreakTiles();
        Game = null;
    }

    public void ResetStartingTiles()
    {
        // Remove animation controllers
        if (StartingTilesTintControllers != null)
        {
            StartingTilesTintControllers.Clear();
        }
    }
    
    public void ResetTieBreakTiles()
    {
        if (TieBreakControllers != null)
        {
            TieBreakControllers.Clear();
        }
    }

    public Tile GetTile(int index)
    {
        if (index < 0 || index >= Tiles.Count)
        {
            return null;
        }
        
        return Tiles[index];
    }
    
    public Tile GetTile(int row, int col)
    {
        if (row < 0 || row >= Rows || col < 0 || col >= Cols)
        {
            return null;
        }
        
        // Row-major index, e.g. with Cols 8, row 2 col 3 gives 2 * 8 + 3 = 19. Because row and col
        // are range-checked first, a column past the row's end returns null rather than a tile in
        // the next row.
        return GetTile(row * Cols + col);
    }
    
    public Tile GetTile(float x, float y)
    {
        // The upper bounds are inclusive, so x == Width yields col == Cols, which GetTile(row,
        // col) rejects and returns null.
        if (x < 0 || x > Width || y < 0 || y > Height)
        {
            return null;
        }
        int row = (int)(y / TileSizeUnity);
        // Truncation picks the cell, e.g. TileSizeUnity 6.4 and x 13 give col 2.
        int col = (int)(x / TileSizeUnity);
        return GetTile(row, col);
    }

    /// <summary>
    /// Scans a 5x5 window around tile for the START_AREA tile nearest to initialPos, then moves
    /// initialPos to the side of that tile facing its old value. Returns null and leaves initialPos
    /// untouched when none is found.
    /// </summary>
    public Tile GetClosestStartAreaTile(Tile tile, ref Vector2 initialPos)
    {
        // Closest Tile Variables
        float smallestDistance = float.MaxValue;
        Tile newTile = null;

        // Amount of tiles to check, away from the current Tile
        const int maxTilesAway = 2;

        // Loop to get traverse all the surrounding tiles
        for (int col = tile.Col - maxTilesAway; col <= tile.Col + maxTilesAway; col++)
        {
            for (int row = tile.Row - maxTilesAway; row <= tile.Row + maxTilesAway; row++)
            {
                int tilesAway = Mathf.Abs(row - tile.Row) + Mathf.Abs(col - tile.Col);
                // Manhattan distances run up to 4 in a 5x5 window, so this skips only the four
                // corner cells.
                if (tilesAway > maxTilesAway + 1) continue;

                // Get the tile that we are checking in this iteration
                Tile t = GetTile(row, col);
                if (t != null && t != tile &&t.Type == TileType.START_AREA)
                {
                    // Calculate the distance
                    float dist = (t.TilePos - initialPos).sqrMagnitude;
                    if (dist < smallestDistance)
                    {
                        smallestDistance = dist;
                        newTile = t;
                    }
                }
            }
        }

        if (newTile != null)
        {
            // Set the initial position
            Vector2 diff = initialPos - newTile.TilePos;
            diff.Normalize();
            // Places the new position 0.4 of a tile from the chosen tile's centre, e.g. 2.56 units
            // for a 6.4 unit tile. If initialPos sat on that centre, Unity's Normalize gives a
            // zero vector and the position lands on the centre.
            Vector2 newPosition = newTile.TilePos + diff * TileSizeUnity * 0.4f;
            initialPos.x = newPosition.x;
            initialPos.y = newPosition.y;

            tile = newTile;
            return tile;
        }

        return null;
    }

    /// <summary>
    /// Returns the controller whose area holds the ball with the smallest distPC, a fraction of
    /// that area's radius (0 at centre, 1 at edge), and -1 with null when none holds it. With
    /// shouldCheckBallState, an absent owner, a dead ball or an inactive ball also gives null.
    /// </summary>
    public TieBreakController GetClosestTieBreakTarget(Ball ball, bool shouldCheckBallState, out float distPC)
    {
        if (ball == null ||
            TieBreakControllers == null || TieBreakControllers.Count == 0)
        {
            distPC = -1f;
            return null;
        }

        if (shouldCheckBallState)
        {
            // If we are in tie-break, we should only show the skill for
            // the current player
            if (ball.Owner == null || !ball.Owner.IsPresent || ball.IsDead || !ball.gameObject.activeSelf)
            {
                distPC = -1f;
                return null;
            }
        }
        
        TieBreakController ret = null;
        float closest = float.MaxValue;
        foreach (TieBreakController c in TieBreakControllers)
        {
            float pc = 0f;
            // The strict comparison keeps the earlier controller in the list when two give the
            // same fraction.
            if (c.IsBallInside(ball, out pc) && pc < closest)
            {
                ret = c;
                closest = pc;
            }
        }

        distPC = ret != null ? closest : -1f;
        return ret;
    }

    public bool FromFileStr(List<string> lines)
    {
        if (!NeedsToBeLoaded) return true;
        if (lines.Count < 1)
        {
            Debug.LogError("Can't load level "+this+" as the lines List is empty");
            return false;
        }
        // int.Parse throws on a non-numeric first line rather than returning false.
        int fileVersion = int.Parse(lines[0]);
        bool ret = false;
        if (fileVersion == 0)
        {
            ret = _FromFileStrV0(lines);
        }
        else
        {
            Debug.LogError("Can't load level "+this+" as the fileVersion (" + fileVersion + ") is unknown: "+lines);
        }

        // TileSizePixels is an int but the constant is a float, so this is float division, e.g. 65
        // pixels gives 6.5 units. With Cols 10 that makes Width 65 and TileSizeUnity 6.5. These
        // run even when parsing failed.
        float sizeX = (float)(TileSizePixels / SCALE_COMPENSATION);
        float sizeY = (float)(TileSizePixels / SCALE_COMPENSATION);
        Width = Cols * sizeX; 
        Height = Rows * sizeY; 
        TileSizeUnity = Width / Cols;

        return ret;
    }

    private bool _FromFileStrV0(List<string> lines)
    {
        if (lines.Count < 3)
        {
            Debug.LogError("Can't load level "+this+" as the data isn't good (v0) - "+lines.Count+" lines found, at least 3 needed");
            return false;
        }
        
        // Properties
        string[] props = lines[1].Split(',');
        if (props.Length < 5)
        {
            Debug.LogError("Can't load level "+this+" as the props string (" + lines[1] + ") isn't good");
            return false;
        }
        Rows = int.Parse(props[0]);
        Cols = int.Parse(props[1]);
        TileSizePixels = int.Parse(props[2]);
        Par = int.Parse(props[3]);
        DisplayName = props[4].Trim();
        // Checked after assignment, so failed values stay in the fields when false is returned.
        if (Rows <= 0 || Cols <= 0 || TileSizePixels <= 0 || Par < 1 || DisplayName == string.Empty)
        {
            Debug.LogError("Can't load level "+this+" as either the rows ("+Rows+"), cols ("+Cols+"), tilesize ("+TileSizePixels+"), par ("+Par+"), or display name ("+DisplayName+") is wrong");
            return false;
        }
        
        // Tiles
        string[] tilesStrs = lines[2].Split(',');
        // The count must match exactly; too many entries fail just like too few.
        if (tilesStrs.Length != Rows*Cols)
        {
            Debug.LogError("Can't load level "+this+" as we have "+(Rows*Cols)+" tiles specified, but only data for "+tilesStrs.Length);
            return false;
        }
        int count = tilesStrs.Length;
        Tiles = new List<Tile>(count);
        for (int i = 0; i < count; i++)
        {
            int row = i / Cols;
            // E.g. with Cols 8, i 19 gives row 2, col 3, the inverse of the index used in GetTile.
            int col = i % Cols;
            Tile tile = new Tile(row, col);
            if (! tile.FromFileStrV0(tilesStrs[i]))
            {
                Debug.LogError("Can't get the Tile at row "+row+", col "+col+", from string '"+tilesStrs[i]+"'");
                return false;
            }
            Tiles.Add(tile);
        }
        
        // Walls
        if (lines.Count >= 4)
        {
            string[] wallsStrs = lines[3].Split('|');
            count = wallsStrs.Length;
            Walls = new List<Wall>(count);
            for (int i = 0; i < count; i++)
            {
                Wall wall = new Wall();
                if (! wall.FromFileStrV0(wallsStrs[i]))
                {
                    Debug.LogError("Can't get the wall from string '"+wallsStrs[i]+"'");
                    return false;
                }
                Walls.Add(wall);
            }
        }

        return true;
    }

    public override string ToString()
    {
        return "[Level name:"+Name+", display name:"+DisplayName+", rows:"+Rows+", cols:"+Cols+", par:"+Par+"]";
    }
}
