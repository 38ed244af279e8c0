// Replaces NGUI 2.x (UIInput): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>
/// A text input: its text is shown by its label (the default text while empty). Submit() (the Enter key)
/// calls onSubmit and sends functionName (default "OnSubmit") with the text to eventReceiver (itself when none).
/// </summary>
public class UIInput : MonoBehaviour
{
	public delegate void OnSubmit(string inputString);

	public int maxChars = 0;
	public string functionName = "OnSubmit";
	public OnSubmit onSubmit;

	UILabel mLabel;
	GameObject mEventReceiver;
	string mText = "";
	string mDefaultText = "";
	bool mDoInit = true;

	/// <summary>Label that shows the text.</summary>
	public UILabel label
	{
		get { Init(); return mLabel; }
		set { mLabel = value; }
	}

	/// <summary>Object that receives functionName on submit.</summary>
	public GameObject eventReceiver { get { return mEventReceiver; } set { mEventReceiver = value; } }

	void Init()
	{
		if (!mDoInit) return;
		mDoInit = false;
		if (mLabel == null)
		{
			UILabel[] labels = GetComponentsInChildren<UILabel>(true);
			if (labels != null && labels.Length > 0) mLabel = labels[0];
		}
		if (mLabel != null) mDefaultText = mLabel.text;
	}

	/// <summary>Text typed in the input (never null).</summary>
	public string text
	{
		get { Init(); return mText; }
		set
		{
			Init();
			mText = value ?? "";
			if (mLabel != null) mLabel.text = string.IsNullOrEmpty(mText) ? mDefaultText : mText;
		}
	}

	/// <summary>Text shown while the input is empty.</summary>
	public string defaultText
	{
		get { Init(); return mDefaultText; }
		set
		{
			Init();
			if (mLabel != null && mLabel.text == mDefaultText) mLabel.text = value;
			mDefaultText = value ?? "";
		}
	}

	void Start()
	{
		Init();
		if (mLabel != null && string.IsNullOrEmpty(mText)) mLabel.text = mDefaultText;
	}

	/// <summary>Submits the text, as pressing Enter does.</summary>
	public void Submit()
	{
		if (onSubmit != null) onSubmit(text);
		GameObject receiver = (mEventReceiver != null) ? mEventReceiver : gameObject;
		if (!string.IsNullOrEmpty(functionName))
			receiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
	}
}
