using UnityEngine;

public class CamaraAutoOrbit : MonoBehaviour
{
	public Transform Objetivo = null;
	public Vector3 Offset = Vector3.zero;
	public float Distancia = 1; // Distancia del pivote a la camara
	public float Velocidad = 10;
	public float AlturaGrados = 15; // Altura grados de la camara
	
	float _x = 0.0f; // Grados en eje X
	float _y = 0.0f; // Grados en eje Y
	
	
	void Start()
    {    		
		this._x = 0.0f;
    }

    void Update()
    {
    	// Calcula rotacion, posicion y mira al objetivo
		this._y = this.AlturaGrados;
		// Yaw advances Velocidad degrees per second and is wrapped into [0, 360). For example, at
		// 10 and a 0.5 s frame it grows by 5 degrees.
		this._x += this.Velocidad * Time.deltaTime;
		if (this._x >= 360)
			this._x -= 360;
		if (this._x < 0)
			this._x += 360;
		
		// Pitch stays fixed at AlturaGrados. Distancia is applied backwards along the rotated
		// forward axis, so the camera sits behind the target.
		Quaternion rot = Quaternion.Euler(this._y, this._x, 0);
		Vector3 pos = rot * new Vector3(0, 0, -this.Distancia) + (
			this.Objetivo.position + this.Offset);
		
		// rotacion afecta a la transform de la camara usando interpolacion esferica	
		transform.rotation = Quaternion.Slerp(transform.rotation, rot, 0.1f);
		
		// posicion afecta a la transform de la camar
		transform.position = Vector3.Slerp(transform.position, pos, 0.1f);
    }
}
