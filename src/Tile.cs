/*
 * Holds one grid cell's row, column, floor type, obstacle and rotation, read from a '|'-separated
 * string by FromFileStrV0. TilePos is written by MapBuilder when the tile is placed.
 */
using UnityEngine;

public class Tile
{
    public int Row = 0;
    public int Col = 0;
    public TileType Type = TileType.EMPTY;
    public ObstacleType Obstacle = ObstacleType.EMPTY;
    public Vector2 TilePos = new Vector2();
    private int m_rotation = 0;

    public Tile(int row, int col) {
        this.Row = row;
        this.Col = col;
    }
    public int Rotation {
        set {
            // Only 0, 90, 180 and -90 are kept. Any other value, such as 270, is stored as 0.
            if (value != 0 && value != 90 && value != 180 && value != -90) {
                value = 0;
            }
            this.m_rotation = value;
        }
        get { return this.m_rotation; }
    }

    /// <summary>
    /// Only type and obstacle are reset. Row, column, rotation and position are kept.
    /// </summary>
    public void Destroy()
    {
        this.Type = TileType.EMPTY;
        this.Obstacle = ObstacleType.EMPTY;
    }

    public bool FromFileStrV0(string str)
    {
        string[] numbers = str.Split('|');
        if (numbers.Length == 0) {
            Debug.LogError("[Tile] Can't read tile " + this + "'s properties from string '" + str + "'");
            return false;
        }

        // The format is type|obstacle|rotation, with the last two optional, so "3|0|90" sets type
        // 3, obstacle 0 and rotation 90. Unknown enum values fall back to EMPTY with a warning,
        // while a non-numeric part makes int.Parse throw.
        this.Type = (TileType)int.Parse(numbers[0]);
        if (this.Type.IsValid() == false) {
            Debug.LogWarning("[Tile] Invalid tile type found: " + numbers[0]);
            this.Type = TileType.EMPTY;
        }

        if (numbers.Length > 1) {
            this.Obstacle = (ObstacleType)int.Parse(numbers[1]);
            if (this.Obstacle.IsValid() == false) {
                Debug.LogWarning("[Tile] Invalid obstacle type found: " + numbers[1]);
                this.Obstacle = ObstacleType.EMPTY;
            }
        }

        if (numbers.Length > 2) {
            this.Rotation = int.Parse(numbers[2]);
        }

        return true;
    }

    public override string ToString()
    {
        return "[Tile row:" + this.Row + ", col:" + this.Col + ", type:" + this.Type + ", obstacle:" + this.Obstacle + "]";
    }
}
