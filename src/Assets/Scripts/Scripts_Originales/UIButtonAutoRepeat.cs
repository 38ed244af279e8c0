/*
 * While pressed, sends Send every repeatTime after an initial delayTime, and grows the step that
 * getCantidad reports.
 */
using UnityEngine;

public class UIButtonAutoRepeat : MonoBehaviour
{
	public float delayTime;
	public float repeatTime;

	private float startTime;
	private float currentTime;

	private bool pressed;
	private int cantidad;

	void Start()
	{
		pressed = false;
		cantidad = 1;
	}

	void Update () {
		if (pressed)
		{
			if (Time.time >= currentTime)
			{
				currentTime = Time.time + repeatTime;
				// The step is 5 per full 2 s since repeats began, at least 1: a gap of 4.5 s gives
				// floor(2.25)*5 = 10.
				cantidad = (int)Mathf.Floor((currentTime - startTime) / 2f) * 5;
				if (cantidad < 1)
				{
					cantidad = 1;
				}
				gameObject.SendMessage("Send", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	void OnPress(bool isPressed)
	{
		startTime = Time.time + delayTime;
		currentTime = startTime;
		pressed = isPressed;
		cantidad = 1;
	}

	void OnRelease(bool isReleased)
	{
		pressed = isReleased;
	}

	public int getCantidad()
	{
		return cantidad;
	}
}
