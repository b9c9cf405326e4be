// Stand-in for the Unity engine: UnityEvent and its listeners (Button.onClick, InputField.onEndEdit,
// EventTrigger entries). Invoke calls the listeners in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		internal readonly List<Delegate> m_listeners = new List<Delegate>();

		public void RemoveAllListeners() { m_listeners.Clear(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { m_listeners.Add(call); }
		public void RemoveListener(UnityAction call) { m_listeners.Remove(call); }

		public void Invoke()
		{
			foreach (Delegate listener in m_listeners.ToArray()) ((UnityAction)listener)();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { m_listeners.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { m_listeners.Remove(call); }

		public void Invoke(T0 arg0)
		{
			foreach (Delegate listener in m_listeners.ToArray()) ((UnityAction<T0>)listener)(arg0);
		}
	}
}
