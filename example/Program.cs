// The program's start: does what the engine does with the boot scene (a GameObject with Gem, whose
// RequireComponents add CClient, SoundManager, SceneController and FSM, and the two AudioSources
// SoundManager plays through, the first for sound effects and the second for music; one with Main and its
// MainSounds, kept with it across scenes; the sounds' clips are engine assets, left empty), marks the "Login" scene loaded, then runs the engine stand-in's frame loop until
// Application.Quit, or until the limit given on the command line: --frames N or --seconds S.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using ObvoVan;
using UnityEngine;

namespace Example
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			long maxFrames = long.MaxValue;
			double maxSeconds = double.MaxValue;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--frames") maxFrames = long.Parse(args[i + 1]);
				else if (args[i] == "--seconds") maxSeconds = double.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture);
			}

			Application.persistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
			Resources.Folder = Path.Combine(AppContext.BaseDirectory, "Resources");
			Boot();

			Stopwatch clock = Stopwatch.StartNew();
			double last = 0;
			for (long frame = 0; frame < maxFrames && clock.Elapsed.TotalSeconds < maxSeconds && !EngineLoop.QuitRequested; frame++)
			{
				double now = clock.Elapsed.TotalSeconds;
				EngineLoop.Frame((float)(now - last));
				last = now;
				Thread.Sleep(16);
			}
			UnityEngine.Debug.Log("[Start] Frame loop ended after " + clock.Elapsed.TotalSeconds.ToString("0.0") + " s");
		}

		/// <summary>The boot scene: "Login" loaded, Gem's object (with its two AudioSources), and Main's object (with MainSounds) kept with it.</summary>
		public static void Boot()
		{
			EngineLoop.SetLoadedLevel("Login");
			GameObject gem = new GameObject("Gem");
			gem.AddComponent<Gem>();
			gem.AddComponent<AudioSource>();
			gem.AddComponent<AudioSource>();
			GameObject main = new GameObject("Main");
			main.transform.SetParent(gem.transform);
			main.AddComponent<MainSounds>();
			main.AddComponent<global::Main>();
		}
	}
}
