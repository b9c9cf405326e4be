/*
 * Builds notification DTOs on behalf of AI players and passes each one to
 * Gem.Catapult.SimulateEvent along with a notify event name and a key. Joins and chat are keyed by
 * the game key.
 */
using System;
using ObvoVan;

/*
 * Fake catapult connection for the AIs
 */
public class AIFakeCatapultConnection
{
    public AIFakeCatapultConnection() {}

    public void JoinGame(AIPlayer player, Game game)
    {
        NotifyPlayerJoinedDTO dto = new NotifyPlayerJoinedDTO();
        dto.GamePlayer = player;
        // Index is the count of game.Players at the moment of the call. For example, it is 2 when
        // two players are listed, so calling this before or after the AI is added to that list
        // changes the value.
        dto.Index = game.Players.Count;

        Gem.Catapult.SimulateEvent("com.obvovan.microgolfmulti.server.event.game.notify.NotifyPlayerJoined", dto, game.Key);
    }

    public void NotifyAction(NotifyPlayerActionDTO dto, String aiPlayerKey)
    {
        // Unlike JoinGame and Chat, this event is keyed by the AI player's key rather than by a
        // game key.
        Gem.Catapult.SimulateEvent("com.obvovan.microgolfmulti.server.event.game.notify.NotifyPlayerAction", dto, aiPlayerKey);
    }

    public void Chat(Game game, Int64 golfUID, ChatMsgType type)
    {
        NotifyChatDTO chatDTO = new NotifyChatDTO();
        chatDTO.GameKey = game.Key;
        chatDTO.ChatMsgType = (int)type;
        chatDTO.GolfUID = golfUID;

        Gem.Catapult.SimulateEvent("com.obvovan.microgolfmulti.server.event.game.notify.NotifyChat", chatDTO, game.Key);
    }
}
