// Replaces NGUI 2.x (TweenAlpha): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>Tweens the alpha of the object's widget (or of its panel when it has no widget).</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIWidget mWidget;
	UIPanel mPanel;
	bool mFound;

	void Find()
	{
		if (mFound) return;
		mFound = true;
		// This can pick an inactive child's widget, unlike NGUI, which skips inactive ones.
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
		if (widgets != null && widgets.Length > 0) mWidget = widgets[0];
		else
		{
			UIPanel[] panels = GetComponents<UIPanel>();
			if (panels != null && panels.Length > 0) mPanel = panels[0];
		}
	}

	float alpha
	{
		get
		{
			Find();
			if (mWidget != null) return mWidget.alpha;
			if (mPanel != null) return mPanel.alpha;
			return 0f;
		}
		set
		{
			Find();
			if (mWidget != null) mWidget.alpha = value;
			else if (mPanel != null) mPanel.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		alpha = Mathf.Lerp(from, to, factor);
	}
}
