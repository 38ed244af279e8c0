/*
 * Places the camera on an orbit around the target's position plus Offset, following public
 * distance, elevation, rotation and pan values that other code can change at any time. Each
 * FixedUpdate clamps those public values to their limits, eases private copies toward them and
 * puts the camera behind the pivot along the eased rotation. It then shifts the camera along its
 * own right and up axes. When collision is on, a ray from the pivot pulls the camera in to any
 * hit. Start must run first, since it caches the transform and seeds the eased values.
 */
using UnityEngine;

public class CamaraOrbit : MonoBehaviour
{
	public Transform Objetivo = null;
	
	public Vector3 Offset = Vector3.zero;
	public float Distancia = 1; // Distancia del pivote a la camara
	public float DistanciaMaxima = 100;
	public float DistanciaMinima = 1;	
	public float AlturaGrados = 15; // Altura grados de la camara
	public float AlturaMaxima = 65;
	public float AlturaMinima = 15;
	public float RotacionGrados = 0.0f; // Rotacion alrededor de pivote en XY
	public float RotacionMaxima = 360;
	public float RotacionMinima = 0;	
	public float PanX = 0.0f; // Horizontal panning local
	public float PanXMaximo = 2;
	public float PanXMinimo = -2;
	public float PanY = 0.0f; // Vertical panning local
	public float PanYMaximo = 2;
	public float PanYMinimo = -2;

	
	// Transforms cacheados
	private Transform mTrans; // camara
	private Transform mTargetTrans; // pivote	
	
	/// <summary>
	/// Eased copies of the public values; only these place the camera, so a jump in a public value
	/// is reached gradually.
	/// </summary>
	private float _distancia;
	private float _altura;
	private float _rotacion;
	private float _panx;
	private float _pany;
	
	/// <summary>
	/// SmoothDamp velocity state kept between ticks; clearing it would restart each easing from
	/// rest.
	/// </summary>
	private float _vdistancia = 0.0F;
	private float _valtura = 0.0F;
	private float _vrotacion = 0.0F;
	private float _vpanx = 0.0F;
	private float _vpany = 0.0F;
	
	/// <summary>
	/// One ray reused every tick; its origin and direction are rewritten before each cast.
	/// </summary>
	private Ray _ray; // Rayo desde pivote hasta camara
	private RaycastHit _rayHit;
	
	public LayerMask MascaraColision;
	public bool ActivarColision = true;
		
	void Start()
	{
		this.mTrans = transform;
		
		// Seeding from the public values makes the first tick start at the configured pose instead
		// of easing in from zero.
		_distancia = this.Distancia;
		_altura = this.AlturaGrados;
		_rotacion = this.RotacionGrados;
		_panx = this.PanX;
		_pany = this.PanY;
		
		this._ray = new Ray(this.Objetivo.position, Vector3.forward);
		this._rayHit = new RaycastHit();		
	}
	
	void FixedUpdate()
	{
		// The fixed step is passed as delta time so the easing advances once per physics tick.
		float smoothTime = Time.fixedDeltaTime;
		
		// Clampeo de valores
		this.Distancia = Mathf.Clamp(
			this.Distancia, this.DistanciaMinima, this.DistanciaMaxima);
		// Clamping writes back into the public fields, so an out-of-range value is corrected on
		// the next tick; with the default limits, AlturaGrados 80 becomes 65.
		this.AlturaGrados = Mathf.Clamp(
			this.AlturaGrados, this.AlturaMinima, this.AlturaMaxima);
		this.RotacionGrados = Mathf.Clamp(
			this.RotacionGrados, this.RotacionMinima, this.RotacionMaxima);		
		this.PanX = Mathf.Clamp(
			this.PanX, this.PanXMinimo, this.PanXMaximo);
		this.PanY = Mathf.Clamp(
			this.PanY, this.PanYMinimo, this.PanYMaximo);
			
		// Suavizar saltos entre cambios
		this._distancia = Mathf.SmoothDamp(
			this._distancia, this.Distancia, ref _vdistancia, 0.075f, 1000, smoothTime);
		// SmoothDampAngle takes the short way round, so easing from 350 to 10 degrees turns 20
		// degrees rather than 340.
		this._altura = Mathf.SmoothDampAngle(
			this._altura, this.AlturaGrados, ref _valtura, 0.075f, 1000, smoothTime);
		this._rotacion = Mathf.SmoothDampAngle(
			this._rotacion, this.RotacionGrados, ref _vrotacion, 0.075f, 1000, smoothTime);
		this._panx = Mathf.SmoothDamp(
			this._panx, this.PanX, ref _vpanx, 0.075f, 1000, smoothTime);
		this._pany = Mathf.SmoothDamp(
			this._pany, this.PanY, ref _vpany, 0.075f, 1000, smoothTime);
			
		
		// Calcula rotacion, posicion y mira al objetivo
		Quaternion rot = Quaternion.Euler(this._altura, this._rotacion, 0);
		// Rotating (0,0,-d) puts the camera d units behind the pivot; elevation 15, yaw 0 and d 10
		// give about (0, 2.59, -9.66) from the pivot.
		Vector3 pos = rot *
				new Vector3(0, 0, -this._distancia) + (
			this.Objetivo.position + this.Offset);
		
		// The rotation is set before panning because TransformDirection below reads the new
		// orientation.
		this.mTrans.rotation = rot;
		this.mTrans.position = pos;
			
		// Aplica panning
		Vector3 localpan = this.mTrans.TransformDirection(Vector3.right) * _panx;
		Vector3 localpany = this.mTrans.TransformDirection(Vector3.up) * _pany;
		this.mTrans.position += localpan + localpany;
		
		if (this.ActivarColision)
		{
			// Calcula distancia entre antes y despues de panear y se escoge minimo
			this._ray.origin = this.Objetivo.position + this.Offset;		
			// The ray aims at the panned position, so the pan offset is covered by the check.
			this._ray.direction = (
				this.mTrans.position - this._ray.origin).normalized;
			if (Physics.Raycast(this._ray, out _rayHit,
				this._distancia, MascaraColision.value))			
			{
				// The shortened distance goes into both the eased and the public value, so the
				// next tick eases from it instead of springing back out.
				this.mTrans.position = this._rayHit.point;
				this._distancia = (
					this._ray.origin - this.mTrans.position).magnitude;
				this.Distancia = this._distancia;
			}
		}
	}
}
