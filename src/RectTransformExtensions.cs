using UnityEngine;

public static class RectTransformExtensions
{
	// Screen rectangle of a screen-space canvas element, y measured from the top.
	public static Rect GetScreenRect(this RectTransform rectTransform, Canvas canvas)
	{
		Vector3[] corners = new Vector3[4];
		rectTransform.GetWorldCorners(corners);
		return new Rect(corners[0].x, Screen.height - corners[1].y, corners[2].x - corners[0].x, corners[1].y - corners[0].y);
	}
}
