// Replaces NGUI 2.x (UISlider): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>A slider (or progress bar) holding a value between 0 and 1; a change is sent (functionName, with the value)
/// to its eventReceiver.</summary>
public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver { get; set; }
	public string functionName = "OnSliderChange";
	float mValue = 1f;

	public float sliderValue
	{
		get { return mValue; }
		set
		{
			float anterior = mValue;
			mValue = Mathf.Clamp01(value);
			if (mValue != anterior && eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, mValue, SendMessageOptions.DontRequireReceiver);
		}
	}
}
