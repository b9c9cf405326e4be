// Stand-in for the Unity engine: the frame loop, script callbacks, coroutines and the clock.
// The program's start and the tests drive it frame by frame through EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		private static readonly List<Object> s_toDestroy = new List<Object>();
		private static readonly List<KeyValuePair<float, Object>> s_delayedDestroy = new List<KeyValuePair<float, Object>>();
		private static readonly List<string> s_levels = new List<string>();
		private static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
		private static string s_pendingLevel;
		private static AsyncOperation s_pendingLevelOp;

		internal static string s_loadedLevelName = "";
		internal static int s_frameCount;

		/// <summary>Set by Application.Quit; the program's start ends its loop on it.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Runs one frame: Start, FixedUpdate, Update, coroutines, LateUpdate, OnGUI, then the frame's destroys.</summary>
		public static void Frame(float deltaTime = 1f / 60f)
		{
			s_frameCount++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Time.timeSinceLevelLoad += deltaTime;
			Input.BeginFrame();

			if (s_pendingLevel != null) LoadPendingLevel();
			foreach (KeyValuePair<float, Object> d in s_delayedDestroy.ToArray())
				if (d.Key <= Time.time)
				{
					s_delayedDestroy.Remove(d);
					Object.Destroy(d.Value);
				}

			foreach (MonoBehaviour mb in Live())
				if (!mb.m_started)
				{
					mb.m_started = true;
					Call(mb, "Start");
				}
			RunPhase("FixedUpdate");
			RunPhase("Update");
			foreach (Coroutine co in s_coroutines.ToArray())
				if (co.IsReady()) co.Step();
			s_coroutines.RemoveAll(c => c.m_done);
			RunPhase("LateUpdate");
			RunPhase("OnGUI");
			ProcessDestroys();
		}

		/// <summary>Destroys every object (with OnDisable / OnDestroy), clears the scene, clock, input and quit flag.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_objects.ToArray())
				if (go.transform.parent == null) DestroyNow(go);
			s_objects.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_toDestroy.Clear();
			s_delayedDestroy.Clear();
			s_levels.Clear();
			s_pendingLevel = null;
			s_pendingLevelOp = null;
			s_loadedLevelName = "";
			s_frameCount = 0;
			Time.deltaTime = 0f;
			Time.time = 0f;
			Time.timeSinceLevelLoad = 0f;
			QuitRequested = false;
			Application.LastOpenedURL = null;
			Input.Clear();
		}

		/// <summary>Marks the scene the program starts in (no objects are destroyed).</summary>
		public static void SetLoadedLevel(string name)
		{
			s_loadedLevelName = name;
			Time.timeSinceLevelLoad = 0f;
			if (!s_levels.Contains(name)) s_levels.Add(name);
		}

		/// <summary>Sends OnApplicationPause(paused) to the active scripts, as the engine does when the app goes to or comes back from the background.</summary>
		public static void SendApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in Live()) Call(mb, "OnApplicationPause", paused);
		}

		// Input for tests: no touch, key or mouse unless set here.
		/// <summary>The mouse position Input.mousePosition gives.</summary>
		public static Vector3 MousePosition { get { return Input.s_mousePosition; } set { Input.s_mousePosition = value; } }

		/// <summary>Holds or releases a mouse button; GetMouseButtonDown / Up are true during the next frame.</summary>
		public static void SetMouseButton(int button, bool held) { Input.SetButton(button, held); }

		/// <summary>Presses a key: Input.GetKeyDown(key) is true during the next frame.</summary>
		public static void PressKey(KeyCode key) { Input.s_pendingKeys.Add(key); }

		/// <summary>The touches Input.touchCount / GetTouch give.</summary>
		public static List<Touch> Touches { get { return Input.s_touches; } }

		internal static AsyncOperation LoadLevelAsync(string name)
		{
			s_pendingLevel = name;
			s_pendingLevelOp = new AsyncOperation();
			return s_pendingLevelOp;
		}

		private static void LoadPendingLevel()
		{
			string name = s_pendingLevel;
			AsyncOperation op = s_pendingLevelOp;
			s_pendingLevel = null;
			s_pendingLevelOp = null;
			foreach (GameObject go in s_objects.ToArray())
				if (go.transform.parent == null && !go.m_keep && !go.m_destroyed) DestroyNow(go);
			SetLoadedLevel(name);
			foreach (MonoBehaviour mb in Live()) Call(mb, "OnLevelWasLoaded", s_levels.IndexOf(name));
			op.m_isDone = true;
		}

		private static IEnumerable<MonoBehaviour> Live()
		{
			return s_behaviours.ToArray().Where(mb => !mb.m_destroyed && mb.m_awoken && mb.isActiveAndEnabled);
		}

		private static void RunPhase(string callback)
		{
			foreach (MonoBehaviour mb in Live())
				if (mb.m_started) Call(mb, callback);
		}

		internal static void Awaken(MonoBehaviour mb)
		{
			if (mb.m_awoken) return;
			mb.m_awoken = true;
			Call(mb, "Awake");
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.AssemblyQualifiedName + ":" + name;
			if (s_methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && !m.IsGenericMethod);
				if (found != null) break;
			}
			s_methods[key] = found;
			return found;
		}

		// Calls a script's message by name, whatever its access; a returned IEnumerator runs as a
		// coroutine. An exception is logged with its stack and the loop goes on.
		internal static void Call(MonoBehaviour mb, string name, params object[] args)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null) return;
			int count = m.GetParameters().Length;
			if (count > args.Length) return;
			try
			{
				object result = m.Invoke(mb, count == 0 ? null : args.Take(count).ToArray());
				if (result is IEnumerator routine) mb.StartCoroutine(routine);
			}
			catch (Exception e)
			{
				Debug.LogError(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
			}
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (t > 0f) s_delayedDestroy.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
			else if (!obj.m_pendingDestroy)
			{
				obj.m_pendingDestroy = true;
				s_toDestroy.Add(obj);
			}
		}

		private static void ProcessDestroys()
		{
			while (s_toDestroy.Count > 0)
			{
				Object[] batch = s_toDestroy.ToArray();
				s_toDestroy.Clear();
				foreach (Object obj in batch)
				{
					if (obj.m_destroyed) continue;
					if (obj is GameObject go) DestroyNow(go);
					else if (obj is Component c && !(c is Transform)) DestroyComponent(c);
					else if (!(obj is Component)) obj.m_destroyed = true;
				}
			}
		}

		private static void DestroyNow(GameObject go)
		{
			List<GameObject> tree = go.SubTree();
			foreach (GameObject g in tree)
				foreach (Component c in g.m_components.ToArray())
					if (!(c is Transform)) DestroyComponent(c);
			if (go.transform.parent != null) go.transform.parent.m_children.Remove(go.transform);
			go.transform.m_parent = null;
			foreach (GameObject g in tree)
			{
				g.m_destroyed = true;
				g.transform.m_destroyed = true;
				s_objects.Remove(g);
			}
		}

		private static void DestroyComponent(Component c)
		{
			if (c.m_destroyed) return;
			if (c is MonoBehaviour mb)
			{
				if (mb.m_awoken && mb.isActiveAndEnabled) Call(mb, "OnDisable");
				if (mb.m_awoken) Call(mb, "OnDestroy");
				mb.StopAllCoroutines();
				s_behaviours.Remove(mb);
			}
			c.m_destroyed = true;
			c.gameObject.m_components.Remove(c);
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_isDone;
		public bool isDone { get { return m_isDone; } }
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_asset;
		public Object asset { get { return m_asset; } }
	}

	// A running coroutine: stepped once per frame after Update when what it waits for is ready
	// (yield null: next frame; WaitForSeconds: the time; a nested IEnumerator or Coroutine: its
	// end; WWW / AsyncOperation: isDone).
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_routine;
		internal readonly string m_methodName;
		internal bool m_done;
		private int m_lastStepFrame = -1;
		private float m_resumeTime;
		private object m_waitFor;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_owner = owner;
			m_routine = routine;
			m_methodName = methodName;
		}

		internal bool IsReady()
		{
			if (m_done || m_lastStepFrame == EngineLoop.s_frameCount) return false;
			if (Time.time < m_resumeTime) return false;
			if (m_waitFor is Coroutine co) return co.m_done;
			if (m_waitFor is AsyncOperation op) return op.isDone;
			if (m_waitFor is CustomYieldInstruction cy) return !cy.keepWaiting;
			return true;
		}

		internal void Step()
		{
			m_lastStepFrame = EngineLoop.s_frameCount;
			m_waitFor = null;
			m_resumeTime = 0f;
			bool more;
			try
			{
				more = m_routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				more = false;
			}
			if (!more || m_done)
			{
				m_done = true;
				return;
			}
			object current = m_routine.Current;
			if (current is WaitForSeconds wait) m_resumeTime = Time.time + wait.m_seconds;
			else if (current is IEnumerator nested && !(current is CustomYieldInstruction)) m_waitFor = m_owner.StartCoroutine(nested);
			else m_waitFor = current;
		}
	}
}
