// Replaces NGUI 2.x (UIImageButton): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>
/// A button drawn with one sprite per state. Disabling it switches its sprite to disabledSprite and
/// turns off its collider (so it can no longer be pressed); enabling it brings back normalSprite.
/// </summary>
public class UIImageButton : MonoBehaviour
{
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	UISprite mTarget;
	bool mEnabled = true;

	/// <summary>Sprite that shows the button (the first sprite among its children when not set).</summary>
	public UISprite target
	{
		get
		{
			if (mTarget == null)
			{
				UISprite[] sprites = GetComponentsInChildren<UISprite>(true);
				if (sprites != null && sprites.Length > 0) mTarget = sprites[0];
			}
			return mTarget;
		}
		set { mTarget = value; }
	}

	public bool isEnabled
	{
		get
		{
			Collider[] cols = GetComponents<Collider>();
			if (cols != null && cols.Length > 0) return cols[0].enabled;
			return mEnabled;
		}
		set
		{
			mEnabled = value;
			Collider[] cols = GetComponents<Collider>();
			if (cols != null && cols.Length > 0) cols[0].enabled = value;
			UpdateImage();
		}
	}

	void OnEnable()
	{
		UpdateImage();
	}

	void UpdateImage()
	{
		UISprite sprite = target;
		if (sprite == null) return;
		string name = isEnabled ? normalSprite : disabledSprite;
		if (!string.IsNullOrEmpty(name)) sprite.spriteName = name;
	}
}
