// Replaces NGUI 2.x (UIButtonMessage): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>
/// Sends functionName to target (to its own object when no target is set) when the button is clicked,
/// with the button's game object as the argument, as NGUI does. includeChildren broadcasts it to the
/// target's children too. The host clicks a button with SendMessage("OnClick").
/// </summary>
public class UIButtonMessage : MonoBehaviour
{
	/// <summary>
	/// Only these three triggers exist; NGUI also has OnMouseOver, OnMouseOut and OnDoubleClick.
	/// </summary>
	public enum Trigger
	{
		OnClick,
		OnPress,
		OnRelease,
	}

	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren = false;

	GameObject mTarget;

	/// <summary>Object that receives functionName.</summary>
	public GameObject target { get { return mTarget; } set { mTarget = value; } }

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick) Send();
	}

	void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		GameObject receiver = (mTarget != null) ? mTarget : gameObject;

		if (includeChildren)
		{
			foreach (Transform t in receiver.GetComponentsInChildren<Transform>())
				t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
