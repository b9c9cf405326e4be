/*
 * Ends a level inside a state-machine flow. It stops player timeouts and marks every ball dead and
 * hidden. It ranks players by shot count, or by tie-break distance on a tie-breaker level, then
 * writes each player's level score and the next starting player. Finally it shows one outcome
 * message. Tutorial and training games skip scoring and move on directly. Display steps are
 * chained through UI signals: each message or score panel subscribes _moveOn or _onGameScoresShown
 * to its shown or hidden signal, and End removes all these subscriptions and clears the per-level
 * fields so the state can begin again.
 */
using System.Collections.Generic;
using static ObvoVan.Gem;
using UnityEngine;

///
/// Finds out who won the level and/or the tie breaker (if one exists),
/// shows the scores at the end of the game,
/// changes the starting player on the next level,
/// and handles everything that goes on at the end of the level.
///
public class StateEndLevel : ObvoVan.State {
   /// <summary>
   /// Duration handed to every auto-hiding player message, the end-game score panel and the
   /// tie-break announcement.
   /// </summary>
   private const float M_MSG_WAIT_TIME = 1.5f;

   /// <summary>
   /// Set from outside before Begin; when true the quit message takes priority over every other
   /// outcome, and End resets it so it only applies to one level end.
   /// </summary>
   public bool ShouldShowPlayerHasQuit;

   private Game m_game;
   private GameUIController m_gameUI;
   #pragma warning disable
   /// <summary>
   /// Balls gathered for ranking; filled by the end-level methods, sorted, then cleared in End so
   /// the same list is reused on the next level.
   /// </summary>
   private List<Ball> m_endLevelStanding;
   private GamePlayer m_winningPlayer;
   /// <summary>
   /// Starts true before ranking and is cleared as soon as two neighbouring players have different
   /// shot counts; the tie-break path always sets it false.
   /// </summary>
   private bool m_areScoresEqual;
   /// <summary>
   /// True when the game ends on a normal level in a draw, meaning a tie-breaker follows; it
   /// decides whether the score panel leads into the tie-break announcement.
   /// </summary>
   private bool m_willBeTieBreak;
   #pragma warning restore

   public StateEndLevel() 
      : base ("EndLevel") {
   m_endLevelStanding = new List<Ball>();
   }

   override public void Destroy() {
      base.Destroy();
      // End is called here so that no signal subscription outlives the state.
      End();
      m_endLevelStanding = null;
   }

   override public void Begin(object arg) {
      m_game = Main.instance.Player.CurrGame;
      if (m_game == null) {
         FSM.ChangeState("Error", "[StateEndLevel] We can't end the level as we don't have a current game");
         return;
      }

      //STOP ALL PLAYER TIMEOUT COUNTDOWNS
      if (m_game.Players != null)
      {
         // Timeouts are stopped first so none can fire while the level is being scored.
         foreach (GamePlayer player in m_game.Players)
         {
            player.StopTimeoutCountdown();
         }
      }


      //HANDLE TUTORIAL
      if (m_game.TypeAsGameType.IsTuto() || m_game.TypeAsGameType.IsTraining()) {
         _endLevelSinglePlayer();
         return;
      }

      //CHECK FOR ANY UI MESSAGES THAT MIGHT BE SHOWN
      if (Main.instance.CurrUIController is GameUIController) {
         m_gameUI = (GameUIController)Main.instance.CurrUIController;
         // If a player message is still on screen, scoring waits until it hides; _processEndLevel
         // then unsubscribes itself so it runs only once.
         if (m_gameUI.PlayerUIMsg != null && m_gameUI.PlayerUIMsg.gameObject.activeSelf) {
            Debug.Log("[StateEndLevel] Waiting for a UI message to hide "
                    + "before processing the end of the level logic");
            m_gameUI.PlayerUIMsg.SignalOnHidden += _processEndLevel;
         }
         else {
            _processEndLevel();
         }
      }
      else {
         _processEndLevel();
      }
   }

   override public void End() {
      ShouldShowPlayerHasQuit = false;

      //SETUP GAME UI
      if (m_gameUI != null) {
         //PLAYER MESSAGES
         if (m_gameUI.PlayerUIMsg != null) {
            // Every handler this state may have attached is removed, whichever path was taken, so
            // a later show or hide cannot call back into a state that is no longer active.
            m_gameUI.PlayerUIMsg.SignalOnHidden -= _processEndLevel;
            m_gameUI.PlayerUIMsg.SignalOnHidden -= _moveOn;
         }

         //GAME SCORES
         if (m_gameUI.EndGameScore != null) {
            m_gameUI.EndGameScore.SignalOnShown  -= _onGameScoresShown;
            m_gameUI.EndGameScore.SignalOnHidden -= _moveOn;
         }

         //TIE BREAKER
         if (m_gameUI.TieBreakUI != null) {
            // The tie-break panel is switched off again because _showTiebreakResults and
            // _onGameScoresShown activate it.
            m_gameUI.TieBreakUI.gameObject.SetActive(false);

            if (m_gameUI.TieBreakUI.TieBreakScoreAnim != null) {
               m_gameUI.TieBreakUI.TieBreakScoreAnim.SignalOnHide -= _moveOn;
            }

            if (m_gameUI.TieBreakUI.AnnounceUI != null) {
               m_gameUI.TieBreakUI.AnnounceUI.SignalOnHidden -= _moveOn;
            }
         }


         m_gameUI.HideFeedbackText();
      }

      if (m_endLevelStanding != null) {
         m_endLevelStanding.Clear();
      }
      m_game     = null;
      m_gameUI   = null;
      m_winningPlayer = null;
   }

   private void _endLevelSinglePlayer() {
      if (m_game.Players != null) {
         foreach (GamePlayer player in m_game.Players) {
            if (player.Ball != null) {
               player.Ball.IsDead = true;
               player.Ball.gameObject.SetActive(false);
            }
         }
      }

      // Moving on straight away skips scoring, the level-end notification and all messages.
      _moveOn();
   }

   private void _processEndLevel() {
      if (m_gameUI != null && m_gameUI.PlayerUIMsg != null) {
         // Removes the deferral subscription made in Begin; it has no effect when this was called
         // directly.
         m_gameUI.PlayerUIMsg.SignalOnHidden -= _processEndLevel;
      }

      if (m_gameUI != null) {
         m_gameUI.CleanChats();
      }

      if (m_game == null) {
         FSM.ChangeState("Error", "[StateEndLevel] Can't process the end level logic as our game is null");
         return;
      }

      //HANDLE ENDING OF THE LEVEL (AND TIE BREAKER IF THERE IS ONE)
      m_winningPlayer    = null;
      // Reset before each ranking; m_areScoresEqual starts true and only the ranking can disprove
      // it.
      m_areScoresEqual   = true;
      m_willBeTieBreak   = false;
      if (m_game.CurrLevel != null && m_game.CurrLevel.IsTieBreaker) {
         _endLevelTieBreak();
      }
      else {
         _endLevelNormal();
      }

      //NOTIFY GAME UI ELEMENTS THAT THE LEVEL IS ENDED
      if (m_gameUI != null) {
         m_gameUI.LevelIsEnd(m_game.CurrLevelIndex);
      }

      //SHOW END OF LEVEL OR GAME MESSAGES
      bool isGameOver   = (m_game.CurrLevel != null && m_game.CurrLevel.IsLastLevel) || !m_game.CanStandingsChange(true);
      bool isTBEnd      = m_game.CurrLevel != null && m_game.CurrLevel.IsTieBreaker;
      m_willBeTieBreak  = isGameOver && !isTBEnd && m_game.IsDraw;
      // Order matters: a quit overrides everything, then end-of-game scores, then a draw, then a
      // tie-break result, and finally the normal winner message.
      if (ShouldShowPlayerHasQuit) {
         _showPlayerQuitMessage();
      }
      else if (isGameOver && !isTBEnd) { //game over
         _showGameScores();
      }
      else if (m_areScoresEqual) { //draws
         _showDrawMessage();
      }
      else if (m_game.CurrLevel != null && m_game.CurrLevel.IsTieBreaker) { //tie-breakers
         //if we have positions for everyone, show the tiebreaker scores (so this message doesn't show)
         //if we don't have positions for everyone, show the winning or loosing message
         bool haveAllPositions = true;
         foreach (GamePlayer player in m_game.Players) {
            // A distance of -1 marks a player who never reached the tie-breaker; that, or an
            // absent player, replaces the animated comparison with a plain win or lose message.
            if (player.TieBreakDistPC == -1f || !player.IsPresent) {
               haveAllPositions = false;
               break;
            }
         }

         if (haveAllPositions) {
            _showTiebreakResults();
         }
         else {
            // m_winningPlayer is the closest player, or the first in the standings if nobody reached the target.
            if (m_winningPlayer.IsMainPlayer) {
               _showYouWinTiebreakMessage();
            }
            else {
               _showOpponentWinTiebreakMessage();
            }
         }
      }
      else if (m_winningPlayer.IsMainPlayer) { //winner is main player
         _showYouWinNormalMessage();
      }
      else { //winner is the opponent
         _showOpponentWinNormalMessage();
      }
   }

   private void _endLevelNormal() {
      GamePlayer player = null;
      // Starts at int.MaxValue so the first counted ball becomes the first leader.
      int minShots      = int.MaxValue;
      int i = 0;

      //GATHER EVERYONES STANDINGS
      int count = (m_game.Players != null) ? m_game.Players.Count : 0;
      for (i = 0; i < count; ++i) {
         player = m_game.Players[i];
         if (player != null && player.Ball != null) {
            player.Ball.IsDead = true;
            player.Ball.gameObject.SetActive(false);
            m_endLevelStanding.Add(player.Ball);

            //check for draw
            GamePlayer prevPlayer = i > 0 ? m_game.Players[i-1] : null;
            if (prevPlayer != null && prevPlayer.Ball != null 
                && prevPlayer.Ball.CurrNumShots != player.Ball.CurrNumShots) 
            {
               m_areScoresEqual = false;
            }

            //store the lowest scoring player (if players have the same score, give it to the one with the lower index)
            if (player.Ball.CurrNumShots < minShots) {
               m_winningPlayer = player;
               minShots        = player.Ball.CurrNumShots;
            }
            else if (player.Ball.CurrNumShots == minShots) {
               int playerIndex = m_game.GetPlayerIndex(player);
               int winningPlayerIndex = m_game.GetPlayerIndex(m_winningPlayer);
               if (playerIndex < winningPlayerIndex) {
                  m_winningPlayer = player;
               }
            }
         }
      }

      //PROCESS STANDINGS AND ALLOCATE SCORES
      if (m_areScoresEqual) {
         Debug.Log("[StateEndLevel] All scores are equal, so giving everyone 0");
         for (i = 0; i < count; ++i) {
            player = m_game.Players[i];
            if (player != null) {
               player.SetScoreForLevel(0, m_game.CurrLevelIndex);
            }
         }
      }
      else {
         // Sort relies on Ball's own comparison, so position i in the list is the rank used to
         // look up SCORES[i].
         m_endLevelStanding.Sort();

         int[] SCORES = 
            m_game.TypeAsGameType.NumPlayers() == 2 
            ? PlayerConstants.SCORES_2P 
            : PlayerConstants.SCORES_4P;

         int numPlayers   = m_game.TypeAsGameType.NumPlayers();
         int[] sharedSum  = new int[numPlayers];
         int[] sharedAmt  = new int[numPlayers];
         // For each ranked ball, this sums the rank scores of every ball with the same shot count,
         // itself included, so tied players share those ranks equally; if two balls tie at ranks 1
         // and 2 and SCORES held 3 and 2 there, each gets a sum of 5 over an amount of 2.
         for (i = 0; i < count; ++i) {
            Ball     ball   = m_endLevelStanding[i];
            for (int j = 0; j < count; ++j) {
               Ball otherBall = m_endLevelStanding[j];
               if (otherBall.CurrNumShots == ball.CurrNumShots) {
                  sharedSum[i] += SCORES[j];
                  sharedAmt[i] += 1;
               }
            }
         }

         for (i = 0; i < count; ++i) {
            player = m_endLevelStanding[i].Owner;

            // Integer division rounds down, so 5/2 gives 2; a share that truncates to 0 from a
            // positive sum is raised to 1, so a tied player with any points never ends with none.
            int score = sharedSum[i] / sharedAmt[i];
            if (score == 0 && sharedSum[i] > 0) { //round up if we didn't get 0
               score = 1;
            }

            // A player who has left gets -1 whatever their rank.
            if (player.PlayerHasLeft) {
               score = -1;
            }

            player.SetScoreForLevel(score, m_game.CurrLevelIndex);
         }

         //ASSIGN NEW STARTING PLAYER INDEX
         m_game.StartingPlayerIndex = m_game.GetPlayerIndex(m_winningPlayer);

         string standings = "[StateEndLevel] Final standings for level "
                         + m_game.CurrLevelIndex + ":\n";
         foreach (Ball ball in m_endLevelStanding) {
            standings += "\t" + ball.Owner + " - shots: " + ball.CurrNumShots + ", score: " + ball.Owner.GetScoreForLevel(m_game.CurrLevelIndex) + "\n";
         }
         standings += "New starting player index: " + m_game.StartingPlayerIndex
                    + " (lowest scoring player: " + m_winningPlayer + ")";
         Debug.Log(standings);
      }
   }

   private void _endLevelTieBreak() {
      //the tie breaker is ending, so give out scores based on
      //how close the each player got to the tie breaker hits
      m_areScoresEqual = false;
      GamePlayer player = null;
      float minDistPC   = float.MaxValue;
      int i = 0;

      //GATHER EVERYONES STANDINGS
      int count = (m_game.Players != null) ? m_game.Players.Count : 0;
      for (i = 0; i < count; ++i) {
         player = m_game.Players[i];
         if (player != null && player.Ball != null) {
            player.Ball.IsDead = true;
            player.Ball.gameObject.SetActive(false);

            m_endLevelStanding.Add(player.Ball);

            //store the closest player
            if (player.TieBreakDistPC >= 0 && player.TieBreakDistPC < minDistPC) {
               m_winningPlayer = player;
               minDistPC       = player.TieBreakDistPC;
            }
            else if (player.TieBreakDistPC == minDistPC) {
               //give it to the first player who got there
               int playerIndex = m_game.GetPlayerIndex(player);
               int winningPlayerIndex = m_game.GetPlayerIndex(m_winningPlayer);
               if (playerIndex < winningPlayerIndex) {
                  m_winningPlayer = player;
               }
            }
         }
      }

      //SORT STANDINGS
      m_endLevelStanding.Sort(_sortByTieBreakDist);

      //IF NOBODY REACHED THE TIE BREAKER, THE FIRST IN THE STANDINGS WINS
      if (m_winningPlayer == null && m_endLevelStanding.Count > 0) {
         m_winningPlayer = m_endLevelStanding[0].Owner;
      }

      //SET SCORES FOR EACH PLAYER
      int[] SCORES = 
         m_game.TypeAsGameType.NumPlayers() == 2 
         ? PlayerConstants.SCORES_2P 
         : PlayerConstants.SCORES_4P;
      for (i = 0; i < count; ++i) {
         player = m_endLevelStanding[i].Owner;

         // Unlike a normal level, scores are not shared: each position gets its own SCORES entry,
         // and players who left get -1.
         int score = !player.PlayerHasLeft ? SCORES[i] : -1;
         player.SetScoreForLevel(score, m_game.CurrLevelIndex);
      }

      //ASSIGN NEW STARTING PLAYER INDEX
      m_game.StartingPlayerIndex = m_game.GetPlayerIndex(m_winningPlayer);

      string standings = "[StateEndLevel] Final standings for level "
                        + m_game.CurrLevelIndex + " (tie-breaker):\n";
      foreach (Ball ball in m_endLevelStanding) {
         standings += "\t" + ball.Owner + " - dist: " + ball.Owner.TieBreakDistPC + ", score: " + ball.Owner.GetScoreForLevel(m_game.CurrLevelIndex) + "\n";
      }
      standings += "New starting player index: " + m_game.StartingPlayerIndex
                 + " (closest player: " + m_winningPlayer + ")";
      Debug.Log(standings);
   }

   /// <summary>
   /// Comparison for List.Sort, where a negative result puts a first. Players who left sort after
   /// players still in, and a negative distance sorts after a non-negative one. After that the
   /// smaller distance wins, then the smaller index. Distances 0.2 and 0.5 put the 0.2 player
   /// first; two players at 0.3 are ordered by index.
   /// </summary>
   private int _sortByTieBreakDist(Ball a, Ball b) {
      GamePlayer aPlayer = a.Owner;
      GamePlayer bPlayer = b.Owner;

      //PLAYERS WHO HAVE LEFT ALWAYS GET FURTHEST AWAY
      if (!aPlayer.PlayerHasLeft && bPlayer.PlayerHasLeft) {
         return -1;
      }
      else if (aPlayer.PlayerHasLeft && !bPlayer.PlayerHasLeft) {
         return 1;
      }
      else if (aPlayer.PlayerHasLeft && bPlayer.PlayerHasLeft) {
         return 0;
      }

      float   aDist     = aPlayer.TieBreakDistPC;
      float   bDist     = bPlayer.TieBreakDistPC;

      //PLAYERS WHO DIDN'T REACH THE TIE-BREAKER ALWAYS GET FURTHEST AWAY
      if (aDist >= 0 && bDist < 0) {
         return -1;
      }
      else if (aDist < 0 && bDist >= 0) {
         return 1;
      }

      //IF GOT TO THE TIE BREAKER, PREFER CLOSER TO TIE-BREAKER DETECTOR
      if (aDist < bDist) {
         return -1;
      }
      else if (aDist > bDist) {
         return 1;
      }

      //PREFER SMALLER INDEX
      int aIndex = m_game.GetPlayerIndex(aPlayer);
      int bIndex = m_game.GetPlayerIndex(bPlayer);
      return aIndex < bIndex ? -1 : 1;
   }

   private void _showPlayerQuitMessage() {
      //player quit failsafe
      if (_playerUIMsgFailsafe("player quit")) {
         return;
      }

      //player quit setup
      GamePlayer leavingPlayer = null;
      // Picks the first player who left and isn't the main player to attach to the message; it
      // stays null if there is none.
      foreach (GamePlayer gp in m_game.Players) {
         if (gp.PlayerHasLeft && !gp.IsMainPlayer) {
            leavingPlayer = gp;
            break;
         }
      }

      //show our message
      m_gameUI.PlayerUIMsg.SignalOnHidden += _moveOn;
      m_gameUI.PlayerUIMsg.SetMessage(leavingPlayer, Localise.Get(LocaliseConstants.GAME_MSG_OPPONENT_QUIT));
      m_gameUI.PlayerUIMsg.ShowAndAutoHide(M_MSG_WAIT_TIME);
   }

   private void _showDrawMessage() {
      //draw failsafe
      if (_playerUIMsgFailsafe("draw")) {
         return;
      }

      //show our message
      m_gameUI.PlayerUIMsg.SignalOnHidden += _moveOn;
      m_gameUI.PlayerUIMsg.SetMessage(null, Localise.Get(LocaliseConstants.END_LEVEL_DRAW));
      m_gameUI.PlayerUIMsg.ShowAndAutoHide(M_MSG_WAIT_TIME);
   }

   private void _showYouWinNormalMessage() {
      _showYouWinMessage(Localise.Get(LocaliseConstants.END_LEVEL_MAIN_PLAYER_WIN));
   }

   private void _showYouWinTiebreakMessage() {
      _showYouWinMessage(Localise.Get(LocaliseConstants.GAME_MSG_TIEBREAK_YOU_WIN));
   }

   private void _showYouWinMessage(string msg) {
      // The win sound plays before the failsafe, so it is heard even when the message can't be
      // shown.
      SoundManager.PlaySound(Main.instance.MainSounds.SOUND_WIN_LEVEL, 1);

      //failsafe
      if (_playerUIMsgFailsafe("player win")) {
         return;
      }

      m_gameUI.PlayerUIMsg.SignalOnHidden += _moveOn;
      m_gameUI.PlayerUIMsg.SetMessage(m_winningPlayer, msg);
      m_gameUI.PlayerUIMsg.ShowAndAutoHide(M_MSG_WAIT_TIME);
   }

   private void _showOpponentWinNormalMessage() {
      _showOpponentWinMessage(Localise.Get(LocaliseConstants.END_LEVEL_OPPONENT_PLAYER_WIN));
   }

   private void _showOpponentWinTiebreakMessage() {
      _showOpponentWinMessage(Localise.Get(LocaliseConstants.GAME_MSG_TIEBREAK_OPPONENT_WIN));
   }

   private void _showOpponentWinMessage(string msg) {
      //failsafe
      if (_playerUIMsgFailsafe("opponent win")) {
         return;
      }

      m_gameUI.PlayerUIMsg.SignalOnHidden += _moveOn;
      m_gameUI.PlayerUIMsg.SetMessage(m_winningPlayer, msg);
      m_gameUI.PlayerUIMsg.ShowAndAutoHide(M_MSG_WAIT_TIME);
   }

   private void _showTiebreakResults() {
      //failsafe
      if (m_gameUI != null 
          && m_gameUI.TieBreakUI != null 
          && m_gameUI.TieBreakUI.TieBreakScoreAnim != null) {
         // The panel is activated here and deactivated again in End; its score animation receives
         // every player and calls _moveOn when it hides.
         m_gameUI.TieBreakUI.gameObject.SetActive(true);
         m_gameUI.TieBreakUI.TieBreakScoreAnim.SignalOnHide += _moveOn;
         m_gameUI.TieBreakUI.TieBreakScoreAnim.Players       = m_game.Players;
         m_gameUI.TieBreakUI.TieBreakScoreAnim.Show();
      }
      else {
         Debug.LogError("[StateEndLevel] Can't show the tiebreak results at the end of the "
                      + "level, as our gameUI or TieBreakUI, or TieBreakScoreAnim is null");
         _moveOn();
      }
   }

   private void _showGameScores() {
      //failsafe
      if (m_gameUI != null && m_gameUI.EndGameScore != null) {
         // Only the players at indices 0 and 1 are shown, and a missing one counts as 0; the last
         // argument to SetScores is false when a tie-breaker will follow.
         GamePlayer player0 = m_game.GetPlayerByIndex(0);
         GamePlayer player1 = m_game.GetPlayerByIndex(1);

         int player0Score = player0 != null ? player0.TotalScore : 0;
         int player1Score = player1 != null ? player1.TotalScore : 0;

         m_gameUI.EndGameScore.SignalOnShown          += _onGameScoresShown;
         m_gameUI.EndGameScore.SetScores(player0Score, player1Score, !m_willBeTieBreak);
         m_gameUI.EndGameScore.Show(M_MSG_WAIT_TIME);
      }
      else {
         Debug.LogError("[StateEndLevel] Can't show the end game scores, as our gameUI "
                      + "or EndGameScore is null");
         // Without the panel, this continues as if it had been shown, so the tie-break
         // announcement or _moveOn still happens.
         _onGameScoresShown();
      }
   }

   private void _onGameScoresShown() {
      // The announcement needs the whole UI chain; otherwise the flow ends when the score panel
      // hides.
      bool showTieBreak = m_willBeTieBreak 
                       && m_gameUI != null 
                       && m_gameUI.TieBreakUI != null 
                       && m_gameUI.TieBreakUI.AnnounceUI != null;

      if (m_gameUI != null && m_gameUI.EndGameScore != null) {
         m_gameUI.EndGameScore.SignalOnShown  -= _onGameScoresShown;
         // When a tie-break is announced, _moveOn hangs off the announcement instead, so hiding
         // the score panel does not leave the state twice.
         if (!showTieBreak) {
            m_gameUI.EndGameScore.SignalOnHidden += _moveOn;
         }
         m_gameUI.EndGameScore.Hide();
      }
      else if (!showTieBreak) {
         Debug.LogError("[StateEndLevel] Can't show the tiebreak announce message, as our "
                      + "gameUI or TiebreakAnnounce is null");
         _moveOn();
      }

      if (showTieBreak) {
         m_gameUI.TieBreakUI.gameObject.SetActive(true);
         m_gameUI.TieBreakUI.AnnounceUI.SignalOnHidden += _moveOn;
         m_gameUI.TieBreakUI.AnnounceUI.ShowAndAutoHide(M_MSG_WAIT_TIME);
      }
   }

   /// <summary>
   /// Returns true after logging and moving on when there is no message panel, so callers can
   /// return at once.
   /// </summary>
   private bool _playerUIMsgFailsafe(string msg) {
      if (m_gameUI == null || m_gameUI.PlayerUIMsg == null) {
         Debug.LogError("[StateEndLevel] Can't show the " + msg + " message at the end of the level, as"
                   + " our gameUI or PlayerUIMsg is null");
         _moveOn();
         return true;
      }

      return false;
   }

   private void _moveOn() {
      if (m_game != null) {
         // Shots are reset and the level index advanced before the state changes, so the next
         // state sees the new level; every outcome path ends here, either directly or through a UI
         // signal.
         m_game.ResetPlayerShotsTo(0);
         ++m_game.CurrLevelIndex;
      }

      FSM.ChangeState("DetermineNextState", null);
   }

}
