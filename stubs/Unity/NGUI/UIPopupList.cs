// Replaces NGUI 2.x (UIPopupList): small working replacement, only what the game's code uses.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A drop-down list of strings; the selected one is shown by its text label.</summary>
public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();

	UILabel mTextLabel;
	string mSelectedItem;

	/// <summary>Label that shows the selection.</summary>
	public UILabel textLabel { get { return mTextLabel; } set { mTextLabel = value; } }

	public string selection
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem != value)
			{
				mSelectedItem = value;
				if (mTextLabel != null) mTextLabel.text = value;
			}
		}
	}
}
