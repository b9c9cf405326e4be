/*
 * Models one golf match on the client: its type, course, chosen levels, seated players, current
 * level and turn, and the queued server notifications that drive play. Most property setters also
 * notify, so assigning StateType, CurrLevelIndex, CurrPlayerIndex and similar values fires the
 * matching Signal event at once. LoadLevels passes the chosen level names to the level loader. Its
 * two callbacks fill Levels and split off the tie-break level, and once every seat is also filled
 * they raise SignalOnReady through _checkIfReady, the same check AddPlayer runs. The resync
 * methods copy state to and from a GameResync snapshot, and Destroy releases owned objects and
 * drops every listener.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using ObvoVan;
using UnityEngine;



public class Game : CEntity
{
    public delegate void SignalOnReadyHandler(); // Triggered once all players have joined and the levels are loaded
    public delegate void SignalOnFirstLevelLoadedHandler(Game game);
    public delegate void SignalOnCouldntLoadAllLevelsHandler();
    public delegate void SignalOnGameStateTypeChangeHandler(GameStateType type);
    public delegate void SignalOnPlayerJoinedHandler(GamePlayer player, int index);
    public delegate void SignalOnPlayerLeftHandler(GamePlayer player, int oldPlayerIndex);
    public delegate void SignalOnPlayerRejoiningHandler(GamePlayer player);
    public delegate void SignalOnCurrLevelChangeHandler(Level currLevel);
    public delegate void SignalOnCurrPlayerChangeHandler(GamePlayer currPlayer);
    public delegate void SignalOnAddChatMsgHandler(ChatMsgType chatMsgType, long golfUid);
    public delegate void SignalOnPlayerEndShotHandler();
    public delegate void SignalOnCanLeaveHandler();
    public delegate void SignalOnNotifyGameFinishedHandler(NotifyGameFinishedDTO dto);
    public delegate void SignalOnGameResyncHandler(GameResync resync);
    public delegate void SignalOnInvitedGameRefusedHandler();

    /// <summary>
    /// Most of these events are raised from property setters or from the load callbacks. All of
    /// them are set to null in Destroy, so listeners never outlive the game.
    /// </summary>
    public event SignalOnReadyHandler SignalOnReady;
    public event SignalOnFirstLevelLoadedHandler SignalOnFirstLevelLoaded;
    public event SignalOnCouldntLoadAllLevelsHandler SignalOnCouldntLoadAllLevels;
    public event SignalOnGameStateTypeChangeHandler SignalOnGameStateTypeChange;
    public event SignalOnPlayerJoinedHandler SignalOnPlayerJoined;
    public event SignalOnPlayerLeftHandler SignalOnPlayerLeft;
    public event SignalOnPlayerRejoiningHandler SignalOnPlayerRejoining;
    public event SignalOnCurrLevelChangeHandler SignalOnCurrLevelChange;
    public event SignalOnCurrPlayerChangeHandler SignalOnCurrPlayerChange;
    public event SignalOnAddChatMsgHandler SignalOnAddChatMsg;
    public event SignalOnPlayerEndShotHandler SignalOnPlayerEndShot;
    public event SignalOnCanLeaveHandler SignalOnCanLeave;
    public event SignalOnNotifyGameFinishedHandler SignalOnNotifyGameFinished;
    public event SignalOnGameResyncHandler SignalOnGameResync;
    public event SignalOnInvitedGameRefusedHandler SignalOnInvitedGameRefused;

    /// <summary>
    /// Holds a GameType as an int; -1 means no type has been assigned yet, and TypeAsGameType casts
    /// it back.
    /// </summary>
    public int Type = -1;
    public string CourseKey;
    /// <summary>
    /// Names of the normal levels in play order; LoadLevels appends TieBreakLevelNameChosen after
    /// them, so the loader returns the tie-break level last.
    /// </summary>
    public List<string> LevelNamesChosen;
    public string TieBreakLevelNameChosen;
    /// <summary>
    /// Seat list indexed by player position; seats can hold null until someone joins, since
    /// AddPlayer pads the list with nulls.
    /// </summary>
    public List<GamePlayer> Players;
    public string FriendKey;

    /// <summary>
    /// JsonIgnore keeps this and the other runtime-only members below out of the serialized game.
    /// </summary>
    [JsonIgnore]
    public int StartingPlayerIndex;
    [JsonIgnore]
    public GameActionQueue ActionQueue;
    [JsonIgnore]
    public bool IsRejoiningGame;

    /// <summary>
    /// Backing fields for the notifying properties; m_currLevelIndex and m_currPlayerIndex never go
    /// below 0 because their setters clamp.
    /// </summary>
    private GameStateType m_stateType;
    private Course m_course;
    private int m_currLevelIndex;
    private int m_currPlayerIndex;
    private bool m_canLeaveGame;
    /// <summary>
    /// FIFO queue of end-shot notifications, filled by AddEndShotDTO and drained by
    /// GetFirstEndShotDTO.
    /// </summary>
    private List<NotifyEndShotDTO> m_endShotDTOs;
    private NotifyGameFinishedDTO m_gameFinishedInfoDTO;
    private GameResync m_gameResync;
    private bool m_invitedGameRefused;
    /// <summary>
    /// Set first in Destroy so that level-load callbacks arriving later return without touching the
    /// torn-down game.
    /// </summary>
    private bool m_isDestroyed;
    /// <summary>
    /// Reused snapshot buffer returned by FixBallStates; it grows to match the seat count and is
    /// refreshed in place rather than rebuilt.
    /// </summary>
    private List<BallState> m_ballStates = new List<BallState>();



    /// <summary>
    /// Only the action queue, the rejoining-key list and the end-shot queue are created here;
    /// Players and Levels stay null until AddPlayer and the level load fill them.
    /// </summary>
    public Game()
    {
        this.ServerClassName   = "com.obvovan.microgolfmulti.server.model.game.Game";

        this.ActionQueue       = new GameActionQueue();
        this.RejoiningPlayerKeys = new List<string>();
        this.m_endShotDTOs     = new List<NotifyEndShotDTO>();
    }

    /// <summary>
    /// Builds a local game for one player. StateType is set to PRE_GAME before AddPlayer runs, so
    /// AddPlayer's forced-state warning is never reached. The first NumLevelsToUse course level
    /// names are kept in order: a course listing five names with NumLevelsToUse of 3 yields the
    /// first three.
    /// </summary>
    public static Game CreateSinglePlayerGame(Player player, Course course, GameType type)
    {
        Game game = new Game();
        // The key is the GameType's text followed by "Game".
        game.Key       = type + "Game";
        game.Type      = (int)type;
        game.StateType = (int)GameStateType.PRE_GAME;
        game.CourseKey = course.Key;
        game.AddPlayer(player, 0);

        game.LevelNamesChosen = new List<string>();
        foreach (string levelName in course.LevelNames)
        {
            // Stops as soon as the chosen list reaches the limit; a limit of 0 or less leaves the
            // list empty.
            if (game.LevelNamesChosen.Count < course.NumLevelsToUse)
            {
                game.LevelNamesChosen.Add(levelName);
            }
            else
            {
                break;
            }
        }

        return game;
    }

    public GameType TypeAsGameType
    {
        get
        {
            return (GameType)Type;
        }
    }

    /// <summary>
    /// Exposed as an int for serialization; every assignment raises SignalOnGameStateTypeChange,
    /// even when the value has not changed.
    /// </summary>
    public int StateType
    {
        get
        {
            return (int)m_stateType;
        }
        set
        {
            m_stateType = (GameStateType)value;
            if (SignalOnGameStateTypeChange != null)
            {
                SignalOnGameStateTypeChange.Invoke(m_stateType);
            }
        }
    }

    [JsonIgnore]
    public Course Course
    {
        get
        {
            if (m_course == null)
            {
                m_course = Gem.LocalDB.Get<Course>(CourseKey);

                if (m_course == null)
                {
                    Debug.LogError("[Game] Can't find the Course object for key '" + CourseKey + "'");
                }
            }
            return m_course;
        }
    }

    [JsonIgnore]
    public List<Level> Levels
    {
        get;
        private set;
    }

    [JsonIgnore]
    public Level TieBreakLevel
    {
        get;
        private set;
    }

    [JsonIgnore]
    public int CurrLevelIndex
    {
        get
        {
            return m_currLevelIndex;
        }
        set
        {
            m_currLevelIndex = value < 0 ? 0 : value;
            if (SignalOnCurrLevelChange != null)
            {
                SignalOnCurrLevelChange.Invoke(this.CurrLevel);
            }
        }
    }

    [JsonIgnore]
    public Level CurrLevel
    {
        get
        {
            if (Levels == null || CurrLevelIndex < 0)
            {
                return null;
            }
            if (CurrLevelIndex >= Levels.Count)
            {
                return TieBreakLevel;
            }
            return Levels[CurrLevelIndex];
        }
    }

    [JsonIgnore]
    public int CurrPlayerIndex
    {
        get
        {
            return m_currPlayerIndex;
        }
        set
        {
            m_currPlayerIndex = value < 0 ? 0 : value;
            GamePlayer currPlayer = CurrPlayer;
            if (currPlayer != null)
            {
                // A rejoining client keeps its queued actions so they can still be replayed.
                if (currPlayer.IsMainPlayer && !this.IsRejoiningGame)
                {
                    // Clear pending actions when it's our turn
                    ActionQueue.ClearAll();
                }
                
                // Let the player know it's his turn
                currPlayer.StartTurn();

                if (SignalOnCurrPlayerChange != null)
                {
                    SignalOnCurrPlayerChange.Invoke(currPlayer);
                }
            }
        }
    }

    [JsonIgnore]
    public GamePlayer CurrPlayer
    {
        get
        {
            return Players != null && CurrPlayerIndex >= 0 && CurrPlayerIndex < Players.Count ? Players[CurrPlayerIndex] : null;
        }
    }

    [JsonIgnore]
    public AIPlayer AIPlayer
    {
        get;
        private set;
    }

    [JsonIgnore]
    public bool IsReady
    {
        get
        {
            int numPlayers = ((GameType)Type).NumPlayers();
            int numPlayersJoined = 0;

            // Check out num of players
            if (Players != null)
            {
                foreach (GamePlayer player in Players)
                {
                    if (player != null)
                    {
                        numPlayersJoined++;
                    }
                }
            }

            // Check out num of levels
            bool isLevelsReady = Levels != null && LevelNamesChosen != null && Levels.Count == LevelNamesChosen.Count;

            // See if our tie-break level is still needed for that game
            if (isLevelsReady && !GameTypeExtension.IsSinglePlayer(this.TypeAsGameType))
            {
                // This replaces the earlier result, but only after it was already true, so a
                // level-count mismatch still yields false.
                isLevelsReady = TieBreakLevelNameChosen == null || TieBreakLevel != null;
            }

            return numPlayers == numPlayersJoined && isLevelsReady;
        }
    }

    [JsonIgnore]
    public bool CouldntLoadAllLevels
    {
        get;
        private set;
    }

    [JsonIgnore]
    public bool IsMyTurn
    {
        get
        {
            GamePlayer currPlayer = CurrPlayer;
            return currPlayer != null && currPlayer.IsMainPlayer;
        }
    }

    [JsonIgnore]
    public int NumActivePlayers
    {
        get
        {
            int numPlayers = 0;
            if (Players != null)
            {
                foreach (GamePlayer player in this.Players)
                {
                    if (player != null && !player.PlayerHasLeft)
                    {
                        numPlayers++;
                    }
                }
            }

            return numPlayers;
        }
    }

    [JsonIgnore]
    public int NumPresentPlayers
    {
        get
        {
            int numPlayers = 0;
            if (Players != null)
            {
                foreach (GamePlayer player in this.Players)
                {
                    if (player != null && player.IsPresent)
                    {
                        numPlayers++;
                    }
                }
            }

            return numPlayers;
        }
    }

    [JsonIgnore]
    public bool IsFull
    {
        // Compares active players to the type's seat count, so a seat freed by a departure makes
        // the game not full again.
        get
        {
            return NumActivePlayers == TypeAsGameType.NumPlayers();
        }
    }

    [JsonIgnore]
    public NotifyGameFinishedDTO GameFinishedInfoDTO
    {
        get
        {
            return m_gameFinishedInfoDTO;
        }
        // Assigning raises SignalOnNotifyGameFinished, including when the value is null.
        set
        {
            m_gameFinishedInfoDTO = value;
            if (SignalOnNotifyGameFinished != null)
            {
                SignalOnNotifyGameFinished.Invoke(m_gameFinishedInfoDTO);
            }
        }
    }

    [JsonIgnore]
    public GameResync GameResync
    {
        get
        {
            return m_gameResync;
        }
        // The previous snapshot is destroyed before being replaced, so callers must not keep a
        // reference to it. The signal fires only for a non-null value.
        set
        {
            if (m_gameResync != null)
            {
                m_gameResync.Destroy();
            }
            m_gameResync = value;

            if (m_gameResync != null && SignalOnGameResync != null)
            {
                SignalOnGameResync.Invoke(m_gameResync);
            }
        }
    }

    [JsonIgnore]
    public bool CanLeaveGame
    {
        get
        {
            return m_canLeaveGame;
        }
        // Setting true marks the local player as withdrawn, if one exists, and raises
        // SignalOnCanLeave once; the event is then cleared, so later true assignments reach no
        // listener. Setting false only stores the flag.
        set
        {
            m_canLeaveGame = value;
            if (m_canLeaveGame)
            {
                // Our player has left now, being able to do so
                if (Main.HasInstance && Main.instance.Player != null)
                {
                   Main.instance.Player.SetAsLeftGame(EndGameReason.WITHDRAW);
                }

                if (SignalOnCanLeave != null)
                {
                    SignalOnCanLeave.Invoke();
                    SignalOnCanLeave = null;
                }
            }
        }
    }

    [JsonIgnore]
    public bool HasEndShotDTO
    {
        get
        {
            return m_endShotDTOs != null && m_endShotDTOs.Count > 0;
        }
    }

    [JsonIgnore]
    public bool IsInvitationGame
    {
        // Any non-null FriendKey counts, including an empty string.
        get
        {
            return this.FriendKey != null;
        }
    }

    [JsonIgnore]
    public bool WasInvitationGameRefused
    {
        get
        {
            return m_invitedGameRefused;
        }
        // Only a true assignment raises SignalOnInvitedGameRefused.
        set
        {
            m_invitedGameRefused = value;
            if (m_invitedGameRefused && this.SignalOnInvitedGameRefused != null)
            {
                this.SignalOnInvitedGameRefused.Invoke();
            }
        }
    }

    [JsonIgnore]
    public List<string> RejoiningPlayerKeys
    {
        get;
        private set;
    }

    [JsonIgnore]
    public bool IsRejoiningSpectator
    {
        // Rejoining without a resync snapshot is treated as watching rather than playing.
        get
        {
            return this.IsRejoiningGame && this.GameResync == null;
        }
    }

    [JsonIgnore]
    public bool IsDraw
    {
        // A draw needs at least two seats, and every seat's TotalScore must equal the first
        // seat's. Scores of 5, 5, 5 give true; 5, 5, 4 give false.
        get
        {
            int numPlayers = this.Players != null ? this.Players.Count : 0;

            // See how many alive players we have
            if (numPlayers < 2)
            {
                return false;
            }

            // See if the 2 first players have the same score (if they don't, we know it's NOT a draw)
            int firstPlayerScore = this.Players[0].TotalScore;
            for (int i = 1; i < numPlayers; i++)
            {
                if (this.Players[i].TotalScore != firstPlayerScore)
                {
                    return false;
                }
            }

            return true;
        }
    }






    /// <summary>
    /// Teardown order matters. The destroyed flag is raised first so pending load callbacks bail
    /// out. Owned objects are then destroyed, and last of all every reference is cleared.
    /// </summary>
    public override void Destroy()
    {
        m_isDestroyed = true;

        base.Destroy();

        if (ActionQueue != null)
        {
            ActionQueue.Destroy();
        }

        if (Players != null)
        {
            foreach (GamePlayer player in Players)
            {
                // A seat that nobody has joined yet holds null.
                if (player == null)
                {
                    continue;
                }

                // Other players are destroyed, but the local player object lives beyond the game,
                // so it is only reset for the next game.
                if (!player.IsMainPlayer)
                {
                    player.Destroy();
                }
                else
                {
                    ((Player)player).ResetForGame(true);
                }
            }
            Players.Clear();
        }

        if (m_gameFinishedInfoDTO != null)
        {
            m_gameFinishedInfoDTO.Destroy();
        }
        if (m_gameResync != null)
        {
            m_gameResync.Destroy();
        }

        if (m_endShotDTOs != null)
        {
            foreach (NotifyEndShotDTO dto in m_endShotDTOs)
            {
                dto.Destroy();
            }
            m_endShotDTOs.Clear();
        }

        if (m_ballStates != null)
        {
            foreach (BallState state in m_ballStates)
            {
                state.Destroy();
            }
        }

        // Levels are reset rather than destroyed.
        if (Levels != null)
        {
            foreach (Level level in Levels)
            {
                level.Reset();
            }
        }
        if (TieBreakLevel != null)
        {
            TieBreakLevel.Reset();
        }

        this.SignalOnReady = null;
        this.SignalOnFirstLevelLoaded = null;
        this.SignalOnCouldntLoadAllLevels = null;
        this.SignalOnGameStateTypeChange = null;
        this.SignalOnPlayerJoined = null;
        this.SignalOnPlayerLeft = null;
        this.SignalOnPlayerRejoining = null;
        this.SignalOnCurrLevelChange = null;
        this.SignalOnCurrPlayerChange = null;
        this.SignalOnAddChatMsg = null;
        this.SignalOnCanLeave = null;
        this.SignalOnPlayerEndShot = null;
        this.SignalOnNotifyGameFinished = null;
        this.SignalOnGameResync = null;
        this.SignalOnInvitedGameRefused = null;

        this.Players          = null;
        this.AIPlayer         = null;
        this.LevelNamesChosen = null;
        this.Levels           = null;
        this.TieBreakLevel    = null;
        this.ActionQueue      = null;
        this.RejoiningPlayerKeys = null;

        m_course              = null;
        m_gameFinishedInfoDTO = null;
        m_gameResync          = null;
        m_endShotDTOs         = null;
        m_ballStates          = null;
	}

    /// <summary>
    /// Requires LevelNamesChosen to be set. The loader is given two callbacks: _onLoadFirstLevel
    /// for the early first-level result and _onLoadLevels for the full list.
    /// </summary>
    public void LoadLevels()
    {
        List<string> levelNames = new List<string>(LevelNamesChosen);

        // Append our tie-break level, if there is one
        if (TieBreakLevelNameChosen != null)
        {
            // The tie-break name always goes last; _onLoadLevels relies on that position to find
            // the tie-break level.
            levelNames.Add(TieBreakLevelNameChosen);
        }

        // Start loading the levels
        Main.instance.Levels.GetLevels(levelNames, _onLoadLevels, _onLoadFirstLevel);
    }

    /// <summary>
    /// Ensures the local user is represented by the one Main.instance.Player object. Any other
    /// object with the same key is destroyed and replaced in its seat. Every other seat is written
    /// to the user database.
    /// </summary>
    public void UpdatePlayers()
    {
        if (Players == null)
        {
            return;
        }

        int numPlayers = Players.Count;
        for (int i = 0; i < numPlayers; i++)
        {
            GamePlayer player = Players[i];
            if (player.Key == Main.instance.Player.Key)
            {
                if (!player.IsMainPlayer)
                {
                    // Since we're still in the Game, we need to keep that same Player, so release that other one
                    player.Destroy();
                    Players[i] = Main.instance.Player;
                }
            }
            else
            {
                // Save/update the other player
                Main.instance.UserDB.UpdateUser(Players[i]);
            }
        }
    }

    /// <summary>
    /// Places the player at index, padding the list with null seats as needed. An index below 0
    /// appends at the end. From an empty list, index 2 adds three nulls for seats 0 to 2 and then
    /// fills seat 2, leaving seats 0 and 1 null.
    /// </summary>
    public void AddPlayer(GamePlayer player, int index)
    {
        if (Players == null)
        {
            Players = new List<GamePlayer>();
        }

        if (index < 0)
        {
            index = Players.Count;
        }
        for (int i = Players.Count; i <= index; i++)
        {
            Players.Add(null);
        }

        Players[index] = player;

        // The AI player is also kept in AIPlayer for direct access.
        if (player is AIPlayer)
        {
            this.AIPlayer = (AIPlayer)player;
        }

        // A join is only expected before the game starts, so any other state is reset to PRE_GAME,
        // which also raises the state-change signal.
        if (this.StateType != (int)GameStateType.PRE_GAME)
        {
            Debug.LogWarning("[Game] Player " + player + " has just joined the game " + this + ", but we're in state " + this.StateType + " - forcing to PRE_GAME");
            this.StateType = (int)GameStateType.PRE_GAME;
        }

        if (SignalOnPlayerJoined != null)
        {
            SignalOnPlayerJoined.Invoke(player, index);
        }

        // The join may have filled the last seat, so readiness is checked after the join signal.
        _checkIfReady();
    }

    /// <summary>
    /// Handles a player leaving. If the new state is not PRE_GAME, or the game is an invitation,
    /// the player keeps their seat and is only flagged as dropped or left. Otherwise the seat is
    /// removed and the remaining players are reordered to match newPlayerOrder. The state is then
    /// updated, listeners are told with the old index, and departed non-local players are
    /// destroyed.
    /// </summary>
    public void RemovePlayer(string gamePlayerKey, EndGameReason reason, GameStateType newClientState, List<string> newPlayerOrder, bool isDroppedConnection, string proxyGamePlayerKey)
    {
        GamePlayer player = GetPlayerByKey(gamePlayerKey);
        if (player == null)
        {
            Debug.LogError("[Game] Trying to remove player " + gamePlayerKey + ", but we can't find their GamePlayer object");
            return;
        }

        // Sanitize that reason if we have to
        if (!reason.IsValid())
        {
            // Invalid reasons are treated as a withdrawal.
            reason = EndGameReason.WITHDRAW;
        }

        // Remove that new player
        int oldPlayerIndex = GetPlayerIndex(player);
        bool isGameToContinue = newClientState != GameStateType.PRE_GAME || this.IsInvitationGame;
        if (isGameToContinue)
        {
            // If the game is to continue, keep the player in the Players list, but keep track of him leaving
            if (isDroppedConnection)
            {
                player.SetAsDroppedConnection();
            }
            else
            {
                player.SetAsLeftGame(reason);
            }

            // Flag the player acting as proxy for the dropped player
            foreach (GamePlayer activePlayer in this.Players)
            {
                if (activePlayer != null && activePlayer.Key == proxyGamePlayerKey)
                {
                    activePlayer.IsDroppedPlayersProxy = true;
                }
                else if (activePlayer != null)
                {
                    activePlayer.IsDroppedPlayersProxy = false;
                }
            }

            this.RemovePlayerRejoining(player.Key);
        }
        else
        {
            // Pre-game/invitation only - remove the player from the Players
            if (Players != null)
            {
                Players.Remove(player);
            }

            if (player is AIPlayer)
            {
                this.AIPlayer = null;
            }

            // Update the playerIndex if we have to
            int totalNumPlayers = newPlayerOrder != null ? newPlayerOrder.Count : 0;
            int totalClientPlayers = Players != null ? Players.Count : 0;
            // Walks the server's order and swaps each found player into place. With order [B, C]
            // and list [C, B], step 0 finds B at 1 and swaps, giving [B, C]. Step 1 then finds C
            // already at 1. Keys not in the list are skipped.
            for (int i = 0; i < totalNumPlayers; i++)
            {
                GamePlayer gamePlayer = GetPlayerByKey(newPlayerOrder[i]);
                if (gamePlayer == null)
                {
                    continue;
                }

                int index = GetPlayerIndex(gamePlayer);
                if (index != i && i < totalClientPlayers && Players != null)
                {
                    // We have to swap - our index differs from where the current player should be
                    GamePlayer tmpPlayer = Players[i];
                    Players[i] = gamePlayer;
                    Players[index] = tmpPlayer;
                }
                else if (index != i)
                {
                    // This just shouldn't happen, like, ever
                    Debug.LogError("[Game] Trying to move player " + gamePlayer + " to their new index " + i + " (old: " + index + "), but it's out of bounds (" + Players.Count + ")");
                }
            }
        }

        // Update our state
        this.StateType = (int)newClientState;

        // Notify everyone we've got a change
        if (SignalOnPlayerLeft != null)
        {
            SignalOnPlayerLeft.Invoke(player, oldPlayerIndex);
        }

        // Destroy them if they're gone
        if (!isGameToContinue)
        {
            // The local player object is kept even when it leaves, for the same reason Destroy
            // only resets it.
            if (!player.IsMainPlayer)
            {
                player.Destroy();
            }
        }

        // Quick hack if some player left during the game's creation, leaving us hanging
        if (Gem.Scene.CurrSceneName == "Game" && this.StateType == (int)GameStateType.PRE_GAME && Gem.FSM.CurrState.Name != "PreGame" && !CanLeaveGame)
        {
            if (Gem.FSM.NextState == null || Gem.FSM.NextState.Name != "PreGame")
            {
                Debug.LogWarning("[Game] We got notified that a player has left, but we're not going back to the PreGame state even though that's our current GameStateType - forcing (curr state: " + Gem.FSM.CurrState + ")");
                Gem.FSM.ChangeState("PreGame", null);
            }
        }
    }

    /// <summary>
    /// Records the key before looking up the player, so it is tracked even when no matching seat
    /// exists, in which case only an error is logged.
    /// </summary>
    public void AddPlayerRejoining(string playerKey)
    {
        this.RejoiningPlayerKeys.Add(playerKey);

        GamePlayer player = this.GetPlayerByKey(playerKey);
        if (player != null && this.SignalOnPlayerRejoining != null)
        {
            this.SignalOnPlayerRejoining.Invoke(player);
        }
        else if (player == null)
        {
            Debug.LogError("[Game] Got notified of player " + playerKey + " coming back, but we can't find the GamePlayer for that player");
        }
    }

    /// <summary>
    /// Removes only the first occurrence of the key; an unknown key is ignored.
    /// </summary>
    public void RemovePlayerRejoining(string playerKey)
    {
        int index = this.RejoiningPlayerKeys.IndexOf(playerKey);
        if (index != -1)
        {
            this.RejoiningPlayerKeys.RemoveAt(index);
        }
    }

    /// <summary>
    /// Matches by reference, not by key, and returns -1 when the object is not seated.
    /// </summary>
    public int GetPlayerIndex(GamePlayer gamePlayer)
    {
        int numPlayers = Players != null ? Players.Count : 0;
        for (int i = 0; i < numPlayers; i++)
        {
            if (Players[i] == gamePlayer)
            {
                return i;
            }
        }
        return -1;
    }

    public GamePlayer GetPlayerByIndex(int index)
    {
        return Players == null || index < 0 || index >= Players.Count ? null : Players[index];
    }

    public GamePlayer GetPlayerByKey(string key)
    {
        if (Players != null)
        {
            foreach (GamePlayer player in Players)
            {
                if (player != null && player.Key == key)
                {
                    return player;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first non-null seat whose key differs from key, which is the only opponent in a
    /// two-player game.
    /// </summary>
    public GamePlayer GetOpponentByKey(string key)
    {
        if (Players != null)
        {
            foreach (GamePlayer player in Players)
            {
                if (player != null && player.Key != key)
                {
                    return player;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Advances the turn by one seat and wraps to 0. With three seats, index 2 becomes 0. Empty or
    /// departed seats are not skipped here; the CurrPlayerIndex setter then starts the turn, if the
    /// seat holds a player.
    /// </summary>
    public void UpdateCurrPlayerIndex()
    {
        if (Players != null)
        {
            int newCurrPlayerIndex = m_currPlayerIndex + 1;
            if (newCurrPlayerIndex >= Players.Count)
            {
                newCurrPlayerIndex = 0;
            }

            this.CurrPlayerIndex = newCurrPlayerIndex;
        }
    }

    /// <summary>
    /// Finds the smallest absolute score gap between any two players still in the game, stopping
    /// early at a tie. That gap is compared with the most points the remaining levels could still
    /// swing. With no pair at all, the gap stays at int.MaxValue and the result is false.
    /// </summary>
    public bool CanStandingsChange(bool afterCurrLevel)
    {
        if (Players == null)
        {
            return false;
        }

        int maxDiffScore = int.MaxValue;
        int numPlayers = Players.Count;
        for (int i = 0; i < numPlayers; i++)
        {
            GamePlayer player1 = Players[i];
            // Players who left are skipped (their -1 can't change the standings)
            if (player1 == null || player1.PlayerHasLeft)
            {
                continue;
            }

            for (int j = i + 1; j < numPlayers; j++)
            {
                GamePlayer player2 = Players[j];
                if (player2 != null && !player2.PlayerHasLeft)
                {
                    int diffScore = player1.TotalScore - player2.TotalScore;
                    if (diffScore < 0)
                    {
                        diffScore = -diffScore;
                    }

                    if (diffScore < maxDiffScore)
                    {
                        maxDiffScore = diffScore;
                    }

                    // A gap of 0 cannot get any smaller, so both loops end; setting i to
                    // numPlayers stops the outer loop once the break leaves the inner one.
                    if (diffScore <= 0)
                    {
                        // Get out! Two players are tied
                        i = numPlayers;
                        break;
                    }
                }
            }
        }

        // Counts the current level as remaining unless afterCurrLevel excludes it. With five
        // levels at index 3, two remain, or one after the current level.
        int numLeftLevels = Levels.Count - this.CurrLevelIndex;
        if (afterCurrLevel)
        {
            numLeftLevels--;
        }
        // The two-player table is used only for two-player game types; every other type uses the
        // four-player table.
        int[] scores = this.TypeAsGameType.NumPlayers() == 2 ? PlayerConstants.SCORES_2P : PlayerConstants.SCORES_4P;
        int minScore = scores[0];
        int maxScore = scores[scores.Length - 1];
        // Score tables start with the first place's points, so this is the most a gap can still
        // change by: with two levels left and the 2P table {1, 0} it is 2.
        int minDiffScore = (minScore - maxScore) * numLeftLevels;

        // True while the closest gap is no more than that.
        return maxDiffScore <= minDiffScore;
    }

    /// <summary>
    /// Only forwards the chat message to listeners; nothing is stored on the game.
    /// </summary>
    public void AddChatMsg(ChatMsgType chatMsgType, long golfUid)
    {
        if (SignalOnAddChatMsg != null)
        {
            SignalOnAddChatMsg.Invoke(chatMsgType, golfUid);
        }
    }

    /// <summary>
    /// Gives every seated player a Ball component, loading the opponent prefab once and reusing it.
    /// Players who already have a ball only get their graphics refreshed. Each new ball starts
    /// dead, off-screen at (-10, -10), and is added to the level map. Returns true if at least one
    /// ball was created.
    /// </summary>
    public bool CreateBallsIfNeeded()
    {
        GameObject opponentBallPrefab = null;
        StateLoadLevel stateLoadLevel = Gem.FSM.GetState<StateLoadLevel>();
        bool hasCreatedBalls = false;

        PlayerBall mainPlayerBallToUse = Main.instance.Player.PlayerBall;

        int numPlayers = Players != null ? Players.Count : 0;
        for (int i = 0; i < numPlayers; i++)
        {
            GamePlayer player = Players[i];

            // Create the ball if there isn't one yet (so everyone has that handy Ball component)
            if (player.Ball != null)
            {
                if (player.Ball.GraphicsController != null)
                {
                    // Each player's graphics are set from their own PlayerBall, with the local
                    // player's PlayerBall passed as well.
                    player.Ball.GraphicsController.SetInitialBallGraphics(player.PlayerBall, mainPlayerBallToUse, player.IsMainPlayer);
                }

                // Already created, no need to create a new ball
                continue;
            }

            GameObject ballPrefab = null;
            if (player.IsMainPlayer)
            {
                ballPrefab = Resources.Load<GameObject>("Prefabs/Game/PlayerBall");
            }
            else
            {
                if (opponentBallPrefab == null)
                {
                    opponentBallPrefab = Resources.Load<GameObject>("Prefabs/Game/OpponentBall");
                }
                ballPrefab = opponentBallPrefab;
            }

            // We're ready to have some ball fun with that player - create a ball
            float ballZ = player.IsMainPlayer ? 4f : 3f;
            Vector3 ballPosition = new Vector3(-10f, -10f, ballZ);
            Quaternion ballRotation = Quaternion.identity;
            GameObject ball = (GameObject)Object.Instantiate(ballPrefab, ballPosition, ballRotation);
            player.Ball = ball.GetComponent<Ball>();

            if (player.Ball == null)
            {
                Debug.LogError("[StateCountdown] Can't get the Ball component on the Ball GameObject for " + player);
            }
            else
            {
                // New balls start dead until play places them, which matches a zero position in
                // the ball-state snapshots.
                player.Ball.IsDead = true;

                // Update our ball graphics link
                if (player.Ball.GraphicsController != null)
                {
                    player.Ball.GraphicsController.SetInitialBallGraphics(player.PlayerBall, mainPlayerBallToUse, player.IsMainPlayer);
                }
            }

            // Add it to the current level so that it can be visible and animated
            stateLoadLevel.AddBallToMap(player.Ball);

            // Let our caller know we've created something
            hasCreatedBalls = true;
        }

        return hasCreatedBalls;
    }

    /// <summary>
    /// Fills one BallState per seat, matching seat order, and returns the shared list. Missing
    /// entries are appended, while extra entries beyond the seat count are kept. Seats without a
    /// live ball are reported as zero shots, not putted, at the origin.
    /// </summary>
    public List<BallState> FixBallStates()
    {
        // Make sure we've got as many ball states as there are players
        int ballStateIndex = 0;
        int totalNumPlayers = Players != null ? Players.Count : 0;
        if (m_ballStates.Count != totalNumPlayers)
        {
            ballStateIndex = m_ballStates.Count;
            // Starts from the current count, so only the missing entries are created; when the
            // list is already longer, this loop does nothing.
            for (; ballStateIndex < totalNumPlayers; ballStateIndex++)
            {
                BallState ballState = new BallState();
                ballState.Position = new Vec3Int();
                m_ballStates.Add(ballState);
            }
        }

        // Make sure we've got fresh values throughout
        ballStateIndex = 0;
        for (; ballStateIndex < totalNumPlayers; ballStateIndex++)
        {
            GamePlayer player = Players[ballStateIndex];
            if (player != null && player.Ball != null && !player.Ball.IsDead)
            {
                m_ballStates[ballStateIndex].CurrShots = player.Ball.CurrNumShots;
                m_ballStates[ballStateIndex].IsPutted = player.Ball.IsFullyPutted;
                m_ballStates[ballStateIndex].Position.From(player.Ball.BallTransform.localPosition);

                // Make sure that our local position is NOT a float - or we might have glitches, as the server requires integers to update us
                player.Ball.BallTransform.localPosition = m_ballStates[ballStateIndex].Position;
            }
            else
            {
                m_ballStates[ballStateIndex].CurrShots = 0;
                m_ballStates[ballStateIndex].IsPutted = false;
                m_ballStates[ballStateIndex].Position.SetTo(0, 0, 0);
            }
        }

        return m_ballStates;
    }

    /// <summary>
    /// Applies the server's per-seat ball states by index, correcting local balls that disagree. A
    /// zero position means dead, any other position means alive and placed there. The putted flag
    /// is reconciled in both directions. Seats without a ball are skipped, and missing or mistyped
    /// entries are only logged.
    /// </summary>
    public void UpdateBallStatesFromServer(List<object> ballStates)
    {
        if (ballStates == null)
        {
            Debug.LogError("[Game] Can't update the ball states from the server, as none were passed");
            return;
        }

        int numBallStates = ballStates.Count;
        int totalNumPlayers = Players != null ? Players.Count : 0;
        for (int i = 0; i < totalNumPlayers; i++)
        {
            GamePlayer player = Players[i];
            if (player == null || player.Ball == null)
            {
                continue;
            }

            BallState ballState = i < numBallStates ? ballStates[i] as BallState : null;
            if (ballState != null)
            {
                // Sanity check - seeing if we were dead and shouldn't
                if (!ballState.Position.IsZero)
                {
                    // We're sure to do that Z check as float equality won't work for that discrete value
                    Vector3 ballPos = ballState.Position;
                    // The server's integer position has no usable depth, so z is set again from
                    // the main-player rule used when the ball was created.
                    ballPos.z = player.IsMainPlayer ? 4f : 3f;
                    player.Ball.BallTransform.localPosition = ballPos;

                    if (player.Ball.IsDead)
                    {
                        Debug.LogError("[Game] When placing " + player.Ball.Owner + ", they're dead in our game, but not in our opponents - desynchro - setting IsDead to false");
                        player.Ball.IsDead = false;
                    }
                }
                else if (!player.Ball.IsDead)
                {
                    // We're not dead on our side, but our opponent said we should be
                    Debug.LogError("[Game] When placing " + player.Ball.Owner + ", they're not dead in our game, but dead in our opponents - desynchro - setting IsDead to true");
                    player.Ball.IsDead = true;
                    player.Ball.gameObject.SetActive(false);
                }

                // Sanity check - seeing if we were putted and shouldn't
                if (!ballState.IsPutted && player.Ball.IsPutted)
                {
                    Debug.LogError("[Game] When placing " + player.Ball.Owner + ", they're not putted in our opponent's game, but are in ours - desynchro - setting them to not be putted");
                    player.Ball.SetIsFullyPutted(false, null);
                }
                else if (ballState.IsPutted && !player.Ball.IsFullyPutted)
                {
                    // Someone has been a bit slow to process that ball they just shot
                    Debug.LogError("[Game] When placing " + player.Ball.Owner + ", they're putted in the opponent's game, but not in ours - desynchro - setting them to be putted");
                    // On a tie-break level, putted means resting at the nearest target, so the
                    // player is assigned to that target with its distance instead of being marked
                    // putted.
                    if (this.CurrLevel.IsTieBreaker)
                    {
                        float distance = 0;
                        TieBreakController closestTieBreakTarget = this.CurrLevel.GetClosestTieBreakTarget(player.Ball, false, out distance);
                        player.SetInTieBreakTarget(closestTieBreakTarget, distance);
                    }
                    else
                    {
                        player.Ball.SetIsFullyPutted(true, null);
                    }
                }
            }
            else
            {
                Debug.LogError("[Game] Can't update the ball for " + player + ", as " + (i < numBallStates ? ballStates[i] : "null") + " isn't a BallState");
            }
        }
    }

    /// <summary>
    /// Returns the reason of the first seat that has left, in seat order; if nobody has left, the
    /// game ended normally.
    /// </summary>
    public EndGameReason GetEndGameReason()
    {
        if (this.Players != null)
        {
            foreach (GamePlayer player in this.Players)
            {
                if (player != null && player.PlayerHasLeft)
                {
                    return player.PlayerHasLeftReason;
                }
            }
        }
        return EndGameReason.NORMAL;
    }

    /// <summary>
    /// Copies final scores by player key. A key with no score at its index gets -1, and a score of
    /// -1 also marks that player as having left. With keys [A, B] and scores [3], B ends on -1 and
    /// is flagged as left.
    /// </summary>
    public void UpdateEndGameScores(NotifyGameFinishedDTO dto)
    {
        int numPlayers = dto != null && dto.ScoreKeys != null ? dto.ScoreKeys.Count : 0;
        for (int i = 0; i < numPlayers; i++)
        {
            string playerKey = dto.ScoreKeys[i];
            int score = dto.Scores != null && i < dto.Scores.Count ? dto.Scores[i] : -1;

            GamePlayer player = this.GetPlayerByKey(playerKey);
            if (player != null)
            {
                player.TotalScore = score;
                player.PlayerHasLeft = player.TotalScore == -1;
            }
        }
    }

    /// <summary>
    /// Clamps the requested count to 0..10: 12 becomes 10, and -3 becomes 0. Players who have left
    /// get 10 instead.
    /// </summary>
    public void ResetPlayerShotsTo(int numShots = 0)
    {
        numShots = numShots < 0 ? 0 : numShots > 10 ? 10 : numShots;

        foreach (GamePlayer player in this.Players)
        {
            // Seeing if our opponent wants to reset their shot counters
            if (player != null && player.Ball != null)
            {
                player.Ball.CurrNumShots = player.PlayerHasLeft ? 10 : numShots;
            }
        }
    }

    /// <summary>
    /// Appends to the queue before signalling, so a listener can fetch this notification right away
    /// through GetFirstEndShotDTO.
    /// </summary>
    public void AddEndShotDTO(NotifyEndShotDTO dto)
    {
        m_endShotDTOs.Add(dto);

        // Call any listeners if need be
        if (this.SignalOnPlayerEndShot != null)
        {
            this.SignalOnPlayerEndShot.Invoke();
        }
    }

    /// <summary>
    /// Removes and returns the oldest queued notification, or null when the queue is empty.
    /// </summary>
    public NotifyEndShotDTO GetFirstEndShotDTO()
    {
        if (this.HasEndShotDTO)
        {
            NotifyEndShotDTO endShotDTO = m_endShotDTOs[0];
            m_endShotDTOs.RemoveAt(0);

            return endShotDTO;
        }

        return null;
    }

    /// <summary>
    /// Captures the game's scalar state, chosen level names and every seat, null seats included, in
    /// seat order, so ResyncGame and ResyncPlayers on another client can line them up by index.
    /// </summary>
    public GameResync ToGameResync()
    {
        GameResync resync = new GameResync();
        resync.Type = this.Type;
        resync.StateType = this.StateType;
        resync.CourseKey = this.CourseKey;
        resync.FriendKey = this.FriendKey;
        resync.CurrLevelIndex = this.CurrLevelIndex;
        resync.CurrPlayerIndex = this.CurrPlayerIndex;
        resync.StartingPlayerIndex = this.StartingPlayerIndex;
        resync.TieBreakLevelNameChosen = this.TieBreakLevelNameChosen;

        // Add our levels chosen
        if (this.LevelNamesChosen != null)
        {
            foreach (string levelNameChosen in LevelNamesChosen)
            {
                resync.AddLevelNameChosen(levelNameChosen);
            }
        }

        // Add all the players
        if (this.Players != null)
        {
            foreach (GamePlayer player in this.Players)
            {
                resync.AddGamePlayer(player);
            }
        }

        return resync;
    }

    /// <summary>
    /// Copies scalar state from the snapshot through the notifying setters, then checks that the
    /// chosen level names match exactly, in order. The setters run first, so state and turn signals
    /// have already fired, and the fields stay changed, even when a later check returns false.
    /// Players are only checked for presence here; ResyncPlayers updates them.
    /// </summary>
    public bool ResyncGame(GameResync resync)
    {
        if (resync == null)
        {
            Debug.LogError("[Game] We couldn't resync our game, as null was passed");
            return false;
        }

        this.Type = resync.Type;
        this.StateType = resync.StateType;
        this.CourseKey = resync.CourseKey;
        this.FriendKey = resync.FriendKey;
        this.CurrLevelIndex = resync.CurrLevelIndex;
        this.CurrPlayerIndex = resync.CurrPlayerIndex;
        this.StartingPlayerIndex = resync.StartingPlayerIndex;
        this.TieBreakLevelNameChosen = resync.TieBreakLevelNameChosen;

        // Seeing if our level names are equal, as they should be
        if (this.LevelNamesChosen == null || resync.LevelNamesChosen == null)
        {
            Debug.LogError("[Game] When resyncing from a GameResync, we couldn't convert the resync level names list (" + resync.LevelNamesChosen + "), or our List was null (" + (this.LevelNamesChosen == null) + ")");
            return false;
        }

        int numLevelNamesChosen = this.LevelNamesChosen.Count;
        if (numLevelNamesChosen != resync.LevelNamesChosen.Count)
        {
            Debug.LogError("[Game] When resyncing from a GameResync, we got " + resync.LevelNamesChosen.Count + " levels, but we have " + this.LevelNamesChosen.Count);
            return false;
        }
        for (int i = 0; i < numLevelNamesChosen; i++)
        {
            if (this.LevelNamesChosen[i] != (string)resync.LevelNamesChosen[i])
            {
                Debug.LogError("[Game] When resyncing from a GameResync, our level at " + i + " is " + this.LevelNamesChosen[i] + ", while " + (string)resync.LevelNamesChosen[i] + " was passed");
                return false;
            }
        }

        // Now update our players
        if (resync.Players == null || this.Players == null)
        {
            Debug.LogError("[Game] When resyncing from a GameResync, we couldn't convert the resync players list (" + resync.Players + "), or our List was null (" + (this.Players == null) + ")");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Pairs snapshot players with local seats by index. The seat counts must match, and the first
    /// player that fails to update stops the pass with false, leaving earlier players already
    /// updated.
    /// </summary>
    public bool ResyncPlayers(GameResync resync)
    {
        if (resync == null)
        {
            Debug.LogError("[Game] We couldn't resync our players, as null was passed");
            return false;
        }

        int numPlayers = this.Players.Count;
        if (numPlayers != resync.Players.Count)
        {
            Debug.LogError("[Game] When resyncing our players from a GameResync, we got " + resync.Players.Count + " players, but we have " + this.Players.Count);
            return false;
        }

        for (int i = 0; i < numPlayers; i++)
        {
            // We need to use the player from the resync, as it's send to the GameResync from the Server
            if (!this.Players[i].FromGamePlayerResync((GamePlayerResync)resync.Players[i], this))
            {
                Debug.LogError("[Game] We couldn't resync the player at " + i + ": " + this.Players[i]);
                return false;
            }
        }
        
        return true;
    }

    /// <summary>
    /// Builds a readable summary for log messages, with the chosen levels joined by commas and the
    /// tie-break name in brackets.
    /// </summary>
    public override string ToString()
    {
        // Concatenate our level names into one string
        string levelNamesConcat = null;
        if (LevelNamesChosen != null)
        {
            foreach (string levelName in LevelNamesChosen)
            {
                levelNamesConcat = levelNamesConcat == null ? levelName : (levelNamesConcat + ", " + levelName);
            }
        }

        return "[Game key: " + Key + ", type: " + this.TypeAsGameType + ", state: " + (GameStateType)this.StateType + ", course: " + this.CourseKey + ", levels: " + levelNamesConcat + " (tie-break: " + this.TieBreakLevelNameChosen + ")]";
    }

    /// <summary>
    /// Runs as the loader's first-level result. Levels temporarily holds that list, and only its
    /// first level is linked to this game. Does nothing after Destroy.
    /// </summary>
    private void _onLoadFirstLevel(List<Level> levelsLoaded)
    {
        if (m_isDestroyed)
        {
            return;
        }

        Levels = levelsLoaded;
        if (Levels.Count > 0)
        {
            // Our first level can already be assigned to the game
            Levels[0].Game = this;
        }

        if (SignalOnFirstLevelLoaded != null)
        {
            SignalOnFirstLevelLoaded.Invoke(this);
        }
    }

    /// <summary>
    /// Runs once the whole list has loaded. For games that are not single-player, with a tie-break
    /// chosen, the last loaded level becomes TieBreakLevel. A count mismatch sets
    /// CouldntLoadAllLevels and raises its signal. Every level is then linked to this game and
    /// readiness is checked.
    /// </summary>
    private void _onLoadLevels(List<Level> levelsLoaded)
    {
        if (m_isDestroyed)
        {
            return;
        }

        // The flag holds the negation, so it is true for game types that are not single-player,
        // and only those split off the tie-break level.
        bool isSinglePlayer = !GameTypeExtension.IsSinglePlayer(this.TypeAsGameType);
        Levels = levelsLoaded;
        if (this.Levels.Count > 0 && TieBreakLevelNameChosen != null && isSinglePlayer)
        {
            // Our last level is the tie-breaker
            this.TieBreakLevel = this.Levels[this.Levels.Count - 1];

            // Remove it from the "normal" levels
            this.Levels.RemoveAt(this.Levels.Count - 1);
        }

        // With three names chosen plus a tie-break, four loaded levels give three normal levels
        // and a tie-break, which passes. Three loaded levels leave two normal levels, which fails.
        if (Levels.Count != LevelNamesChosen.Count || (TieBreakLevelNameChosen != null && TieBreakLevel == null && isSinglePlayer))
        {
            Debug.LogError("[Game] There was an error when loading our levels - we loaded " + Levels.Count + ", while " + LevelNamesChosen.Count + " (tie-break needed/loaded: " + (TieBreakLevelNameChosen != null) + "/" + (TieBreakLevel != null) + ") were chosen");
            
            // We seem to have a serious issue here (file missing, for instance), so call a delegate
            this.CouldntLoadAllLevels = true;
            if (SignalOnCouldntLoadAllLevels != null)
            {
                SignalOnCouldntLoadAllLevels.Invoke();
            }
        }

        // Update the Game object on our levels
        foreach (Level level in Levels)
        {
            level.Game = this;
        }
        if (TieBreakLevel != null)
        {
            TieBreakLevel.Game = this;
        }

        _checkIfReady();
    }

    /// <summary>
    /// Raises SignalOnReady every time it is called while the game is ready, so both a join and a
    /// completed level load can raise it.
    /// </summary>
    private void _checkIfReady()
    {
        if (IsReady && SignalOnReady != null)
        {
            SignalOnReady.Invoke();
        }
    }
}
