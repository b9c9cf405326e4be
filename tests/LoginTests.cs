using ObvoVan;
using Xunit;

public class LoginTests
{
	[Fact]
	public void J2_GuestLoginSavesTheKeyAndSessionTheServerIssued()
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
	public void J3_SavedSessionReconnectsAsTheSameKeyAndARefusedTokenEndsInTheLoginError()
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
			ConnectWithSavedSession(game, "not-issued");
			Assert.True(game.RunUntil(() => refused != CConnectResponse.NONE));
			Assert.Equal(CConnectResponse.FAIL_USER_COULDNT_AUTH_INVALID_CREDS, refused);
			game.RunFrames(2);
			Assert.Equal("ConnectCatapult", Gem.FSM.CurrState.Name);
			Assert.Null(GameHarness.Main.Player);
			Assert.False(Gem.Catapult.IsConnected);

			// The saved session as issued: accepted as the same player.
			game = new GameHarness(first.Server, first.DataPath);
			ConnectWithSavedSession(game);
			Assert.True(game.RunUntil(() => game.States.Contains("GetGameData")), string.Join(" > ", game.States));
			Assert.Equal(key, GameHarness.Main.Player.Key);
			Assert.Equal(first.Server.FindAccount(key).Token, PlayerSave.Get().SessionToken);
		}
	}

	// StateInit's branch for a valid saved session, once StateInit has read the save (its login screen
	// isn't written); a token given replaces the saved one in memory only.
	static void ConnectWithSavedSession(GameHarness game, string token = null)
	{
		Assert.True(game.RunUntil(() => GameHarness.Main.SessionNum != -1));
		PlayerSave save = PlayerSave.Get();
		Assert.True(save.IsValid);
		if (token != null) save.SessionToken = token;
		Gem.FSM.ChangeState("ConnectCatapult", new ConnectCatapultData { PlayerSave = save });
	}
}
