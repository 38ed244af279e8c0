using UnityEngine;

public class SombraJugador : MonoBehaviour
{
	public Vector3 Offset;
	public LayerMask MascaraRayos;
	//Si es true, la sombra seguirá al padre cada update, por el contrario, si es false solo se situara una vez en el método Start
	public bool AutoUpdate = false; 
	public bool DoXOffset = false;
	public bool DoZOffset = false;
	private Transform _cachedTransform = null;
	
	public float YRotation = 45;
	
	// Use this for initialization
	void Awake ()
	{
		_cachedTransform = transform;
	}

	/// <summary>
	/// Places the shadow once. Without AutoUpdate the component disables itself, so LateUpdate
	/// stops.
	/// </summary>
	void Start ()
	{
		ActualizarPos();
		if(!AutoUpdate)
			this.enabled = false;
	}
	/// <summary>
	/// Copies the parent position, then sets y from Offset, and x or z too when their flags are on.
	/// These are absolute values, not offsets from the parent. The rotation is also absolute,
	/// ignoring the parent's. Without a parent nothing moves.
	/// </summary>
	public void ActualizarPos()
	{
		if(_cachedTransform.parent != null)
		{
			Vector3 spos = _cachedTransform.parent.position;
			spos.y = Offset.y;
			if(DoZOffset)
				spos.z = Offset.z;
			if(DoXOffset)
				spos.x = Offset.x;
			_cachedTransform.position = spos;

			_cachedTransform.rotation = Quaternion.Euler(270, YRotation, 0);
		}
	}
	public void LateUpdate () {
		ActualizarPos();
	}
}
