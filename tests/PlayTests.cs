// The playing jobs through the game's own code on the stand-ins, on the level files the game
// ships. The play screen and the ball prefabs are engine assets that aren't here: where a screen would
// drive a state the tests drive it the same way.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ObvoVan;
using UnityEngine;
using Xunit;

/// <summary>
/// Test helper: another player's plain client speaking the frame protocol ([int32 big-endian length][zlib JSON])
/// to the server stand-in, signed in as a new guest.
/// </summary>
public sealed class RawClient : IDisposable
{
	public const string E = "com.obvovan.microgolfmulti.server.event.";
	private readonly GameHarness m_game;
	private readonly TcpClient m_tcp;
	private readonly List<JObject> m_received = new List<JObject>();
	public readonly string Key;

	public RawClient(GameHarness game, string nickname)
	{
		m_game = game;
		m_tcp = new TcpClient("127.0.0.1", game.Server.Port);
		new Thread(_read) { IsBackground = true }.Start();
		Send("Version", new JObject { ["version"] = CatapultConstants.VERSION, ["platform"] = "android", ["appName"] = "test" });
		Wait("Version");
		Send("Auth", new JObject { ["authPluginName"] = "RegisterAuthPlugin", ["data"] = new JObject { ["nickname"] = nickname, ["hashedpassword"] = "x" } });
		Key = (string)Wait("Auth")["attachment"]["user"]["key"];
	}

	public void Send(string ev, JToken attachment)
	{
		JObject dto = new JObject { ["success"] = true, ["event"] = ev, ["attachment"] = attachment, ["requestUID"] = Guid.NewGuid().ToString(), ["class"] = "com.obvovan.catapult.entity.event.EventDTO" };
		MemoryStream ms = new MemoryStream();
		using (ZLibStream z = new ZLibStream(ms, CompressionLevel.Fastest, true)) z.Write(Encoding.UTF8.GetBytes(dto.ToString(Formatting.None)));
		byte[] payload = ms.ToArray();
		byte[] len = { (byte)(payload.Length >> 24), (byte)(payload.Length >> 16), (byte)(payload.Length >> 8), (byte)payload.Length };
		m_tcp.GetStream().Write(len.Concat(payload).ToArray());
	}

	/// <summary>Runs the game's frames until this client has received the event (named in full or by its end), and takes it.</summary>
	public JObject Wait(string ev)
	{
		JObject found = null;
		Assert.True(m_game.RunUntil(() => (found = _take(ev)) != null), "the raw client waited for " + ev);
		return found;
	}

	private JObject _take(string ev)
	{
		lock (m_received)
		{
			JObject o = m_received.FirstOrDefault(x => (string)x["event"] == ev || ((string)x["event"]).EndsWith("." + ev));
			m_received.Remove(o);
			return o;
		}
	}

	private void _read()
	{
		try
		{
			NetworkStream stream = m_tcp.GetStream();
			byte[] len = new byte[4];
			while (true)
			{
				stream.ReadExactly(len, 0, 4);
				byte[] payload = new byte[(len[0] << 24) | (len[1] << 16) | (len[2] << 8) | len[3]];
				stream.ReadExactly(payload, 0, payload.Length);
				using (StreamReader r = new StreamReader(new ZLibStream(new MemoryStream(payload), CompressionMode.Decompress)))
				{
					JObject o = JObject.Parse(r.ReadToEnd());
					lock (m_received) m_received.Add(o);
				}
			}
		}
		catch (Exception) { }
	}

	public void Dispose() { m_tcp.Close(); }
}

public class PlayTests
{
	/// <summary>
	/// The scenes' screens aren't here: Main's scene handler would find no UI and go to Error (then Disconnect).
	/// The test stands in for the screens, so it unhooks that handler and drives the states itself.
	/// </summary>
	internal static void WithoutScreens()
	{
		Gem.Scene.SignalOnSceneLoaded -= GameHarness.Main.OnSceneLoaded;
	}

	/// <summary>The ball prefab's parts the game's code uses (the prefab is an engine asset), given to a player.</summary>
	internal static Ball GiveBall(GamePlayer player, float x, float y)
	{
		GameObject obj = new GameObject("Ball " + player.Key);
		obj.AddComponent<Rigidbody2D>();
		CircleCollider2D collider = obj.AddComponent<CircleCollider2D>();
		Ball ball = obj.AddComponent<Ball>();
		ball.BaseCollider = collider;
		player.Ball = ball;
		ball.BallTransform.localPosition = new Vector3(x, y, player.IsMainPlayer ? 4f : 3f);
		return ball;
	}

	[Fact]
	public void LevelLoaderParsesTheLevelTextAndReportsAMissingFile()
	{
		using (GameHarness game = new GameHarness())
		using (StringWriter errors = new StringWriter())
		{
			TextWriter stderr = Console.Error;
			Console.SetError(errors);
			List<Level> loaded = null;
			try
			{
				GameHarness.Main.Levels.GetLevels(new List<string> { "Level1", "missing" }, levels => loaded = new List<Level>(levels));
				Assert.True(game.RunUntil(() => loaded != null));
			}
			finally { Console.SetError(stderr); }

			Assert.Contains("Can't load level 'missing' - the level file doesn't exist", errors.ToString());
			Level level = Assert.Single(loaded);
			Assert.Equal(("Level1", 25, 40, 3, "Level 1", 160f, 100f), (level.Name, level.Rows, level.Cols, level.Par, level.DisplayName, level.Width, level.Height));
			Assert.Equal(1000, level.Tiles.Count);
			Assert.Equal(TileType.START_AREA, level.GetTile(11, 2).Type);
			Tile hole = level.GetTile(145f, 49f);
			Assert.Equal((12, 36, TileType.GRASS, ObstacleType.HOLE), (hole.Row, hole.Col, hole.Type, hole.Obstacle));
			Assert.Equal(4, level.Walls.Count);
			Assert.Equal(new[] { new Vector2(0, 0), new Vector2(160, 0), new Vector2(160, 1), new Vector2(0, 1) }, level.Walls[0].Points);

			// A new load while one runs replaces it: it finishes once, with its own levels.
			int finished = 0;
			List<Level> second = null;
			GameHarness.Main.Levels.GetLevels(new List<string> { "Level1", "Level2" });
			GameHarness.Main.Levels.GetLevels(new List<string> { "Level2" }, levels => { finished++; second = new List<Level>(levels); });
			Assert.True(game.RunUntil(() => second != null));
			game.RunFrames(10);
			Assert.Equal(1, finished);
			Assert.Equal("Level2", Assert.Single(second).Name);
		}
	}

	[Fact]
	public void TutorialAndTrainingCreateTheSinglePlayerGameAndAskForTheGameScene()
	{
		using (GameHarness game = new GameHarness())
		{
			// A new guest hasn't played the tutorial: after the game data, GetGameData goes to ChooseTutorial.
			WithoutScreens();
			game.LoginAsGuest();
			Assert.True(game.RunUntil(() => Application.loadedLevelName == "Game"), string.Join(" > ", game.States));
			Game tuto = GameHarness.Main.Player.CurrGame;
			Assert.Equal("ChooseTutorial", game.States.Last());
			Assert.Equal((GameType.TUTORIAL, "Course.Tutorial"), (tuto.TypeAsGameType, tuto.CourseKey));
			Assert.Equal(new[] { "Level1", "Level2" }, tuto.Levels.Select(l => l.Name));
			Assert.True(tuto.IsReady);


			// Back on the Home scene, its training button's state.
			EngineLoop.SetLoadedLevel("Home");
			Gem.FSM.ChangeState("ChooseTraining");
			Assert.True(game.RunUntil(() => Application.loadedLevelName == "Game"));
			Game training = GameHarness.Main.Player.CurrGame;
			Assert.Equal((GameType.TRAINING, "Course.Training"), (training.TypeAsGameType, training.CourseKey));
			Assert.True(game.RunUntil(() => training.IsReady));
			Assert.Equal(new[] { "Level1", "Level2", "Level175" }, training.Levels.Select(l => l.Name));

			// The Game scene's state (the tutorial played): LoadLevel builds the first level from the tile placeholders,
			// its start area's middle the default start.
			PlayerSave.Get().HasPlayedTuto = true;
			Gem.FSM.ChangeState("StartPlay");
			Assert.True(game.RunUntil(() => game.States.Contains("LoadLevel")));
			Assert.Equal(new Vector3(14, 50, 3), Gem.FSM.GetState<StateLoadLevel>().DefaultStartingPos);
			Assert.NotNull(GameObject.Find("MapHolder/Tile12_3_StartArea(Clone)"));

			// Training's countdown moves on at once (its sound stopped on Gem's sfx source); StartLevel then needs the play screen.
			Assert.True(game.RunUntil(() => Gem.FSM.CurrState.Name == "StartLevel"), string.Join(" > ", game.States));
		}
	}

	[Fact]
	public void OnlineMatchJoinsRelaysAndReplaysActionsAndTheEndSetsMoneyXpAndStats()
	{
		using (GameHarness game = new GameHarness())
		{
			game.LoginToHome();
			Player player = GameHarness.Main.Player;

			// The course screen's play button: a new game on the server, its levels loaded, the Game scene.
			player.FindServerGame(Gem.LocalDB.Get<Course>("Course.Miami"));
			Assert.True(game.RunUntil(() => player.CurrGame != null && player.CurrGame.Levels != null && Application.loadedLevelName == "Game"));
			Game match = player.CurrGame;
			using (RawClient other = new RawClient(game, "Other"))
			{
				other.Send(RawClient.E + "game.FindOrCreateGame", new JObject { ["courseKey"] = "Course.Miami" });
				Assert.Equal(match.Key, (string)other.Wait("game.FindOrCreateGame")["attachment"]["key"]);
				Assert.True(game.RunUntil(() => match.IsReady));
				Assert.Equal(new[] { player.Key, other.Key }, match.Players.Select(p => p.Key));
				Assert.Equal(400, player.MoneyPrimary);

				// The lobby: both ready (what PreGame sends once the game is ready), the server moves on to the countdown.
				GameHarness.Main.CatapultGame.PlayerIsReady(match.Key, GameStateType.PRE_GAME);
				other.Send(RawClient.E + "game.PlayerIsReady", new JObject { ["gameKey"] = match.Key, ["gameStateType"] = 0 });
				Assert.True(game.RunUntil(() => match.StateType == (int)GameStateType.COUNTDOWN));

				// The play screen's balls; StartLevel's part (its screen is absent): playing, the first player's turn.
				Ball mine = GiveBall(player, 6f, 6f);
				Ball theirs = GiveBall(match.Players[1], 10f, 6f);
				match.StateType = (int)GameStateType.PLAYING;
				match.CurrPlayerIndex = match.StartingPlayerIndex;

				// Our shot (what TakeShot sends) is relayed to the other player.
				GameHarness.Main.CatapultGame.PlayerShootBall(match.Key, new Vec3Int(1000, 0, 0), 9000, match.FixBallStates());
				JObject shot = other.Wait("game.notify.NotifyPlayerAction");
				Assert.Equal((player.Key, 3, 9000), ((string)shot["origin"], (int)shot["attachment"]["actionType"], (int)shot["attachment"]["force"]));

				// Their turn: DetermineNextState waits for their actions, which are queued and replayed on their ball.
				match.UpdateCurrPlayerIndex();
				List<string> seen = new List<string>();
				theirs.SignalOnAim += (dir, force) => seen.Add("aim " + dir.X + " " + force);
				theirs.SignalOnShoot += (dir, force, shots) => seen.Add("shoot " + dir.Y + " " + force + " " + shots);
				Gem.FSM.ChangeState("DetermineNextState");
				Assert.True(game.RunUntil(() => Gem.FSM.CurrState.Name == "WaitForAction"));
				JObject action = (JObject)shot["attachment"];
				action["actionType"] = 2; action["posOrDir"]["x"] = 707; action["force"] = 500;
				other.Send(RawClient.E + "game.notify.NotifyPlayerAction", action);
				action["actionType"] = 3; action["posOrDir"]["y"] = 707; action["force"] = 12000;
				other.Send(RawClient.E + "game.notify.NotifyPlayerAction", action);
				Assert.True(game.RunUntil(() => Gem.FSM.CurrState.Name == "BallMoving"), string.Join(" > ", game.States));
				Assert.Equal(new[] { "aim 707 500", "shoot 707 12000 1" }, seen);

				// The end: we won the level; EndGame sends the scores and the server's NotifyGameFinished sets money, XP and stats.
				player.SetScoreForLevel(1, 0);
				match.Players[1].SetScoreForLevel(0, 0);
				Gem.FSM.ChangeState("EndGame", EndGameReason.NORMAL);
				Assert.True(game.RunUntil(() => match.GameFinishedInfoDTO != null));
				Assert.Equal((580L, 180L, 1L), (player.MoneyPrimary, player.CurrXP, player.Stats.Stats1v1.NumGames));
				Assert.Equal(1, (int)other.Wait("game.notify.NotifyGameFinished")["attachment"]["finalPosition"]);
			}
		}
	}

	[Fact]
	public void AIJoinsThroughASimulatedEventAndShootsAtItsTargetAreaWithItsForce()
	{
		using (GameHarness game = new GameHarness())
		{
			// The AI course's levels are the ones the AI has target areas for: 25 x 40 tiles of 4 units.
			game.LoginToHome();
			Player player = GameHarness.Main.Player;
			player.FindServerGame(Gem.LocalDB.Get<Course>("Course.Rio"));
			Assert.True(game.RunUntil(() => player.CurrGame != null && player.CurrGame.TieBreakLevel != null && Application.loadedLevelName == "Game"));
			Game match = player.CurrGame;

			// What PreGame's AI timer does (its lobby screen is absent): the AI joins through a simulated NotifyPlayerJoined.
			AIPlayer ai = AIPlayer.Create();
			ai.JoinGame(match);
			Assert.Equal(new GamePlayer[] { player, ai }, match.Players);
			Assert.True(match.IsReady);

			// Balls (ours on row 3, the AI's on row 12 col 25); StartLevel's part with the AI starting; the AI's turn starts its timer.
			GiveBall(player, 10f, 14f);
			Vec3Int dir = null;
			int force = 0;
			GiveBall(ai, 25 * 4 + 2, 12 * 4 + 2).SignalOnShoot += (d, f, n) => { dir = new Vec3Int(d.X, d.Y); force = f; };
			match.StateType = (int)GameStateType.PLAYING;
			match.CurrPlayerIndex = 1;
			Gem.FSM.ChangeState("DetermineNextState");
			Assert.True(game.RunUntil(() => dir != null, 30), string.Join(" > ", game.States));

			// Each level's target area for tile (12, 25): its aim tile and force, the force spread over the ball's power.
			(int row, int col, float forcePC, float spreadDeg) = match.CurrLevel.Name == "Level1" ? (6, 29, 0.5f * 0.8f, 0f)
				: match.CurrLevel.Name == "Level2" ? (9, 38, 1f, 5f) : (11, 18, 0.92f * 0.8f + 0.6f * 0.2f, 3f);
			double aim = Math.Atan2(row * 4 + 2 - (12 * 4 + 2), col * 4 + 2 - (25 * 4 + 2)) * 180 / Math.PI;
			double shotAngle = Math.Atan2(dir.Y, dir.X) * 180 / Math.PI;
			Assert.InRange(shotAngle, aim - spreadDeg - 0.1, aim + spreadDeg + 0.1);
			Assert.InRange(force, 18000000 * forcePC - 100, 18000000 * forcePC + 100);
			Assert.Equal("BallMoving", Gem.FSM.CurrState.Name);
		}
	}

	[Fact]
	public void FourPlayerLevelEndsEarlyWithSharedPointsAndMinusOneForTheLeaverThenTheGameEnds()
	{
		using (GameHarness game = new GameHarness())
		{
			game.LoginToHome();
			Player player = GameHarness.Main.Player;

			// A one-level game for four, no tie-break level chosen, as the server hands it; the program loads and plays it.
			Game match = new Game { Key = "Game.Four", Type = (int)GameType.ONE_V_THREE, CourseKey = "Course.Paris", LevelNamesChosen = new List<string> { "Level1" } };
			match.AddPlayer(player, 0);
			foreach (string name in new[] { "B", "C", "D" }) match.AddPlayer(new GamePlayer { Key = "Player." + name, GolfNickname = name, PlayerBall = PlayerBall.DEFAULT }, -1);
			player.LoadAndPlayGame(match);
			Assert.True(game.RunUntil(() => match.IsReady && Application.loadedLevelName == "Game"));
			Ball[] balls = match.Players.Select((p, i) => GiveBall(p, 4f * i + 2f, 2f)).ToArray();
			match.StateType = (int)GameStateType.PLAYING;

			// D leaves (the server's NotifyPlayerLeft, mid-game: D keeps the slot); we and B hole out in 2, C has 4 shots.
			NotifyPlayerLeftDTO left = new NotifyPlayerLeftDTO { GamePlayerKey = "Player.D", Reason = (int)EndGameReason.WITHDRAW, NewStateType = (int)GameStateType.PLAYING };
			Gem.Catapult.SimulateEvent(RawClient.E + "game.notify.NotifyPlayerLeft", left, match.Key);
			Assert.True(match.Players[3].PlayerHasLeft);
			foreach (int i in new[] { 0, 1 }) { balls[i].CurrNumShots = 2; balls[i].IsFullyPutted = true; }
			balls[2].CurrNumShots = 4;

			// C's turn: C can't win any more, so the level ends (C gets one more than the most shots); the last level: the game ends.
			match.CurrPlayerIndex = 2;
			Gem.FSM.ChangeState("DetermineNextState");
			Assert.True(game.RunUntil(() => game.States.Contains("EndGame")), string.Join(" > ", game.States));
			Assert.Equal(new[] { "DetermineNextState", "EndLevel", "DetermineNextState", "EndGame" }, game.States.SkipWhile(n => n != "DetermineNextState").Take(4));
			Assert.Equal(new[] { 3, 3, 1, -1 }, match.Players.Select(p => p.GetScoreForLevel(0)));
			Assert.Equal(new[] { 3, 3, 1, -1 }, match.Players.Select(p => p.TotalScore));
			Assert.Equal(0, match.StartingPlayerIndex);
		}
	}

	[Fact]
	public void RejoinAfterADropAppliesTheResyncAndLeavingIsAnsweredAndNotified()
	{
		using (GameHarness game = new GameHarness())
		{
			game.LoginToHome();
			string key = GameHarness.Main.Player.Key;
			GameHarness.Main.Player.FindServerGame(Gem.LocalDB.Get<Course>("Course.Miami"));
			Assert.True(game.RunUntil(() => GameHarness.Main.Player.CurrGame != null));
			using (RawClient other = new RawClient(game, "Other"))
			{
				other.Send(RawClient.E + "game.FindOrCreateGame", new JObject { ["courseKey"] = "Course.Miami" });
				JObject created = (JObject)other.Wait("game.FindOrCreateGame")["attachment"];
				GameHarness.Main.CatapultGame.PlayerIsReady((string)created["key"], GameStateType.PRE_GAME);
				other.Send(RawClient.E + "game.PlayerIsReady", new JObject { ["gameKey"] = created["key"], ["gameStateType"] = 0 });
				other.Wait("game.notify.NotifyMoveOn");

				// Our connection drops (the server closes it): the server keeps our place, the other player is told.
				game.Server.FindAccount(key).Conn.Close();
				Assert.True((bool)other.Wait("game.notify.NotifyPlayerLeft")["attachment"]["isDroppedConnection"]);
				Assert.True(game.RunUntil(() => game.States.Last() == "Init"), string.Join(" > ", game.States));

				// Back with the saved session (what Init does with it): GetGameData finds the dropped game and rejoins it.
				game.ConnectWithSavedSession();
				Func<Game> curr = () => GameHarness.Main.Player != null ? GameHarness.Main.Player.CurrGame : null;
				Assert.True(game.RunUntil(() => curr() != null && curr().TieBreakLevel != null && Application.loadedLevelName == "Game"));
				Game match = curr();
				Assert.Equal(((string)created["key"], true), (match.Key, match.IsRejoiningGame));

				// The other player is told and sends us the game as it has it: level 2, its turn, the scores.
				Assert.Equal(key, (string)other.Wait("game.notify.NotifyPlayerRejoined")["attachment"]);
				const string R = "com.obvovan.microgolfmulti.server.model.";
				Func<int, int, JObject> vec = (x, y) => new JObject { ["class"] = R + "math.Vec3Int", ["x"] = x, ["y"] = y, ["z"] = 0 };
				Func<int, JObject> resyncOf = score => new JObject
				{
					["class"] = R + "game.resync.GamePlayerResync", ["scoresPerLevel"] = new JArray(score), ["totalScore"] = score, ["hasPlayedLastShot"] = true,
					["ball"] = new JObject { ["class"] = R + "game.resync.BallResync", ["currRotation"] = vec(0, 0), ["currPosition"] = vec(6000, 2000), ["lastPosition"] = vec(6000, 2000), ["startPosition"] = vec(2000, 2000), ["currNumShots"] = 1 },
				};
				other.Send(RawClient.E + "game.resync.ResyncGame", new JObject
				{
					["class"] = RawClient.E + "game.resync.dto.ResyncGameDTO", ["gameKey"] = match.Key, ["forPlayerKey"] = key,
					["gameResync"] = new JObject
					{
						["class"] = R + "game.resync.GameResync", ["stateType"] = 2, ["type"] = 0, ["courseKey"] = "Course.Miami", ["levelNamesChosen"] = created["levelNamesChosen"],
						["tieBreakLevelNameChosen"] = created["tieBreakLevelNameChosen"], ["players"] = new JArray(resyncOf(1), resyncOf(0)), ["currLevelIndex"] = 1, ["currPlayerIndex"] = 1, ["startingPlayerIndex"] = 1,
					},
				});
				Assert.True(game.RunUntil(() => match.GameResync != null));

				// Where PreGame goes for a rejoined game: WaitForResync applies it and builds the level (StartLevel then needs the
				// play screen); with the balls, DetermineNextState resyncs the players and waits for the other player's turn.
				Gem.FSM.ChangeState("WaitForResync");
				Assert.True(game.RunUntil(() => Gem.FSM.CurrState.Name == "StartLevel"), string.Join(" > ", game.States));
				Assert.Equal((1, 1, 1, GameStateType.PLAYING), (match.CurrLevelIndex, match.CurrPlayerIndex, match.StartingPlayerIndex, (GameStateType)match.StateType));
				GiveBall(match.Players[0], 0, 0);
				GiveBall(match.Players[1], 0, 0);
				Gem.FSM.ChangeState("DetermineNextState");
				Assert.True(game.RunUntil(() => Gem.FSM.CurrState.Name == "WaitForAction"), string.Join(" > ", game.States));
				Assert.Equal(new[] { "ResyncGame", "DetermineNextState", "WaitForAction" }, game.States.TakeLast(3));
				Assert.Equal((1, 1, false), (match.Players[0].TotalScore, match.Players[0].Ball.CurrNumShots, match.IsRejoiningGame));

				// The other player leaves: the server answers it and tells us.
				other.Send(RawClient.E + "game.LeaveGame", new JObject { ["gameKey"] = match.Key, ["reason"] = (int)EndGameReason.WITHDRAW });
				Assert.True((bool)other.Wait("game.LeaveGame")["attachment"]["hasGameStarted"]);
				Assert.True(game.RunUntil(() => match.Players[1].PlayerHasLeft));
				Assert.Equal(EndGameReason.WITHDRAW, match.Players[1].PlayerHasLeftReason);

				// We leave too (the quit button): the server's LeaveGameRetDTO sets our money and quit stats.
				Player player = GameHarness.Main.Player;
				player.QuitGame(EndGameReason.WITHDRAW);
				Assert.True(game.RunUntil(() => player.Stats.Stats1v1.NumQuits == 1));
				Assert.Equal((400L, 1L, 1L), (player.MoneyPrimary, player.Stats.Stats1v1.NumGames, (long)game.Server.FindAccount(key).Stats1v1["numQuits"]));
			}
		}
	}
}
