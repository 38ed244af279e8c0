/*
 * Tweens the alpha of the first UIPanelAlpha on this object or its children, moving linearly from
 * from to to as the factor goes from 0 to 1.
 */
using UnityEngine;

/// <summary>
/// Tween the object's alpha.
/// </summary>

[AddComponentMenu("NGUI/Tween/PanelAlpha")]
public class TweenPanelAlpha : UITweener
{
	Transform mTrans;
	UIPanelAlpha mWidget;

	public float from = 1.0f;
	public float to = 1.0f;

	public float alpha { get { return mWidget.alpha; } set { mWidget.alpha = value; } }

	void Awake () {
		mWidget = GetComponentInChildren<UIPanelAlpha>();
	}

    override protected void OnUpdate(float factor, bool isFinished)
	{
		alpha = Mathf.Lerp(from, to, factor);
	}

	static public TweenPanelAlpha Begin (GameObject go, float duration, float alpha)
	{
		TweenPanelAlpha comp = UITweener.Begin<TweenPanelAlpha>(go, duration);
		// The tween starts from the panel's current alpha, so a tween begun mid-fade continues
		// from where the fade is.
		comp.from = comp.alpha;
		comp.to = alpha;
		return comp;
	}
}
