// Replaces NGUI 2.x (UISprite): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>A sprite widget: holds its atlas, sprite name and fill amount.</summary>
public class UISprite : UIWidget
{
	UIAtlas mAtlas;
	string mSpriteName;
	float mFillAmount = 1f;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { if (mAtlas != value) { mAtlas = value; MarkAsChanged(); } }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { if (mSpriteName != value) { mSpriteName = value; MarkAsChanged(); } }
	}

	/// <summary>Amount of the sprite that is drawn (0-1).</summary>
	public float fillAmount
	{
		get { return mFillAmount; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mFillAmount != val) { mFillAmount = val; MarkAsChanged(); }
		}
	}
}
