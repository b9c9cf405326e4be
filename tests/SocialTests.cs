// Friends, challenges and invitations through the game's own connections and Player, with a
// second player signed in through the game's own client.
using System.Collections.Generic;
using ObvoVan;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SocialTests
{
	/// <summary>
	/// Prefix of every server event name; Listen and Send append a suffix such as "user.AddFriend"
	/// to it.
	/// </summary>
	const string EVENT = "com.obvovan.microgolfmulti.server.event.";

	/// <summary>
	/// Read on each access from GameHarness.Main, the main object of the game under test.
	/// </summary>
	static Player Player { get { return GameHarness.Main.Player; } }

	/// <summary>
	/// The other player: the game's own client (CClient) on an object of its own, signed in as a new guest.
	/// It keeps the last attachment of each event it was told to listen to.
	/// </summary>
	sealed class Friend
	{
		public readonly CClient Client;
		/// <summary>
		/// Keyed by the suffix given to Listen, so a later event with the same suffix replaces the
		/// earlier attachment.
		/// </summary>
		public readonly Dictionary<string, object> Received = new Dictionary<string, object>();

		public Friend(GameHarness game)
		{
			Client = new GameObject("Friend's client").AddComponent<CClient>();
			// Another device: this device's scene changes don't reach it.
			Object.DontDestroyOnLoad(Client);
			Client.Version = CatapultConstants.VERSION;
			CConnectParams connect = new CConnectParams(CatapultConstants.GAME_ROOT_CONTEXT, CatapultConstants.IP, CatapultConstants.Ports);
			// Registers a new account with no name and a generated password; the test fails here
			// if no User arrives.
			connect.AuthUsingRegister(null, CEntityUtil.GeneratePassword());
			Client.Connect(connect);
			Assert.True(game.RunUntil(() => Client.User != null));
			// Its Player hooks its friend list to this process's friend connection; the other device's wouldn't.
			((Player)Client.User).Friends.Destroy();
		}

		public string Key { get { return Client.User.Key; } }
		public long GolfUID { get { return ((Player)Client.User).GolfUID; } }

		public void Listen(string serverEvent)
		{
			Client.AddCallback(EVENT + serverEvent, dto => { Received[serverEvent] = dto.Attachment; dto.Attachment = null; });
		}

		public void Send(string serverEvent, object data)
		{
			// Listening first means a reply under the same event name is recorded, which is how
			// the second test waits on "game.LeaveGame".
			Listen(serverEvent);
			Client.Publish(EVENT + serverEvent, data);
		}
	}

	[Fact]
	public void FriendsLoadSearchByIDAddTheirStatusAndRemove()
	{
		using (GameHarness game = new GameHarness())
		{
			game.LoginToHome();
			Friend other = new Friend(game);
			other.Listen("user.AddFriend");
			PlayerFriends friends = Player.Friends;
			UserDB users = GameHarness.Main.UserDB;

			// Counting loads and waiting for exactly one shows the list has loaded before
			// HasFriends is checked.
			int loads = 0;
			friends.SignalOnLoadFriends += () => loads++;
			friends.LoadFriends();
			Assert.True(game.RunUntil(() => loads == 1));
			Assert.False(friends.HasFriends);

			UserDTO found = null;
			users.SignalOnGetUser += user => found = user;
			// Looks the other player up by GolfUID alone; the returned UserDTO is the object
			// checked again after they disconnect.
			users.GetUserFromServer(null, null, other.GolfUID, false);
			Assert.True(game.RunUntil(() => found != null));
			Assert.Equal(other.Key, found.Key);
			Assert.True(found.IsConnected);

			UserDTO added = null;
			friends.SignalOnAddFriend += friend => added = friend;
			// The players' room after a game adds its opponent this way, and says so.
			PlayersRoomUIController room = new GameObject("Players' room").AddComponent<PlayersRoomUIController>();
			room.UIMessageInfo = StateHooks.Screen<UIMessageDisplayer>();
			StateHooks.SetField(room, "m_btnInviteFriend", new GameObject("Add friend").AddComponent<Button>());
			friends.SignalOnAddFriend += friend => StateHooks.Call(room, "_onCheckAddFriend", friend);
			friends.AddFriend(found.Key);
			// Waits for both sides: the local signal and the push reaching the other client.
			Assert.True(game.RunUntil(() => added != null && other.Received.ContainsKey("user.AddFriend")));
			Assert.Same(found, added);
			// The room's message begins with the friend's display nickname and a space.
			Assert.StartsWith(PlayerNicknameUtil.GetNicknameForDisplay(added) + " ", room.UIMessageInfo.TxtInfo.text);
			Assert.True(friends.HasFriend(other.Key));
			// The push carries the adding player's DTO, and the server's account lists exactly the
			// other key.
			Assert.Equal(Player.Key, ((UserDTO)other.Received["user.AddFriend"]).Key);
			Assert.Equal(new[] { other.Key }, game.Server.FindAccount(Player.Key).Friends);

			// Nullable so that null means the signal hasn't fired yet, apart from a reported
			// false.
			bool? changed = null;
			users.SignalOnUserStatusesUpdated += hasChanged => changed = hasChanged;
			other.Client.Disconnect();
			Assert.True(game.RunUntil(() => !game.Server.FindAccount(other.Key).Online));
			// Asked only after the server marks the account offline; found then reads not
			// connected, so the update changes the DTO fetched earlier.
			users.UpdateUserStatuses(new List<string> { other.Key });
			Assert.True(game.RunUntil(() => changed != null));
			Assert.True(changed);
			Assert.False(found.IsConnected);

			string removed = null;
			friends.SignalOnRemoveFriend += key => removed = key;
			friends.RemoveFriend(other.Key);
			Assert.True(game.RunUntil(() => removed != null));
			Assert.Equal(other.Key, removed);
			Assert.False(friends.HasFriend(other.Key));
			// Removal is checked locally, through the signal, and on the server's account.
			Assert.Empty(game.Server.FindAccount(Player.Key).Friends);
		}
	}

	[Fact]
	public void AFriendsChallengeIsReceivedAndDeclinedThenChallengingThemSendsThemTheInvitation()
	{
		using (GameHarness game = new GameHarness())
		{
			game.LoginToHome();
			Friend other = new Friend(game);
			other.Listen("game.notify.NotifyInvitedGame");
			other.Listen("game.notify.NotifyInvitedGameRefusal");

			// The other player asks for a game on Course.Miami naming this player as friend, which
			// arrives here as one invited game.
			other.Send("game.FindOrCreateGame", new FindOrCreateGameDTO { CourseKey = "Course.Miami", FriendKey = Player.Key });
			Assert.True(game.RunUntil(() => Player.InvitedGames.Count == 1));
			NotifyInvitedGameDTO invitation = Player.GetFirstInvitedGame();
			string theirGame = invitation.GameKey;
			Assert.Equal(other.Key, invitation.From.Key);
			Assert.Equal("Course.Miami", invitation.CourseKey);

			bool declined = false;
			Player.SignalOnGameLoadFail += () => declined = true;
			// Declining is both the server response and removing the invitation locally; the other
			// side then receives the game key as the refusal's attachment.
			Player.RespondToInvitationGame(theirGame, false);
			Player.RemoveInvitedGame(theirGame, EndInvitationReason.DECLINE);
			Assert.True(game.RunUntil(() => declined && other.Received.ContainsKey("game.notify.NotifyInvitedGameRefusal")));
			Assert.Equal(theirGame, other.Received["game.notify.NotifyInvitedGameRefusal"]);
			Assert.Empty(Player.InvitedGames);
			Assert.Null(Player.CurrGame);
			// Declining leaves MoneyPrimary at 500; it drops to 400 once this player's own
			// challenge is created.
			Assert.Equal(500, Player.MoneyPrimary);

			// The other player withdraws from the game it created, and the recorded reply shows it
			// left before being challenged.
			other.Send("game.LeaveGame", new LeaveGameDTO { GameKey = theirGame, Reason = (int)EndGameReason.WITHDRAW });
			Assert.True(game.RunUntil(() => other.Received.ContainsKey("game.LeaveGame")));

			// Challenging by the other key sets CurrGame's FriendKey and pushes them an invitation
			// for that game, sent from this player.
			Player.FindServerGame(Gem.LocalDB.Get<Course>("Course.Miami"), other.Key);
			Assert.True(game.RunUntil(() => Player.CurrGame != null && other.Received.ContainsKey("game.notify.NotifyInvitedGame")));
			NotifyInvitedGameDTO sent = (NotifyInvitedGameDTO)other.Received["game.notify.NotifyInvitedGame"];
			Assert.Equal(other.Key, Player.CurrGame.FriendKey);
			Assert.Equal(Player.CurrGame.Key, sent.GameKey);
			Assert.Equal(Player.Key, sent.From.Key);
			Assert.Equal(400, Player.MoneyPrimary);
		}
	}
}
