// Replaces NGUI 2.x (UITexture): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>A widget that shows a whole texture (or a uv part of it) with a material.</summary>
public class UITexture : UIWidget
{
	Texture mTexture;
	Material mMaterial;
	Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Texture mainTexture
	{
		get { return mTexture; }
		set { if (mTexture != value) { mTexture = value; MarkAsChanged(); } }
	}

	public Material material
	{
		get { return mMaterial; }
		set { if (mMaterial != value) { mMaterial = value; MarkAsChanged(); } }
	}

	/// <summary>Part of the texture that is shown (uv coordinates).</summary>
	public Rect uvRect
	{
		get { return mRect; }
		set { if (mRect != value) { mRect = value; MarkAsChanged(); } }
	}
}
