// Stand-in for the Unity engine: physics, rendering, audio and input as plain holders of the values
// the game sets and reads. Nothing is simulated, drawn or played; Physics2D.Raycast finds nothing;
// input has no touch, key or mouse button unless a test sets one through EngineLoop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Physics 2D

	public sealed class Rigidbody2D : Component
	{
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public float angularVelocity;
		public bool isKinematic;
		public Vector2 velocity;

		// The body's place is its transform's.
		public Vector2 position
		{
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}

		// No simulation: forces move nothing.
		public void AddForce(Vector2 force) { }
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;

		/// <summary>
		/// Colliders that do not override this, such as PolygonCollider2D, give zero-size bounds at
		/// the transform's position whatever their shape, unlike Unity, where a collider's bounds
		/// enclose its shape in world space.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		public override Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				float d = 2f * radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
				return new Bounds(transform.position, new Vector3(d, d, 0f));
			}
		}
	}

	public sealed class PolygonCollider2D : Collider2D
	{
		private List<Vector2[]> m_paths = new List<Vector2[]>();

		public int pathCount
		{
			get { return m_paths.Count; }
			set
			{
				while (m_paths.Count < value) m_paths.Add(new Vector2[0]);
				if (m_paths.Count > value) m_paths.RemoveRange(value, m_paths.Count - value);
			}
		}

		public void SetPath(int index, Vector2[] points)
		{
			if (index >= m_paths.Count) pathCount = index + 1;
			m_paths[index] = (Vector2[])points.Clone();
		}
	}

	public class Joint2D : Behaviour
	{
		public Rigidbody2D connectedBody;
	}

	public sealed class DistanceJoint2D : Joint2D
	{
		public float distance = 1f;
		public bool maxDistanceOnly;
	}

	public struct ContactPoint2D
	{
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
	}

	public class Collision2D
	{
		public GameObject gameObject { get; set; }
		public Transform transform { get { return gameObject != null ? gameObject.transform : null; } }
		public ContactPoint2D[] contacts { get; set; } = new ContactPoint2D[0];
		public Vector2 relativeVelocity { get; set; }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; set; }
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
	}

	public static class Physics2D
	{
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth)
		{
			return default(RaycastHit2D);
		}
	}

	// Rendering

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		// Image bytes are kept, not decoded; a PNG's size is read from its header.
		internal Texture2D(byte[] data)
		{
			if (data != null && data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
				height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			}
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Bounds bounds { get; private set; }

		// 100 pixels per world unit, as the engine's default.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			Vector3 size = new Vector3(rect.width / 100f, rect.height / 100f, 0f);
			Vector3 center = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0f);
			return new Sprite { texture = texture, rect = rect, bounds = new Bounds(center, size) };
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
	}

	public class Renderer : Component
	{
		private Material m_material;

		public bool enabled = true;
		/// <summary>
		/// LineRenderer does not override this, so its bounds stay zero-size at the transform even
		/// after positions are set, unlike Unity, where a line's bounds enclose its points.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		/// <summary>
		/// The first read makes a new white material with no texture, unlike Unity, which gives a
		/// copy of the renderer's shared material.
		/// </summary>
		public Material material { get { return m_material ?? (m_material = new Material()); } set { m_material = value; } }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		// The sprite's bounds placed and scaled by the transform.
		public override Bounds bounds
		{
			get
			{
				if (sprite == null) return base.bounds;
				Vector3 scale = transform.lossyScale;
				return new Bounds(transform.position + Vector3.Scale(sprite.bounds.center, scale), Vector3.Scale(sprite.bounds.size, scale));
			}
		}
	}

	public sealed class LineRenderer : Renderer
	{
		private List<Vector3> m_positions = new List<Vector3>();
		public Color startColor = Color.white;
		public Color endColor = Color.white;
		public float startWidth = 1f;
		public float endWidth = 1f;

		/// <summary>
		/// An index past the end grows the list with zero points, unlike Unity, where the index
		/// must be below the position count.
		/// </summary>
		public void SetPosition(int index, Vector3 position)
		{
			while (m_positions.Count <= index) m_positions.Add(Vector3.zero);
			m_positions[index] = position;
		}

		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	// An orthographic camera: screen and world points convert through its size, aspect and transform.
	public sealed class Camera : Behaviour
	{
		private float m_aspect = -1f;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;

		public float aspect { get { return m_aspect > 0f ? m_aspect : (float)Screen.width / Screen.height; } set { m_aspect = value; } }

		public static Camera main
		{
			get
			{
				foreach (GameObject go in EngineLoop.s_objects)
				{
					Camera camera = go.GetComponent<Camera>();
					if (!go.m_destroyed && go.tag == "MainCamera" && camera != null && camera.isActiveAndEnabled) return camera;
				}
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 local = new Vector3((position.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect, (position.y / Screen.height - 0.5f) * 2f * orthographicSize, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3((local.x / (2f * orthographicSize * aspect) + 0.5f) * Screen.width, (local.y / (2f * orthographicSize) + 0.5f) * Screen.height, local.z);
		}
	}

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }

		public static void DrawTexture(Rect position, Texture image) { }
	}

	public sealed class ParticleSystem : Component
	{
		public float emissionRate = 10f;
		public int maxParticles = 1000;
		public float startLifetime = 5f;

		public bool isPlaying { get; private set; }
		public int particleCount { get { return 0; } }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public sealed class Animator : Behaviour
	{
		public void Play(string stateName) { }
		public void StopPlayback() { }
	}

	// Audio

	public sealed class AudioClip : Object { }

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;

		public bool isPlaying { get; private set; }

		/// <summary>
		/// Playing stays true until Pause or Stop, even for a clip that does not loop, unlike
		/// Unity, where it turns false when the clip ends.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	// Input

	public enum KeyCode { None = 0, Escape = 27, Space = 32 }

	public enum TouchScreenKeyboardType { Default = 0, NumberPad = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
	}

	public static class Input
	{
		internal static Vector3 s_mousePosition;
		internal static readonly List<Touch> s_touches = new List<Touch>();
		internal static readonly HashSet<KeyCode> s_pendingKeys = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
		private static readonly bool[] s_held = new bool[3], s_pendingDown = new bool[3], s_pendingUp = new bool[3], s_down = new bool[3], s_up = new bool[3];

		public static Vector3 mousePosition { get { return s_mousePosition; } }
		public static int touchCount { get { return s_touches.Count; } }

		public static Touch GetTouch(int index) { return s_touches[index]; }
		public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }
		public static bool GetMouseButton(int button) { return s_held[button]; }
		public static bool GetMouseButtonDown(int button) { return s_down[button]; }
		public static bool GetMouseButtonUp(int button) { return s_up[button]; }

		internal static void SetButton(int button, bool held)
		{
			if (s_held[button] == held) return;
			s_held[button] = held;
			if (held) s_pendingDown[button] = true;
			else s_pendingUp[button] = true;
		}

		internal static void BeginFrame()
		{
			s_keysDown.Clear();
			s_keysDown.UnionWith(s_pendingKeys);
			s_pendingKeys.Clear();
			for (int i = 0; i < 3; i++)
			{
				s_down[i] = s_pendingDown[i];
				s_up[i] = s_pendingUp[i];
				s_pendingDown[i] = s_pendingUp[i] = false;
			}
		}

		internal static void Clear()
		{
			s_mousePosition = Vector3.zero;
			s_touches.Clear();
			s_pendingKeys.Clear();
			BeginFrame();
			Array.Clear(s_held, 0, 3);
		}
	}
}
