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
}
