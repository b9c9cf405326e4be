// Stand-in for the Unity engine: the application, scenes, screen, device information, the console
// log and the Android bridge (no Java here).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
	}

	public static class Application
	{
		private static string s_persistentDataPath;

		/// <summary>A desktop platform unless the start or a test sets another.</summary>
		public static RuntimePlatform platform { get; set; } = DesktopPlatform();

		/// <summary>Settable; defaults to a folder beside the program (created when read).</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = s_persistentDataPath ?? Path.Combine(AppContext.BaseDirectory, "PersistentData");
				Directory.CreateDirectory(path);
				return path;
			}
			set { s_persistentDataPath = value; }
		}

		public static int targetFrameRate { get; set; } = -1;

		public static string loadedLevelName { get { return EngineLoop.s_loadedLevelName; } }

		/// <summary>The last URL given to OpenURL (nothing is opened here).</summary>
		public static string LastOpenedURL { get; internal set; }

		// The scene change happens at the start of the next frame: objects not kept by
		// DontDestroyOnLoad are destroyed, the name is set, OnLevelWasLoaded is sent.
		public static AsyncOperation LoadLevelAsync(string levelName) { return EngineLoop.LoadLevelAsync(levelName); }

		public static void OpenURL(string url)
		{
			LastOpenedURL = url;
			Debug.Log("[Application] OpenURL " + url);
		}

		public static void Quit() { EngineLoop.QuitRequested = true; }

		private static RuntimePlatform DesktopPlatform()
		{
			if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
			if (OperatingSystem.IsMacOS()) return RuntimePlatform.OSXPlayer;
			return RuntimePlatform.LinuxPlayer;
		}
	}

	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
	}

	public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

	public static class SystemInfo
	{
		public static string deviceModel { get { return "PC"; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
		public static int graphicsMemorySize { get { return 0; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}

	// No Java virtual machine here: every call answers null / default.
	public class AndroidJavaObject : IDisposable
	{
		public T GetStatic<T>(string fieldName) { return default(T); }
		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}
}
