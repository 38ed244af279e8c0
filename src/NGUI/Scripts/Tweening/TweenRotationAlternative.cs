using UnityEngine;

/// <summary>
/// Tween the object's rotation.
/// </summary>

[AddComponentMenu("NGUI/Tween/RotationAlternative")]
public class TweenRotationAlternative : UITweener
{
	public Vector3 from;
	public Vector3 to;

	Transform mTrans;

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
	public Quaternion rotation { get { return cachedTransform.localRotation; } set { cachedTransform.localRotation = value; } }

    /// <summary>
    /// from and to are Euler angles in degrees; Begin takes them from eulerAngles, so each
    /// component lies between 0 and 360. Vector3.Slerp interpolates the direction and length of the
    /// two vectors, not each angle separately.
    /// </summary>
    override protected void OnUpdate(float factor, bool isFinished)
	{
		Vector3 interpolVector = Vector3.Slerp(from,to,factor); //De esta manera sigue la rotacion haciendo el camino mas corto, el lerp normal hacia giros de 360
		cachedTransform.localRotation = Quaternion.Euler(interpolVector);
	}

	static public TweenRotationAlternative Begin (GameObject go, float duration, Quaternion rot)
	{
		TweenRotationAlternative comp = UITweener.Begin<TweenRotationAlternative>(go, duration);
		comp.from = comp.rotation.eulerAngles;
		comp.to = rot.eulerAngles;
		return comp;
	}
}
