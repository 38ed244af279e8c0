// Replaces NGUI 2.x (UIPanel): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>A panel holding widgets, with an optional clipping rectangle (center x, y and size z, w).</summary>
public class UIPanel : MonoBehaviour
{
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;

	Vector4 mClipRange = Vector4.zero;
	float mAlpha = 1f;

	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Transform cachedTransform { get { return transform; } }

	/// <summary>Alpha of the whole panel (used by TweenAlpha on a panel without widgets of its own).</summary>
	internal float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}
}
