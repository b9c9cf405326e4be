/*
 * Tests the game's profile, achievement, XP-level and ranking code. The first three tests log in
 * through GameHarness, push server events or call the game's connection objects, run frames until
 * a condition holds, and then read the player, the states' private fields through StateHooks, or
 * the server's copy of the account. The last three tests need no connection and check the rules on
 * their own: XP level thresholds, league level ranges, the ordering of ranking rows, and
 * achievement levels and merges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using ObvoVan;
using UnityEngine;
using Xunit;

public class ProfileTests
{
	[Fact]
	public void BallBoughtUnlocksAnAchievementWhoseGiftIsRedeemedAndCredited()
	{
		using (GameHarness game = new GameHarness())
		{
			game.LoginToHome();
			Player player = GameHarness.Main.Player;
			StateAchievements state = Gem.FSM.GetState<StateAchievements>();
			// Connects the achievements' redeem signal to the Achievements state's private
			// handler, so that the server's redeem reply reaches that state.
			StateHooks.Listen(player.Achievements, "SignalOnRedeemAchievement", state, "_onRedeemAchievement");
			List<PlayerAchievement> unlocked = new List<PlayerAchievement>();
			player.Achievements.SignalOnNewAchievement += unlocked.Add;

			player.Achievements.GetAllAchievementsProgress();
			// Progress is fetched first, and the test waits until the BALLS_OWNED entry exists;
			// the achievement unlocked later is then checked to be that same object, not a new
			// one.
			Assert.True(game.RunUntil(() => player.Achievements.GetAchievementProgress(AchievementType.BALLS_OWNED) != null));
			GameHarness.Main.CatapultPurchase.PurchaseInGameItem(Gem.LocalDB.Get<InGameProduct>("InGameProduct.SkinGreen"), false);
			// Buying the green skin brings BALLS_OWNED to a count of 1, which passes its first
			// level and raises SignalOnNewAchievement.
			Assert.True(game.RunUntil(() => unlocked.Count > 0));
			PlayerAchievement balls = unlocked[0];
			Assert.Equal(AchievementType.BALLS_OWNED, balls.Type);
			Assert.Equal(1, balls.CurrentCount);
			Assert.Same(player.Achievements.GetAchievementProgress(AchievementType.BALLS_OWNED), balls);
			Assert.Equal(1, player.Achievements.GetUnredeemedCount());

			long before = player.MoneySecondary;
			// Calls the state's private click handler the way its button would, passing the
			// achievement to redeem.
			StateHooks.Call(state, "_onClickRedeemAchievement", balls);
			Assert.True(game.RunUntil(() => balls.GetCurrLevel() == 1));
			// Redeeming level 1 credits one unit of secondary money, and the client's balance must
			// equal the server account's.
			Assert.Equal(before + 1, player.MoneySecondary);
			Assert.Equal(player.MoneySecondary, game.Server.FindAccount(player.Key).MoneySecondary);
			Assert.Equal(0, player.Achievements.GetUnredeemedCount());
		}
	}

	[Fact]
	public void ProfileShowsWinRatioAndLevelAndItsXPBarFollowsTheXPWon()
	{
		using (GameHarness game = new GameHarness())
		{
			game.LoginToHome();
			Player player = GameHarness.Main.Player;
			Assert.Equal(1, player.CurrLevel);
			// With 3 1v1 games and numFinalPositions [2,1], the profile below shows 2 victories
			// and a 66% ratio. Two of three is 66.7%, so the shown ratio is cut off, not rounded.
			JObject stats = JObject.Parse("{class:'com.obvovan.microgolfmulti.server.model.user.PlayerStats',totalMoneyPrimaryWon:40,stats1v1:{numGames:3,numFinalPositions:[2,1]}}");
			StateHooks.Push(game, "game.notify.NotifyGameFinished", "event.game.notify.dto.NotifyGameFinishedDTO", new JObject { ["gameKey"] = "Game.9", ["newXPAmount"] = 300, ["newMoneyAmount"] = 540, ["playerStats"] = stats });
			Assert.True(game.RunUntil(() => player.CurrXP == 300));
			// 300 XP lies between 250 and 850, the span of level 3.
			Assert.Equal(3, player.CurrLevel);

			ProfileUIController profile = StateHooks.Screen<ProfileUIController>();
			GameHarness.Main.CurrUIController = profile;
			Gem.FSM.ChangeState("Profile");
			Assert.True(game.RunUntil(() => profile.TxtRatio.text.Length > 0));
			Assert.Equal("66%", profile.TxtRatio.text);
			Assert.Equal("2", profile.TxtVictories.text);
			Assert.Equal("40", profile.TxtTotalPrimaryMoney.text);
			Assert.Equal("3", profile.XPBarDisplayer.TxtLevel.text);
			Transform bar = profile.XPBarDisplayer.ImageBarXP.transform;
			// Level 3 spans 600 XP and 300 is 50 into it. The test expects the bar's x scale to be
			// 1 - 50/600 ≈ 0.917.
			Assert.Equal(1 - 50f / 600, bar.localScale.x, 3);

			StateHooks.Push(game, "game.notify.NotifyGameFinished", "event.game.notify.dto.NotifyGameFinishedDTO", new JObject { ["gameKey"] = "Game.10", ["newXPAmount"] = 550, ["newMoneyAmount"] = 540, ["playerStats"] = stats });
			Assert.True(game.RunUntil(() => player.CurrXP == 550));
			Assert.Equal(0.5f, player.CurrXPPC);
			// 550 XP is 300 of that level's 600, so CurrXPPC is 0.5. The test runs frames until
			// the bar's scale drops below 0.6 rather than checking it at once.
			Assert.True(game.RunUntil(() => bar.localScale.x < 0.6f));
		}
	}

	[Fact]
	public void WorldCountryFriendsAndLastSeasonLeagueRankingsComeInRankingOrder()
	{
		using (GameHarness game = new GameHarness())
		{
			game.LoginToHome();
			Player player = GameHarness.Main.Player;
			List<string> keys = new List<string>();
			// The world ranking comes back by primary money (Ann 900, Cid 700, the player, Bob
			// 100). Country is used for the country ranking, which keeps only the two US accounts
			// besides the player.
			foreach (object[] p in new[] { new object[] { "Ann", 900, 300, "FR" }, new object[] { "Bob", 100, 0, "US" }, new object[] { "Cid", 700, 5000, "US" } })
			{
				StandInServer.Account a = game.Server.AddAccount((string)p[0]);
				a.MoneyPrimary = (int)p[1];
				a.XP = (int)p[2];
				a.Country = (string)p[3];
				keys.Add(a.Key);
			}
			StateRanking state = Gem.FSM.GetState<StateRanking>();
			RankingCatapultConnection ranking = GameHarness.Main.CatapultRanking;
			// The state keeps each reply in a private field named "m_players" + slot + "Ranking";
			// this waits until that field is set and returns it.
			Func<string, List<PlayerRankingDTO>> load = (slot) =>
			{
				Assert.True(game.RunUntil(() => StateHooks.Field<List<PlayerRankingDTO>>(state, "m_players" + slot + "Ranking") != null));
				return StateHooks.Field<List<PlayerRankingDTO>>(state, "m_players" + slot + "Ranking");
			};

			StateHooks.Listen(ranking, "SignalOnGetPlayersRanking", state, "_onGetPlayersRanking");
			ranking.GetWorldRanking(true);
			List<PlayerRankingDTO> world = load("CurrentWorld");
			Assert.Equal(new[] { "Ann", "Cid", player.GolfNickname, "Bob" }, world.Select(r => r.GolfNickname));
			Assert.Equal(new[] { 1, 2, 3, 4 }, world.Select(r => r.Ranking));
			PlayerRankingDTO me = StateHooks.Field<PlayerRankingDTO>(state, "m_mainPlayerCurrentWorldRanking");
			Assert.Equal(3, me.Ranking);
			Assert.Equal(PlayerNicknameUtil.GetNicknameForDisplay(player), me.GolfNickname);

			StateHooks.Listen(ranking, "SignalOnGetPlayersRanking", state, "_onGetPlayersRanking");
			ranking.GetCountryRanking(new CountryRankingDTO { IsCurrentRanking = true, CountryCode = GameHarness.Main.Country });
			Assert.Equal(new[] { "Cid", player.GolfNickname, "Bob" }, load("CurrentCountry").Select(r => r.GolfNickname));

			FriendsRankingDTO friends = new FriendsRankingDTO();
			friends.AddFriendsKey(new List<string> { keys[1], keys[2] });
			StateHooks.Listen(ranking, "SignalOnGetPlayersRanking", state, "_onGetPlayersRanking");
			ranking.GetFriendsRanking(friends);
			Assert.Equal(new[] { "Cid", player.GolfNickname, "Bob" }, load("CurrentFriends").Select(r => r.GolfNickname));

			// With m_isCurrentRanking false, the league reply is stored as last season's list and
			// the current league field stays null.
			StateHooks.SetField(state, "m_isCurrentRanking", false);
			StateHooks.Listen(ranking, "SignalOnGetPlayersRanking", state, "_onGetPlayersRanking");
			ranking.GetLeagueRanking(new LeagueRankingDTO { IsCurrentRanking = false });
			List<PlayerRankingDTO> league = load("LastLeague");
			Assert.Equal(new[] { "Ann", player.GolfNickname, "Bob" }, league.Select(r => r.GolfNickname));
			// Ann's 300 XP gives level 3 (from 250 to 850).
			Assert.Equal(3, league[0].Level);
			Assert.Null(StateHooks.Field<List<PlayerRankingDTO>>(state, "m_playersCurrentLeagueRanking"));
		}
	}

	[Fact]
	public void XPLevelsGrowByTheirMultipliersLeaguesCoverLevelRangesAndRankingRowsSortByRank()
	{
		// Cumulative XP per level: 0, 50, 250, then each step is the previous one times 3, 2, 2, 1.75, ...
		long[] starts = { 0, 50, 250, 850, 2050, 4450, 8650 };
		float pc;
		for (int i = 1; i < starts.Length; i++)
		{
			// The first XP of each level gives a fraction of 0. Its last XP gives (span - 1) /
			// span, for example 49/50 at 49 XP.
			Assert.Equal(i, PlayerXPLevelUtil.GetLevel(starts[i - 1], out pc));
			Assert.Equal(0f, pc);
			Assert.Equal(i, PlayerXPLevelUtil.GetLevel(starts[i] - 1, out pc));
			Assert.Equal((starts[i] - 1 - starts[i - 1]) / (float)(starts[i] - starts[i - 1]), pc);
		}
		// 6550 is 2100 into the 4200 span from 4450 to 8650, which is exactly half.
		Assert.Equal(6, PlayerXPLevelUtil.GetLevel(6550, out pc));
		Assert.Equal(0.5f, pc);

		// gold sets no MaxLevel, and the checks below show its range open upward, up to level
		// 1000.
		League bronze = new League { MinLevel = 1, MaxLevel = 4 }, gold = new League { MinLevel = 10 };
		Assert.Equal(new[] { false, true, true, false }, new[] { 0, 1, 4, 5 }.Select(bronze.IsInLeague));
		Assert.Equal(new[] { false, true, true }, new[] { 9, 10, 1000 }.Select(gold.IsInLeague));

		// XP 850, 1700 and 2550 fall in levels 4, 4 and 5; after Sort the rows are ordered by
		// Ranking alone.
		List<PlayerRankingDTO> rows = new[] { 3, 1, 2 }.Select(r => new PlayerRankingDTO { Ranking = r, XP = 850 * r }).ToList();
		rows.Sort();
		Assert.Equal(new[] { 1, 2, 3 }, rows.Select(r => r.Ranking));
		Assert.Equal(new[] { 4, 4, 5 }, rows.Select(r => r.Level));
	}

	[Fact]
	public void AchievementLevelsArePassedByThresholdsRedeemedInOrderAndMergedOnlyUpward()
	{
		GameAchievement balls = new GameAchievement { Type = (int)AchievementType.BALLS_OWNED, RedeemedLevel = new List<long> { 1, 10, 50 }, RedeemGift = new List<long> { 1, 3, 10 } };
		// The passed level is the index of the highest threshold reached (1, 10, 50), or -1 below
		// the first; a count of 1000 stops at index 2.
		Assert.Equal(new[] { -1, 0, 0, 1, 2, 2 }, new long[] { 0, 1, 9, 10, 50, 1000 }.Select(balls.GetLevelPassed));
		Assert.Equal(-1, new GameAchievement().GetLevelPassed(5));
		// Out-of-range indexes give 0: GetAmount(3) and GetReward(-1).
		Assert.Equal(new long[] { 10, 0, 3, 0 }, new[] { balls.GetAmount(1), balls.GetAmount(3), balls.GetReward(1), balls.GetReward(-1) });

		// One nonzero redeemed date gives current level 1. A count of 12 passes two thresholds,
		// which leaves one level unredeemed.
		PlayerAchievement progress = new PlayerAchievement { CurrentCount = 12, RedeemedDates = new List<long> { 5, 0, 0 } };
		Assert.Equal(1, progress.GetCurrLevel());
		Assert.Equal(1, progress.GetUnredeemedCount(balls));
		Assert.Equal(0, new PlayerAchievement().GetCurrLevel());
		Assert.Equal(3, new PlayerAchievement { RedeemedDates = new List<long> { 5, 6, 7 } }.GetCurrLevel());
		Assert.Equal(0, new PlayerAchievement { CurrentCount = 0 }.GetUnredeemedCount(balls));

		// The incoming dates are placed from RedeemedStep 1, so 8 goes to index 1 and 5 is kept. A
		// count of 60 passes all three levels and two are redeemed, which leaves one unredeemed.
		progress.UpdateFrom(new PlayerAchievement { CurrentCount = 60, RedeemedStep = 1, RedeemedDates = new List<long> { 0, 8 }, Type = AchievementType.BALLS_OWNED });
		Assert.Equal(60, progress.CurrentCount);
		Assert.Equal(new List<long> { 5, 8, 0 }, progress.RedeemedDates);
		Assert.Equal(AchievementType.BALLS_OWNED, progress.Type);
		Assert.Equal(2, progress.GetCurrLevel());
		Assert.Equal(1, progress.GetUnredeemedCount(balls));
		// A lower count and a lower step are ignored, so a merge only moves progress upward.
		progress.UpdateFrom(new PlayerAchievement { CurrentCount = 3, RedeemedStep = 0 });
		Assert.Equal(60, progress.CurrentCount);
		Assert.Equal(1, progress.RedeemedStep);
	}
}
