// Replaces NGUI 2.x (TweenRotation): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>Tweens the object's local rotation between two sets of euler angles.</summary>
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Quaternion rotation { get { return transform.localRotation; } set { transform.localRotation = value; } }

	protected override void OnUpdate(float factor, bool isFinished)
	{
		rotation = Quaternion.Slerp(Quaternion.Euler(from), Quaternion.Euler(to), factor);
	}
}
