/*
 * Turns a Level into GameObjects under one MapHolder. BuildLevel tears down the previous map,
 * instantiates obstacle and floor prefabs for each tile, and adds one PolygonCollider2D holding
 * every wall path. It then copies the outer rows or columns one step outside the grid as a border.
 * While building, it records the hole controllers, breakable walls, first hole and the average of
 * the start-area tiles, which InitHoles, ResetMap and DefaultStartingPos use later.
 * SignalOnCurrLevelChanging fires while the old map is cleared, and SignalOnCurrLevelChanged fires
 * after the new one is built. Prefab lookups go through TileHelper, whose lists the constructor
 * fills first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapBuilder
{
    public delegate void SignalOnCurrLevelChangedHandler(Level level);
    public event SignalOnCurrLevelChangedHandler SignalOnCurrLevelChanged;
    public delegate void SignalOnCurrLevelChangingHandler();
    public event SignalOnCurrLevelChangingHandler SignalOnCurrLevelChanging;

    /// <summary>
    /// Parent of every object built for the current level, so destroying it removes the whole map.
    /// </summary>
    public GameObject MapHolder = null;
    public HoleController FirstHole = null;

    public Vector3 DefaultStartingPos = Vector3.zero;
    public Vector3 FirstHolePos = Vector3.zero;

    private GameObject m_wallPhysics = null;
    private List<HoleController> m_holes = new List<HoleController>();
    private List<GameObject> m_breakableWalls = new List<GameObject>();
    /// <summary>
    /// Running sum of start-tile positions, each with z forced to 3. BuildLevel divides it by
    /// m_numStartingTiles.
    /// </summary>
    private Vector3 m_averageStartingPos = Vector3.zero;
    private int m_numStartingTiles = 0;

    public MapBuilder()
    {
        TileHelper.FetchTilePrefabs();
        // Loaded once here. If it is missing, _createWalls builds no wall collider at all.
        m_wallPhysics = (GameObject)Resources.Load("Prefabs/Tiles/Obstacles/WallPhysics");
        if (m_wallPhysics == null) {
            Debug.LogError("Can't get the prefab for the wall physics");
        }
    }

    /// <summary>
    /// Final teardown. Subscribers are cleared first, so no signal fires, and the lists used by
    /// DestroyMapHolder and BuildLevel are nulled.
    /// </summary>
    public void Destroy()
    {
        this.SignalOnCurrLevelChanging = null;
        this.SignalOnCurrLevelChanged = null;

        if (MapHolder != null) {
            GameObject.Destroy(MapHolder);
        }
        this.MapHolder = null;
        this.FirstHole = null;
        this.m_holes = null;
        this.m_breakableWalls = null;
        this.m_wallPhysics = null;
    }

    /// <summary>
    /// Reactivates every breakable wall recorded by the last build, restoring any that had been
    /// deactivated.
    /// </summary>
    public void ResetMap()
    {
        foreach (GameObject obj in this.m_breakableWalls) {
            obj.SetActive(true);
        }
    }

    public void InitHoles()
    {
        foreach (HoleController holeCtrl in this.m_holes) {
            // Entries can be null because GetComponent<HoleController> is stored without a check
            // in _handleTile.
            if (holeCtrl != null) {
                holeCtrl.InitHole();
            }
        }
    }

    /*
     * Destroys the map holder
     *
     * After calling this method, you most probably need to call BuildLevel() to continue the game...
     */
    public void DestroyMapHolder()
    {
        // The lists are cleared before the changing signal fires, so listeners already see no
        // holes or breakable walls while the old MapHolder still exists.
        this.m_breakableWalls.Clear();
        this.m_holes.Clear();

        if (this.SignalOnCurrLevelChanging != null) {
            this.SignalOnCurrLevelChanging();
        }

        if (MapHolder != null) {
            GameObject.Destroy(MapHolder);
        }
        this.MapHolder = null;
        this.FirstHole = null;
    }

    public bool BuildLevel(Level level)
    {
        // Used only for the build-time log.
        DateTime now = DateTime.Now;

        this.DestroyMapHolder();
        this.MapHolder = new GameObject("MapHolder");
        Transform mapHolderTransform = this.MapHolder.transform;

        // These results accumulate while tiles are handled, so they must start from zero for each
        // level.
        this.m_numStartingTiles = 0;
        m_averageStartingPos = Vector3.zero;
        this.DefaultStartingPos = Vector3.zero;
        this.FirstHolePos = Vector3.zero;
        this.FirstHole = null;

        // Called before any tile is handled, because _handleTile adds to
        // level.StartingTilesTintControllers and level.TieBreakControllers.
        level.ResetStartingTiles();
        level.ResetTieBreakTiles();

        // Create the tiles
        foreach (Tile tile in level.Tiles)
        {
            this._handleTile(tile, level, mapHolderTransform);
        }

        // Create the walls
        this._createWalls(level, mapHolderTransform);

        // Create the border
        this._createBorder(level, mapHolderTransform);

        if (this.DefaultStartingPos == Vector3.zero) {
            // This is the mean of the start tiles. For example, start tiles at (1, 2) and (3, 2)
            // sum to (4, 4, 6) and give (2, 2, 3).
            this.DefaultStartingPos = this.m_averageStartingPos / this.m_numStartingTiles;
        }

        // TimeSpan.Milliseconds is only the millisecond component, so a build taking 1.2 s logs
        // 200.
        Debug.Log("It took " + (DateTime.Now - now).Milliseconds + "ms to build the level" + level);

        if (this.SignalOnCurrLevelChanged != null) {
            this.SignalOnCurrLevelChanged(level);
        }

        return true;
    }

    /// <summary>
    /// Places an obstacle layer, then a floor layer, for one tile. A solid obstacle stops the floor
    /// from being drawn, and GRASS floors are never instantiated.
    /// </summary>
    private void _handleTile(Tile t, Level level, Transform mapHolderTransform)
    {
        if (t.Obstacle != ObstacleType.EMPTY && t.Obstacle != ObstacleType.DEFAULT_START_POS) {
            // In a tie-breaker level, every hole becomes a tie-break target and is placed at depth
            // 0.75 instead of 1.
            ObstacleType type = (t.Obstacle == ObstacleType.HOLE && level.IsTieBreaker
                                        ? ObstacleType.TIE_BREAK_TARGET : t.Obstacle);
            GameObject prefab = TileHelper.GetPrefabForObstacleType(type);
            if (prefab != null) {
                float depth = type == ObstacleType.TIE_BREAK_TARGET ? 0.75f : 1.0f;
                GameObject tileObj = this._createTileGraphics(level, t, prefab, depth, mapHolderTransform);

                /*
                 * It's a wall which might be broken
                 */
                if (type == ObstacleType.BREAK_WALL || type == ObstacleType.HALF_BREAK_WALL) {
                    // Kept so that ResetMap can reactivate these walls later.
                    this.m_breakableWalls.Add(tileObj);
                }

                if (type == ObstacleType.HOLE || type == ObstacleType.TIE_BREAK_TARGET) {
                    if (type == ObstacleType.HOLE) {
                        this.m_holes.Add(tileObj.GetComponent<HoleController>());
                    }
                    else {
                        level.TieBreakControllers.Add(tileObj.GetComponent<TieBreakController>());
                    }

                    // FirstHole is taken from the first hole or tie-break target in level.Tiles
                    // order. It uses GetComponent<HoleController> for both kinds, while
                    // FirstHolePos is always set from the object's position.
                    if (this.FirstHole == null) {
                        this.FirstHole = tileObj.GetComponent<HoleController>();
                        this.FirstHolePos = tileObj.transform.position;
                    }
                }
            }
            else {
                Debug.LogError("Can't get the obstacle prefab for tile " + t + " when building the level " + level);
            }

            // A solid obstacle, which is only WALL, ends the tile here, so nothing is drawn under
            // it. Other obstacles still get a floor at depth 0.
            if (TileHelper.IsObstacleSolid(type)) {
                return;
            }
        }

        if (t.Type != TileType.EMPTY)
        {
            // Grass gets no object at all, even though TileHelper loads a prefab for it.
            if (t.Type == TileType.GRASS)
                return;

            GameObject prefab = TileHelper.GetPrefabForTileType(t.Type);
            GameObject floorObj = null;
            if (prefab != null) {
                floorObj = this._createTileGraphics(level, t, prefab, 0.0f, mapHolderTransform);
            }
            else {
                Debug.LogError("Can't get floor prefab for tile " + t + " when building the level " + level);
            }

            /*
             * It's a starting tile
             */
            if (t.Type == TileType.START_AREA) {
                // z is fixed at 3 rather than the floor's depth of 0. BuildLevel averages this
                // sum.
                this.m_averageStartingPos += new Vector3(floorObj.transform.position.x,
                                            floorObj.transform.position.y, 3.0f);
                this.m_numStartingTiles++;

                TileTintFlashController tintController = floorObj.GetComponent<TileTintFlashController>();
                if (tintController != null) {
                    level.StartingTilesTintControllers.Add(tintController);
                }
                else {
                    Debug.LogError("[MapBuilder] The starting tile " + t + " doesn't have a TileTintFlashController component");
                }
            }
        }
    }


    private GameObject _createTileGraphics(Level level, Tile tile, GameObject prefab, float depth, Transform parentTransform)
    {
        // Sizes come from the prefab's Renderer bounds, so every prefab passed here needs a
        // Renderer.
        Bounds size = prefab.GetComponent<Renderer>().bounds;
        float sizeX = size.size.x;
        float sizeY = size.size.y;

        // Each tile is scaled to TileSizePixels / 10 world units per side. For example, a prefab 2
        // units wide with TileSizePixels 64 gives scaleModX 3.2 and sizeX 6.4.
        float scaleModX = (level.TileSizePixels) / (sizeX * 10.0f);
        float scaleModY = (level.TileSizePixels) / (sizeY * 10.0f);
        sizeX *= scaleModX;
        sizeY *= scaleModY;

        // Col maps to x and Row to y, offset by half a tile to centre the tile in its cell. With
        // sizeX 6.4, column 2 is centred at x 16, and border tiles at -1 land one tile outside the
        // grid.
        Vector3 pos = new Vector3(tile.Col * sizeX + sizeX * 0.5f, tile.Row * sizeY + sizeY * 0.5f, depth);
        // The tile's rotation is applied as a negative z angle on top of the camera rotation.
        Quaternion qua = Quaternion.Euler(Constants.CAMERA_ROTATION + new Vector3(0.0f, 0.0f, -tile.Rotation));

        tile.TilePos = pos;

        float extraScale = 1.0f;
        if (TileHelper.IsTieBreakPrefab(prefab)) {
            // Tie-break targets are drawn 7 times larger than a tile. Their position is unchanged.
            extraScale = 7.0f;
        }

        GameObject obj = (GameObject)GameObject.Instantiate(prefab, pos, qua);
        Transform t = obj.transform;
        obj.name = "Tile" + tile.Row + "_" + tile.Col + "_" + obj.name;
        t.localScale = new Vector3(scaleModX * extraScale, scaleModY * extraScale, 1.0f);
        t.parent = parentTransform;

        return obj;
    }

    private void _createWalls(Level level, Transform mapHolderTransform)
    {
        // No collider is built when the level has no walls or the physics prefab failed to load.
        if (level.Walls != null && level.Walls.Count > 0 && m_wallPhysics != null)
        {
            GameObject wallObj = (GameObject)GameObject.Instantiate(this.m_wallPhysics, new Vector3(), Quaternion.identity);
            wallObj.name = "Wall";
            wallObj.transform.parent = mapHolderTransform;
            wallObj.layer = LayerMask.NameToLayer("Walls");

            PolygonCollider2D collider = wallObj.GetComponent<PolygonCollider2D>();
            // One path per Wall, each holding that wall's points in order, all on a single
            // collider on the Walls layer.
            collider.pathCount = level.Walls.Count;
            int pathIdx = 0;
            foreach (Wall wall in level.Walls)
            {
                collider.SetPath(pathIdx++, wall.Points.ToArray());
            }
            wallObj.transform.parent = mapHolderTransform;
        }
    }

    private void _createBorder(Level level, Transform mapHolderTransform)
    {
        // One Tile instance is reused for every border tile, so its TilePos ends up holding only
        // the last placement.
        Tile t = new Tile(0, 0);
        // Portrait copies the first and last rows to rows -1 and Rows. Landscape copies the first
        // and last columns to columns -1 and Cols, so a landscape level with 5 rows gets 10 border
        // tiles.
        if (Main.instance.IsPortrait)
        {
            for (int y = 0; y < 2; ++y)
            {
                for (int x = 0; x < level.Cols; ++x)
                {
                    Tile copy = ( y == 0 ? level.GetTile(0, x) : level.GetTile(level.Rows - 1, x));
                    t.Row = (y == 0 ? -1 : level.Rows);
                    t.Col = x;
                    this._createBorderTile(t, copy, level, mapHolderTransform);
                }
            }
        }
        else
        {
            for (int y = 0; y < 2; ++y)
            {
                for (int x = 0; x < level.Rows; ++x)
                {
                    Tile copy = (y == 0 ? level.GetTile(x, 0) : level.GetTile(x, level.Cols - 1));
                    t.Row = x;
                    t.Col = (y == 0 ? -1 : level.Cols);
                    this._createBorderTile(t, copy, level, mapHolderTransform);
                }
            }
        }
    }

    /// <summary>
    /// Copies type, obstacle and rotation from the edge tile, then builds the result like any level
    /// tile. A copied hole or start tile therefore also feeds FirstHole, the hole list and the
    /// start average.
    /// </summary>
    private void _createBorderTile(Tile t, Tile copy, Level level, Transform mapHolderTransform)
    {
        t.Type = copy.Type;
        t.Obstacle = copy.Obstacle;
        t.Rotation = copy.Rotation;
        // Only half walls are filtered. A rejected rotation turns the obstacle into EMPTY, so only
        // the floor is drawn.
        if (t.Obstacle == ObstacleType.HALF_WALL)
        {
            if (Main.instance.IsPortrait)
            {
                if (t.Row < 0)
                {
                    // It's in a top border row, so we need to convert the legal half walls
                    t.Obstacle = (t.Rotation == 0 || t.Rotation == 90 ? ObstacleType.HALF_WALL : ObstacleType.EMPTY);
                }
                else
                {
                    // It's in a bottom border row, so we need to convert the illegal half walls
                    t.Obstacle = (t.Rotation == 180 || t.Rotation == -90 ? ObstacleType.HALF_WALL : ObstacleType.EMPTY);
                }
            }
            else
            {
                if (t.Col < 0)
                {
                    // It's in a left border col, so we need to convert the legal half walls
                    t.Obstacle = (t.Rotation == 0 || t.Rotation == -90 ? ObstacleType.HALF_WALL : ObstacleType.EMPTY);
                }
                else
                {
                    // It's in a right border col, so we need to convert the illegal half walls
                    t.Obstacle = (t.Rotation == 90 || t.Rotation == 180 ? ObstacleType.HALF_WALL : ObstacleType.EMPTY);
                }
            }
        }

        this._handleTile(t, level, mapHolderTransform);
    }
}
