using UnityEngine;

public class UtilidadesNGUI : MonoBehaviour {

	public UtilidadesNGUI() {

	}

	/// <summary>
	/// Crea el label adecuado con un texto concreto y una fuente determinada, pasada como refencia
	/// </summary>
	/// <returns>The label.</returns>
	/// <param name="parent">El gameobject al que se atacha el label</param>
	/// <param name="text">Texto a mostrar</param>
	/// <param name="fuente">Fuente del texto</param>
	public static UILabel CrearLabel(GameObject parent, string text, UIFont fuente) {
		// The default size of 64 becomes the label's local scale on x and y.
		return CrearLabel(parent, text, fuente, 64f);
	}

	/// <summary>
	/// Crea el label adecuado con un texto concreto y una fuente determinada, pasada como refencia
	/// </summary>
	/// <returns>The label.</returns>
	/// <param name="parent">El gameobject al que se atacha el label</param>
	/// <param name="text">Texto a mostrar</param>
	/// <param name="fuente">Fuente del texto</param>
	/// <param name="size">Tamaño del texto</param>
	public static UILabel CrearLabel(GameObject parent, string text, UIFont fuente, float size) {

		UILabel label = NGUITools.AddChild<UILabel>(parent);
		label.font = fuente;
		label.text = text;
		label.transform.localScale = new Vector3(size,size,1f);
		return label;

	}

	/// <summary>
	/// Plays every tween of the group on obj and its children. Returns the largest delay plus
	/// duration so a caller can wait for all of them, or 0 when none match.
	/// </summary>
	public static float PlayAllTweens(GameObject obj, bool forward, bool reset, int group) {
		float maxTime = 0f;

        foreach(UITweener tween in obj.GetComponentsInChildren<UITweener>()) {
			
			if(tween.tweenGroup == group) {
				tween.enabled = true;
				tween.Play(forward);

				if(reset) {
					tween.Reset();
				}

				float time = tween.duration + tween.delay;
				if(time > maxTime) {
					maxTime = time;
				}
			}
		}
	
		return maxTime;
	}
	
	/// <summary>
	/// Disables the group's tweens, leaving them where they stopped unless reset is true.
	/// </summary>
	public static void StopAllTweens(GameObject obj, bool reset, int group) {
		foreach(UITweener tween in obj.GetComponentsInChildren<UITweener>()) {
			
			if(tween.tweenGroup == group) {
				if(reset) {
					tween.Reset();
				}
				
				tween.enabled = false;
			}
		}
	}

	/// <summary>
	/// Only tweens in group 0 are played.
	/// </summary>
	public static float PlayAllTweens(GameObject obj, bool forward, bool reset = false) {
		return PlayAllTweens(obj, forward, reset, 0);
	}
	
	// Play only tweens directly attached to the object
	public static float PlayAllTweensNoRec(GameObject obj, bool forward, bool reset, int group) {
		float maxTime = 0f;
		
		// GetComponents ignores children, unlike PlayAllTweens.
		foreach(UITweener tween in obj.GetComponents<UITweener>()) {
			if(tween.tweenGroup == group) {
				tween.enabled = true;
				tween.Play(forward);
				
				if(reset) {
					tween.Reset();
				}
				
				float time = tween.duration + tween.delay;
				if(time > maxTime) {
					maxTime = time;
				}
			}
		}
		
		return maxTime;
	}
	
	public static float PlayAllTweensNoRec(GameObject obj, bool forward, bool reset) {
		return PlayAllTweensNoRec(obj, forward, reset, 0);
	}
	
	/// <summary>
	/// Resets every tween on obj and its children regardless of group, without enabling or playing
	/// them.
	/// </summary>
	public static void ResetAllTweens(GameObject obj) {
		foreach(UITweener tween in obj.GetComponentsInChildren<UITweener>()) {
			tween.Reset();
		}
	}
}
