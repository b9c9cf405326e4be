// Test helper: reaches a state's private handlers and fields, builds screen objects, pushes server events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using ObvoVan;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives a state's private handlers the way its screen's buttons and the state's Begin would: the
/// screens are engine scenes, not written here.
/// </summary>
static class StateHooks
{
	const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	public static object Call(object target, string method, params object[] args)
	{
		return target.GetType().GetMethod(method, ALL).Invoke(target, args);
	}

	/// <summary>Adds target's private handler to source's event, as the state's Begin does.</summary>
	public static void Listen(object source, string eventName, object target, string handler)
	{
		EventInfo e = source.GetType().GetEvent(eventName, ALL);
		e.AddMethod.Invoke(source, new object[] { Delegate.CreateDelegate(e.EventHandlerType, target, handler) });
	}

	public static T Field<T>(object target, string name)
	{
		return (T)target.GetType().GetField(name, ALL).GetValue(target);
	}

	public static void SetField(object target, string name, object value)
	{
		target.GetType().GetField(name, ALL).SetValue(target, value);
	}

	/// <summary>
	/// A screen object as its engine scene would hold it (the scenes aren't written here): T on its own object and each
	/// component or object field T declares, or inherits from the game's own classes, on a child object, filled the same
	/// way down to the depth; Awake runs once all are set.
	/// </summary>
	public static T Screen<T>(int depth = 3) where T : Component
	{
		T screen = (T)Make(typeof(T), depth, null);
		screen.gameObject.SetActive(true);
		return screen;
	}

	static Component Make(Type type, int depth, Transform parent)
	{
		GameObject go = new GameObject(type.Name);
		go.SetActive(parent != null);
		go.transform.SetParent(parent);
		Component c = go.AddComponent(type);
		foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (f.DeclaringType != type && f.DeclaringType.Assembly != typeof(Player).Assembly) continue;
			if (depth == 0 || f.GetValue(c) != null) continue;
			if (typeof(Component).IsAssignableFrom(f.FieldType)) f.SetValue(c, Make(f.FieldType, depth - 1, go.transform));
			else if (f.FieldType == typeof(GameObject)) f.SetValue(c, Make(typeof(Transform), 0, go.transform).gameObject);
		}
		return c;
	}

	/// <summary>A push of the game server to every signed-in client, with the attachment's class name.</summary>
	public static void Push(GameHarness game, string eventName, string className, JObject attachment)
	{
		attachment["class"] = "com.obvovan.microgolfmulti.server." + className;
		game.Server.Push("com.obvovan.microgolfmulti.server.event." + eventName, attachment);
	}
}

