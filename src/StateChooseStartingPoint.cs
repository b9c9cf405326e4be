using System;
using System.Collections.Generic;
using ObvoVan;
using UnityEngine;

/// <summary>
/// <para>Waiting for the player to choose their starting point.</para>
/// 
/// <para>When the player places the ball, go to the "TakeShot" state.</para>
/// </summary>
public class StateChooseStartingPoint : ObvoVan.State
{
    /** The other balls in the game, to check for collisions with the ball at start. */
    private List<Ball> m_otherBalls;

    /** Whether the player can choose their starting position atm. */
    private bool m_canChoosePos;


    /** Default ctor. */
    public StateChooseStartingPoint() : base("ChooseStartingPoint")
    {
        // The list is created once here and only cleared in End, so the same instance is reused
        // every time the state is entered.
        m_otherBalls = new List<Ball>();
    }

    /** Whether the player can choose their starting position atm. */
    public bool CanChooseStartingPos
    {
        get { return m_canChoosePos; }
        // The setter also turns the start-area tile flashing on or off, so assigning false in End
        // stops that tint effect as well as blocking clicks.
        set
        {
            m_canChoosePos  = value;

            // Each step of the chain is null-checked because End can run while the game or level
            // is being torn down, and the flag must still change.
            if (Main.HasInstance && Main.instance.Player != null && Main.instance.Player.CurrGame != null)
            {
                Level currLevel = Main.instance.Player.CurrGame.CurrLevel;
                if (currLevel != null)
                {
                    foreach (TileTintFlashController c in currLevel.StartingTilesTintControllers)
                    {
                        if (c != null)
                            c.enabled = m_canChoosePos;
                    }
                }
            }
        }
    }

    public override void Destroy()
    {
        base.Destroy();
        // End runs after base.Destroy so the signal handlers are removed before the list is
        // dropped; End checks the list for null, so running it twice does no harm.
        End();
        m_otherBalls = null;
    }

    public override void Begin(object arg)
    {
        // Get the current game
        Game currGame = Main.instance.Player.CurrGame;
        if (currGame == null)
        {
            FSM.ChangeState("Error", "[StateChooseStartingPoint] Trying to choose our starting point, but we don't have a current game");
            return;
        }

        // Subscribe to the event that a player left
        currGame.SignalOnPlayerLeft += this._onPlayerLeft;

        // This has to come after subscribing, so a player leaving later still gets caught, and
        // before any ball or UI setup, because the state may already have moved to
        // DetermineNextState.
        if (_checkActivePlayers())
            return;

        // Get the other balls, for potential collisions
        foreach (GamePlayer player in currGame.Players)
        {
            // Only the other players' balls go in the list. The main ball is left out so it is
            // never tested against itself when placed.
            if (player != null && player.Ball != null && !player.IsMainPlayer)
                m_otherBalls.Add(player.Ball);
        }

        // Get the main player's ball
        Ball ball = Main.instance.Player.Ball;
        if (ball == null)
        {
            FSM.ChangeState("Error", "[StateChooseStartingPoint] Can't find the main player's Ball");
            return;
        }

        // Deactivate the Ball
        ball.gameObject.SetActive(false);

        // Allow the player to select their starting position
        if (!GameTypeExtension.IsTuto(currGame.TypeAsGameType))
            CanChooseStartingPos = true;

        // Start the turn's countdown, if we should
        if (GameTypeExtension.ShouldUseTimeout(currGame.TypeAsGameType))
        {
            // This is subscribed through the player's countdown, and End removes both handlers, so
            // a countdown still running cannot fire into this state after it has been left.
            Main.instance.Player.StartTimeoutCountdown(this._onTimeout, this._onTimeoutGracePeriod);
        }
    }

    public override void End()
    {
        if (Main.HasInstance && Main.instance.Player != null)
        {
            Main.instance.Player.SignalOnTimeout            -= this._onTimeout;
            Main.instance.Player.SignalOnTimeoutGracePeriod -= this._onTimeoutGracePeriod;
            if (Main.instance.Player.CurrGame != null)
            {
                Main.instance.Player.CurrGame.SignalOnPlayerLeft -= this._onPlayerLeft;
                // This is only reset when a current game exists, because the setter reaches the
                // level through that game.
                CanChooseStartingPos = false;
            }
        }
            
        if (m_otherBalls != null)
            m_otherBalls.Clear();
    }

    /// <summary>
    /// Placement happens on mouse release and only while choosing is allowed. In tutorial games the
    /// flag is never set in Begin, so clicks are ignored there until something else enables it.
    /// </summary>
    public override void Update()
    {
        // Checking if mouse was clicked
        if (!Input.GetMouseButtonUp(0) || !m_canChoosePos)
            return;

        // Getting the position on click
        Vector3 inputPos = Input.mousePosition;

        // Transform the mouse position into world position
        Vector3 worldPos = Main.instance.PlayGameObjs.MainCamera.camera.ScreenToWorldPoint(inputPos);

        Game currGame = Main.instance.Player.CurrGame;
        Level currLevel = currGame.CurrLevel;
        if (currLevel == null)
        {
            Debug.LogError("[StateChooseStartingPoint] Can't get the player's starting point, as we don't have a current level");
            return;
        }

        // Clicks outside the level grid give no tile and are ignored, without snapping to a start
        // area.
        Tile tile = currLevel.GetTile(worldPos.x, worldPos.y);
        if (tile == null)
            return;

        // If we didn't pick a start area tile, get the closest one
        if (tile.Type != TileType.START_AREA)
        {
            Vector2 newWorldPosition = worldPos;
            // newWorldPosition is passed by ref and is only used when a start-area tile was found;
            // otherwise the tile keeps its original type and the click does nothing.
            Tile closestStartingArea = currLevel.GetClosestStartAreaTile(tile, ref newWorldPosition);
            if (closestStartingArea != null)
            {
                worldPos = newWorldPosition;
                tile = closestStartingArea;
            }
        }

        // Check that the player selected the starting position in the Start Area tile
        if (tile.Type == TileType.START_AREA)
        {
            Ball ball = Main.instance.Player.Ball;

            // If the ball can be placed there, go to the next state
            Vec3Int targetPosIn3D = ball.TryPlaceBall(worldPos, m_otherBalls);
            // A null result means the ball could not be placed there, for example because it
            // overlaps another ball, so the player stays in this state and can click again.
            if (targetPosIn3D != null)
            {
                // In networked games the server is told before the state changes, so the other
                // players see where the ball was placed.
                if (GameTypeExtension.ShouldUseNetwork(currGame.TypeAsGameType))
                    Main.instance.CatapultGame.PlayerPlaceBall(currGame.Key, targetPosIn3D);

                FSM.ChangeState("TakeShot", null);
            }
        }
    }


    //===========================================================
    // Private Methods
    //===========================================================
    /** The player took too long to play their turn. */
    private void _onTimeout(GamePlayer gamePlayer)
    {
        this._isTimeout(gamePlayer);
    }
    /** The player is in the grace period. */
    private void _onTimeoutGracePeriod(GamePlayer gamePlayer)
    {
        this._isTimeout(gamePlayer);
    }
    /** The player took too long to play their turn. */
    private void _isTimeout(GamePlayer gamePlayer)
    {
        // Both timeout signals are handled the same way: the turn is skipped and control passes to
        // DetermineNextState.
        if (Main.instance.Player == null || Main.instance.Player.CurrGame == null || !GameTypeExtension.ShouldUseTimeout(Main.instance.Player.CurrGame.TypeAsGameType))
            return;

        // Notify the server
        if (GameTypeExtension.ShouldUseNetwork(Main.instance.Player.CurrGame.TypeAsGameType))
            Main.instance.CatapultGame.PlayerTimeout(Main.instance.Player.CurrGame.Key, false);

        // Move to the next player
        Main.instance.Player.CurrGame.UpdateCurrPlayerIndex();
        FSM.ChangeState("DetermineNextState");
    }
    /** Another player has left, skip their turn. */
    private void _onPlayerLeft(GamePlayer gamePlayer, int oldIndex)
    {
        this._checkActivePlayers();
    }
    /** Checks whether the game is over, because of the current number of active players. */
    private bool _checkActivePlayers()
    {
        // If there are only 2 players and 1 active, end the game.
        Game currGame = (Main.instance.Player != null) ? Main.instance.Player.CurrGame : null;
        // This only applies to multiplayer game types; a solo game never ends here because of
        // active players. With 2 players and 1 still active, the game moves on.
        if (currGame != null && GameTypeExtension.NumPlayers(currGame.TypeAsGameType) > 1 && currGame.NumActivePlayers <= 1)
        {
            FSM.ChangeState("DetermineNextState");
            return true;
        }

        return false;
    }
}
