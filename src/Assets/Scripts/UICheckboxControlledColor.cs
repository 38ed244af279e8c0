/*
 * Tints a widget with one of two colours when it receives an OnActivate call.
 */
using UnityEngine;

public class UICheckboxControlledColor : MonoBehaviour {
	public UIWidget Sprite;
	public Color Activated = Color.white;
	public Color Deactivated = Color.white;

	public void OnActivate(bool active){
		if (Sprite!=null){
			Sprite.color = (active) ? Activated : Deactivated;
		}
	}
}
