// Replaces NGUI 2.x (UIDrawCall): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>A batch of widgets drawn together; here only its clipping kinds are used.</summary>
public class UIDrawCall : MonoBehaviour
{
	public enum Clipping
	{
		None,
		HardClip,
		AlphaClip,
		SoftClip,
	}
}
