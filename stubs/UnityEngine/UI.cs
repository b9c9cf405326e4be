// Stand-in for the Unity engine: the UI (RectTransform, canvas, graphics, buttons, input fields,
// scroll views, layout groups) and the event system. They hold what the game sets and reads;
// nothing is drawn and no pointer events happen unless a test invokes them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public class RectTransform : Transform
	{
		private Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
		private Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
		private Vector2 m_anchoredPosition;
		private Vector2 m_sizeDelta = new Vector2(100f, 100f);
		private Vector2 m_pivot = new Vector2(0.5f, 0.5f);

		public Vector2 anchorMin { get { return m_anchorMin; } set { m_anchorMin = value; } }
		public Vector2 anchorMax { get { return m_anchorMax; } set { m_anchorMax = value; } }
		public Vector2 anchoredPosition { get { return m_anchoredPosition; } set { m_anchoredPosition = value; } }
		public Vector2 sizeDelta { get { return m_sizeDelta; } set { m_sizeDelta = value; } }
		public Vector2 pivot { get { return m_pivot; } set { m_pivot = value; } }

		public Vector2 offsetMin
		{
			get { return m_anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot); }
			set
			{
				Vector2 offset = value - offsetMin;
				m_sizeDelta -= offset;
				m_anchoredPosition += Vector2.Scale(offset, Vector2.one - m_pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return m_anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot); }
			set
			{
				Vector2 offset = value - offsetMax;
				m_sizeDelta += offset;
				m_anchoredPosition += Vector2.Scale(offset, m_pivot);
			}
		}

		// Size from the parent's rect and the anchors, plus sizeDelta; a root has no parent size.
		public Rect rect
		{
			get
			{
				Vector2 parentSize = parent is RectTransform p ? p.rect.size : Vector2.zero;
				Vector2 size = Vector2.Scale(parentSize, m_anchorMax - m_anchorMin) + m_sizeDelta;
				return new Rect(-m_pivot.x * size.x, -m_pivot.y * size.y, size.x, size.y);
			}
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		/// <summary>
		/// An empty body in this stub: Unity's ForceUpdateCanvases runs pending layout and canvas
		/// updates at once, so code that reads sizes right after changing a layout gets no fresher
		/// values here.
		/// </summary>
		public static void ForceUpdateCanvases() { }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool blocksRaycasts = true;
	}

	[Serializable]
	public class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;

		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Font : Object { }
}

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

	// The scene's event system; current is the one last enabled.
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		public GameObject currentSelectedGameObject { get; set; }

		// No pointer is ever over a UI object here.
		public bool IsPointerOverGameObject(int pointerId) { return false; }

		protected void OnEnable() { current = this; }

		protected void OnDisable()
		{
			// When the current system is disabled this stub leaves none current, while Unity falls
			// back to another event system that is still enabled.
			if (current == this) current = null;
		}
	}

	public class EventTrigger : MonoBehaviour
	{
		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData> { }

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		private List<Entry> m_triggers = new List<Entry>();

		public List<Entry> triggers { get { return m_triggers; } set { m_triggers = value; } }
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		private Color m_color = Color.white;

		public virtual Color color { get { return m_color; } set { m_color = value; } }
		public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }

		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		private Sprite m_sprite;

		public Sprite sprite { get { return m_sprite; } set { m_sprite = value; } }

		public override void SetNativeSize()
		{
			// Unlike Unity, which also sets anchorMax to anchorMin so that the size holds whatever
			// the parent's size, this stub leaves the anchors as they are.
			if (m_sprite != null) rectTransform.sizeDelta = m_sprite.rect.size;
		}
	}

	public class Text : MaskableGraphic
	{
		private string m_text = "";
		private Font m_font;
		private int m_fontSize = 14;
		private TextAnchor m_alignment = TextAnchor.UpperLeft;

		public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
		public Font font { get { return m_font; } set { m_font = value; } }
		public int fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
		public TextAnchor alignment { get { return m_alignment; } set { m_alignment = value; } }

		// No font rendering here: an estimate of half the font size per character and one font
		// size per line.
		public float preferredWidth { get { return m_text.Split('\n').Max(l => l.Length) * m_fontSize * 0.5f; } }
		public float preferredHeight { get { return m_text.Split('\n').Length * m_fontSize; } }
	}

	public class Selectable : UIBehaviour
	{
		private bool m_interactable = true;
		private Image m_image;

		public bool interactable { get { return m_interactable; } set { m_interactable = value; } }

		// The graphic the selectable tints: its own Image unless one is set.
		public Image image { get { return m_image != null ? m_image : GetComponent<Image>(); } set { m_image = value; } }
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		private ButtonClickedEvent m_onClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_onClick; } set { m_onClick = value; } }
	}

	public class InputField : Selectable
	{
		public enum InputType { Standard, AutoCorrect, Password }

		public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }

		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		private string m_text = "";
		private SubmitEvent m_onEndEdit = new SubmitEvent();

		public string text { get { return m_text; } set { m_text = value ?? ""; } }
		public int characterLimit { get; set; }
		public CharacterValidation characterValidation { get; set; }
		public InputType inputType { get; set; }
		public TouchScreenKeyboardType keyboardType { get; set; }
		public SubmitEvent onEndEdit { get { return m_onEndEdit; } set { m_onEndEdit = value; } }
	}

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		public RectTransform content { get; set; }
		public bool vertical { get; set; } = true;
		public Vector2 velocity { get; set; }
		public float horizontalNormalizedPosition { get; set; }
		public float verticalNormalizedPosition { get; set; }
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		private RectOffset m_padding = new RectOffset();

		public RectOffset padding { get { return m_padding; } set { m_padding = value; } }

		public virtual float preferredHeight { get { return m_padding.vertical; } }

		/// <summary>
		/// Counts children whose own active flag is set, whereas Unity's layout groups count
		/// children active in the hierarchy and skip those that ask to be ignored by layout.
		/// </summary>
		protected int ActiveChildCount() { return transform.m_children.Count(c => c.gameObject.activeSelf); }
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
		public Vector2 spacing { get; set; }
		public Constraint constraint { get; set; }
		public int constraintCount { get; set; } = 2;

		// Rows of cells the children fill, as the engine lays them out.
		public override float preferredHeight
		{
			get
			{
				int count = ActiveChildCount(), rows;
				if (constraint == Constraint.FixedColumnCount) rows = (count + constraintCount - 1) / Math.Max(1, constraintCount);
				else if (constraint == Constraint.FixedRowCount) rows = constraintCount;
				else
				{
					float width = ((RectTransform)transform).rect.width - padding.horizontal;
					int columns = Math.Max(1, (int)Math.Floor((width + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
					rows = (count + columns - 1) / columns;
				}
				return padding.vertical + rows * cellSize.y + Math.Max(0, rows - 1) * spacing.y;
			}
		}
	}

	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
	}

	public class Shadow : UIBehaviour
	{
		public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
	}
}
