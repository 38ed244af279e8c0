// Replaces NGUI 2.x (UIRoot): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>Root of a UI: its height in virtual pixels follows the screen (pixel perfect), kept within limits.</summary>
public class UIRoot : MonoBehaviour
{
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	/// <summary>Height of the UI in virtual pixels.</summary>
	public int activeHeight
	{
		get
		{
			int height = Mathf.Max(2, Screen.height);
			if (height < minimumHeight) return minimumHeight;
			if (height > maximumHeight) return maximumHeight;
			return height;
		}
	}

	/// <summary>Size of a screen pixel in virtual pixels.</summary>
	public float pixelSizeAdjustment
	{
		get
		{
			int height = Mathf.Max(2, Screen.height);
			return (float)activeHeight / height;
		}
	}
}
