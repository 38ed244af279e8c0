// Replaces NGUI 2.x (UISlider): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>A slider (or progress bar) holding a value between 0 and 1.</summary>
public class UISlider : MonoBehaviour
{
	float mValue = 1f;

	public float sliderValue
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}
