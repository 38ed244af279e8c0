// Replaces NGUI 2.x (UITable): small working replacement, only what the game's code uses.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays its children out one after another by the size of their widgets: rows of 'columns' children
/// (one single row when 0), with padding, rows going down (or up).
/// </summary>
public class UITable : MonoBehaviour
{
	/// <summary>
	/// Positions the table's children from their widget bounds. Reposition waits until Start has
	/// run, or until LateUpdate sees repositionNow set. It gathers the children, leaving out
	/// inactive ones when hideInactive is set and sorting them by name when sorted is set. A first
	/// pass measures each child's widget bounds, scaled by its local scale, and a second pass
	/// places each child from running offsets and padding. onReposition is called after every
	/// started Reposition, even when there are no children.
	/// </summary>
	public delegate void OnReposition();

	public enum Direction
	{
		Down,
		Up,
	}

	public int columns = 0;
	public Direction direction = Direction.Down;
	public Vector2 padding = Vector2.zero;
	public bool sorted = false;
	public bool hideInactive = true;
	public bool repositionNow = false;
	public OnReposition onReposition;

	bool mStarted = false;

	void Start()
	{
		mStarted = true;
		Reposition();
	}

	void LateUpdate()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	static int SortByName(Transform a, Transform b) { return string.Compare(a.name, b.name); }

	List<Transform> children
	{
		get
		{
			List<Transform> list = new List<Transform>();
			Transform myTrans = transform;
			for (int i = 0; i < myTrans.childCount; ++i)
			{
				Transform child = myTrans.GetChild(i);
				if (child != null && child.gameObject != null && (!hideInactive || child.gameObject.activeSelf))
					list.Add(child);
			}
			if (sorted) list.Sort(SortByName);
			return list;
		}
	}

	/// <summary>Positions the children now (or at the first frame if the table has not started).</summary>
	public void Reposition()
	{
		if (!mStarted)
		{
			repositionNow = true;
			return;
		}

		List<Transform> ch = children;
		if (ch.Count > 0) RepositionVariableSize(ch);
		if (onReposition != null) onReposition();
	}

	void RepositionVariableSize(List<Transform> children)
	{
		float xOffset = 0;
		float yOffset = 0;

		int cols = columns > 0 ? children.Count / columns + 1 : 1;
		int rows = columns > 0 ? columns : children.Count;

		Bounds[,] bounds = new Bounds[cols, rows];
		Bounds[] boundsRows = new Bounds[rows];
		Bounds[] boundsCols = new Bounds[cols];

		int x = 0;
		int y = 0;

		for (int i = 0; i < children.Count; ++i)
		{
			Transform t = children[i];
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);
			Vector3 scale = t.localScale;
			b.min = Vector3.Scale(b.min, scale);
			b.max = Vector3.Scale(b.max, scale);
			bounds[y, x] = b;

			boundsRows[x].Encapsulate(b);
			boundsCols[y].Encapsulate(b);

			if (++x >= columns && columns > 0)
			{
				x = 0;
				++y;
			}
		}

		x = 0;
		y = 0;

		for (int i = 0; i < children.Count; ++i)
		{
			Transform t = children[i];
			Bounds b = bounds[y, x];
			Bounds br = boundsRows[x];
			Bounds bc = boundsCols[y];

			Vector3 pos = t.localPosition;
			pos.x = xOffset + b.extents.x - b.center.x;
			pos.x += b.min.x - br.min.x + padding.x;

			if (direction == Direction.Down)
			{
				pos.y = -yOffset - b.extents.y - b.center.y;
				pos.y += (b.max.y - b.min.y - bc.max.y + bc.min.y) * 0.5f - padding.y;
			}
			else
			{
				pos.y = yOffset + b.extents.y - b.center.y;
				pos.y += (b.max.y - b.min.y - bc.max.y + bc.min.y) * 0.5f - padding.y;
			}

			xOffset += br.max.x - br.min.x + padding.x * 2f;

			t.localPosition = pos;

			if (++x >= columns && columns > 0)
			{
				x = 0;
				++y;
				xOffset = 0f;
				yOffset += bc.size.y + padding.y * 2f;
			}
		}
	}
}
