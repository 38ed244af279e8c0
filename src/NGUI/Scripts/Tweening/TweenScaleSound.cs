/*
 * Tweens local scale linearly and plays a sound once, on the first update after the component is
 * created. It can also ask the nearest parent UITable to reposition on each update.
 */
using UnityEngine;

/// <summary>
/// Tween the object's local scale.
/// </summary>

[AddComponentMenu("NGUI/Tween/ScaleSound")]
public class TweenScaleSound : UITweener
{
	public bool updateTable;
	public AudioClip sound;

	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	Transform mTrans;
	UITable mTable;

	/// <summary>
	/// This flag is never reset, so the sound plays once per component, not once per playback.
	/// </summary>
	bool soundplayed;

	/// <summary>
	/// Cached transform.
	/// </summary>

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	/// <summary>
	/// Scale applied to the rectangle.
	/// </summary>

	public Vector3 scale { get { return cachedTransform.localScale; } set { cachedTransform.localScale = value; } }

	/// <summary>
	/// Tween the value.
	/// </summary>

    override protected void OnUpdate(float factor, bool isFinished) { 
		cachedTransform.localScale = from * (1f - factor) + to * factor;
		if (updateTable){
			if (mTable == null){
				mTable = NGUITools.FindInParents<UITable>(gameObject);
				// Without a parent table, it stops looking for good. On that update the scale is
				// already set, but the sound check is skipped.
				if (mTable==null){
					updateTable=false;
					return;
				}
			}

			mTable.repositionNow=true;
		}

		if (sound!=null && !soundplayed){
			NGUITools.PlaySound(sound);
			soundplayed=true;
		}
	}

	static public TweenScaleSound Begin (GameObject go, float duration, Vector3 scale)
	{
		TweenScaleSound comp = UITweener.Begin<TweenScaleSound>(go, duration);
		comp.from = comp.scale;
		comp.to = scale;

		// A zero or negative duration jumps straight to the end scale and disables the tween.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
