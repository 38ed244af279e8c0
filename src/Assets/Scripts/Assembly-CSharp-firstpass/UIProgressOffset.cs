/*
 * Moves its transform along x between two offsets in proportion to a progress value, where 0 gives
 * InitialXOffset and 1 gives FinalXOffset. Both offsets are scaled by screen width relative to
 * BaseWidth. Actualizar sets a new target and optionally animates toward it over AnimationSeconds,
 * and Update interpolates and applies the position every frame.
 */
using UnityEngine;

public class UIProgressOffset : MonoBehaviour
{
	private float _lastProgress;

	private float _targetProgress;

	private float _curProgress;

	private float _secsRemaining;

	public float InitialXOffset;

	public float FinalXOffset;

	public float BaseWidth = 960f;

	public float AnimationSeconds = 0.5f;

	public void Actualizar(float progress, bool anim)
	{
		// The animation starts from the value currently shown, so a call made mid-animation
		// carries on from where the bar is.
		_lastProgress = _curProgress;
		_targetProgress = progress;
		_secsRemaining = ((!anim) ? 0f : AnimationSeconds);
	}

	public void Reset()
	{
		Actualizar(0f, false);
	}

	private void Start()
	{
		Reset();
	}

	private void Update()
	{
		if (_secsRemaining >= 0f)
		{
			_secsRemaining = Mathf.Max(0f, _secsRemaining - Time.deltaTime);
			// t goes from 0 to 1 as the remaining time runs out. With anim false, the remaining
			// time is 0, so t is 1 and the target shows at once.
			float t = 1f - _secsRemaining / AnimationSeconds;
			_curProgress = Mathf.Lerp(_lastProgress, _targetProgress, t);
		}
		else
		{
			_curProgress = _targetProgress;
			_lastProgress = _targetProgress;
		}
		// Example: with a 1920-pixel screen and BaseWidth 960 the scale is 2, so offsets 10 and
		// 110 become 20 and 220. A progress of 0.5 then puts x at 120.
		float num = Screen.width / BaseWidth;
		float num2 = InitialXOffset * num;
		float num3 = FinalXOffset * num;
		Vector3 localPosition = base.transform.localPosition;
		localPosition.x = num2 + (num3 - num2) * _curProgress;
		base.transform.localPosition = localPosition;
	}
}
