/*
 * Makes a widget blink by driving the alpha of the first UIWidget on this object or its children
 * along a sine of the tween factor.
 */
using UnityEngine;

/// <summary>
/// Tween the object's alpha.
/// </summary>

[AddComponentMenu("NGUI/Tween/ParpadeoAlpha")]
public class TweenParpadeo : UITweener
{
	Transform mTrans;
	UIWidget mWidget;

	public float from = 1.0f;
	public float to = 1.0f;
	public float repeticiones = 3;

	/// <summary>
	/// Only the setter loads the widget lazily; the getter relies on Awake having already found it.
	/// </summary>
	public float alpha { 
		get { return mWidget.alpha; } 
		set {
			if(mWidget == null){
				LoadWidget();
			}
			mWidget.alpha = value; 
		} 
	}

	void Awake () {
		if(mWidget == null){
			LoadWidget();
		}
	}

	void LoadWidget(){
		mWidget = GetComponentInChildren<UIWidget>();
	}
	
    override protected void OnUpdate(float factor, bool isFinished)
	{
		// Runs repeticiones full sine cycles over the tween; for example, with 3, a factor of 1/12
		// gives sin(π/2) = 1, which is fully to. Mathf.Lerp clamps, so the negative half of each
		// cycle holds alpha at from.
		float newFactor = Mathf.Sin(factor*Mathf.PI*2*repeticiones);

		alpha = Mathf.Lerp(from, to, newFactor);
	}
	
	static public TweenParpadeo Begin (GameObject go, float duration, float alpha, float repeticiones)
	{
		TweenParpadeo comp = UITweener.Begin<TweenParpadeo>(go, duration);
		comp.from = comp.alpha;
		comp.to = alpha;
		comp.repeticiones = repeticiones;
		return comp;
	}
}
