// Replaces NGUI 2.x (UIWidget): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>
/// Base class for everything drawn by the UI: holds color, alpha, depth and pivot.
/// Nothing is rendered; the values are kept for the code that reads them.
/// </summary>
public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	Color mColor = Color.white;
	Pivot mPivot = Pivot.Center;
	int mDepth = 0;

	bool mChanged = true;

	public Color color
	{
		get { return mColor; }
		set { if (mColor != value) { mColor = value; mChanged = true; } }
	}

	public float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; color = c; }
	}

	public int depth
	{
		get { return mDepth; }
		set { if (mDepth != value) { mDepth = value; mChanged = true; } }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { if (mPivot != value) { mPivot = value; mChanged = true; } }
	}

	public Transform cachedTransform { get { return transform; } }

	/// <summary>Widget's size relative to its local scale (1x1 unless the widget knows better).</summary>
	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	/// <summary>Offset of the widget's top-left corner from its pivot, in relative size units.</summary>
	public Vector2 pivotOffset
	{
		get
		{
			Vector2 v = Vector2.zero;
			Pivot pv = mPivot;

			if (pv == Pivot.Top || pv == Pivot.Center || pv == Pivot.Bottom) v.x = -0.5f;
			else if (pv == Pivot.Right || pv == Pivot.TopRight || pv == Pivot.BottomRight) v.x = -1f;
			else v.x = 0f;

			if (pv == Pivot.Left || pv == Pivot.Center || pv == Pivot.Right) v.y = 0.5f;
			else if (pv == Pivot.BottomLeft || pv == Pivot.Bottom || pv == Pivot.BottomRight) v.y = 1f;
			else v.y = 0f;

			return v;
		}
	}

	/// <summary>True when something changed since the widget was last processed.</summary>
	internal bool changed { get { return mChanged; } set { mChanged = value; } }

	public void MarkAsChanged() { mChanged = true; }

	/// <summary>Adjusts the scale so that the widget is drawn pixel by pixel (rounds position and scale).</summary>
	public virtual void MakePixelPerfect()
	{
		Transform t = cachedTransform;
		Vector3 pos = t.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		pos.z = Mathf.Round(pos.z);
		t.localPosition = pos;

		Vector3 scale = t.localScale;
		t.localScale = new Vector3(Mathf.Round(scale.x), Mathf.Round(scale.y), 1f);
		mChanged = true;
	}
}
