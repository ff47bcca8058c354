using UnityEngine;

public static class RectTransformExtensions {
	// Anchors the rect to those fractions of its parent with zero offsets, so it fills exactly
	// that part of the parent.
	public static void SetGraphicsRect(this RectTransform rect, float xMin, float yMin, float xMax, float yMax) {
		rect.anchorMin = new Vector2(xMin, yMin);
		rect.anchorMax = new Vector2(xMax, yMax);
		rect.offsetMin = Vector2.zero;
		rect.offsetMax = Vector2.zero;
	}
}
