// Test helper: boots the game through the start's Boot (Gem, Main under it, scene "Login") on the engine
// stand-in, against an in-process game-server stand-in on a free port, and runs frames until a
// condition holds. Tests run one at a time: the engine stand-in is one global loop.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using ObvoVan;
using StandInServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameHarness : IDisposable
{
	public readonly GameServer Server;
	public readonly string DataPath;
	public readonly List<string> States = new List<string>();

	public GameHarness(GameServer server = null, string dataPath = null)
	{
		EngineLoop.Reset();
		typeof(PlayerSave).GetField("m_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		DataPath = dataPath ?? Directory.CreateTempSubdirectory("game-").FullName;
		Application.persistentDataPath = DataPath;
		Server = server ?? new GameServer(0);
		if (server == null) Server.Start();
		CatapultConstants.Ports = new[] { Server.Port };

		Example.Program.Boot();
		Gem.FSM.SignalOnStateChanged += (prev, curr) => States.Add(curr.Name);
		RunFrames(1);
	}

	public static global::Main Main { get { return global::Main.instance; } }

	public void RunFrames(int count)
	{
		for (int i = 0; i < count; i++) EngineLoop.Frame();
	}

	/// <summary>Runs frames (real time passes between them) until the condition holds or the time is up.</summary>
	public bool RunUntil(Func<bool> condition, double seconds = 10)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!condition())
		{
			if (clock.Elapsed.TotalSeconds > seconds) return false;
			EngineLoop.Frame();
			Thread.Sleep(2);
		}
		return true;
	}

	/// <summary>The guest login's path: the guest button's state change, then the login until game data is in.</summary>
	public void LoginAsGuest()
	{
		RunUntil(() => Gem.FSM.CurrState != null && Gem.FSM.CurrState.Name == "Init");
		Gem.FSM.ChangeState("ConnectCatapult", new ConnectCatapultData());
		Assert.True(RunUntil(() => States.Contains("GetGameData") && Main.Player != null && Gem.LocalDB.GetByLocation<Course>("Course.").Count > 0), "guest login: " + string.Join(" > ", States));
	}

	/// <summary>
	/// The guest login for a player who has played the tutorial, ending on the Home scene. The scenes' screens aren't
	/// written: Main's scene handler would find none there and go to Error and Disconnect, so the tests stand in
	/// for the screens: the handler is unhooked and they drive the states themselves.
	/// </summary>
	public void LoginToHome()
	{
		Gem.Scene.SignalOnSceneLoaded -= Main.OnSceneLoaded;
		PlayerSave.Get().HasPlayedTuto = true;
		LoginAsGuest();
		Assert.True(RunUntil(() => Application.loadedLevelName == "Home"), string.Join(" > ", States));
	}

	/// <summary>
	/// StateInit's branch for a valid saved session, once StateInit has read the save (its login screen
	/// isn't written); a token given replaces the saved one in memory only.
	/// </summary>
	public void ConnectWithSavedSession(string token = null)
	{
		Assert.True(RunUntil(() => Main.SessionNum != -1));
		PlayerSave save = PlayerSave.Get();
		Assert.True(save.IsValid);
		if (token != null) save.SessionToken = token;
		Gem.FSM.ChangeState("ConnectCatapult", new ConnectCatapultData { PlayerSave = save });
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		Server.Stop();
	}
}
