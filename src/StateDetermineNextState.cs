using System;
using ObvoVan;
using UnityEngine;


/// <summary>
/// <para>Determines in what state we should go when the state is entered.</para>
/// 
/// <para>If the game is multi-player, goes to the "WaitForAction" state when it's another player's turn; else goes to the "TakeShot" state to wait for the main player's shot.</para>
/// 
/// <para>If the game is single-player, goes to the "TakeShot" state to wait for the main player's shot.</para>
/// 
/// <para>If the player's ball must be placed again, goes to the "ChooseStartingPoint" state.</para>
/// 
/// <para>If the current level is over, loads the next level or goes to the "EndGame" state if we finished.</para>
/// </summary>
public class StateDetermineNextState : ObvoVan.State
{
    /** The index of the current level. */
    private int m_currLevelIndex;


    /** Default ctor. */
    public StateDetermineNextState() : base("DetermineNextState")
    {
    }

    /// <summary>
    /// m_currLevelIndex is kept between entries to this state. It is how the state notices that the
    /// game's level index has moved on.
    /// </summary>
    public override void Begin(object arg)
    {
        // Get the game
        Game game = Main.instance.Player.CurrGame;
        if (game == null)
        {
            FSM.ChangeState("Error", "[StateDetermineNextState] Couldn't determine the next state as we can't get the Game");
            return;
        }

        // If we restored the current state from the server, take the game's current level
        if (FSM.PrevState != null && FSM.PrevState.Name == "ResyncGame")
        {
            // After a resync, the tracked index is matched to the game so the current level is not
            // taken as a newly started one.
            m_currLevelIndex = game.CurrLevelIndex;
        }

        _checkOverallGameState(game);
    }


    // ===========================================================
    // Private Methods
    // ===========================================================
    /** Checks in which sub-state we should be. */
    private void _checkOverallGameState(Game game)
    {
        // If we're in a single-player game...
        if (GameTypeExtension.IsSinglePlayer(game.TypeAsGameType))
        {
            _checkSinglePlayerGameState(game);
        }
        // Else if we're in a multiplayer game...
        else
        {
            // If we're leaving the game, go to the EndGame state
            if (game.CanLeaveGame)
            {
                // The index is reset to 0 whenever the game ends, so the next game starts
                // comparing from level 0.
                m_currLevelIndex = 0;

                EndGameReason endGameReason = ((GameStateType)game.StateType).GetEndGameReason();
                FSM.ChangeState("EndGame", endGameReason);
                return;
            }
            // If we must want to catch up with the server's data, go to the Resync state
            else if (game.GameResync != null)
            {
                FSM.ChangeState("ResyncGame");
            }
            // Else, check the current states of all the players
            else
            {
                // If all but one players have left, get out of there
                if (GameTypeExtension.NumPlayers(game.TypeAsGameType) > 1 && game.Players != null)
                {
                    // This applies in multiplayer when at most one player remains. During a game,
                    // EndLevel is shown first with the "player has quit" notice, and the next
                    // pass, coming back from EndLevel, ends the game.
                    if (game.Players.Count <= 1 || game.NumActivePlayers <= 1)
                    {
                        if (game.StateType == (int)GameStateType.PLAYING || game.StateType == (int)GameStateType.FINISHED)
                        {
                            if (FSM.PrevState == null || FSM.PrevState.Name != "EndLevel")
                            {
                                StateEndLevel endLevelState = FSM.GetState<StateEndLevel>();
                                if (endLevelState != null)
                                    endLevelState.ShouldShowPlayerHasQuit = true;

                                FSM.ChangeState("EndLevel");
                            }
                            else
                            {
                                m_currLevelIndex = 0;
                                FSM.ChangeState("EndGame", game.GetEndGameReason());
                            }

                            return;
                        }
                    }
                }

                // If we're in a new level, check whether the game should continue or end
                if (m_currLevelIndex != game.CurrLevelIndex)
                {
                    // The level we just finished (past the normal levels, the tie-break level, as Game.CurrLevel maps it)
                    Level levelToCheck = (game.Levels != null && m_currLevelIndex >= 0 && m_currLevelIndex < game.Levels.Count) ? game.Levels[m_currLevelIndex] : game.TieBreakLevel;

                    // Update the current level's index
                    m_currLevelIndex = game.CurrLevelIndex;
                    bool gameFinished = (levelToCheck != null && (levelToCheck.IsLastLevel || levelToCheck.IsTieBreaker));
                    bool mustPlayTieBreaker = (game.IsDraw && game.TieBreakLevel != null);

                    // If the game is finished and no tie-breaker is needed, end the game
                    if (gameFinished || !game.CanStandingsChange(false))
                    {
                        if (!mustPlayTieBreaker)
                        {
                            m_currLevelIndex = 0;

                            EndGameReason endGameReason = EndGameReason.NORMAL;
                            if (levelToCheck != null && levelToCheck.IsTieBreaker)
                                endGameReason = EndGameReason.TIE_BREAK;

                            FSM.ChangeState("EndGame", endGameReason);
                            return;
                        }
                    }

                    // Else, go back to the starting player, to launch the next level
                    game.CurrPlayerIndex = game.StartingPlayerIndex;
                    FSM.ChangeState("LoadLevel");
                }
                // Else, check whether someone has won this level
                else
                {
                    // Figure out the number of finished players for this level
                    int totalNumFinished = 0;
                    int mostShotsForCurrLevel = 0;
                    GamePlayer playerNotFinished = null;
                    if (game.Players != null)
                    {
                        foreach (GamePlayer p in game.Players)
                        {
                            if (p.IsFinished(game.CurrLevel))
                            {
                                totalNumFinished++;
                                if (!p.PlayerHasLeft && p.Ball != null && p.Ball.CurrNumShots > mostShotsForCurrLevel)
                                    mostShotsForCurrLevel = p.Ball.CurrNumShots;
                            }
                            else
                            {
                                playerNotFinished = p;
                            }
                        }
                    }

                    bool levelFinished = (game.Players != null && totalNumFinished == game.Players.Count);
                    bool didFinishEarly = false;
                    // If everyone but one player has holed out and that player already has at
                    // least as many shots as the highest finished count, they cannot win. Their
                    // shots are set to that count plus one, capped at 10; for example 4 becomes 5,
                    // and 12 becomes 10.
                    if (!levelFinished && game.Players != null && totalNumFinished == (game.Players.Count - 1) && game.Players.Count > 1 && playerNotFinished.Ball.CurrNumShots >= mostShotsForCurrLevel)
                    {
                        playerNotFinished.Ball.CurrNumShots = (mostShotsForCurrLevel < 10) ? mostShotsForCurrLevel + 1 : 10;
                        levelFinished = true;
                        didFinishEarly = true;
                    }

                    // If all the players but the last have finished the level, move to the next state
                    if (levelFinished)
                    {
                        string didFinishEarlyStr = (didFinishEarly) ? "; We finished early because " + playerNotFinished + " can't win" : string.Empty;
                        Debug.Log("[StateDetermineNextState] The level " + game.CurrLevel + " is finished; moving to StateEndLevel" + didFinishEarlyStr);
                        FSM.ChangeState("EndLevel");
                    }
                    else
                    {
                        // On a tie-breaker, once the round comes back to the starting player with
                        // 10 or more shots, every player's shots are reset to 1 so the level can
                        // go on.
                        if (game.CurrLevel.IsTieBreaker && game.CurrPlayerIndex == game.StartingPlayerIndex && game.CurrPlayer.Ball.CurrNumShots >= 10)
                        {
                            Debug.LogWarning("[StateDetermineNextState] Resetting the current number of shots for all the players");
                            game.ResetPlayerShotsTo(1);
                        }

                        // If there are players rejoining the game, send them the needed information to resync
                        if (game.RejoiningPlayerKeys.Count > 0)
                        {
                            FSM.ChangeState("SendResync");
                        }
                        else
                        {
                            GamePlayer currPlayer = game.CurrPlayer;

                            // If the current player is already finished, move to the next one and try again
                            if (currPlayer != null && currPlayer.IsFinished(game.CurrLevel))
                            {
                                game.UpdateCurrPlayerIndex();
                                // This recursion moves on to the next unfinished player. It ends
                                // because the level is known not to be over, so at least one
                                // player has not finished.
                                this._checkOverallGameState(game);
                            }
                            else
                            {
                                // If it's not the local player's turn...
                                if (!game.IsMyTurn)
                                {
                                    // Start a timer in case they take too long to play
                                    if (currPlayer != null)
                                        currPlayer.StartTimeoutCountdown(null, null);

                                    FSM.ChangeState("WaitForAction");
                                }
                                // Else, if it's indeed our turn...
                                else
                                {
                                    // Check whether we should be placing the ball
                                    if (currPlayer != null && currPlayer.Ball != null)
                                    {
                                        // If the player is in a start state, they can place their ball before the shot
                                        if (currPlayer.Ball.CurrNumShots == 0 || currPlayer.Ball.IsDead || !currPlayer.Ball.gameObject.activeSelf)
                                        {
                                            FSM.ChangeState("ChooseStartingPoint");
                                            return;
                                        }
                                    }

                                    // Else, wait for the local player's shot
                                    FSM.ChangeState("TakeShot");
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /** Checks in which sub-state we should be in a single-player game. */
    private void _checkSinglePlayerGameState(Game game)
    {
        // If we're leaving the game, end it
        if (game.CanLeaveGame)
        {
            m_currLevelIndex = 0;
            FSM.ChangeState("EndGame", EndGameReason.WITHDRAW);
            return;
        }

        // If we're in a new level...
        if (m_currLevelIndex != game.CurrLevelIndex)
        {
            // Update the current level's index
            m_currLevelIndex = game.CurrLevelIndex;

            bool isTraining = GameTypeExtension.IsTraining(game.TypeAsGameType);

            // ... if we finished the last level, and it's not a Training course, end the game
            if (!isTraining && game.Levels != null && game.CurrLevelIndex >= game.Levels.Count)
            {
                m_currLevelIndex = 0;
                FSM.ChangeState("EndGame", EndGameReason.NORMAL);
            }
            // ... if we finished the last level, and it's a Training course, loop on all the levels
            else if (isTraining && game.Levels != null && game.CurrLevelIndex >= game.Levels.Count)
            {
                game.CurrLevelIndex = 0;
                m_currLevelIndex = 0;
                FSM.ChangeState("LoadLevel");
            }
            // ... else, go to the next level
            else
            {
                FSM.ChangeState("LoadLevel");
            }
        }
        // ... else, finish the level if the ball is in the hole
        else
        {
            GamePlayer currPlayer = game.CurrPlayer;
            if (currPlayer != null && currPlayer.Ball != null && currPlayer.Ball.IsFullyPutted)
            {
                Debug.Log("[StateDetermineNextState] The level " + game.CurrLevel + " is finished; moving to StateEndLevel");
                FSM.ChangeState("EndLevel");
            }
            // Else, take the next shot
            else
            {
                if (currPlayer != null && currPlayer.Ball != null)
                {
                    // If the player is in a start state, they can place their ball before the shot
                    if (currPlayer.Ball.CurrNumShots == 0 || currPlayer.Ball.IsDead || !currPlayer.Ball.gameObject.activeSelf)
                    {
                        FSM.ChangeState("ChooseStartingPoint");
                        return;
                    }
                }

                FSM.ChangeState("TakeShot");
            }
        }
    }
}
