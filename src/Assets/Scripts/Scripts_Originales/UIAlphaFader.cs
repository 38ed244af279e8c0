/*
 * Fades its object's alpha with a TweenAlpha, activating the object first and returning the float
 * from UtilidadesNGUI.PlayAllTweensNoRec; FadeFromCurrent starts from the widget's present alpha.
 */
using UnityEngine;

public class UIAlphaFader : MonoBehaviour
{
	public TweenAlpha Tweener;

	public float Fade(bool reset, float from, float to, float time, bool deactivate = false)
	{
		NGUITools.SetActive(gameObject, true);

		if (Tweener != null)
		{
			Tweener.from = from;
			Tweener.to = to;
			Tweener.duration = time;

			// Fading to 0.1 or below, or when asked, makes the tween call DesactivarObjeto on
			// finish to hide the object.
			if (deactivate || (to <= 0.1f))
			{
				Tweener.eventReceiver = gameObject;
				Tweener.callWhenFinished = "DesactivarObjeto";
			}
			else
			{
				Tweener.eventReceiver = null;
				Tweener.callWhenFinished = string.Empty;
			}
		}

		return UtilidadesNGUI.PlayAllTweensNoRec(Tweener.gameObject, true, reset);
	}

	public float FadeFromCurrent(bool reset, float to, float time, bool deactivate = false)
	{
		NGUITools.SetActive(gameObject, true);
		float from = Tweener.GetComponent<UIWidget>().alpha;
		return Fade(reset, from, to, time, deactivate);
	}

	void DesactivarObjeto()
	{
		NGUITools.SetActive(gameObject, false);
	}
}
