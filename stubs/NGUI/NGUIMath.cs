// Stand-in for NGUI (2.x): NGUIMath, the bounds and spring helpers the game and the other NGUI stand-ins use.
using UnityEngine;

public static class NGUIMath
{
	const float BlankSize = 16f;

	// Bounds of all active widgets under the transform, in its own space.
	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		return CalculateRelativeWidgetBounds(trans, trans);
	}

	// Bounds of all active widgets under child, in root's space (each widget: local scale x relativeSize,
	// placed by its pivot). No widgets: empty bounds at the origin; a blank placeholder (prefab art the project
	// does not have, of unknown size) measures BlankSize around its position, so lists of its copies can be laid out.
	public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
	{
		UIWidget[] widgets = child.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0 && Engine.IsPlaceholder(child.gameObject))
		{
			Vector3 at = root.InverseTransformPoint(child.position), half = new Vector3(BlankSize, BlankSize, 0f) * 0.5f;
			return MakeBounds(at - half, at + half);
		}
		if (widgets.Length == 0) return MakeBounds(Vector3.zero, Vector3.zero);

		Vector3 vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		foreach (UIWidget w in widgets)
		{
			Vector2 size = w.relativeSize;
			Vector2 offset = w.pivotOffset;
			Transform toWorld = w.transform;
			float x = (offset.x + 0.5f) * size.x;
			float y = (offset.y - 0.5f) * size.y;
			size = size * 0.5f;
			Vector3[] corners =
			{
				new Vector3(x - size.x, y - size.y, 0f), new Vector3(x - size.x, y + size.y, 0f),
				new Vector3(x + size.x, y + size.y, 0f), new Vector3(x + size.x, y - size.y, 0f),
			};
			foreach (Vector3 c in corners)
			{
				Vector3 v = root.InverseTransformPoint(toWorld.TransformPoint(c));
				vMin = new Vector3(Mathf.Min(vMin.x, v.x), Mathf.Min(vMin.y, v.y), Mathf.Min(vMin.z, v.z));
				vMax = new Vector3(Mathf.Max(vMax.x, v.x), Mathf.Max(vMax.y, v.y), Mathf.Max(vMax.z, v.z));
			}
		}
		return MakeBounds(vMin, vMax);
	}

	// The engine stand-in's Bounds has centre and extents only: these build and read it by corners.
	internal static Bounds MakeBounds(Vector3 min, Vector3 max)
	{
		Bounds b = new Bounds();
		b.center = (min + max) * 0.5f;
		b.extents = (max - min) * 0.5f;
		return b;
	}

	internal static Vector3 Min(Bounds b) { return b.center - b.extents; }
	internal static Vector3 Max(Bounds b) { return b.center + b.extents; }

	// Offset that moves the rectangle (minRect, maxRect) inside the area; a rectangle larger than the area
	// is kept from leaving gaps at its edges (NGUI 2.x).
	public static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
	{
		Vector2 offset = Vector2.zero;
		float contentX = maxRect.x - minRect.x;
		float contentY = maxRect.y - minRect.y;
		float areaX = maxArea.x - minArea.x;
		float areaY = maxArea.y - minArea.y;
		if (contentX > areaX) { float diff = contentX - areaX; minArea.x -= diff; maxArea.x += diff; }
		if (contentY > areaY) { float diff = contentY - areaY; minArea.y -= diff; maxArea.y += diff; }
		if (minRect.x < minArea.x) offset.x += minArea.x - minRect.x;
		if (maxRect.x > maxArea.x) offset.x -= maxRect.x - maxArea.x;
		if (minRect.y < minArea.y) offset.y += minArea.y - minRect.y;
		if (maxRect.y > maxArea.y) offset.y -= maxRect.y - maxArea.y;
		return offset;
	}

	// Frame-rate independent spring interpolation factor (NGUI 2.x).
	public static float SpringLerp(float strength, float deltaTime)
	{
		if (deltaTime > 1f) deltaTime = 1f;
		int ms = Mathf.RoundToInt(deltaTime * 1000f);
		deltaTime = 0.001f * strength;
		float cumulative = 0f;
		for (int i = 0; i < ms; ++i) cumulative = Mathf.Lerp(cumulative, 1f, deltaTime);
		return cumulative;
	}

	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return Vector3.Lerp(from, to, SpringLerp(strength, deltaTime));
	}
}
