// Replaces NGUI 2.x (UICheckbox): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>
/// A checkbox (or radio button when radioButtonRoot is set): clicking it toggles isChecked; each change
/// calls onStateChange and sends functionName (default "OnActivate") with the new state to eventReceiver
/// (itself when none is set). Turning a radio button on turns off the others under the same root.
/// </summary>
public class UICheckbox : MonoBehaviour
{
	public delegate void OnStateChange(bool state);

	public bool startsChecked = true;
	public bool optionCanBeNone = false;
	public string functionName = "OnActivate";
	public OnStateChange onStateChange;

	Transform mRadioButtonRoot;
	GameObject mEventReceiver;
	bool mChecked = true;
	bool mStarted = false;

	/// <summary>Root under which this checkbox is one of a group of radio buttons.</summary>
	public Transform radioButtonRoot { get { return mRadioButtonRoot; } set { mRadioButtonRoot = value; } }

	/// <summary>Object that receives functionName.</summary>
	public GameObject eventReceiver { get { return mEventReceiver; } set { mEventReceiver = value; } }

	public bool isChecked
	{
		get { return mChecked; }
		set { if (mRadioButtonRoot == null || value || optionCanBeNone || !mStarted) Set(value); }
	}

	void Start()
	{
		if (mEventReceiver == null) mEventReceiver = gameObject;
		mChecked = !startsChecked;
		mStarted = true;
		Set(startsChecked);
	}

	void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}

	void Set(bool state)
	{
		if (!mStarted)
		{
			mChecked = state;
			startsChecked = state;
		}
		else if (mChecked != state)
		{
			if (mRadioButtonRoot != null && state)
			{
				UICheckbox[] cbs = mRadioButtonRoot.GetComponentsInChildren<UICheckbox>(true);
				for (int i = 0; i < cbs.Length; ++i)
				{
					UICheckbox cb = cbs[i];
					if (cb != this && cb.mRadioButtonRoot == mRadioButtonRoot) cb.Set(false);
				}
			}

			mChecked = state;

			if (onStateChange != null) onStateChange(mChecked);
			if (mEventReceiver != null && !string.IsNullOrEmpty(functionName))
				mEventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
		}
	}
}
