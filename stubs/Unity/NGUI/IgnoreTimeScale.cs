// Replaces NGUI 2.x (IgnoreTimeScale): base of UIDragObject and UITweener, the real time that passes between
// updates whatever Time.timeScale is.
using UnityEngine;

public class IgnoreTimeScale : MonoBehaviour
{
	bool mTimeStarted = false;
	float mTimeStart = 0f;
	float mTimeDelta = 0f;
	float mActual = 0f;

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
