// Replaces NGUI 2.x (UIDraggablePanel): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>
/// A clipped panel whose contents can be scrolled: moving it shifts the panel's local position and
/// its clip range the opposite way, so that the same area of the screen shows other contents.
/// </summary>
public class UIDraggablePanel : MonoBehaviour
{
	/// <summary>Axes along which the contents may move (0 = locked).</summary>
	public Vector3 scale = Vector3.one;

	UIPanel mPanel;
	bool mStartKnown;
	Vector3 mStartPosition;
	Vector4 mStartClip;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	void Awake()
	{
		RememberStart();
	}

	void RememberStart()
	{
		if (mStartKnown) return;
		mStartKnown = true;
		mStartPosition = transform.localPosition;
		mStartClip = (panel != null) ? panel.clipRange : Vector4.zero;
	}

	/// <summary>Moves the contents by that offset (in the panel's local space).</summary>
	public void MoveRelative(Vector3 relative)
	{
		RememberStart();
		transform.localPosition += relative;
		if (panel != null)
		{
			Vector4 cr = panel.clipRange;
			cr.x -= relative.x;
			cr.y -= relative.y;
			panel.clipRange = cr;
		}
	}

	/// <summary>Scrolls back to the start (the position the panel had when it was created).</summary>
	public void ResetPosition()
	{
		RememberStart();
		transform.localPosition = mStartPosition;
		if (panel != null) panel.clipRange = mStartClip;
	}

	/// <summary>
	/// Brings the contents back inside the clipped area. Returns true if it had to move them.
	/// The contents are never dragged out here (nothing drags), so they are always within bounds.
	/// </summary>
	public bool RestrictWithinBounds(bool instant)
	{
		return false;
	}
}
