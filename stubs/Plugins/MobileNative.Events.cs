// Stand-in for the mobile native plug-in family: its event dispatch (namespace UnionAssets.FLE) and
// SA_Singleton<T>, the base of its services. Listeners get their event with its data and dispatcher.
// The services answer as a device would, a frame after the call (callNextFrame).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnionAssets.FLE
{
	public delegate void EventHandlerFunction();

	public delegate void DataEventHandlerFunction(CEvent e);

	public class CEvent
	{
		public CEvent(object data, IDispatcher dispatcher)
		{
			this.data = data;
			this.dispatcher = dispatcher;
		}

		public object data { get; private set; }

		public IDispatcher dispatcher { get; private set; }
	}

	public interface IDispatcher
	{
		void removeEventListener(string eventName, DataEventHandlerFunction handler);
	}

	public class EventDispatcher : MonoBehaviour, IDispatcher
	{
		// Listeners of each event, both kinds in the order they were added.
		private readonly Dictionary<string, List<Delegate>> m_listeners = new Dictionary<string, List<Delegate>>();

		public void addEventListener(string eventName, EventHandlerFunction handler)
		{
			_add(eventName, handler);
		}

		public void addEventListener(string eventName, DataEventHandlerFunction handler)
		{
			_add(eventName, handler);
		}

		public void removeEventListener(string eventName, EventHandlerFunction handler)
		{
			_remove(eventName, handler);
		}

		public void removeEventListener(string eventName, DataEventHandlerFunction handler)
		{
			_remove(eventName, handler);
		}

		protected void dispatch(string eventName, object data = null)
		{
			List<Delegate> list;
			if (!m_listeners.TryGetValue(eventName, out list))
			{
				return;
			}

			// A copy, so listeners may remove themselves (or add others) while the event runs.
			CEvent e = new CEvent(data, this);
			foreach (Delegate handler in list.ToArray())
			{
				if (handler is DataEventHandlerFunction)
				{
					((DataEventHandlerFunction)handler)(e);
				}
				else
				{
					((EventHandlerFunction)handler)();
				}
			}
		}

		// Runs the answer on the next frame, as a device's callback would come.
		protected void callNextFrame(Action answer)
		{
			StartCoroutine(_nextFrame(answer));
		}

		private IEnumerator _nextFrame(Action answer)
		{
			yield return null;
			answer();
		}

		private void _add(string eventName, Delegate handler)
		{
			if (handler == null)
			{
				return;
			}

			List<Delegate> list;
			if (!m_listeners.TryGetValue(eventName, out list))
			{
				list = new List<Delegate>();
				m_listeners[eventName] = list;
			}
			list.Add(handler);
		}

		private void _remove(string eventName, Delegate handler)
		{
			List<Delegate> list;
			if (handler != null && m_listeners.TryGetValue(eventName, out list))
			{
				list.Remove(handler);
			}
		}
	}
}

/// <summary>
/// The plug-in services' singleton: the first use of instance makes a GameObject with the component,
/// kept across scene loads.
/// </summary>
public abstract class SA_Singleton<T> : UnionAssets.FLE.EventDispatcher where T : MonoBehaviour
{
	private static T s_instance;

	public static T instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<T>();
			}
			return s_instance;
		}
	}

	public static bool HasInstance
	{
		get { return s_instance != null; }
	}
}
