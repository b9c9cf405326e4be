using static ObvoVan.Gem;
using UnityEngine;

/// <summary>
/// Handles what happens when an end of shot happens: either we handle from our side,
/// or we wait for an end of shot DTO coming to us from another player, and process it.
/// </summary>
public class StateEndShot : ObvoVan.State {
   private Game m_game;
   private bool m_canMoveOn;

   public StateEndShot() 
      : base ("EndShot") {
   }

   override public void Destroy() {
      base.Destroy();
      End();
   }

   override public void Begin(object arg) {
      m_game = Main.instance.Player.CurrGame;
      if (m_game == null) {
         FSM.ChangeState("Error", "[StateEndShot] We can't end the shot as we don't have a current game");
         return;
      }
      // Listens for leaves all through this state so that a departing shooter cannot stall it.
      m_game.SignalOnPlayerLeft += _onPlayerLeft;

      //WAIT UNTIL OPPONENT STOPS OUR END OF SHOT
      m_canMoveOn = false;

      //HANDLE END OF SHOT
      if (!m_game.TypeAsGameType.ShouldUseNetwork()) { //no network, notify everyone's by ball state changed
         // Offline, only the main player's shot in an AI game is reported; every other offline
         // shot moves on at once.
         if (m_game.TypeAsGameType.IsAI() && m_game.CurrPlayer.IsMainPlayer) {
            _handleMyEndShot();
         }
         else {
            m_canMoveOn = true;
         }
      }
      else if (m_game.CurrPlayer.IsMainPlayer) {
         _handleMyEndShot();
      }
      else {
         _handleOpponentEndShot();

         //make sure we're not missing any end of shots because our game was in background
         if (!m_game.CurrPlayer.IsPresent) {
            _onPlayerLeft(m_game.CurrPlayer, m_game.CurrPlayerIndex);
         }
      }
   }

   override public void End() {
      if (m_game != null) {
         m_game.SignalOnPlayerLeft        -= _onPlayerLeft;
         m_game.SignalOnPlayerEndShot     -= _onOpponentEndShot;
      }

      m_game = null;
   }

   override public void Update() {
      // The move waits for Update and for no pending state change, so the handlers never change
      // state while they are running.
      if (m_canMoveOn && FSM.NextState == null) {
         _moveOn();
      }
   }

   private void _handleMyEndShot() {
      Main.instance.CatapultGame.PlayerEndShot(m_game.Key, m_game.FixBallStates());
      m_canMoveOn = true;
   }

   private void _handleProxyEndShot(string proxyPlayerKey) {
      // Reports the dropped player's shot for them, along with how many players are still present.
      Main.instance.CatapultGame.PlayerEndShotProxy(m_game.Key, m_game.FixBallStates(), proxyPlayerKey, m_game.NumPresentPlayers);
   }

   private void _handleOpponentEndShot() {
      //WAIT FOR THE OPPONENT END SHOT TO HAPPEN
      m_game.SignalOnPlayerEndShot += _onOpponentEndShot;
      
      //maybe the end of shot already came?
      if (m_game.HasEndShotDTO) {
         _onOpponentEndShot();
      }
   }

   private void _onOpponentEndShot() {
      // Unsubscribes first so that a later DTO signal cannot process a second shot in this state.
      m_game.SignalOnPlayerEndShot -= _onOpponentEndShot;
      m_canMoveOn = true;

      //get our first end shot DTO and update our ball states
      NotifyEndShotDTO endShotDTO = m_game.GetFirstEndShotDTO();
      if (endShotDTO != null) {
         m_game.UpdateBallStatesFromServer(endShotDTO.BallStates);
         endShotDTO.Destroy();
      }
   }

   private void _onPlayerLeft(GamePlayer gamePlayer, int oldPlayerIndex) {
      // Only a leave by the player whose shot is pending matters here.
      if (m_game == null || m_game.CurrPlayer != gamePlayer || !Main.HasInstance || Main.instance.Player == null) { //the other player left
         return;
      }

      //when we're counting on them to stop sending us ball states
      if (gamePlayer.PlayerHasDroppedConnection && Main.instance.Player.IsDroppedPlayersProxy) { //but our proxy can take over
		   _handleProxyEndShot(gamePlayer.Key);
      }
      else if (gamePlayer.PlayerHasLeft) { //the other player left the game
         m_canMoveOn = true;
      }
   }

   private void _moveOn() {
      if (m_game != null) {
         // The turn moves to the next player before the state changes.
         m_game.UpdateCurrPlayerIndex();
         FSM.ChangeState("DetermineNextState");
      }
   }
}
