using System;
using System.Collections.Generic;
using UnityEngine;
using ObvoVan;


/// <summary>
/// <para>The game has ended.</para>
/// 
/// <para>It will set the player's amount of gold & XP, and call the PlayersRoom state to display them.</para>
/// 
/// <para>When that's done, the PlayersRoom starts the "CleanUpGame" state.</para>
/// </summary>
public class StateEndGame : ObvoVan.State
{
    /** Default ctor. */
    public StateEndGame() : base("EndGame")
    {
    }

    public override void Destroy()
    {
        base.Destroy();
        this.End();
    }

    public override void Begin(object arg)
    {
        // Stop the music
        Gem.SoundManager.StopMusic();

        // Get the player's game
        m_game = Main.instance.Player.CurrGame;
        if (m_game == null)
        {
            FSM.ChangeState("Error", "[StateEndGame] We can't end the game as we don't have a current game");
            return;
        }

        // Get the reason to end the game
        EndGameReason endReason = (arg != null) ? (EndGameReason)arg : EndGameReason.INVALID;
        if (!endReason.IsValid())
            endReason = EndGameReason.NONE;

        // Get the game's UI
        m_gameUI = (Main.instance.CurrUIController is GameUIController) ? (GameUIController)Main.instance.CurrUIController : null;

        // Reset the displayed score
        if (m_gameUI != null)
            m_gameUI.ResetCurrentPlayerScores();

        // Whether the player has quit the game
        m_didQuit = Main.instance.Player.PlayerHasLeft;

        // If the game came from an invitation to this player, remove it
        if (m_game != null && m_game.FriendKey != null && m_game.FriendKey == Main.instance.Player.Key)
        {
            // Remove the invitation from the list
            Main.instance.Player.RemoveInvitedGame(m_game.Key, EndInvitationReason.ACCEPT);
        }

        // If we played a tutorial, set it as done
        if (GameTypeExtension.IsTuto(m_game.TypeAsGameType))
        {
            Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_APPLAUSE);
            Main.instance.Tracking.TrackTutoFinished();
        }
        // Else, if we played a training or didn't actually actively play the game, don't bother with sending a request to the server; end the game locally
        else if (GameTypeExtension.IsTraining(m_game.TypeAsGameType) || m_didQuit)
        {
            // Track the analytics event
            if (GameTypeExtension.ShouldUseTracking(m_game.TypeAsGameType))
            {
                if (GameTypeExtension.IsAI(m_game.TypeAsGameType))
                {
                    if (endReason == EndGameReason.LEFT_BEFORE_FIND_PLAYER)
                    {
                        Main.instance.Tracking.TrackAIFinished(ScoreStatus.LEFT_BEFORE_FIND_PLAYER);
                    }
                    else if (m_game.StateType == (int)GameStateType.PLAYING)
                    {
                        Main.instance.Tracking.TrackAIFinished(ScoreStatus.QUIT);
                    }
                }
                else
                {
                    // This duration is measured from the time PreGame started, because the game
                    // may never have reached StartLevel.
                    int durationInSec = (int)(DateTime.Now - FSM.GetState<StatePreGame>().StartTime).TotalSeconds;
                    if (endReason == EndGameReason.LEFT_BEFORE_FIND_PLAYER)
                    {
                        Main.instance.Tracking.TrackCourseFinished(m_game.CourseKey, durationInSec, ScoreStatus.LEFT_BEFORE_FIND_PLAYER);
                    }
                    else if (m_game.StateType == (int)GameStateType.PLAYING)
                    {
                        Main.instance.Tracking.TrackCourseFinished(m_game.CourseKey, durationInSec, ScoreStatus.QUIT);
                    }
                }
            }

            this._moveOn();
        }
        else if (m_game.GameFinishedInfoDTO != null)
        {
            this._onEndGame(m_game.GameFinishedInfoDTO);
        }
        else if (Main.instance.CatapultGame.HasEndGameError)
        {
            this._onEndGameError();
        }
        else
        {
            // Wait for the end result
            m_game.SignalOnNotifyGameFinished += this._onEndGame;

            // Send the game data
            int numPlayers = (m_game.Players != null) ? m_game.Players.Count : 0;
            GamePlayer player = null;
            // Sort the players
            List<GamePlayer> players = new List<GamePlayer>();
            for (int i = 0; i < numPlayers; ++i)
            {
                player = m_game.Players[i];
                if (player != null)
                    players.Add(player);
            }
            // Scores and keys are sent in the players' sorted order. For AI games,
            // m_aiScoreIndexes records each sorted entry's original index in the player list.
            players.Sort();

            if (GameTypeExtension.IsAI(m_game.TypeAsGameType))
                m_aiScoreIndexes = new List<int>();

            List<int> scores = new List<int>();
            List<String> playerKeys = new List<String>();
            numPlayers = players.Count;
            for (int i = 0; i < numPlayers; ++i)
            {
                player = players[i];
                scores.Add(player.TotalScore);
                playerKeys.Add(player.Key);

                if (m_aiScoreIndexes != null)
                    m_aiScoreIndexes.Add(m_game.GetPlayerIndex(player));
            }
            Main.instance.CatapultGame.SignalOnEndGameError += this._onEndGameError;
            Main.instance.CatapultGame.EndGame(m_game.Key, scores, playerKeys, endReason);
        }
    }

    public override void End()
    {
        if (m_game != null)
            m_game.SignalOnNotifyGameFinished -= this._onEndGame;

        if (Main.HasInstance && Main.instance.CatapultGame != null)
            Main.instance.CatapultGame.SignalOnEndGameError -= this._onEndGameError;

        m_gameUI = null;
        m_game = null;
        m_didQuit = false;
        m_aiScoreIndexes = null;
    }


    //===========================================================
    // Private Methods
    //===========================================================
    private void _onEndGameError()
    {
        Debug.LogError("[StateEndGame] There was a problem with the end of the game - moving on so as not to block the player");

        // The error flag is cleared so the next game does not end at once with an error.
        Main.instance.CatapultGame.HasEndGameError = false;
        this._onEndGame(null);
    }

    /** This player has been notified that the game has ended. */
    private void _onEndGame(NotifyGameFinishedDTO dto)
    {
        // Check the new Game results, if possible
        if (m_game != null && dto != null)
        {
            m_game.UpdateEndGameScores(dto);
        }

        int playerRank = -1;
        ScoreStatus matchScore = ScoreStatus.ERROR;
        if (dto != null)
        {
            // For AI games the score index mapping is replaced with the one recorded locally when
            // the request was sent, or rebuilt from the score keys when the result came first.
            if (GameTypeExtension.IsAI(m_game.TypeAsGameType))
                dto.ScoresIndexes = m_aiScoreIndexes ?? m_game.Players.ConvertAll(p => dto.ScoreKeys.IndexOf(p.Key));

            // The rank is FinalPositions at the ScoresIndexes entry for the local player's index;
            // rank 0 counts as a win.
            playerRank = dto.FinalPositions[dto.ScoresIndexes[m_game.GetPlayerIndex(Main.instance.Player)]];

            // Get the analytics result values
            if (dto.IsDraw)
                matchScore = ScoreStatus.DRAWN;
            else if (playerRank == 0)
                matchScore = ScoreStatus.WIN;
            else
                matchScore = ScoreStatus.LOSE;
        }

        // Track the finished course
        if (m_game != null && GameTypeExtension.ShouldUseTracking(m_game.TypeAsGameType))
        {
            if (GameTypeExtension.IsAI(m_game.TypeAsGameType))
            {
                Main.instance.Tracking.TrackAIFinished(matchScore);
            }
            else if (!GameTypeExtension.IsTuto(m_game.TypeAsGameType))
            {
                // For played games the duration is measured from StartLevel's game start time, not
                // from PreGame.
                int durationInSec = (int)(DateTime.Now - FSM.GetState<StateStartLevel>().GameStartTime).TotalSeconds;
                Main.instance.Tracking.TrackCourseFinished(m_game.CourseKey, durationInSec, matchScore);
            }
        }

        // If we won, check whether we should update our ratings
        if (m_game != null && GameTypeExtension.ShouldUseStats(m_game.TypeAsGameType) && matchScore == ScoreStatus.WIN)
        {
            Debug.Log("[StateEndGame] Updating the player's number of victories for the ratings");
            PlayerSave.Get().UpdateRatingsVictory();
        }

        // This comes after tracking, so a failed result is still recorded as ERROR before moving
        // on.
        if (dto == null || m_game == null)
        {
            Debug.LogError("[StateEndGame] Couldn't get a result from the server");
            this._moveOn();
            return;
        }

        Debug.Log(string.Format("[StateEndGame] Finished {0}, final pos: {1}, won {2} {3} (new amount: {4}) and {5} XP (new amount: {6})",
            dto.GameKey, playerRank, dto.MoneyWon, (MoneyType)dto.MoneyWonType, dto.NewMoneyAmount, dto.XPWon, dto.NewXPAmount));

        // If we quit before or after the game was played, just clean up
        if (m_didQuit && (m_game.StateType == (int)GameStateType.PRE_GAME || m_game.StateType == (int)GameStateType.FINISHED))
        {
            this._moveOn();
            dto.Destroy();
            return;
        }

        // Else, go to the players' room, to show the end data
        StatePlayersRoom state = (StatePlayersRoom)FSM.GetState("PlayersRoom");
        if (state != null)
        {
            // Update the other players' positions
            for (int i = 0, iMax = m_game.Players.Count; i < iMax; ++i)
            {
                // Each player's final position uses the same index mapping as the local rank, and
                // -1 is given where no position exists.
                m_game.Players[i].FinalPosition = (i < dto.FinalPositions.Count) ? dto.FinalPositions[dto.ScoresIndexes[i]] : -1;
            }

            state.PlayersRoomParams = new PlayersRoomParams()
            {
                NotifyGameFinishedDTO = dto,
                PlayersRoomState = PlayersRoomState.END_GAME_ROOM,
                Game = m_game
            };
        }

        Gem.Scene.ChangeScene("PlayersRoom");
        // The dto is destroyed right after it is handed to the players' room parameters.
        dto.Destroy();
    }

    /** Cleans up the game. */
    private void _moveOn()
    {
        FSM.ChangeState("CleanUpGame");
    }


    //===========================================================
    // Private Fields
    //===========================================================
    /** The player's current game. */
    private Game m_game;

    /** The game's UI. */
    private GameUIController m_gameUI;

    /** Whether the player left the game. */
    private bool m_didQuit;

    /** Since in the AI game the human player is always the first one in the players list, we need to correct the indexes for the dto we receive. */
    private List<int> m_aiScoreIndexes;
}
