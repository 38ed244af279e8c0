/*
 * Tweens local position linearly. If a panel is set, it also moves that panel's clip centre to the
 * negated position, so the clipped area shifts opposite to the object's motion.
 */
using UnityEngine;

/// <summary>
/// Tween the object's position.
/// </summary>

[AddComponentMenu("NGUI/Tween/PositionPanelClip")]
public class TweenPositionPanelClip : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public UIPanel panel;

	Transform mTrans;

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
	public Vector3 position { get { return cachedTransform.localPosition; } set { cachedTransform.localPosition = value; } }

	protected override void OnUpdate (float factor, bool isFinished) { 
		// For example, from (0,0,0) to (100,0,0) at factor 0.25 gives x = 25 and a clip centre x
		// of -25.
		cachedTransform.localPosition = from * (1f - factor) + to * factor;

		if (panel!=null){
			// Only the x and y of clipRange change, so the clip size stays the same.
			Vector4 cr = panel.clipRange;
			cr.x = -cachedTransform.localPosition.x;
			cr.y = -cachedTransform.localPosition.y;
			panel.clipRange = cr;
		}

	}

	static public TweenPositionPanelClip Begin (GameObject go, float duration, Vector3 pos)
	{
		TweenPositionPanelClip comp = UITweener.Begin<TweenPositionPanelClip>(go, duration);
		comp.from = comp.position;
		comp.to = pos;
		return comp;
	}
}
