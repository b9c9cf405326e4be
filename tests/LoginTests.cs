using System.Collections.Generic;
using System.Reflection;
using ObvoVan;
using Xunit;

public class LoginTests
{
	[Fact]
	public void GuestLoginSavesTheKeyAndSessionTheServerIssued()
	{
		using (GameHarness game = new GameHarness())
		{
			game.LoginAsGuest();

			PlayerSave save = Gem.Save.LoadObject<PlayerSave>(PlayerSave.FILE_NAME);
			Assert.Equal(GameHarness.Main.Player.Key, save.UserKey);
			Assert.StartsWith("Player.", save.UserKey);
			Assert.Equal(game.Server.FindAccount(save.UserKey).Token, save.SessionToken);
		}
	}

	[Fact]
	public void SavedSessionReconnectsAsTheSameKeyAndARefusedTokenEndsInTheLoginError()
	{
		using (GameHarness first = new GameHarness())
		{
			first.LoginAsGuest();
			string key = GameHarness.Main.Player.Key;

			// Next runs on the same device (same save and server; the outer harness stops the server).
			// A token the server never issued: refused, the state's can't-connect path, no player.
			GameHarness game = new GameHarness(first.Server, first.DataPath);
			CConnectResponse refused = CConnectResponse.NONE;
			GameHarness.Main.CatapultConnect.SignalCantConnect += r => refused = r;
			game.ConnectWithSavedSession("not-issued");
			LoginUIController login = StateHooks.Screen<LoginUIController>();
			GameHarness.Main.CurrUIController = login;
			Assert.True(game.RunUntil(() => refused != CConnectResponse.NONE));
			Assert.Equal(CConnectResponse.FAIL_USER_COULDNT_AUTH_INVALID_CREDS, refused);
			Assert.EndsWith("Player ID: " + first.Server.FindAccount(key).GolfUID, login.TxtInfo.text);
			game.RunFrames(2);
			Assert.Equal("ConnectCatapult", Gem.FSM.CurrState.Name);
			Assert.Null(GameHarness.Main.Player);
			Assert.False(Gem.Catapult.IsConnected);

			// The saved session as issued: accepted as the same player.
			game = new GameHarness(first.Server, first.DataPath);
			game.ConnectWithSavedSession();
			Assert.True(game.RunUntil(() => game.States.Contains("GetGameData")), string.Join(" > ", game.States));
			Assert.Equal(key, GameHarness.Main.Player.Key);
			Assert.Equal(first.Server.FindAccount(key).Token, PlayerSave.Get().SessionToken);
		}
	}

	[Fact]
	public void GameDataFillsLocalDBTheBonusIsAddedAndADroppedGameIsRejoined()
	{
		using (GameHarness first = new GameHarness())
		{
			first.RunUntil(() => Gem.FSM.CurrState != null && Gem.FSM.CurrState.Name == "Init");
			Gem.FSM.ChangeState("ConnectCatapult", new ConnectCatapultData());
			Assert.True(first.RunUntil(() => GameHarness.Main.Player != null));
			string key = GameHarness.Main.Player.Key;
			long money = GameHarness.Main.Player.MoneyPrimary;

			// Joins a game against the AI (asked before AskForBonus, so answered before it). Without the
			// next scenes' UI, the state after GetGameData soon ends in Error -> Disconnect: the
			// checks are made as AskForBonus's answer reaches StateHome, frames before that.
			Game joined = null;
			GameHarness.Main.CatapultGame.FindOrCreateGame("Course.Rio", null, g => joined = g);
			FieldInfo showBonus = typeof(StateHome).GetField("m_shouldShowBonus", BindingFlags.Instance | BindingFlags.NonPublic);
			Assert.True(first.RunUntil(() => (bool)showBonus.GetValue(Gem.FSM.GetState<StateHome>())));
			Assert.NotNull(joined);
			Assert.Equal(new[] { "Course.Tutorial", "Course.Training", "Course.Miami", "Course.Paris", "Course.Rio" }, Gem.LocalDB.GetByLocation<Course>("Course.").ConvertAll(c => c.Key));
			Assert.Equal(4, Gem.LocalDB.GetByLocation<StoreProduct>("StoreProduct.").Count);
			Assert.Equal(8, Gem.LocalDB.GetByLocation<InGameProduct>("InGameProduct.").Count);
			Assert.Equal(4, Gem.LocalDB.GetByLocation<GameAchievement>("GameAchievement.").Count);
			Assert.Equal(new[] { 1, 2, 3 }, Gem.LocalDB.GetByLocation<League>("League.").ConvertAll(l => l.LeagueNum));
			Assert.Equal(1, GameHarness.Main.Player.Stats.Stats1v3.Type);
			// The gift StateHome shows on that answer, taken as its button does.
			Assert.True(Gem.Catapult.Publish(ServerEventnames.GET_BONUS));

			// The connection drops (the app is killed) with the game on; the next login rejoins it, and
			// the player has the bonus.
			GameHarness game = new GameHarness(first.Server, first.DataPath);
			Assert.True(game.RunUntil(() => first.Server.FindAccount(key).DroppedGameKey == joined.Key));
			game.ConnectWithSavedSession();
			Assert.True(game.RunUntil(() => GameHarness.Main.Player != null && GameHarness.Main.Player.CurrGame != null), string.Join(" > ", game.States));
			Assert.Equal(joined.Key, GameHarness.Main.Player.CurrGame.Key);
			Assert.True(GameHarness.Main.Player.CurrGame.IsRejoiningGame);
			Assert.Null(GameHarness.Main.Player.DroppedConnectionGameKey);
			Assert.Equal(joined.Key, first.Server.FindAccount(key).Game.Key);
			Assert.True(GameHarness.Main.Player.LastDailyBonusTS > 0);
			Assert.True(GameHarness.Main.Player.MoneyPrimary > money - joined.Course.EntryFee);
		}
	}

	[Fact]
	public void AnOlderVersionTakesTheBadVersionPathMaintenanceAndAServerCloseGoThroughDisconnectToInit()
	{
		using (GameHarness first = new GameHarness())
		{
			// An older client: refused at Version, the state's bad-version branch (no disconnect state).
			string version = CatapultConstants.VERSION;
			CConnectResponse response = CConnectResponse.NONE;
			try
			{
				CatapultConstants.VERSION = "1.0.0";
				first.RunUntil(() => Gem.FSM.CurrState != null && Gem.FSM.CurrState.Name == "Init");
				GameHarness.Main.CatapultConnect.SignalCantConnect += r => response = r;
				Gem.FSM.ChangeState("ConnectCatapult", new ConnectCatapultData());
				Assert.True(first.RunUntil(() => response != CConnectResponse.NONE));
			}
			finally { CatapultConstants.VERSION = version; }
			Assert.Equal(CConnectResponse.FAIL_BAD_VERSION_CLIENT_OLDER, response);
			first.RunFrames(2);
			Assert.Equal("ConnectCatapult", Gem.FSM.CurrState.Name);

			// Signed in, then a Maintenance push, handed to the client in that frame (CClient.SimulateEvent,
			// as its socket does): over the socket it can land in the same frame as the bonus answer, whose
			// state change the FSM would keep instead. Then signed in again, and the server closes.
			Assert.Equal(new[] { CDisconnectReason.MAINTENANCE }, SignInThen(first, () => Gem.Catapult.SimulateEvent("Maintenance")));
			Assert.Equal(new[] { CDisconnectReason.FROM_SERVER }, SignInThen(first, first.Server.Stop));
		}
	}

	[Fact]
	public void FacebookSignInLinkingAGuestAndAFacebookPlayersSessionEachEndInTheirFailureBranch()
	{
		using (GameHarness first = new GameHarness())
		{
			// Sign-in from the login screen (StateInit's Facebook button): refused, back to Init.
			first.RunUntil(() => Gem.FSM.CurrState != null && Gem.FSM.CurrState.Name == "Init");
			Gem.FSM.ChangeState("ConnectFacebook", "ConnectCatapult");
			Assert.True(first.RunUntil(() => Gem.FSM.CurrState.Name == "Init" && Gem.FSM.PrevState.Name == "ConnectFacebook"));
			Assert.False(GameHarness.Main.Social.IsLoggedIn);
			Assert.False(Gem.Catapult.IsConnected);

			// A guest links to Facebook (Settings' button) as soon as signed in, before the game data:
			// refused, back to the state before it, still connected with the guest's session.
			Gem.FSM.ChangeState("ConnectCatapult", new ConnectCatapultData());
			first.RunFrames(1);
			GameHarness.Main.CatapultConnect.SignalOnPlayer += p => Gem.FSM.ChangeState("LinkToFacebook");
			Assert.True(first.RunUntil(() => Gem.FSM.PrevState.Name == "LinkToFacebook"), string.Join(" > ", first.States));
			Assert.Equal("ConnectCatapult", Gem.FSM.CurrState.Name);
			Assert.Null(DisconnectedManager.NEXT_STATE_NAME);
			string key = GameHarness.Main.Player.Key;
			Assert.Equal(key, PlayerSave.Get().UserKey);
			Assert.True(Gem.Catapult.IsConnected);
			// No friend waits to be added (StateConnectFacebook sends AddFriend for any key that isn't null).
			Assert.Null(PlayerSave.Get().FriendKeyToAdd);

			// A Facebook player's saved session: signed in, then the Facebook sign-in is refused while
			// connected -> LogoutFacebook: disconnected, the session cleared, back to Init.
			first.Server.FindAccount(key).FacebookID = "fb-1";
			GameHarness game = new GameHarness(first.Server, first.DataPath);
			game.ConnectWithSavedSession();
			Assert.True(game.RunUntil(() => game.States.Contains("LogoutFacebook") && Gem.FSM.CurrState.Name == "Init" && !Gem.Catapult.IsConnected), string.Join(" > ", game.States));
			Assert.Equal(new[] { "ConnectCatapult", "ConnectFacebook", "LogoutFacebook" }, game.States.GetRange(game.States.IndexOf("ConnectCatapult"), 3));
			Assert.False(PlayerSave.Get().IsValid);
		}
	}

	// A new run signs in as a guest, does what is given once the connection has taken the server's Auth
	// answer (in that frame, so no answer to the game data can change the state in it), and returns the
	// disconnect reasons the FSM went through until it was back at Init.
	static List<CDisconnectReason> SignInThen(GameHarness first, System.Action action)
	{
		GameHarness game = new GameHarness(first.Server, first.DataPath);
		game.RunUntil(() => Gem.FSM.CurrState != null && Gem.FSM.CurrState.Name == "Init");
		Gem.FSM.ChangeState("ConnectCatapult", new ConnectCatapultData());
		game.RunFrames(1);
		Gem.Catapult.SignalOnConnect += r => action();
		List<CDisconnectReason> reasons = new List<CDisconnectReason>();
		Gem.FSM.SignalOnStateChanged += (prev, curr) => { if (curr is StateDisconnect) reasons.Add(((StateDisconnect)curr).DisconnectReason); };
		Assert.True(game.RunUntil(() => reasons.Count > 0 && Gem.FSM.CurrState.Name == "Init"), string.Join(" > ", game.States));
		return reasons;
	}
}
