using UnityEngine;

/// <summary>
/// Size and corner placement of UI rects. Positions are local positions in the parent, and the
/// rect's pivot is taken into account.
/// </summary>
public static class RectTransformUtil
{
	public static float GetWidth(this RectTransform rectTransform)
	{
		return rectTransform.rect.width;
	}

	public static float GetHeight(this RectTransform rectTransform)
	{
		return rectTransform.rect.height;
	}

	/// <summary>
	/// Sets the height through sizeDelta (the rect's own height when its anchors don't stretch).
	/// </summary>
	public static void SetHeight(this RectTransform rectTransform, float height)
	{
		rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
	}

	/// <summary>
	/// Places the rect so that its top-left corner is at pos.
	/// </summary>
	public static void SetLeftTopPosition(this RectTransform rectTransform, Vector2 pos)
	{
		Vector2 pivot = rectTransform.pivot;
		Rect rect = rectTransform.rect;
		rectTransform.localPosition = new Vector3(pos.x + pivot.x * rect.width, pos.y - (1f - pivot.y) * rect.height, rectTransform.localPosition.z);
	}

	/// <summary>
	/// Places the rect so that its top-right corner is at pos.
	/// </summary>
	public static void SetRightTopPosition(this RectTransform rectTransform, Vector2 pos)
	{
		Vector2 pivot = rectTransform.pivot;
		Rect rect = rectTransform.rect;
		rectTransform.localPosition = new Vector3(pos.x - (1f - pivot.x) * rect.width, pos.y - (1f - pivot.y) * rect.height, rectTransform.localPosition.z);
	}
}
