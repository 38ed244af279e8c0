// Replaces NGUI 2.x (UIButtonTween): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>Plays the tweens of tweenTarget (its own object when none) of tweenGroup when clicked.</summary>
public class UIButtonTween : MonoBehaviour
{
	public AnimationOrTween.Direction playDirection = AnimationOrTween.Direction.Forward;
	public int tweenGroup = 0;
	public bool resetOnPlay = false;

	GameObject mTweenTarget;

	public GameObject tweenTarget { get { return mTweenTarget; } set { mTweenTarget = value; } }

	void OnClick()
	{
		if (enabled) Play(true);
	}

	/// <summary>Plays the tweens forward (or the other way when 'forward' is false).</summary>
	public void Play(bool forward)
	{
		GameObject go = (mTweenTarget != null) ? mTweenTarget : gameObject;
		if (playDirection == AnimationOrTween.Direction.Reverse) forward = !forward;

		// Children, inactive ones too, are always searched; NGUI searches them only when
		// includeChildren is set.
		foreach (UITweener tw in go.GetComponentsInChildren<UITweener>(true))
		{
			if (tw.tweenGroup != tweenGroup) continue;
			if (playDirection == AnimationOrTween.Direction.Toggle) tw.Toggle();
			else
			{
				tw.Play(forward);
				if (resetOnPlay) tw.Reset();
			}
		}
	}
}
