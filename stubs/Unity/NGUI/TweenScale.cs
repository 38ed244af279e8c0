// Replaces NGUI 2.x (TweenScale): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>Tweens the object's local scale from 'from' to 'to'.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 scale { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished)
	{
		scale = from * (1f - factor) + to * factor;
	}
}
