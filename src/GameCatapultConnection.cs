using UnityEngine;
using ObvoVan;
using System.Collections.Generic;

public class GameCatapultConnection
{
	public bool HasEndGameError;

	public delegate void SignalOnFindOrCreateGameHandler(Game game);
	public event SignalOnFindOrCreateGameHandler SignalOnFindOrCreateGame;

	public delegate void SignalOnRejoinGameHandler(Game game);
	public event SignalOnRejoinGameHandler SignalOnRejoinGame;
	public delegate void SignalOnEndGameErrorHandler();
	public event SignalOnEndGameErrorHandler SignalOnEndGameError;

	private NotifyPlayerActionDTO m_notifyActionDTO;
	private NotifyEndShotDTO m_notifyEndShotDTO;

	private NotifyPlayerJoinedDTO m_notifyPlayerJoinedDTO;
	private NotifyPlayerLeftDTO m_notifyPlayerLeftDTO;
	private ResyncGameDTO m_resyncGameDTO;
	private string m_invitationGameRefusedKey;

	// Constructor/Destructor
	//-----------------------------------------------

	public GameCatapultConnection()
	{
		// signals
		_addCatapultSignals();

		// dtos
		m_notifyEndShotDTO = new NotifyEndShotDTO();
		m_notifyActionDTO = new NotifyPlayerActionDTO();
	}

	/// <summary>
	/// Unhooks both connection and game callbacks before releasing DTOs so no handler runs against
	/// cleared state.
	/// </summary>
	public void Destroy()
	{
		// signals
		_removeCatapultSignals();
		_removeGameSignals();

		// dtos
		if(m_notifyActionDTO != null) {
			m_notifyActionDTO.Destroy();
		}
		if(m_notifyEndShotDTO != null) {
			m_notifyEndShotDTO.Destroy();
		}

		// clear
		_clearGameDTOs();
		SignalOnFindOrCreateGame = null;
		SignalOnRejoinGame = null;
		SignalOnEndGameError = null;

		// reference
		m_notifyActionDTO = null;
		m_notifyEndShotDTO = null;

		m_notifyPlayerJoinedDTO = null;
		m_notifyPlayerLeftDTO = null;
		m_resyncGameDTO = null;
	}

	// Public helper methods
	//-----------------------------------------------

	public void FindOrCreateGame(string courseKey, string friendKey, SignalOnFindOrCreateGameHandler callback = null)
	{
		// add callback
		if(callback != null) {
			SignalOnFindOrCreateGame += callback;
		}

		// clear game dtos
		_clearGameDTOs();

		//build dto
		FindOrCreateGameDTO dto = new FindOrCreateGameDTO();
		dto.CourseKey = courseKey;
		dto.FriendKey = friendKey;

		// publish
		Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.game.FindOrCreateGame", dto, _onFindOrCreateGame);
	}

	public void RejoinGame(string gameKey, SignalOnRejoinGameHandler callback = null)
	{
		// add callback
		if(callback != null) {
			SignalOnRejoinGame += callback;
		}

		// clear game dtos
		_clearGameDTOs();

		// publish
		Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.game.RejoinGame", gameKey, _onRejoinGame);
	}

	public void RespondToInvitationGame(string gameKey, bool hasAccepted, SignalOnFindOrCreateGameHandler callback = null)
	{
		// add callback
		if(callback != null) {
			SignalOnFindOrCreateGame += callback;
		}
	
		//build dto
		RespondToInvitationGameDTO dto = new RespondToInvitationGameDTO ();
		dto.GameKey = gameKey;
		dto.HasAccepted = hasAccepted;

		// publish
		Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.game.RespondToInvitationGame", dto, _onFindOrCreateGame);
	}

	public void PlayerIsReady(string gameKey, GameStateType gameStateType)
	{
		// build dto
		PlayerIsReadyDTO dto = new PlayerIsReadyDTO();
		dto.GameKey = gameKey;
		dto.GameStateType = (int)gameStateType;

		// publish event
		Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.game.PlayerIsReady", dto, null);
	}

	public void PlayerPlaceBall(string gameKey, Vec3Int ballPos)
	{
		// build dto
		m_notifyActionDTO.PlaceBall(gameKey, ballPos);

		// publish event
		Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.game.notify.NotifyPlayerAction", m_notifyActionDTO, null);
	}

	public void PlayerAimBall(string gameKey, Vec3Int ballDir, int forcePCI)
	{
		// build dto
		m_notifyActionDTO.AimBall(gameKey, ballDir, forcePCI);

		// publish event
		Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.game.notify.NotifyPlayerAction", m_notifyActionDTO, null);
	}

	public void PlayerShootBall(string gameKey, Vec3Int ballDir, int force, List<BallState> ballStates)
	{
		// build dto
		m_notifyActionDTO.ShootBall(gameKey, ballDir, force, ballStates);

		// publish event
		Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.game.notify.NotifyPlayerAction", m_notifyActionDTO, null);
	}

	public void PlayerEndShot(string gameKey, List<BallState> ballStates)
	{
		// build dto
		m_notifyEndShotDTO.EndShot(gameKey, ballStates);

		// publish event
		Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.game.notify.NotifyEndShot", m_notifyEndShotDTO, null);
	}

	public void PlayerEndShotProxy(string gameKey, List<BallState> ballStates, string proxyPlayerKey, int numPresentPlayers)
	{
		// when not using the network, it has to be simulated as the actual player - and not use the member variable, since that's what we store in the queue
		bool shouldSimulateEvent = numPresentPlayers <= 1;
		// The simulated path gets a fresh DTO because the shared m_notifyEndShotDTO may still be
		// referenced by a queued event, and a simulated event must not be overwritten by the next
		// shot.
		NotifyEndShotDTO dto = shouldSimulateEvent ? new NotifyEndShotDTO() : m_notifyEndShotDTO;

		// build dto
		dto.EndShotProxy(gameKey, ballStates, proxyPlayerKey, shouldSimulateEvent);

		// publish event
		if(shouldSimulateEvent) {
			Gem.Catapult.SimulateEvent("com.obvovan.microgolfmulti.server.event.game.notify.NotifyEndShot", dto, proxyPlayerKey);
		} else {
			Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.game.notify.NotifyEndShot", dto, null);
		}
	}

	public void PlayerTimeout(string gameKey, bool wasAiming)
	{
		// build dto
		m_notifyActionDTO.Timeout(gameKey, wasAiming);

		// publish event
		Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.game.notify.NotifyPlayerAction", m_notifyActionDTO, null);
	}

	public void PlayerTimeoutProxy(string gameKey, string proxyPlayerKey, int numPresentPlayers)
	{
		// when not using the network, it has to be simulated as the actual player - and not use the member variable, since that's what we store in the queue
		bool shouldSimulateEvent = numPresentPlayers <= 1;
		// Same split as the end-shot proxy: one or zero present players means the event is
		// simulated locally with its own DTO, otherwise the shared action DTO is published to the
		// server.
		NotifyPlayerActionDTO dto = shouldSimulateEvent ? new NotifyPlayerActionDTO() : m_notifyActionDTO;

		// build dto
		dto.TimeoutProxy(gameKey, proxyPlayerKey);

		// publish event
		if(numPresentPlayers > 1) {
			Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.game.notify.NotifyPlayerAction", dto, null);
		} else {
			Gem.Catapult.SimulateEvent("com.obvovan.microgolfmulti.server.event.game.notify.NotifyPlayerAction", dto, proxyPlayerKey);
		}
	}

	public void PlayerSendChatMsg(string gameKey, GameType gameType, ChatMsgType chatMsgType)
	{
		// A null game key sends nothing; the room-chat overload has no such check.
		if(gameKey == null) {
			return;
		}

		// build dto
		NotifyChatDTO dto = new NotifyChatDTO();
		dto.GameKey = gameKey;
		dto.ChatMsgType = (int)chatMsgType;

		// publish event
		if(gameType.ShouldUseNetwork()) {
			Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.game.Chat", dto, null);
		} else if(gameType.IsAI()) {
			// For AI games the message is looped back locally under the player's GolfUID, or -1
			// when there is no player.
			dto.GolfUID = Main.instance.Player != null ? Main.instance.Player.GolfUID : -1;
			Gem.Catapult.SimulateEvent("com.obvovan.microgolfmulti.server.event.game.notify.NotifyChat", dto, gameKey);
		}
	}

	public void PlayerSendChatMsg(string gameKey, GameType gameType, ChatMsgType chatMsgType, List<string> playersID, bool fromAI = false)
	{
		// build dto
		NotifyChatPlayersRoomDTO dto = new NotifyChatPlayersRoomDTO();
		dto.IsForSimulation = gameType.IsAI();
		dto.ChatMsgType = (int)chatMsgType;
		dto.AddPlayersKeys(playersID);

		// publish event
		if(gameType.ShouldUseNetwork()) {
			Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.game.ChatPlayersRoom", dto, null);
		} else if(gameType.IsAI()) {
			// Messages sent on behalf of the AI use -1 as GolfUID so they are not shown as the
			// player's own.
			dto.GolfUID = Main.instance.Player != null && !fromAI ? Main.instance.Player.GolfUID : -1;
			Gem.Catapult.SimulateEvent("com.obvovan.microgolfmulti.server.event.game.ChatPlayersRoom", dto, null);
		}
	}

	public void EndGame(string gameKey, List<int> scores, List<string> scoreKeys, EndGameReason reason)
	{
		// Populate our DTO
		EndGameDTO dto = new EndGameDTO();
		dto.GameKey = gameKey;
		dto.EndReason = (int)reason;
		dto.AddScores(scores, scoreKeys);

		Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.game.EndGame", dto, null);
	}

	public void LeaveGame(string gameKey, EndGameReason reason)
	{
		LeaveGameDTO dto = new LeaveGameDTO();
		dto.GameKey = gameKey;
		dto.Reason = (int)reason;
		Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.game.LeaveGame", dto, _onLeaveGame);
	}

	public void SendGameResync(Game game, string forPlayerKey)
	{
		// populate our DTO
		ResyncGameDTO dto = new ResyncGameDTO();
		dto.GameKey = game.Key;
		dto.ForPlayerKey = forPlayerKey;
		dto.GameResync = game.ToGameResync();

		Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.game.resync.ResyncGame", dto, null);
	}

	// Private Signal Handler helper method
	//-----------------------------------------------

	private void _addCatapultSignals()
	{
		if(!Gem.HasInstance || Gem.Catapult == null) {
			return;
		}

		// just add the signals without checking for duplicates if there are none
		_removeCatapultSignals();

		// disconnection
		Gem.Catapult.SignalOnDisconnectCleanUp += _onCatapultDisconnectCleanUp;

		// connection
		if(Gem.Catapult.IsConnected) {
			// When already connected the connect handler is run at once instead of waiting for a
			// signal that will not come.
			_onCatapultConnect(CConnectResponse.OK);
		} else {
			Gem.Catapult.SignalOnConnect += _onCatapultConnect;
		}
	}

	private void _removeCatapultSignals()
	{
		if(Gem.HasInstance && Gem.Catapult != null) {
			Gem.Catapult.SignalOnConnect -= _onCatapultConnect;
			Gem.Catapult.SignalOnDisconnectCleanUp -= _onCatapultDisconnectCleanUp;
		}
	}

	private void _addGameSignals()
	{
		// Game callbacks are dropped before being re-added so repeated connects never register a
		// topic twice.
		_removeGameSignals();

		// chat messages
		Gem.Catapult.AddCallback("com.obvovan.microgolfmulti.server.event.game.notify.NotifyChat", _onNotifyChat, false);
		Gem.Catapult.AddCallback("com.obvovan.microgolfmulti.server.event.game.ChatPlayersRoom", _onNotifyChatPlayersRoom, false);

		// end shot
		Gem.Catapult.AddCallback("com.obvovan.microgolfmulti.server.event.game.notify.NotifyEndShot", _onNotifyEndShot, false);

		// other things happening
		Gem.Catapult.AddCallback("com.obvovan.microgolfmulti.server.event.game.notify.NotifyGameFinished", _onNotifyGameFinished, false);
		Gem.Catapult.AddCallback("com.obvovan.microgolfmulti.server.event.game.notify.NotifyMoveOn", _onNotifyMoveOn, false);
		Gem.Catapult.AddCallback("com.obvovan.microgolfmulti.server.event.game.notify.NotifyPlayerAction", _onNotifyPlayerAction, false);
		Gem.Catapult.AddCallback("com.obvovan.microgolfmulti.server.event.game.notify.NotifyPlayerJoined", _onNotifyPlayerJoined, false);
		Gem.Catapult.AddCallback("com.obvovan.microgolfmulti.server.event.game.notify.NotifyPlayerRejoined", _onNotifyPlayerRejoined, false);
		Gem.Catapult.AddCallback("com.obvovan.microgolfmulti.server.event.game.notify.NotifyPlayerLeft", _onNotifyPlayerLeft, false);
		Gem.Catapult.AddCallback("com.obvovan.microgolfmulti.server.event.game.EndGame", _onEndGame, false);

		// friend game invitation
		Gem.Catapult.AddCallback("com.obvovan.microgolfmulti.server.event.game.notify.NotifyInvitedGame", _onNotifyInvitedGame, false);
		Gem.Catapult.AddCallback("com.obvovan.microgolfmulti.server.event.game.notify.NotifyInvitedGameRescind", _onNotifyInvitedGameRescind, false);
		Gem.Catapult.AddCallback("com.obvovan.microgolfmulti.server.event.game.notify.NotifyInvitedGameRefusal", _onNotifyInvitedGameRefusal, false);

		// resync, triggered when another player is reconnecting
		Gem.Catapult.AddCallback("com.obvovan.microgolfmulti.server.event.game.resync.ResyncGame", _onReceiveGameResync, false);
	}

	private void _removeGameSignals()
	{
		if(Gem.HasInstance && Gem.Catapult != null) {
			// chat messages
			Gem.Catapult.RemoveCallback("com.obvovan.microgolfmulti.server.event.game.notify.NotifyChat");
			Gem.Catapult.RemoveCallback("com.obvovan.microgolfmulti.server.event.game.ChatPlayersRoom");

			// end shot
			Gem.Catapult.RemoveCallback("com.obvovan.microgolfmulti.server.event.game.notify.NotifyEndShot");

			// other things happening
			Gem.Catapult.RemoveCallback("com.obvovan.microgolfmulti.server.event.game.notify.NotifyGameFinished");
			Gem.Catapult.RemoveCallback("com.obvovan.microgolfmulti.server.event.game.notify.NotifyMoveOn");
			Gem.Catapult.RemoveCallback("com.obvovan.microgolfmulti.server.event.game.notify.NotifyPlayerAction");
			Gem.Catapult.RemoveCallback("com.obvovan.microgolfmulti.server.event.game.notify.NotifyPlayerJoined");
			Gem.Catapult.RemoveCallback("com.obvovan.microgolfmulti.server.event.game.notify.NotifyPlayerRejoined");
			Gem.Catapult.RemoveCallback("com.obvovan.microgolfmulti.server.event.game.notify.NotifyPlayerLeft");
			Gem.Catapult.RemoveCallback("com.obvovan.microgolfmulti.server.event.game.EndGame");

			// invitations
			Gem.Catapult.RemoveCallback("com.obvovan.microgolfmulti.server.event.game.notify.NotifyInvitedGame");
			Gem.Catapult.RemoveCallback("com.obvovan.microgolfmulti.server.event.game.notify.NotifyInvitedGameRescind");
			Gem.Catapult.RemoveCallback("com.obvovan.microgolfmulti.server.event.game.notify.NotifyInvitedGameRefusal");

			// resync
			Gem.Catapult.RemoveCallback("com.obvovan.microgolfmulti.server.event.game.resync.ResyncGame");
		}
	}

	private void _onCatapultConnect(CConnectResponse response)
	{
		// Game callbacks are only registered on an OK response; any other response leaves them
		// unregistered until a later connect.
		if(response == CConnectResponse.OK) {
			// game events
			_addGameSignals();
		}
	}

	private void _onCatapultDisconnectCleanUp()
	{
		// reattach catapult connection
		_removeGameSignals();
		_addCatapultSignals();
	}

	// Private helper methods
	//-----------------------------------------------

	private void _clearGameDTOs()
	{
		if(m_notifyPlayerJoinedDTO != null) {
			m_notifyPlayerJoinedDTO.Destroy();
			m_notifyPlayerJoinedDTO = null;
		}

		if(m_notifyPlayerLeftDTO != null) {
			m_notifyPlayerLeftDTO.Destroy();
			m_notifyPlayerLeftDTO = null;
		}

		if(m_resyncGameDTO != null) {
			m_resyncGameDTO.Destroy();
			m_resyncGameDTO = null;
		}

		m_invitationGameRefusedKey = null;
	}

	private void _applyGameDTOs(Game game)
	{
		if(game == null) {
			return;
		}

		// NotifyPlayerJoined can come before the game, so if it's the case, add that player
		if(m_notifyPlayerJoinedDTO != null && game.Key == m_notifyPlayerJoinedDTO.GameKey) {
			Debug.LogWarning("[GameCatapultConnection] Got a game from the server, and we've already received a NotifyPlayerJoined - adding the player");
			game.AddPlayer(m_notifyPlayerJoinedDTO.GamePlayer, m_notifyPlayerJoinedDTO.Index);
			m_notifyPlayerJoinedDTO.Destroy();
			m_notifyPlayerJoinedDTO = null;
		}

		// NotifyPlayerLeft can come before the game, so if it's the case, remove that player
		if(m_notifyPlayerLeftDTO != null && game.Key == m_notifyPlayerLeftDTO.GameKey) {
			Debug.LogWarning("[GameCatapultConnection] Got a game from the server, and we've already received a NotifyPlayerLeft - removing the player");
			game.RemovePlayer(m_notifyPlayerLeftDTO.GamePlayerKey, (EndGameReason)m_notifyPlayerLeftDTO.Reason, (GameStateType)m_notifyPlayerLeftDTO.NewStateType, m_notifyPlayerLeftDTO.NewPlayerOrder, m_notifyPlayerLeftDTO.IsDroppedConnection, m_notifyPlayerLeftDTO.ProxyGamePlayerKey);
			m_notifyPlayerLeftDTO.Destroy();
			m_notifyPlayerLeftDTO = null;
		}

		// Resync can come before the game, so if it's the case, rejoin the game
		if(m_resyncGameDTO != null && game.Key == m_resyncGameDTO.GameKey) {
			// The resync is handed over without a log, unlike the other held events, and the
			// stored DTO is released once copied onto the game.
			game.GameResync = m_resyncGameDTO.GameResync;
			m_resyncGameDTO.Destroy();
			m_resyncGameDTO = null;
		}

		// Invitation refusal can come before the game, so update the game if it's the case
		if(m_invitationGameRefusedKey != null && game.Key == m_invitationGameRefusedKey) {
			Debug.LogWarning("[GameCatapultConnection] Got a game from the server, and we've already received a NotifyInvitedGameRefusal for it - updating the game");
			game.WasInvitationGameRefused = true;
			m_invitationGameRefusedKey = null;
		}
	}

	// Private Catapult Event Handler helper method
	//-----------------------------------------------

	private void _onFindOrCreateGame(CEventDTO dto)
	{
		Game game = null;

		if(dto.Attachment != null && dto.Validate<Game>(true, true)) {
			game = (Game)dto.Attachment;
			dto.Attachment = null;
		} else {
			CError error = dto.Error;
			if(error != null && error.TypeEnum == CErrorType.MAINTENANCE) {
				Debug.LogWarning("[GameCatapultConnection] When looking for a game, we got a server under maintenance signal, so triggering a disconnect");
				// remove the callback because it will be reused later
				SignalOnFindOrCreateGame = null;
				// trigger a disconnect from maintenance
				Main.instance.DisconnectForMaintenance();
				// Returning here skips _onReceiveGameFromServer, so HasEndGameError is left
				// unchanged on maintenance.
				return;
			}
		}

		// error is handled by the NetworkManager

		_onReceiveGameFromServer(game, false);
	}

	private void _onRejoinGame(CEventDTO dto)
	{
		Game game = null;

		if(dto.Validate<Game>(true, true)) {
			game = (Game)dto.Attachment;
			dto.Attachment = null;
		}

		// error is handled by the NetworkManager

		_onReceiveGameFromServer(game, true);
	}

	private void _onReceiveGameFromServer(Game game, bool isRejoin)
	{
		// Every game reply, success or failure, resets the end-game error flag so a previous
		// match's error does not leak into this one.
		HasEndGameError = false;
		if(game != null) {
			_applyGameDTOs(game);
		}

		if(isRejoin) {
			if(SignalOnRejoinGame != null) {
				// Handlers are one-shot: the event is cleared right after firing, so callers
				// passing a callback get exactly one answer per request.
				SignalOnRejoinGame(game);
				SignalOnRejoinGame = null;
			}
		} else {
			if(SignalOnFindOrCreateGame != null) {
				// A null game is still delivered to the handlers, which is how callers learn that
				// the request failed.
				SignalOnFindOrCreateGame(game);
				SignalOnFindOrCreateGame = null;
			}
		}
	}

	private void _onNotifyChat(CEventDTO dto)
	{
		if(!dto.Validate<NotifyChatDTO>(true, true)) {
			return;
		}

		// check game
		Game game = Main.instance.Player.CurrGame;
		if(game == null || game.Key != dto.Origin) {
			Debug.LogError("[GameCatapultConnection] Got notified of a player has send a msg on a game " + dto.Origin + ", but it's not our player's current game (" + game + ")");
			return;
		}

		NotifyChatDTO notifyChatDTO = (NotifyChatDTO)dto.Attachment;
		game.AddChatMsg((ChatMsgType)notifyChatDTO.ChatMsgType, notifyChatDTO.GolfUID);
	}

	private void _onNotifyChatPlayersRoom(CEventDTO dto)
	{
		if(!dto.Validate<NotifyChatPlayersRoomDTO>(true, true)) {
			return;
		}

		if(Main.HasInstance && Main.instance.Player != null) {
			NotifyChatPlayersRoomDTO notifyChatDTO = (NotifyChatPlayersRoomDTO)dto.Attachment;
			if(Main.instance.CurrUIController is PlayersRoomUIController) {
				((PlayersRoomUIController)Main.instance.CurrUIController).AddChatMsg((ChatMsgType)notifyChatDTO.ChatMsgType, notifyChatDTO.GolfUID);
			}
		}
	}

	private void _onNotifyEndShot(CEventDTO dto)
	{
		NotifyEndShotDTO endShotDTO = null;

		if(dto.Validate<NotifyEndShotDTO>(true, true)) {
			// grab DTO
			endShotDTO = (NotifyEndShotDTO)dto.Attachment;

			// remove reference so it won't get destroyed (since it's stored in the queue)
			dto.Attachment = null;
		}

		// check originator
		Game game = Main.instance.Player.CurrGame;
		if(game == null || endShotDTO == null || endShotDTO.GameKey != game.Key) {
			Debug.LogError("[GameCatapultConnection] Got notified that a player has finished their shot, but it's not the player's current game (" + (endShotDTO != null ? endShotDTO.GameKey : null) + " vs " + game + ")");
			return;
		}

		// we're waiting for a resync, so drop any more messages here
		if(game.IsRejoiningSpectator) {
			Debug.Log("[GameCatapultConnection] Ignoring the NotifyEndShotDTO as we're rejoining the game, but we don't have our resync object yet");
			return;
		}

		game.AddEndShotDTO(endShotDTO);
	}

	private void _onNotifyGameFinished(CEventDTO dto)
	{
		// on error it should simply stop the player - it doesn't seem right to quit the game since the other player still has to finish theirs.....
		if(!dto.Validate<NotifyGameFinishedDTO>(true, true)) {
			// A finished notification that fails validation stops this player through the end-game
			// error signal rather than quitting the match.
			HasEndGameError = true;
			if(SignalOnEndGameError != null) {
				SignalOnEndGameError();
			}
			return;
		}

		// DTO + player
		NotifyGameFinishedDTO notifyDTO = (NotifyGameFinishedDTO)dto.Attachment;
		Player player = Main.instance.Player;

		// Store new amount of XP
		player.Stats = notifyDTO.PlayerStats;
		player.CurrXP = notifyDTO.NewXPAmount;

		// Store new amount of money
		if(notifyDTO.MoneyWonType == 0) {
			player.MoneyPrimary = notifyDTO.NewMoneyAmount;
		} else {
			player.MoneySecondary = notifyDTO.NewMoneyAmount;
		}

		// Update my victories and defeats count with the opponents
		int nbResults = (notifyDTO.ScoreKeys != null && notifyDTO.FinalPositions != null) ? notifyDTO.ScoreKeys.Count : 0;
		for(int i = 0; i < nbResults; i += 1) {
			// Opponents without a final position are ranked last
			int finalPos = i < notifyDTO.FinalPositions.Count ? notifyDTO.FinalPositions[i] : int.MaxValue;
			// Equal positions count as neither a victory nor a defeat, which also skips the
			// player's own entry if it appears in ScoreKeys.
			if(notifyDTO.FinalPosition < finalPos) {
				player.Friends.UpdateVictoriesAgainst(notifyDTO.ScoreKeys[i]);
			} else if(notifyDTO.FinalPosition > finalPos) {
				player.Friends.UpdateDefeatsAgainst(notifyDTO.ScoreKeys[i]);
			}
		}

		// Set current game finished info, if it's the player's actual game
		if(player.CurrGame != null && player.CurrGame.Key == notifyDTO.GameKey) {
			player.CurrGame.GameFinishedInfoDTO = notifyDTO;

			//remove reference to dto so it don't get destroyer (since it's store in the game)
			dto.Attachment = null;
		}
	}

	private void _onEndGame(CEventDTO dto)
	{
		// validate, but we don't really care about the content - all this tells us is to stop the ongoing activity
		dto.Validate();

		HasEndGameError = true;
		if(SignalOnEndGameError != null) {
			SignalOnEndGameError();
		}
	}

	private void _onNotifyMoveOn(CEventDTO dto)
	{
		// release dto
		if(!dto.Validate<NotifyMoveOnDTO>(true, true)) {
			return;
		}

		// check originator
		Game game = Main.instance.Player.CurrGame;
		if(game == null || game.Key != dto.Origin) {
			Debug.LogError("[GameCatapultConnection] Got notified that the game " + dto.Origin + " should move on, but it's not our player's current game (" + game + ")");
			return;
		}

		// get the results DTO
		NotifyMoveOnDTO notifyMoveOnDTO = (NotifyMoveOnDTO)dto.Attachment;

		// make sure the game state type is valid
		if(!((GameStateType)notifyMoveOnDTO.StateType).IsValid()) {
			Debug.LogError("[GameCatapultConnection] Got notified that the game " + game + " should move on, but the returned game state type (" + notifyMoveOnDTO.StateType + ") isn't valid");
			return;
		}

		// if the game isn't full, ignore the event
		if(!game.IsFull) {
			Debug.LogError("[GameCatapultConnection] Got notified that the game " + game + " should move on, but we don't have the right amount of players, doing nothing");
			return;
		}

		game.StateType = notifyMoveOnDTO.StateType;
	}

	private void _onNotifyPlayerAction(CEventDTO dto)
	{
		// release dto
		if(!dto.Validate<NotifyPlayerActionDTO>(true, true)) {
			return;
		}

		// retrieve the action DTO
		NotifyPlayerActionDTO notifyActionDTO = (NotifyPlayerActionDTO)dto.Attachment;

		// check that we're benig proxied, in which case we have to use the simulated player's keys
		string originKey = notifyActionDTO.ProxyPlayerKey != null ? notifyActionDTO.ProxyPlayerKey : dto.Origin;

		// check game
		Game game = Main.instance.Player.CurrGame;
		if(game == null || game.Key != notifyActionDTO.GameKey) {
			Debug.LogError("[GameCatapultConnection] Got notified of a player action, but the game " + notifyActionDTO.GameKey + " isn't our current game (" + game + ")");
			return;
		}

		// we're waiting for a resync, so drop any more messages here
		if(game.IsRejoiningSpectator) {
			Debug.Log("[GameCatapultConnection] Ignoring " + (PlayerActionType)notifyActionDTO.ActionType + " as we're rejoining the game, but we don't have our resync object yet");
			return;
		}

		// Check Action Type
		// We don't apply the action directly, but instead put it in the pending action queue in case the shot is already occurring
		if( notifyActionDTO.ActionType == (int)PlayerActionType.PLACE_BALL ) {
			game.ActionQueue.PlaceBall(originKey, notifyActionDTO.PosOrDir);
		} else if( notifyActionDTO.ActionType == (int)PlayerActionType.AIM_BALL ) {
			game.ActionQueue.AimBall(originKey, notifyActionDTO.PosOrDir, notifyActionDTO.Force);
		} else if( notifyActionDTO.ActionType == (int)PlayerActionType.SHOOT_BALL ) {
			game.ActionQueue.ShootBall(originKey, notifyActionDTO.PosOrDir, notifyActionDTO.Force, notifyActionDTO.BallStates);
		} else if( notifyActionDTO.ActionType == (int)PlayerActionType.TIMEOUT ) {
			game.ActionQueue.Timeout(originKey, notifyActionDTO.WasAiming);
		} else {
			Debug.LogError("[GameCatapultConnection] Got notified of a player action, but the action type (" + notifyActionDTO.ActionType + ") is unsupported");
			return;
		}
	}

	private void _onNotifyPlayerJoined(CEventDTO dto)
	{
		// release dto
		if(!dto.Validate<NotifyPlayerJoinedDTO>(true, true)) {
			return;
		}

		// find the game
		Player player = Main.instance.Player;
		Game game = player.CurrGame;
		if(game == null || game.Key != dto.Origin) {
			if(game != null) {
				Debug.LogError("[GameCatapultConnection] Got notified of a player joining the game " + dto.Origin + ", but it's not our player's current game (" + game + ") - ignoring");
			} else {
				// store it for later
				Debug.LogWarning("[GameCatapultConnection] Got notified of a player joining the game " + dto.Origin + ", but we don't have a current game yet - storing");
				// Only one pending join is held; a second join before the game arrives replaces
				// the first without destroying it.
				NotifyPlayerJoinedDTO localDto = (NotifyPlayerJoinedDTO)dto.Attachment;
				localDto.GameKey = dto.Origin;
				m_notifyPlayerJoinedDTO = localDto;

				//remove reference to dto so it don't get destroyed (since it's store in the game)
				dto.Attachment = null;
			}

			return;
		}

		// get new player
		NotifyPlayerJoinedDTO notifyJoinDTO = (NotifyPlayerJoinedDTO)dto.Attachment;

		// add new player
		game.AddPlayer(notifyJoinDTO.GamePlayer, notifyJoinDTO.Index);
	}

	private void _onNotifyPlayerRejoined(CEventDTO dto)
	{
		// release dto
		if(!dto.Validate<string>(true, true)) {
			return;
		}

		// get player key
		string playerKey = (string)dto.Attachment;

		// check game
		Player player = Main.instance.Player;
		Game game = player.CurrGame;
		if(game == null || game.Key != dto.Origin) {
			Debug.LogError("[GameCatapultConnection] Got a NotifyPlayerRejoined event, but it's not for our current game");
			return;
		}

		// add player
		game.AddPlayerRejoining(playerKey);
	}

	private void _onNotifyPlayerLeft(CEventDTO dto)
	{
		// release dto
		if(!dto.Validate<NotifyPlayerLeftDTO>(true, true)) {
			return;
		}

		// check game
		Player player = Main.instance.Player;
		Game game = player.CurrGame;

		NotifyPlayerLeftDTO notifyLeftDTO = (NotifyPlayerLeftDTO)dto.Attachment;
		// The state type is checked before the game, so an invalid leave event is dropped even if
		// it would have been stored.
		if(!((GameStateType)notifyLeftDTO.NewStateType).IsValid()) {
			Debug.LogError("[GameCatapultConnection] Got notified of a player leaving the game " + game + ", but the new state type (" + notifyLeftDTO.NewStateType + ") isn't valid");
			return;
		}

		if(game == null || game.Key != dto.Origin) {
			if(game != null) {
				Debug.LogError("[GameCatapultConnection] Got notified of a player leaving the game " + dto.Origin + ", but it's not our player's current game (" + game + ") - ignoring");
			} else {
				// store it for later
				Debug.LogWarning("[GameCatapultConnection] Got notified of a player leaving the game " + dto.Origin + ", but we don't have a current game yet - storing");

				// As with joins, only the latest pending leave is kept.
				NotifyPlayerLeftDTO localDto = notifyLeftDTO;
				localDto.GameKey = dto.Origin;
				m_notifyPlayerLeftDTO = localDto;

				//remove reference to dto so it don't get destroyed (since it's store in the game)
				dto.Attachment = null;
			}

			return;
		}

		game.RemovePlayer(notifyLeftDTO.GamePlayerKey, (EndGameReason)notifyLeftDTO.Reason, (GameStateType)notifyLeftDTO.NewStateType, notifyLeftDTO.NewPlayerOrder, notifyLeftDTO.IsDroppedConnection, notifyLeftDTO.ProxyGamePlayerKey);
	}

	private void _onLeaveGame(CEventDTO dto)
	{
		// release dto
		LeaveGameRetDTO leaveGameRetDTO = null;
		if(dto.Validate<LeaveGameRetDTO>(true, true)) {
			leaveGameRetDTO = (LeaveGameRetDTO)dto.Attachment;
		}
		// error is handled by the NetworkManager

		// update player atributes
		if(Main.HasInstance && Main.instance.Player != null && leaveGameRetDTO != null) {
			Main.instance.Player.MoneyPrimary = leaveGameRetDTO.MoneyPrimary;
			Main.instance.Player.MoneySecondary = leaveGameRetDTO.MoneySecondary;
			// Quit stats and money are only applied when the reply validated; a failed leave
			// changes nothing here.
			Main.instance.Player.Stats.UpdateQuitStats((GameType)leaveGameRetDTO.Type, leaveGameRetDTO.HasGameStarted);
		}
	}

	private void _onNotifyInvitedGame(CEventDTO dto)
	{
		// release dto
		if(!dto.Validate<NotifyInvitedGameDTO>(true, true)) {
			return;
		}

		if(Main.HasInstance && Main.instance.Player != null) {
			// add invited game to the player
			Main.instance.Player.AddInvitedGame((NotifyInvitedGameDTO)dto.Attachment);

			// remove reference to dto so it don't get destroyed (since it's store in the game)
			dto.Attachment = null;
		}
	}

	private void _onNotifyInvitedGameRescind(CEventDTO dto)
	{
		// release dto
		if(!dto.Validate<string>(true, true)) {
			return;
		}

		if(Main.HasInstance && Main.instance.Player != null) {
			// remove invited game to the player
			Main.instance.Player.RemoveInvitedGame((string)dto.Attachment, EndInvitationReason.RESCIND);
		}
	}

	private void _onNotifyInvitedGameRefusal(CEventDTO dto)
	{
		// release dto
		if(!dto.Validate<string>(true, true)) {
			return;
		}

		// get game key
		string gameKey = (string)dto.Attachment;

		// find the game
		if(Main.HasInstance && Main.instance.Player != null && Main.instance.Player.CurrGame != null && Main.instance.Player.CurrGame.Key == gameKey) {
			// set the invitation refusal on that game
			Main.instance.Player.CurrGame.WasInvitationGameRefused = true;
		} else {
			// store it for later
			Debug.LogWarning("[GameCatapultConnection] Got an invited game refusal event for game " + gameKey + ", but it's not our current game; stocking");
			// Stored whenever the current game does not match, including when a different game is
			// current; only one pending refusal key is held.
			m_invitationGameRefusedKey = gameKey;
		}
	}

	private void _onReceiveGameResync(CEventDTO dto)
	{
		if(!Main.HasInstance || Main.instance.Player == null) {
			return;
		}
		// quit the game if there's nothing to resync with, or if it's our resync call (CLIENT_ROLLBACK)
		if(!dto.Validate<ResyncGameDTO>(true, true) || dto.Origin == Main.instance.Player.Key) {
			// if it's just that the player we sent the resync request to isn't present anymore, keep going you know
			if(dto.Error == null || dto.Error.TypeEnum != CErrorType.GAME_RESYNCED_NO_OTHER_PLAYER_PRESENT) {
				Debug.LogError("[GameCatapultConnection] Got the ResyncGame event, but there was a problem, or we sent the original event - quitting the game");
				_quitGame();
			} else {
				Debug.LogWarning("[GameCatapultConnection] Got the ResyncGame event, but the player that we sent it to isn't present in the game");
			}

			return;
		}

		// get DTO
		ResyncGameDTO resyncDTO = (ResyncGameDTO)dto.Attachment;

		// make sure it's our resync
		if(resyncDTO.ForPlayerKey != Main.instance.Player.Key) {
			Debug.LogError("[GameCatapultConnection] Got the ResyncGame event, but it's not for us");
			return;
		}

		// find the game
		Game game = Main.instance.Player.CurrGame;
		if(game == null || game.Key != resyncDTO.GameKey) {
			if(game != null) {
				Debug.LogError("[GameCatapultConnection] Got the ResyncGame event for game " + resyncDTO.GameKey + ", but we already have a game (" + game.Key + ") - ignoring");
			} else if(game == null) {
				// assume that it comes before we register it
				Debug.LogWarning("[GameCatapultConnection] Got the ResyncGame event, but we don't have a game yet - storing");
				m_resyncGameDTO = resyncDTO;

				//remove reference to dto so it don't get destroyed (since it's store in the game)
				dto.Attachment = null;
			}

			return;
		}

		game.GameResync = resyncDTO.GameResync;

		//remove reference to dto so it don't get destroyed (since it's store in the game)
		dto.Attachment = null;
	}

	// Private helper method
	//-----------------------------------------------

	private void _quitGame()
	{
		// Quit any ongoing game
		if(Main.HasInstance && Main.instance.Player != null && Main.instance.Player.CurrGame != null) {
			Main.instance.Player.QuitGame(EndGameReason.CLIENT_ERROR);
		}
	}
}
