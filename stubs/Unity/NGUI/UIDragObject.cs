// Replaces NGUI 2.x (UIDragObject): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>Drags the target object while the mouse/touch is pressed on this object.</summary>
public class UIDragObject : IgnoreTimeScale
{
	Transform mTarget;

	/// <summary>Object moved by the drag.</summary>
	public Transform target { get { return mTarget; } set { mTarget = value; } }

	/// <summary>Axes along which the target moves.</summary>
	public Vector3 scale = Vector3.one;

	protected bool mPressed = false;


	void OnPress(bool pressed)
	{
		if (enabled && target != null) mPressed = pressed;
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && target != null && mPressed)
		{
			Vector3 offset = new Vector3(delta.x * scale.x, delta.y * scale.y, 0f);
			target.localPosition += offset;
		}
	}

}
