using System;
using UnityEngine;

using static ObvoVan.Gem;

/// <summary>
/// Reads the tile under the ball each physics step and applies that floor's drag, accelerator force
/// and reset rules; resets found in FixedUpdate are raised on the next Update.
/// </summary>
public class PlayerTileController : MonoBehaviour
{
    #region Constants

    private const float M_MAX_VEL = 200f;           // The maximum player velocity in Nodes (used for sound of skating on Glue (ice))
    private const float M_MIN_SFX_PC = 0.2f;		// The minimum volume for the "skating on ice" SFX

    #endregion

    // Raised when the player hits a tile that causes them to reset back to the last/first position
    // - the reset is found in FixedUpdate() in this class and reported on the next Update()
    public event SignalOnResetBallHandler SignalOnHitWater;
    public event SignalOnResetBallHandler SignalOnHitLava;   // Based on the kind of Tile the player is on, if it causes a "reset" (in terms of logic)

    /// <summary>
    /// Raised only when the floor props object actually changes, not on every tile change.
    /// </summary>
    public event SignalOnCurrFloorTilePropsChangeHandler SignalOnCurrFloorTilePropsChange;

    // Returns true if the ball is on an "accelerator" on either the X or Y axis
    public bool IsOnAccelerator
    {
        get { return m_floorForce.x != 0f || m_floorForce.y != 0f; }
    }

    public TileFloorProps CurrTileFloorProps
    {
        get { return m_currTileFloorProps; }
    }

    // The rigid body we're controlling based on the tile informatino
    private Rigidbody2D m_rigidBody;
    private Ball m_ball;
    private Tile m_currTile;
    private TileFloorProps m_currTileFloorProps;

    private Tile m_lastTile;

    private TileType m_currTileType;

    // To handle half-hole/tie-breaker-target, we apply the wall type the player enters as the current type
    private TileType m_isInType;
    private bool m_shouldForceTileCheck;

    // If the player should be reset due to them hitting a Tile of TileType.WATER or TileType.LAVA, this value isn't TileType.EMPTY 
    private TileType m_tileResetType;
    private Vector3 m_tileResetPos = Vector3.zero;

    /// <summary>
    /// Rotated by the tile's rotation when the tile changes, then applied again every FixedUpdate
    /// until the next tile change or Reset().
    /// </summary>
    private Vector2 m_floorForce = Vector2.zero;			// Any "accelerator force" we need to apply when this FixedUpdate is called

    private bool m_playerHasShot;
    private float m_velFromShot;

    #region Half-Hole vector constants

    /// <summary>
    /// Each vector points toward the water half of a half tile at that rotation; any rotation other
    /// than 0, 90 or 180 uses M_ROT_270.
    /// </summary>
    private static Vector2 M_ROT_0 = new Vector2(1, 1).normalized;
    private static Vector2 M_ROT_90 = new Vector2(-1, 1).normalized;
    private static Vector2 M_ROT_180 = new Vector2(-1, -1).normalized;
    private static Vector2 M_ROT_270 = new Vector2(1, -1).normalized;

    #endregion

    public void Awake()
    {
        m_rigidBody = GetComponent<Rigidbody2D>();
        m_ball = gameObject.GetComponent<Ball>();

        if (m_ball != null)
        {
            // Subscribing here means the shot handler can set m_shouldForceTileCheck, so the
            // current tile is re-evaluated right after a shot.
            m_ball.SignalOnShoot += _onPlayerShoot;
        }

        if (m_ball == null)
        {
            Debug.LogError("[PlayerTileController] Can't get the Ball for this object - did you forget to add it?");
        }
    }

    public void OnDestroy()
    {
        // Removing these events on destroy to ensure the GC cleans everything up correctly
        SignalOnHitLava = null;
        SignalOnHitWater = null;
        SignalOnCurrFloorTilePropsChange = null;

        if (m_ball != null)
        {
            m_ball.SignalOnShoot -= _onPlayerShoot;
        }
        
        m_currTile = null;
        m_currTileFloorProps = null;
        m_lastTile = null;
        m_ball = null;
        m_rigidBody = null;
    }

    public void FixedUpdate()
    {
        // If we don't have a level, there's nothing we can do here, the player is dead or if we don't have a Player or we don't have a ball
        Level level = Main.instance.Player != null && Main.instance.Player.CurrGame != null ? Main.instance.Player.CurrGame.CurrLevel : null;
        if (level == null || m_ball == null || m_ball.IsDead)
        {
            return;
        }

        // The position is read once into locals so every check in this step uses the same
        // coordinates.
        float x = m_rigidBody.position.x;      // We do this for safety to make sure the position isn't changed by any dodgy FSM/FXcons calls within this function
        float y = m_rigidBody.position.y;

        // Check the positions to make sure they're in the range of the Level - if not, there's something weird going on with FXCons/something dodgy in the code
        // - this can happen as the ball can hit reset positions before this Fixed Update is called - we need to just gracefully hand it and reset based on tile
        if (x < 0 || x > level.Width || y < 0 || y > level.Height)
        {
            // Double check if the player is in the game - if they are reset them
            if(FSM.CurrState != null  && FSM.CurrState.Name == "BallMoving")
            {
                // While the ball is moving, a position outside the level is treated as lava, so it
                // gets reset instead of reading a tile that isn't there.
                m_isInType = TileType.LAVA;
                m_shouldForceTileCheck = true;
            }
        }

        Tile tile = level.GetTile(x, y);

        // Handle half tiles - check if the player is still on the correct side of the tile
        if(tile != null && tile.Obstacle.IsHalfTile() && !m_shouldForceTileCheck)
        {
            // Direction from the tile position toward the ball; a dot product of zero or more with
            // the rotation vector counts as the water half.
            Vector2 normDir = (m_rigidBody.position - tile.TilePos).normalized;
            Vector2 halfHoleDir = tile.Rotation == 0 ? M_ROT_0 : tile.Rotation == 90 ? M_ROT_90 : tile.Rotation == 180 ? M_ROT_180 : M_ROT_270;

            bool isOnWater = Vector2.Dot(halfHoleDir, normDir) >= 0;
            TileType isInType = isOnWater ? tile.Obstacle.ToTileType() : tile.Type;

            // Only a change of side forces a new check, so the reset is not raised again every
            // step while the ball stays on the same half.
            if(isInType != m_currTileType)
            {
                m_isInType = isInType;
                m_shouldForceTileCheck = true;
            }
        }
        
        bool shouldPlaySandSFX = false, shouldPlayGlueSFX = false;

        if (tile != m_currTile || m_shouldForceTileCheck)
        {
            // m_lastTile holds the tile from before this change and is used for the sand and glue
            // sound checks below.
            m_lastTile = m_currTile;

            m_currTile = tile;
            m_shouldForceTileCheck = false;

            // A plain empty tile with no override keeps the previous floor props and force, and
            // this step neither plays a sound nor adds force.
            if (m_currTile != null && m_currTile.Type == TileType.EMPTY && m_isInType == TileType.EMPTY)
            {
                return;
            }

            // Handle half-hole/tie-break goal tiles - if the last tile is a hole/goal but we're in water
            // we need to treat the current tile as Grass, because the Holes/Goal logic runs before by Unity
            // (otherwise we'd have to run the entire level, copy across the Tile layer and remove our obstacles)
            if (m_isInType == TileType.EMPTY && m_currTile != null)
            {
                if(m_currTile.Obstacle == ObstacleType.HOLE || m_currTile.Obstacle == ObstacleType.TIE_BREAK_TARGET)
                {
                    m_isInType = TileType.GRASS;
                }
            }

            // Order of precedence: forced type (half tile or out of bounds), then the tile's own
            // type, then LAVA when there is no tile at all.
            m_currTileType = m_isInType != TileType.EMPTY ? m_isInType : m_currTile != null ? m_currTile.Type : TileType.LAVA;
            // The override lasts for one evaluation only, so the next tile change goes back to the
            // tile's own type.
            m_isInType = TileType.EMPTY;

            GameObject floorPrefab = TileHelper.GetPrefabForTileType(m_currTileType);
            if (floorPrefab == null)
            {
                Debug.LogError("[PlayerTileController] Can't get the floor prefab for the tile " + m_currTile);
            }
            else
            {
                TileFloorProps newProps = floorPrefab.GetComponent<TileFloorProps>();
                if (newProps == null)
                {
                    Debug.LogError("[PlayerTileController] Can't get the TileFloorProps on floor prefab " + floorPrefab + " for tile " + m_currTile);
                }
                else
                {
                    if (newProps != m_currTileFloorProps)
                    {
                        m_currTileFloorProps = newProps;
                        if (SignalOnCurrFloorTilePropsChange != null)
                        {
                            SignalOnCurrFloorTilePropsChange(m_currTileFloorProps);
                        }
                    }

                    // Check if the tile resets the shot - if so reset back to the start or previous position and stop the ball
                    if (newProps.ShouldResetShot && m_ball != null)
                    {
                        m_tileResetType = m_currTileType;
                        // Reset floors send the ball to its start or last position; the signal
                        // itself is raised in Update.
                        m_tileResetPos = newProps.ShouldResetShotToStart ? m_ball.StartPosition : m_ball.LastPosition;

                        m_rigidBody.velocity = Vector2.zero;
                        // Returning here leaves drag and the old floor force unchanged and adds no
                        // force this step.
                        return;
                    }
                    else
                    {
                        m_tileResetType = TileType.EMPTY;
                    }

                    // Player doesn't need to be reset, so update the drag
                    m_rigidBody.drag = newProps.LinearDrag;
                    m_rigidBody.angularDrag = newProps.AngularDrag;

                    // A standard 2D rotation of the prefab's force. For example, a force of (10,
                    // 0) on a tile rotated 90 degrees becomes about (0, 10).
                    float currRot = (m_currTile != null ? m_currTile.Rotation : 0) * Mathf.Deg2Rad;
                    float cos = Mathf.Cos(currRot);
                    float sin = Mathf.Sin(currRot);

                    // Rotate the force
                    float xNew = newProps.AcceleratorForce.x * cos - newProps.AcceleratorForce.y * sin;
                    float yNew = newProps.AcceleratorForce.x * sin + newProps.AcceleratorForce.y * cos;

                    m_floorForce = new Vector2(xNew, yNew);
                }
            }

            if (m_currTileType == TileType.SAND)
            {
                // The sound plays on entering sand from another type, or on a new shot while
                // already on sand, so rolling across adjacent sand tiles stays quiet.
                if (m_lastTile == null || m_lastTile.Type != TileType.SAND || m_playerHasShot)
                {
                    shouldPlaySandSFX = true;
                }
            }
            
            if (m_currTileType == TileType.GLUE)
            {
                if (m_lastTile == null || m_lastTile.Type != TileType.GLUE || m_playerHasShot)
                {
                    shouldPlayGlueSFX = true;
                }
            }
        }

        // If we can play and SFX for sand or glue
        if (shouldPlaySandSFX || shouldPlayGlueSFX)
        {
            float magnitude = m_rigidBody.velocity.magnitude;
            // Right after a shot the rigidbody may not have moved yet, so the speed estimated from
            // the shot is used instead.
            if (magnitude == 0)
            {
                magnitude = m_velFromShot;
            }

            // For example, a speed of 50 gives 50 / 200 = 0.25 volume, and a speed of 20 gives
            // 0.1, which is raised to 0.2.
            float pc = magnitude / M_MAX_VEL;

            // Clamp the volume - if the PC is lower then M_MIN_SFX_PC we won't hear anything, so use that value as the minimum
            pc = pc < M_MIN_SFX_PC ? M_MIN_SFX_PC : pc > 1 ? 1 : pc;

            // If both flags are set, sand wins. The two types can't both match the same tile,
            // though.
            AudioClip clip = shouldPlaySandSFX ? Main.instance.MainSounds.SOUND_ON_SAND : Main.instance.MainSounds.SOUND_ON_GLUE;

            SoundManager.PlaySound(clip, pc);
        }

        // Clear ready for the next shot out input
        if (m_playerHasShot)
        {
            m_playerHasShot = false;
        }
        
        // Apply the accelerator force, if any
        m_rigidBody.AddForce(m_floorForce);
    }

    /// <summary>
    /// Raises the reset found in FixedUpdate once, then clears it; nothing is raised for a reset
    /// type other than water or lava.
    /// </summary>
    public void Update()
    {
        if (m_tileResetType == TileType.EMPTY)
        {
            return;
        }

        // Let any listeners know they need to reset the player to the correct position
        if (m_tileResetType == TileType.WATER && SignalOnHitWater != null)
        {
            SignalOnHitWater(m_ball, m_tileResetPos);
        }
        else if (m_tileResetType == TileType.LAVA && SignalOnHitLava != null)
        {
            SignalOnHitLava(m_ball, m_tileResetPos);
        }

        // Clear the reset now the listeners have been told
        m_tileResetType = TileType.EMPTY;
    }

    // Resets the tile controller for a goal
    public void Reset()
    {
        // We've just scored a goal, so remove any accelerator forces
        m_floorForce = Vector2.zero;
    }

    private void _onPlayerShoot(Vec3Int dir, int forceI, int numShots)
    {
        if(forceI > 0)
        {
            m_playerHasShot = true;
            // Estimates the speed as force × dt / mass. For example, a force of 1000 with dt 0.02
            // and mass 1 gives 20.
            m_velFromShot = forceI.ToClientFloat() * Time.deltaTime / m_rigidBody.mass;       // Force = Mass * ((Velocity2 - Velocity1) / dT)

            m_shouldForceTileCheck = true;
        }
    }

    public delegate void SignalOnResetBallHandler(Ball ball, Vector3 returnPos);
    public delegate void SignalOnCurrFloorTilePropsChangeHandler(TileFloorProps props);
}
