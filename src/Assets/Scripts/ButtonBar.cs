/*
 * Lays out a row of IMGUI buttons, vertically centered inside a given area, so Draw must be called
 * from OnGUI. Each entry has a draw callback that renders its button and returns true on a press,
 * and an optional execute callback that runs on that press. The buttons are spread across the
 * width unless centerButtons is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonBar
{
	public delegate bool ButtonBarCallback(ButtonBar bar, int button_id);

	private struct Entry
	{
		public ButtonBarCallback drawCallback;
		public ButtonBarCallback executeCallback;
	}

	private bool _centerButtons;
	private List<Entry> _entries;

	public ButtonBar(bool centerButtons)
	{
		_centerButtons = centerButtons;
		_entries = new List<Entry>();
	}

	/// <summary>
	/// Selected is only stored here, for the callbacks to read or set, and Draw never changes it.
	/// </summary>
	public int Selected { get; set; }

	public void AddButton(ButtonBarCallback callback, ButtonBarCallback executecallback)
	{
		Entry entry = new Entry { drawCallback = callback, executeCallback = executecallback };
		_entries.Add(entry);
	}

	public void Draw(Rect area, GUIStyle bgStyle)
	{
		GUILayout.BeginArea(area, bgStyle);
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();

		for (int i = 0; i < _entries.Count; i++)
		{
			// An entry without a draw callback can never execute, though it still takes part in
			// the spacing.
			ButtonBarCallback draw = _entries[i].drawCallback;
			if (draw != null)
			{
				bool pressed = draw(this, i);
				if (pressed)
				{
					ButtonBarCallback execute = _entries[i].executeCallback;
					if (execute != null)
						execute(this, i);
				}
			}

			// With centering off, a flexible space after each button spreads the buttons out. With
			// centering on, only the outer spaces remain, which pushes the buttons together in the
			// middle.
			if (!_centerButtons)
				GUILayout.FlexibleSpace();
		}

		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}
}
