// Replaces NGUI 2.x (UICamera): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>
/// The camera that sends UI events. Here the host sends the events itself (SendMessage("OnClick") on
/// a button); this class only keeps the last touch position.
/// </summary>
public class UICamera : MonoBehaviour
{
	/// <summary>Position of the last touch (or mouse) event, in screen pixels.</summary>
	public static Vector2 lastTouchPosition = Vector2.zero;
}
