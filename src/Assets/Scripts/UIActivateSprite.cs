/*
 * Reacts to an OnActivate message by swapping the sprite between its active and inactive names. On
 * activation only, it forwards true to MethodName on ActivateTarget after ActivateDelay seconds.
 */
using UnityEngine;
using System.Collections;

public class UIActivateSprite : MonoBehaviour {
	public UISprite Sprite;
	public string ActiveSpriteName;
	public string InactiveSpriteName;
	public GameObject ActivateTarget;
	public float ActivateDelay = 0.5f;
	public string MethodName;

	private bool _activating;

	private IEnumerator StartActivate(bool active) {
		_activating = true;
		yield return new WaitForSeconds(ActivateDelay);
		ActivateTarget.SendMessage(MethodName, active, SendMessageOptions.RequireReceiver);
		_activating = false;
	}

	private void OnActivate(bool active) {
		if (Sprite != null) {
			if (active) {
				Sprite.spriteName = ActiveSpriteName;
			} else {
				Sprite.spriteName = InactiveSpriteName;
			}
		}

		// While a delayed send is pending, _activating drops repeat activations, so at most one
		// send is queued at a time.
		if (ActivateTarget != null && active && !_activating) {
			StartCoroutine(StartActivate(active));
		}
	}

}
