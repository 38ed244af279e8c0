/*
 * Sits on each paged element and forwards drag and press input to its page's controller, so
 * swiping over an element still flips pages. It also raises events on start, on enable, on
 * disable, on press and on click.
 */
using UnityEngine;

public class MultiPageElement : MonoBehaviour
{


	public MultiPage Page;
	public object Data;


	public delegate void PageHandler (MultiPageElement element);
	public delegate void PagePressedHandler (MultiPageElement element, bool pressed);
	
	public event PageHandler PageStarted;
	public event PageHandler PageEnabled;
	public event PageHandler PageDisabled;
	public event PagePressedHandler PagePressed;
	public event PageHandler PageClicked;
	
	void Start ()
	{
		if (PageStarted != null) {
			PageStarted (this);
		}

	}

	public void Enable() {

		if (PageEnabled != null) {
			PageEnabled (this);
		}
	}

	public void Disable() {
		if (PageDisabled != null) {
			PageDisabled (this);
		}
	}


	void OnDrag (Vector2 delta)
	{
		// Page must be assigned, with a controller, before any input reaches the element.
		Page.Controller.OnDrag (delta);
	}

	void OnPress (bool pressed)
	{
		Page.Controller.OnPress (pressed);

		if (PagePressed != null) {
			PagePressed (this, pressed);
		}
	}
	
	void  OnClick ()
	{
		if (PageClicked != null) {
			PageClicked (this);
		}
	}
}
