// Stand-in for the Unity engine: objects, game objects, components, the transform hierarchy and the
// script attributes. Objects live in memory only; EngineLoop runs their frame callbacks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Keeps every game object in the shared EngineLoop.s_objects list and attaches components to
	/// it, with Unity-style lifetime: a destroyed Object compares equal to null and is false as a
	/// bool. SetActive, AddComponent and Instantiate go through EngineLoop.Awaken and call OnEnable
	/// or OnDisable, and Destroy is handed to EngineLoop.ScheduleDestroy. Instantiate clones a
	/// whole hierarchy and copies storable fields, pointing references inside the tree at the
	/// copies. Transform derives world position, rotation and scale from its parent chain.
	/// </summary>
	public class Object
	{
		internal bool m_destroyed;
		internal bool m_pendingDestroy;
		private string m_name;

		public virtual string name { get { return m_name; } set { m_name = value; } }

		internal static bool Alive(Object o) { return (object)o != null && !o.m_destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool la = Alive(a), lb = Alive(b);
			if (!la || !lb) return la == lb;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return Alive(o); }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// Destroyed at the end of the current frame (or at once by EngineLoop.Reset), as in the engine.
		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (!Alive(obj)) return;
			EngineLoop.ScheduleDestroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component c ? c.gameObject : null);
			if (go != null) go.transform.root.gameObject.m_keep = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in EngineLoop.s_objects.ToArray())
			{
				if (go.m_destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) return go;
				foreach (Component c in go.m_components)
					if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public static Object Instantiate(Object original) { return Instantiate(original, null, Quaternion.identity); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Instantiate(original, (Vector3?)position, rotation); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		private static Object Instantiate(Object original, Vector3? position, Quaternion rotation)
		{
			if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go) return go.Clone(position, rotation);
			if (original is Component c)
			{
				int index = c.gameObject.m_components.IndexOf(c);
				return c.gameObject.Clone(position, rotation).m_components[index];
			}
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			GameObject.CopyFields(original, copy, original.GetType(), null);
			copy.name = original.name + "(Clone)";
			return copy;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_keep;
		private Transform m_transform;

		/// <summary>
		/// This stub accepts any string, while Unity's tag setter throws when the tag is not
		/// defined in the project's tag list; Unity's FindWithTag also throws for such a tag, where
		/// the search here just returns null.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			EngineLoop.s_objects.Add(this);
			m_transform = new Transform();
			Attach(m_transform);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.parent)
					if (!t.gameObject.m_activeSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			List<GameObject> tree = SubTree();
			bool[] before = tree.Select(g => g.activeInHierarchy).ToArray();
			m_activeSelf = value;
			for (int i = 0; i < tree.Count; i++)
			{
				bool now = tree[i].activeInHierarchy;
				if (now == before[i]) continue;
				foreach (Component c in tree[i].m_components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || c.m_destroyed) continue;
					if (now)
					{
						EngineLoop.Awaken(mb);
						if (mb.enabled) EngineLoop.Call(mb, "OnEnable");
					}
					else
					{
						if (mb.enabled && mb.m_awoken) EngineLoop.Call(mb, "OnDisable");
						mb.StopAllCoroutines();
					}
				}
			}
		}

		internal List<GameObject> SubTree()
		{
			List<GameObject> list = new List<GameObject> { this };
			for (int i = 0; i < list.Count; i++)
				foreach (Transform child in list[i].transform.m_children) list.Add(child.gameObject);
			return list;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			if (type.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(type) != null)
			{
				Debug.LogError("Can't add component '" + type.Name + "' to " + name + " because it doesn't allow multiple components of the same type.");
				return null;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			if (type == typeof(RectTransform)) return UseRectTransform();
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour mb && activeInHierarchy)
			{
				EngineLoop.Awaken(mb);
				if (mb.enabled && !mb.m_destroyed) EngineLoop.Call(mb, "OnEnable");
			}
			return c;
		}

		internal void Attach(Component c)
		{
			c.m_gameObject = this;
			m_components.Add(c);
			if (c is MonoBehaviour mb) EngineLoop.s_behaviours.Add(mb);
		}

		// Adding a RectTransform replaces the plain Transform, keeping its place in the hierarchy.
		private RectTransform UseRectTransform()
		{
			if (m_transform is RectTransform rt) return rt;
			Transform old = m_transform;
			rt = new RectTransform();
			rt.m_localPosition = old.m_localPosition;
			rt.m_localRotation = old.m_localRotation;
			rt.m_localScale = old.m_localScale;
			rt.m_parent = old.m_parent;
			if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
			rt.m_children.AddRange(old.m_children);
			foreach (Transform child in rt.m_children) child.m_parent = rt;
			rt.m_gameObject = this;
			m_components[m_components.IndexOf(old)] = rt;
			old.m_destroyed = true;
			m_transform = rt;
			return rt;
		}

		public T GetComponent<T>() { return m_components.OfType<T>().FirstOrDefault(); }

		public Component GetComponent(Type type) { return m_components.FirstOrDefault(type.IsInstanceOfType); }

		public T[] GetComponents<T>() { return m_components.OfType<T>().ToArray(); }

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			foreach (GameObject go in SubTree())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				T found = go.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_transform; t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				T found = t.gameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in EngineLoop.s_objects)
				if (!go.m_destroyed && go.activeInHierarchy && go.PathMatches(name)) return go;
			return null;
		}

		private bool PathMatches(string path)
		{
			string[] parts = path.TrimStart('/').Split('/');
			Transform t = m_transform;
			for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
				if (t == null || t.gameObject.name != parts[i]) return false;
			return !path.StartsWith("/") || t == null;
		}

		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in EngineLoop.s_objects)
				if (!go.m_destroyed && go.activeInHierarchy && go.tag == tag) return go;
			return null;
		}

		// A copy of the tree: new objects, components with their fields copied, references inside
		// the tree pointed at the copies. Awake / OnEnable run on the copy as on a new object.
		internal GameObject Clone(Vector3? position, Quaternion rotation)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(map, null);
			copy.name = name + "(Clone)";
			if (position.HasValue)
			{
				copy.m_transform.m_localPosition = position.Value;
				copy.m_transform.m_localRotation = rotation;
			}
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
			if (copy.activeInHierarchy)
				foreach (GameObject go in copy.SubTree())
				{
					if (!go.activeInHierarchy) continue;
					foreach (Component c in go.m_components.ToArray())
						if (c is MonoBehaviour mb && !mb.m_destroyed)
						{
							EngineLoop.Awaken(mb);
							if (mb.enabled && !mb.m_destroyed) EngineLoop.Call(mb, "OnEnable");
						}
				}
			return copy;
		}

		private GameObject CloneTree(Dictionary<Object, Object> map, Transform parent)
		{
			GameObject go = new GameObject(name) { tag = tag, layer = layer, m_activeSelf = m_activeSelf };
			map[this] = go;
			if (m_transform is RectTransform) go.UseRectTransform();
			go.m_transform.m_localPosition = m_transform.m_localPosition;
			go.m_transform.m_localRotation = m_transform.m_localRotation;
			go.m_transform.m_localScale = m_transform.m_localScale;
			CopyFields(m_transform, go.m_transform, m_transform.GetType(), null);
			if (parent != null)
			{
				go.m_transform.m_parent = parent;
				parent.m_children.Add(go.m_transform);
			}
			map[m_transform] = go.m_transform;
			foreach (Component c in m_components)
			{
				if (c is Transform) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(cc);
				map[c] = cc;
			}
			foreach (Transform child in m_transform.m_children) child.gameObject.CloneTree(map, go.m_transform);
			return go;
		}

		// Copies what the engine keeps with an object: every field of the engine's own types; the
		// public / [SerializeField] fields of scripts whose values the engine can store (values,
		// strings, objects, arrays and lists, [Serializable] classes). Object references inside
		// the copied tree point at the copies; runtime event listeners are not kept.
		internal static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth = 0)
		{
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					if (TryCopy(f.GetValue(from), map, depth, out object copy)) f.SetValue(to, copy);
				}
			}
		}

		private static bool TryCopy(object value, Dictionary<Object, Object> map, int depth, out object copy)
		{
			copy = value;
			if (value == null || value is string || value.GetType().IsValueType) return true;
			if (value is Object o)
			{
				if (map != null && map.TryGetValue(o, out Object mapped)) copy = mapped;
				return true;
			}
			Type type = value.GetType();
			if (depth > 7) return false;
			if (value is Events.UnityEventBase)
			{
				copy = Activator.CreateInstance(type, true);
				return true;
			}
			if (value is Array array)
			{
				Array arrayCopy = (Array)array.Clone();
				for (int i = 0; i < arrayCopy.Length; i++)
					arrayCopy.SetValue(TryCopy(array.GetValue(i), map, depth + 1, out object item) ? item : null, i);
				copy = arrayCopy;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList listCopy = (IList)Activator.CreateInstance(type);
				foreach (object element in (IList)value)
					listCopy.Add(TryCopy(element, map, depth + 1, out object item) ? item : null);
				copy = listCopy;
				return true;
			}
			if (!type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(Object).Assembly) return false;
			copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			CopyFields(value, copy, type, map, depth + 1);
			return true;
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public override string name { get { return m_gameObject != null ? m_gameObject.name : base.name; } set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; } }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (this is MonoBehaviour mb && m_gameObject != null && m_gameObject.activeInHierarchy && mb.m_awoken && !m_destroyed)
					EngineLoop.Call(mb, value ? "OnEnable" : "OnDisable");
			}
		}

		public bool isActiveAndEnabled { get { return m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_awoken;
		[NonSerialized] internal bool m_started;

		public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = EngineLoop.FindMethod(GetType(), methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
			return StartCoroutine((IEnumerator)m.Invoke(this, args), methodName);
		}

		internal Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (m_gameObject == null || !m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine, methodName);
			EngineLoop.s_coroutines.Add(co);
			co.Step();
			return co;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.m_owner == this) routine.m_done = true;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine co in EngineLoop.s_coroutines)
				if (co.m_owner == this && co.m_routine == routine) co.m_done = true;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in EngineLoop.s_coroutines)
				if (co.m_owner == this && co.m_methodName == methodName) co.m_done = true;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in EngineLoop.s_coroutines)
				if (co.m_owner == this) co.m_done = true;
		}
	}

	public class Transform : Component
	{
		internal Vector3 m_localPosition;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
		public Transform parent { get { return m_parent; } set { SetParent(value); } }

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_parent != null) t = t.m_parent;
				return t;
			}
		}

		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		/// <summary>
		/// This multiplies local scales along the parent chain and ignores rotation. Unity derives
		/// lossyScale from the world matrix, so the two differ when a rotated child sits under a
		/// parent with non-uniform scale.
		/// </summary>
		public Vector3 lossyScale
		{
			get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
		}

		public Vector3 TransformPoint(Vector3 point) { return position + rotation * Vector3.Scale(lossyScale, point); }

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (point - position);
			Vector3 s = lossyScale;
			return new Vector3(s.x != 0 ? local.x / s.x : 0, s.y != 0 ? local.y / s.y : 0, s.z != 0 ? local.z / s.z : 0);
		}

		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (m_parent != null) m_parent.m_children.Remove(this);
			m_parent = parent;
			if (parent != null) parent.m_children.Add(this);
			if (!worldPositionStays) return;
			position = pos;
			rotation = rot;
			Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
			m_localScale = new Vector3(ps.x != 0 ? scale.x / ps.x : scale.x, ps.y != 0 ? scale.y / ps.y : scale.y, ps.z != 0 ? scale.z / ps.z : scale.z);
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		/// <summary>
		/// In this stub a root object reports 0 and SetSiblingIndex leaves roots where they are.
		/// Unity keeps root objects ordered within their scene, and it returns and changes that
		/// index.
		/// </summary>
		public int GetSiblingIndex() { return m_parent != null ? m_parent.m_children.IndexOf(this) : 0; }

		public void SetSiblingIndex(int index)
		{
			if (m_parent == null) return;
			List<Transform> list = m_parent.m_children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}

		public void Rotate(Vector3 eulerAngles) { m_localRotation = m_localRotation * Quaternion.Euler(eulerAngles); }
		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}

	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class DisallowMultipleComponent : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.All)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}
}
