// Replaces NGUI 2.x (UIDragObject): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>Drags the target object while the mouse/touch is pressed on this object.</summary>
public class UIDragObject : MonoBehaviour
{
	Transform mTarget;

	/// <summary>Object moved by the drag.</summary>
	public Transform target { get { return mTarget; } set { mTarget = value; } }

	/// <summary>Axes along which the target moves.</summary>
	public Vector3 scale = Vector3.one;

	protected bool mPressed = false;

	bool mTimeStarted = false;
	float mTimeStart = 0f;
	float mTimeDelta = 0f;
	float mActual = 0f;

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

	/// <summary>Real time that passed since the last call (not affected by Time.timeScale).</summary>
	protected float UpdateRealTimeDelta()
	{
		float rt = Time.realtimeSinceStartup;
		if (mTimeStarted)
		{
			float delta = rt - mTimeStart;
			mActual += Mathf.Max(0f, delta);
			mTimeDelta = 0.001f * Mathf.Round(mActual * 1000f);
			mActual -= mTimeDelta;
			if (mTimeDelta > 1f) mTimeDelta = 1f;
			mTimeStart = rt;
		}
		else
		{
			mTimeStarted = true;
			mTimeStart = rt;
			mTimeDelta = 0f;
		}
		return mTimeDelta;
	}
}
