/*
 * Turns drags into messages: each drag delta is divided by screen width or height and accumulated,
 * and once the absolute sum exceeds Threshold, Target receives PositiveMessage or NegativeMessage
 * by its sign and the sum resets.
 */
using UnityEngine;

public class OnDragSend : MonoBehaviour 
{
	public enum DragDirection {Horizontal, Vertical};
	public DragDirection Direction = DragDirection.Horizontal;
	public float Threshold;
	public GameObject Target;
	public string PositiveMessage;
	public string NegativeMessage;
	private float _accumulatedDrag;

	void OnEnable()
	{
		// Reset on enable and on release so each new drag starts from zero.
		_accumulatedDrag = 0;
	}
	void OnDrag(Vector2 delta)
	{
		float dragAmount = ((Direction == DragDirection.Horizontal) ? delta.x / Screen.width : delta.y / Screen.height );

		_accumulatedDrag += dragAmount;

		if (Mathf.Abs(_accumulatedDrag) > Threshold)
		{
			SendMsg();
			_accumulatedDrag = 0;
		}

	}

	void OnRelease()
	{
		_accumulatedDrag = 0;
	}

	void SendMsg()
	{
		if (Target != null)
		{
			if (_accumulatedDrag > 0)
			{
				Target.SendMessage(PositiveMessage, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				Target.SendMessage(NegativeMessage, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
