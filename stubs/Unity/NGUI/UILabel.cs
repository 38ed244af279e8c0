// Replaces NGUI 2.x (UILabel): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>A text widget: holds its text (never null) and font.</summary>
public class UILabel : UIWidget
{
	UIFont mFont;
	string mText = "";

	bool mHasChanged = true;
	int mChangedFrame = -1;

	public UIFont font
	{
		get { return mFont; }
		set { if (mFont != value) { mFont = value; MarkChanged(); } }
	}

	public string text
	{
		get { return mText; }
		set
		{
			if (string.IsNullOrEmpty(value))
			{
				if (!string.IsNullOrEmpty(mText)) mText = "";
				MarkChanged();
			}
			else if (mText != value)
			{
				mText = value;
				MarkChanged();
			}
		}
	}

	/// <summary>Text as it is printed.</summary>
	public string processedText { get { return mText; } }

	/// <summary>Whether the label changed since the last frame.</summary>
	public bool hasChanged
	{
		get { return mHasChanged; }
		set { mHasChanged = value; }
	}

	/// <summary>Size of the printed text relative to the label's scale (one unit per line of text).</summary>
	public override Vector2 relativeSize
	{
		get
		{
			Vector2 size = (mFont != null) ? mFont.CalculatePrintedSize(mText, true, UIFont.SymbolStyle.None)
				: UIFont.PrintedSize(mText, true);
			size.x = Mathf.Max(size.x, 1f);
			size.y = Mathf.Max(size.y, 1f);
			return size;
		}
	}

	void MarkChanged()
	{
		mHasChanged = true;
		mChangedFrame = Time.frameCount;
		MarkAsChanged();
	}

	void Update()
	{
		// The label was "processed" once a frame has gone by since its change.
		if (mHasChanged && mChangedFrame < Time.frameCount) mHasChanged = false;
	}
}
