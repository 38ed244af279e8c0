// Replaces NGUI 2.x (UIButtonColor): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>Colors a button takes while hovered (nothing hovers here: the value is kept).</summary>
public class UIButtonColor : MonoBehaviour
{
	public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
}
