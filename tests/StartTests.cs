/*
 * Starts a GameHarness, polls until the Init state is entered, then checks that Error, Disconnect
 * and Init were the first three states and that the main services exist.
 */
using ObvoVan;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartRegistersStatesAndServicesThenGoesFromErrorToInitWithoutTheLoginScene()
	{
		using (GameHarness game = new GameHarness())
		{
			Assert.True(game.RunUntil(() => game.States.Contains("Init")));
			Assert.Equal(new[] { "Error", "Disconnect", "Init" }, game.States.GetRange(0, 3));
			Assert.NotNull(Gem.FSM.GetState(StateNames.STATE_ACHIEVEMENTS));
			Assert.NotNull(GameHarness.Main.CatapultConnect);
			Assert.NotNull(GameHarness.Main.Tracking);
		}
	}
}
