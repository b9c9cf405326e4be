/*
 * Loads floor and obstacle prefabs from Resources into two static lists and maps a TileType or
 * ObstacleType to its prefab by position in those lists. FetchTilePrefabs walks each enum in
 * declaration order and skips the types it excludes. The getters then compute an index from the
 * enum's int value, so lookups depend on that order and on no load failing in between. Each fetch
 * appends without clearing, and since lookups index from the front, entries from the first fill
 * decide the results. Either getter triggers a fetch when its list is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TileHelper
{
    /// <summary>
    /// Read at index (int)TileType - 1 in GetPrefabForTileType.
    /// </summary>
    private static List<GameObject> m_floors = new List<GameObject>();
    /// <summary>
    /// Read at index (int)ObstacleType - 1, or minus 2 for values above 16, in
    /// GetPrefabForObstacleType.
    /// </summary>
    private static List<GameObject> m_obstacles = new List<GameObject>();
    /// <summary>
    /// Cached on the first IsTieBreakPrefab call.
    /// </summary>
    private static GameObject m_tieBreakPrefab = null;

    public static void FetchTilePrefabs()
    {
        String path = null;
        GameObject prefab = null;

        // Fetching the floors
        TileType[] types = (TileType[])Enum.GetValues(typeof(TileType));
        foreach (TileType type in types)
        {
            if (type == TileType.EMPTY)
                continue;

            path = _getTileTypePrefabPath(type);
            // A null path is never passed to Resources.Load; it is logged like a failed load and
            // the type is skipped.
            prefab = (path != null ? Resources.Load<GameObject>(path) : null);
            if (prefab != null) {
                m_floors.Add(prefab);
            }
            else {
                Debug.LogError("[TileHelper] Can't get the tile prefab for " + type + ", path: " + path);
            }
        }

        // Fetching the obstacles
        ObstacleType[] ots = (ObstacleType[])Enum.GetValues(typeof(ObstacleType));
        foreach (ObstacleType type in ots) {
            if (type == ObstacleType.EMPTY || type == ObstacleType.DEFAULT_START_POS)
                continue;

            path = _getObstacleTypePrefabPath(type);
            prefab = (path != null ? Resources.Load<GameObject>(path) : null);
            if (prefab != null) {
                m_obstacles.Add(prefab);
            }
            else {
                Debug.LogError("[TileHelper] Can't get the obstacle prefab for " + type + ", path: " + path);
            }
        }
    }

    public static GameObject GetPrefabForTileType(TileType type) {
        if (m_floors.Count == 0) {
            TileHelper.FetchTilePrefabs();
        }

        // For example, a type with value 3 reads m_floors[2], and an index outside the list gives
        // null.
        int index = ((int)type) - 1;
        return (index >= 0 && index < m_floors.Count ? m_floors[index] : null);
    }

    public static GameObject GetPrefabForObstacleType(ObstacleType type) {
        if (m_obstacles.Count == 0)
        {
            TileHelper.FetchTilePrefabs();
        }

        // Values above 16 are shifted down by 2 and the rest by 1, so 5 reads index 4 and 18 reads
        // index 16. An index outside the list gives null.
        int index = ((int)type > 16
                        ? (int)type - 2 : (int)type - 1);
        return (index >= 0 && index < m_obstacles.Count ? m_obstacles[index] : null);
    }

    public static bool IsObstacleSolid(ObstacleType type) {
        // Only WALL counts as solid, and MapBuilder draws no floor under a solid obstacle.
        return type == ObstacleType.WALL;
    }

    public static bool IsTieBreakPrefab(GameObject prefab)
    {
        if (m_tieBreakPrefab == null) {
            // The comparison is by reference against the loaded TIE_BREAK_TARGET prefab, which
            // MapBuilder uses to draw those tiles larger.
            m_tieBreakPrefab = TileHelper.GetPrefabForObstacleType(ObstacleType.TIE_BREAK_TARGET);
        }
        return prefab == m_tieBreakPrefab;
    }

    private static String _getTileTypePrefabPath(TileType type)
    {
        // Paths are relative to a Resources folder and carry no extension, as Resources.Load
        // expects.
        String rootPath = "Prefabs/Tiles/Floors/";
        if (type == TileType.ACCEL)
            return rootPath + "Accelerator";
        if (type == TileType.ACCEL_DIAG)
            return rootPath + "AcceleratorDiag";
        if (type == TileType.FLOWERS)
            return rootPath + "Flowers";
        if (type == TileType.GLUE)
            return rootPath + "Glue";
        if (type == TileType.GRASS)
            return rootPath + "Grass";
        if (type == TileType.ICE)
            return rootPath + "Ice";
        if (type == TileType.LAVA)
            return rootPath + "Lava";
        if (type == TileType.SAND)
            return rootPath + "Sand";
        if (type == TileType.START_AREA)
            return rootPath + "StartArea";
        if (type == TileType.WATER)
            return rootPath + "Water";

        Debug.LogError("[TileHelper] Can't find TileType prefab for " + type);
        return null;
    }

    private static String _getObstacleTypePrefabPath(ObstacleType type)
    {
        String rootPath = "Prefabs/Tiles/Obstacles/";
        if (type == ObstacleType.BREAK_WALL)
            return rootPath + "BreakableWall";
        if (type == ObstacleType.HALF_ACCEL)
            return rootPath + "HalfAccelerator";
        if (type == ObstacleType.HALF_ACCEL_DIAG)
            return rootPath + "HalfAcceleratorDiag";
        if (type == ObstacleType.HALF_BREAK_WALL)
            return rootPath + "HalfBreakableWall";
        if (type == ObstacleType.HALF_FLOWERS)
            return rootPath + "HalfFlowers";
        if (type == ObstacleType.HALF_GLUE)
            return rootPath + "HalfGlue";
        if (type == ObstacleType.HALF_ICE)
            return rootPath + "HalfIce";
        if (type == ObstacleType.HALF_LAVA)
            return rootPath + "HalfLava";
        if (type == ObstacleType.HALF_ROUND_WALL)
            return rootPath + "HalfRoundWall";
        if (type == ObstacleType.HALF_SAND)
            return rootPath + "HalfSand";
        if (type == ObstacleType.HALF_WALL)
            return rootPath + "HalfWall";
        if (type == ObstacleType.HALF_WATER)
            return rootPath + "HalfWater";
        if (type == ObstacleType.HOLE)
            return rootPath + "Hole";
        if (type == ObstacleType.ROUND_WALL)
            return rootPath + "RoundWall";
        if (type == ObstacleType.WALL)
            return rootPath + "Wall";
        if (type == ObstacleType.TIE_BREAK_TARGET)
            return rootPath + "TieBreakTarget";

        // Unlisted types log here and return null, so FetchTilePrefabs logs them again and leaves
        // them out of the list.
        Debug.LogError("[TileHelper] Can't find ObstacleType prefab for " + type);
        return null;
    }
}
