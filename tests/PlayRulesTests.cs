// The rules the playing jobs rest on: level parsing, the points tables, whether standings can still
// change, the order of queued actions and turns, the AI's target areas.
using System;
using System.Collections.Generic;
using System.Linq;
using ObvoVan;
using UnityEngine;
using Xunit;

public class PlayRulesTests
{
	private static Level Parse(params string[] lines)
	{
		Level level = new Level { Name = "test" };
		return level.FromFileStr(lines.ToList()) ? level : null;
	}

	[Fact]
	public void LevelFilesWithBadHeadersTilesOrWallsAreRejectedAndUnknownTileValuesFallBack()
	{
		Assert.Null(Parse());
		Assert.Null(Parse("1", "1,1,40,2,A", "1"));                 // unknown file version
		Assert.Null(Parse("0", "1,1,40,2,A"));                      // no tiles line
		Assert.Null(Parse("0", "1,1,40,2", "1"));                   // a property missing
		Assert.Null(Parse("0", "0,1,40,2,A", "1"));                 // no rows
		Assert.Null(Parse("0", "1,1,40,0,A", "1"));                 // par under 1
		Assert.Null(Parse("0", "1,1,40,2, ", "1"));                 // blank name
		Assert.Null(Parse("0", "1,2,40,2,A", "1"));                 // fewer tiles than rows x cols
		Assert.Null(Parse("0", "1,1,40,2,A", "1", "0,0,10,0,10"));  // a wall with an odd count of numbers
		Assert.Null(Parse("0", "1,1,40,2,A", "1", "0,0,10,0"));     // a wall of two points

		Level level = Parse("0", "1,2,40,2,A", "42|99|270,3|5|-90");
		Assert.Equal((TileType.EMPTY, ObstacleType.EMPTY, 0), (level.Tiles[0].Type, level.Tiles[0].Obstacle, level.Tiles[0].Rotation));
		Assert.Equal((TileType.WATER, ObstacleType.HALF_WATER, -90), (level.Tiles[1].Type, level.Tiles[1].Obstacle, level.Tiles[1].Rotation));
		Assert.Null(level.Walls);
		Assert.True(level.FromFileStr(new List<string> { "not a level" }));   // already loaded: kept as it is
		Assert.Equal(2, level.Tiles.Count);

		Assert.Null(level.GetTile(1, 0));
		Assert.Null(level.GetTile(0, -1));
		Assert.Null(level.GetTile(8f, 1f));    // the far edge (x == Width)
		Assert.Null(level.GetTile(-0.5f, 1f));
		Assert.Same(level.Tiles[1], level.GetTile(7.9f, 3.9f));
	}

	/// <summary>Gives the players of a loaded game their balls and shots (negative: that player left), and ends the level.</summary>
	private static int[] EndLevel(Game match, params int[] shots)
	{
		Play(match, shots);
		return EndLevel(match);
	}

	private static void Play(Game match, params int[] shots)
	{
		GameHarness.Main.Player.CurrGame = match;
		match.StateType = (int)GameStateType.PLAYING;
		for (int i = 0; i < shots.Length; i++)
		{
			PlayTests.GiveBall(match.Players[i], i, 0).CurrNumShots = Math.Max(shots[i], 0);
			if (shots[i] < 0) match.Players[i].SetAsLeftGame(EndGameReason.WITHDRAW);
		}
	}

	private static int[] EndLevel(Game match)
	{
		int levelIndex = match.CurrLevelIndex;
		StateEndLevel state = Gem.FSM.GetState<StateEndLevel>();
		state.Begin(null);
		state.End();
		return match.Players.Select(p => p.GetScoreForLevel(levelIndex)).ToArray();
	}

	private static Game Loaded(GameHarness game, GameType type, int numPlayers, int numLevels, string tieBreak = null)
	{
		Game match = new Game { Key = "Game." + Guid.NewGuid(), Type = (int)type, CourseKey = "Course.Paris", TieBreakLevelNameChosen = tieBreak };
		match.LevelNamesChosen = Enumerable.Repeat("Level1", numLevels).ToList();
		match.AddPlayer(GameHarness.Main != null && GameHarness.Main.Player != null ? GameHarness.Main.Player : new Player { Key = "Player.0" }, 0);
		for (int i = 1; i < numPlayers; i++) match.AddPlayer(new GamePlayer { Key = "Player.P" + i, PlayerBall = PlayerBall.DEFAULT }, i);
		match.LoadLevels();
		Assert.True(game.RunUntil(() => match.IsReady));
		return match;
	}

	[Fact]
	public void PointsFollowTheTwoAndFourPlayerTablesWithTiesSharedAndTheTieBreakRankedByDistance()
	{
		using (GameHarness game = new GameHarness())
		{
			game.LoginToHome();
			// The games are loaded first: ending a level hands on to DetermineNextState, which the frames would run.
			Game two = Loaded(game, GameType.ONE_V_ONE, 2, 2), tie = Loaded(game, GameType.ONE_V_ONE, 2, 2);
			Game four = Loaded(game, GameType.ONE_V_THREE, 4, 2), tieBreak = Loaded(game, GameType.ONE_V_THREE, 4, 1, "TieBreak");
			Game tieBreakMissed = Loaded(game, GameType.ONE_V_ONE, 2, 1, "TieBreak");

			Assert.Equal(new[] { 0, 1 }, EndLevel(two, 5, 3));
			Assert.Equal(1, two.StartingPlayerIndex);
			Assert.Equal(new[] { 0, 0 }, EndLevel(tie, 4, 4));
			// 4, 2, then the two last share (1 + 0) / 2, rounded up to 1 as it isn't 0.
			Assert.Equal(new[] { 1, 4, 2, 1 }, EndLevel(four, 5, 2, 3, 5));
			Assert.Equal(1, four.CurrLevelIndex);

			// On the tie-break: the nearest to the target first, then who didn't reach it, the leaver last; no sharing.
			tieBreak.CurrLevelIndex = 1;
			Play(tieBreak, 1, 1, 1, -1);
			tieBreak.Players[1].SetInTieBreakTarget(null, 0.3f);
			tieBreak.Players[2].SetInTieBreakTarget(null, 0.1f);
			Assert.True(tieBreak.CurrLevel.IsTieBreaker);
			Assert.Equal(new[] { 1, 2, 4, -1 }, EndLevel(tieBreak));
			Assert.Equal(2, tieBreak.StartingPlayerIndex);
			// Nobody reached the target: the first in the standings wins it.
			tieBreakMissed.CurrLevelIndex = 1;
			Assert.Equal(new[] { 1, 0 }, EndLevel(tieBreakMissed, 1, 1));
			Assert.Equal(0, tieBreakMissed.StartingPlayerIndex);
		}
	}

	[Fact]
	public void APuttedBallStaysPuttedAndHiddenThroughAResync()
	{
		using (GameHarness game = new GameHarness())
		{
			Game two = Loaded(game, GameType.ONE_V_ONE, 2, 2);
			Ball ball = PlayTests.GiveBall(two.Players[1], 1, 0);
			Vec3Int at = new Vec3Int(2000, 2000);
			Assert.True(ball.FromBallResync(new BallResync { IsPutted = true, CurrPosition = at, LastPosition = at, StartPosition = at, CurrRotation = new Vec3Int(0) }, two));
			Assert.Equal((true, true, false), (ball.IsPutted, ball.IsFullyPutted, ball.gameObject.activeSelf));
			Assert.True(ball.ToBallResync().IsPutted);
		}
	}

	[Fact]
	public void StandingsCanChangeWhileTheClosestGapBetweenPlayersStillInIsWithinThePointsLeft()
	{
		using (GameHarness game = new GameHarness())
		{
			Game two = Loaded(game, GameType.ONE_V_ONE, 2, 3);
			two.Players[0].SetScoreForLevel(2, 0);
			two.CurrLevelIndex = 1;
			Assert.True(two.CanStandingsChange(false));    // 2 levels of 1 point left, gap 2
			Assert.False(two.CanStandingsChange(true));    // after this one, 1 left
			two.Players[1].SetScoreForLevel(2, 1);
			two.CurrLevelIndex = 3;
			Assert.True(two.CanStandingsChange(false));    // tied after the last level: the tie-break can change it
			Assert.False(two.CanStandingsChange(true));

			// One level of 4 points left, gaps of 5 between those still in; the leaver, wherever it sits, doesn't count.
			Game four = Loaded(game, GameType.ONE_V_THREE, 4, 3);
			four.CurrLevelIndex = 2;
			foreach ((GamePlayer p, int score) in four.Players.Zip(new[] { 10, 5, 0, 0 })) p.SetScoreForLevel(score, 0);
			four.Players[3].SetAsLeftGame(EndGameReason.WITHDRAW);
			Assert.False(four.CanStandingsChange(false));
			four.Players[2].SetScoreForLevel(1, 1);
			Assert.True(four.CanStandingsChange(false));   // 1 and 5 can swap
		}
	}

	[Fact]
	public void QueuedActionsComeOutInOrderAPlacementDropsTheUnplayedOnesAndOurTurnClearsTheQueue()
	{
		using (GameHarness game = new GameHarness()) QueueAndTurns();
	}

	private static void QueueAndTurns()
	{
		GameActionQueue queue = new GameActionQueue();
		int signals = 0;
		queue.SignalOnAction += () => signals++;
		queue.AimBall("A", new Vec3Int(1), 100);
		queue.ShootBall("A", new Vec3Int(2), 500, null);
		queue.AimBall("A", new Vec3Int(3), 200);
		queue.AimBall("B", new Vec3Int(4), 300);
		queue.PlaceBall("A", new Vec3Int(5));                  // drops A's aim after its shot, not before
		queue.Timeout("B", true);
		queue.AimBall("B", new Vec3Int(6), 400);
		queue.ClearForPlayer("B", PlayerActionType.AIM_BALL);  // only B's aims
		Assert.Equal(7, signals);
		List<string> order = new List<string>();
		for (QueueAction a = queue.GetNext(); a != null; a = queue.GetNext()) order.Add(a.GamePlayerKey + " " + a.ActionType + " " + (a as AimBallAction)?.Force);
		Assert.Equal(new[] { "A AIM_BALL 100", "A SHOOT_BALL 500", "A PLACE_BALL ", "B TIMEOUT " }, order);

		// Turns go round every seat, leavers' too; our turn clears what others queued, unless we're rejoining.
		Player me = new Player { Key = "Player.Me" };
		Game match = new Game();
		match.AddPlayer(me, 0);
		match.AddPlayer(new GamePlayer { Key = "B" }, 1);
		match.AddPlayer(new GamePlayer { Key = "C", PlayerHasLeft = true }, 2);
		match.ActionQueue.AimBall("B", new Vec3Int(1), 1);
		match.UpdateCurrPlayerIndex();
		match.UpdateCurrPlayerIndex();
		Assert.Equal((2, true), (match.CurrPlayerIndex, match.ActionQueue.HasAction));
		match.IsRejoiningGame = true;
		match.UpdateCurrPlayerIndex();
		Assert.Equal((0, true), (match.CurrPlayerIndex, match.ActionQueue.HasAction));
		match.IsRejoiningGame = false;
		match.CurrPlayerIndex = 0;
		Assert.False(match.ActionQueue.HasAction);

		// A pre-game left while a seat is still empty (the fourth player joined before the third) is released whole.
		Game waiting = new Game();
		waiting.AddPlayer(me, 0);
		waiting.AddPlayer(new GamePlayer { Key = "D" }, 3);
		waiting.Destroy();
		Assert.Null(waiting.Players);
	}

	[Fact]
	public void AITargetAreasAreInclusiveTheLastMatchingAreaAimsAndScriptedForcesComeFirst()
	{
		Level level = Parse(Resources.Load<TextAsset>("Levels/Level1").text.Split('\n'));
		AITargetLevel target = new AITargetLevel("L");
		target.AddArea(0, 0, 10, 10, 2, 3, 0.3f);
		target.AddArea(5, 5, 6, 6, 8, 9);
		target.AddArea(20, 20, 20, 20);
		float force;
		Assert.Equal((2, 3, 0.3f), Aim(target, level, 10, 10, out force));   // the far corner is inside
		Assert.Equal((8, 9, -1f), Aim(target, level, 6, 5, out force));      // two areas: the last added
		Assert.Null(target.GetAimTile(level, level.GetTile(20, 20), out force));
		Assert.Null(target.GetAimTile(level, level.GetTile(11, 10), out force));
		Assert.Equal(-1f, force);

		target.AddForce(1.5f);
		target.AddForce(-2f);
		Assert.Equal(new[] { -1f, 1f, 0f, -1f }, new[] { -1, 0, 1, 2 }.Select(target.GetForce));
	}

	private static (int, int, float) Aim(AITargetLevel target, Level level, int row, int col, out float force)
	{
		Tile tile = target.GetAimTile(level, level.GetTile(row, col), out force);
		return (tile.Row, tile.Col, force);
	}
}
