// Replaces NGUI 2.x (UIPanelAlpha): small working replacement, only what the game's code uses.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Fades every widget under this object together: each widget's own alpha times 'alpha'.</summary>
public class UIPanelAlpha : MonoBehaviour
{
	float mAlpha = 1f;
	readonly Dictionary<UIWidget, float> mBase = new Dictionary<UIWidget, float>();

	public float alpha
	{
		get { return mAlpha; }
		set
		{
			mAlpha = Mathf.Clamp01(value);
			Apply();
		}
	}

	void Apply()
	{
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
		{
			float baseAlpha;
			if (!mBase.TryGetValue(w, out baseAlpha))
			{
				baseAlpha = w.alpha;
				mBase[w] = baseAlpha;
			}
			w.alpha = baseAlpha * mAlpha;
		}
	}
}
