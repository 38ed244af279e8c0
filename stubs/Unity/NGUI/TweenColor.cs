// Replaces NGUI 2.x (TweenColor): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>Tweens the color of the object's widget from 'from' to 'to'.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	UIWidget mWidget;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (mWidget == null)
		{
			UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
			// Unlike NGUI, there is no renderer or light fallback.
			if (widgets == null || widgets.Length == 0) return;
			mWidget = widgets[0];
		}
		mWidget.color = Color.Lerp(from, to, factor);
	}
}
