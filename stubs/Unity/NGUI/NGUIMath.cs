// Replaces NGUI 2.x (NGUIMath): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>Helper math used by the UI.</summary>
public static class NGUIMath
{
	/// <summary>Frame-rate independent interpolation factor for a spring of that strength (as NGUI).</summary>
	static float SpringLerp(float strength, float deltaTime)
	{
		if (deltaTime > 1f) deltaTime = 1f;
		int ms = Mathf.RoundToInt(deltaTime * 1000f);
		deltaTime = 0.001f * strength;
		float cumulative = 0f;
		for (int i = 0; i < ms; ++i) cumulative = Mathf.Lerp(cumulative, 1f, deltaTime);
		return cumulative;
	}

	/// <summary>Moves 'from' towards 'to' like a spring of that strength over deltaTime seconds.</summary>
	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return Vector3.Lerp(from, to, SpringLerp(strength, deltaTime));
	}

	/// <summary>Bounds of all the widgets under 't' (itself included), in t's local space.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform t)
	{
		return CalculateRelativeWidgetBounds(t, t);
	}

	static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
	{
		// Inactive widgets are counted here too, unlike NGUI, which gathers only active ones.
		UIWidget[] widgets = child.GetComponentsInChildren<UIWidget>(true);
		if (widgets == null || widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);

		Vector3 vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);

		for (int i = 0; i < widgets.Length; ++i)
		{
			UIWidget w = widgets[i];
			Vector2 size = w.relativeSize;
			Vector2 offset = w.pivotOffset;
			Transform toWorld = w.cachedTransform;

			float x = (offset.x + 0.5f) * size.x;
			float y = (offset.y - 0.5f) * size.y;
			size *= 0.5f;

			Vector3[] corners =
			{
				new Vector3(x - size.x, y - size.y, 0f),
				new Vector3(x - size.x, y + size.y, 0f),
				new Vector3(x + size.x, y + size.y, 0f),
				new Vector3(x + size.x, y - size.y, 0f),
			};

			for (int c = 0; c < corners.Length; ++c)
			{
				Vector3 v = root.InverseTransformPoint(toWorld.TransformPoint(corners[c]));
				vMax = Vector3.Max(v, vMax);
				vMin = Vector3.Min(v, vMin);
			}
		}

		Bounds b = new Bounds(vMin, Vector3.zero);
		b.Encapsulate(vMax);
		return b;
	}
}
