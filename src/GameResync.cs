using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

using ObvoVan;

/// <summary>
/// Ball state for resync; positions and rotation are fixed-point ints at 3 decimal places.
/// </summary>
public class BallResync : CDTOBase
{
    public bool IsDead;
    public bool IsPutted;
    public Vec3Int CurrRotation;
    public Vec3Int CurrPosition;
    public Vec3Int LastPosition;
    public Vec3Int StartPosition;
    public int CurrNumShots;

    public BallResync()
    {
        ServerClassName = "com.obvovan.microgolfmulti.server.model.game.resync.BallResync";
    }

    public override void Destroy()
    {
        base.Destroy();
        CurrRotation = null;
        CurrPosition = null;
        LastPosition = null;
        StartPosition = null;
    }
}

/**
 * Special class for resyncing a GamePlayer
 */
public class GamePlayerResync : CDTOBase
{
    /// <summary>
    /// -1 until set; GamePlayer casts it straight to EndGameReason.
    /// </summary>
    public int PlayerHasLeftReason = -1;
    public bool PlayerHasLeft;
    public bool PlayerHasDroppedConnection;
    public bool HasPlayedLastShot = true;
    /// <summary>
    /// Written as a type-name string followed by the list (see AddScoreForLevel); read back as a
    /// flat list of numbers.
    /// </summary>
    public List<object> ScoresPerLevel;
    public int TotalScore;
    public float TieBreakDistPC = -1.0f;
    public BallResync Ball;

    /** Constructor */
    public GamePlayerResync()
    {
        ServerClassName = "com.obvovan.microgolfmulti.server.model.game.resync.GamePlayerResync";
    }

    /** Our destroy method */
    public override void Destroy()
    {
        base.Destroy();
        if (Ball != null)
            Ball.Destroy();
        ScoresPerLevel = null;
        Ball = null;
    }

    /**
     * Adds the next score onto our list
     */
    public void AddScoreForLevel(int score)
    {
        // See if we need to create it
        if (ScoresPerLevel == null)
        {
            ScoresPerLevel = new List<object>();
            // Index 0 holds the server-side list type and index 1 holds the values; every reader
            // here depends on that layout.
            ScoresPerLevel.Add("java.util.ArrayList");
            ScoresPerLevel.Add(new List<int>());
        }

        // Add the score to our list
        List<int> scores = ScoresPerLevel[1] as List<int>;
        scores.Add(score);
    }
}

/**
 * Special class for resyncing a partial game to another partial game (or maybe a full game, in the future?)
 * 
 * Note that the order of the variables must EXACTLY the same as the Java object
 */
public class GameResync : CDTOBase
{
    /// <summary>
    /// Field order is kept the same as the server object, so don't reorder or insert fields.
    /// </summary>
    public int StateType;
    public int Type = -1;
    public string CourseKey;
    public List<object> LevelNamesChosen;
    public string TieBreakLevelNameChosen;
    public List<object> Players;
    public string FriendKey;
    public int CurrLevelIndex;
    public int CurrPlayerIndex;
    public int StartingPlayerIndex;

    public GameResync()
    {
        ServerClassName = "com.obvovan.microgolfmulti.server.model.game.resync.GameResync";
    }

    public override void Destroy()
    {
        base.Destroy();

        // Destroy our players (the first entry is the list's type name)
        if (Players != null && Players.Count > 1)
        {
            // Index 1 holds the typed list; if it doesn't cast, the players are simply not
            // destroyed.
            List<GamePlayerResync> gamePlayersResync = Players[1] as List<GamePlayerResync>;
            if (gamePlayersResync != null)
            {
                foreach (GamePlayerResync player in gamePlayersResync)
                    player.Destroy();
            }
        }

        // Destroy our stuff
        LevelNamesChosen = null;
        Players = null;
    }

    /**
     * Helper function to add the following level name chosen to our list
     */
    public void AddLevelNameChosen(string levelName)
    {
        // See if we need to create it
        if (LevelNamesChosen == null)
        {
            LevelNamesChosen = new List<object>();
            LevelNamesChosen.Add("java.util.ArrayList");
            // Same two-entry layout as Players: the type name, then the level names.
            LevelNamesChosen.Add(new List<string>());
        }

        // Now add the level name
        List<string> levelNames = LevelNamesChosen[1] as List<string>;
        levelNames.Add(levelName);
    }

    /**
     * Helper function to add the following player to our list of players
     */
    public void AddGamePlayer(GamePlayer gamePlayer)
    {
        // See if we need to create it
        if (Players == null)
        {
            Players = new List<object>();
            Players.Add("java.util.ArrayList");
            Players.Add(new List<GamePlayerResync>());
        }

        // Add the player to our list
        List<GamePlayerResync> gamePlayersResync = Players[1] as List<GamePlayerResync>;
        // A snapshot taken now; later changes to the GamePlayer are not included.
        gamePlayersResync.Add(gamePlayer.ToGamePlayerResync());
    }
}
