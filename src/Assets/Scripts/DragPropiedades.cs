/*
 * Maps touch gestures to an orbit camera on every physics step. One moving finger rotates and
 * tilts the camera, two fingers moving in opposite directions zoom, and two fingers moving the
 * same way pan. The pinch spread is kept as a fraction of screen height so that zoom does not
 * depend on resolution.
 */
using UnityEngine;

public class DragPropiedades : MonoBehaviour
{
	public CamaraOrbit _camaraOrbital;
	
	private float _pinchDistance;

	public float VelocidadAltura;
	public float VelocidadZoom;
	public float VelocidadPanning;
	public float VelocidadRotacion = 0.5f;

	void Start()
	{
		_pinchDistance = 0;
	}

	void FixedUpdate()
	{
		if (Input.touchCount == 1)
		{
			if (Input.touches[0].phase == TouchPhase.Moved)
			{
				// The mouse axes serve as the drag delta, and the 5.5 divisor scales the
				// configured speeds down.
				float mov_x = Input.GetAxis("Mouse X");
				float mov_y = Input.GetAxis("Mouse Y");
				
				_camaraOrbital.RotacionGrados += mov_x * (VelocidadRotacion / 5.5f);
				_camaraOrbital.AlturaGrados -= mov_y * (VelocidadAltura / 5.5f);
			}
		}
		else if (Input.touchCount == 2)
		{
			//Primera vez pinch.
			if (Input.touches[0].phase == TouchPhase.Began || Input.touches[1].phase == TouchPhase.Began)
			{
				// The spread is reset when either finger lands, so the first pinch step measures
				// from the starting spread.
				_pinchDistance = (Input.touches[0].position - Input.touches[1].position).magnitude / Screen.height;
			}

			//Verificar la dirección de los dedos (panning o pinch) y llamar al método correpondiente en la cámara.
			if (Input.touches[0].phase == TouchPhase.Moved && Input.touches[1].phase == TouchPhase.Moved)
			{
				Vector2 f0 = Input.touches[0].deltaPosition.normalized;
				Vector2 f1 = Input.touches[1].deltaPosition.normalized;

				float mag = (Input.touches[0].position - Input.touches[1].position).magnitude / Screen.height;
				// This is the dot product of the two unit move directions: near -1 means opposite
				// directions (pinch), near 1 means the same direction (pan). Values in between
				// leave the camera unchanged but still update the stored spread.
				float sc = Vector2.Dot(f0, f1);

				//Pinch in / out.
				if (sc <= -0.8)
				{
					float deltaPinch = mag - _pinchDistance;

					// Spreading the fingers gives a positive delta and reduces Distancia. For
					// example, a spread growing from 0.30 to 0.35 with VelocidadZoom 2 lowers
					// Distancia by 0.05 × 2 × 10 = 1.
					_camaraOrbital.Distancia -= deltaPinch * VelocidadZoom * 10;
				}
				//Panning.
				else if (sc >= 0.8)
				{
					// Takes the larger component per axis of two unit vectors, so a single step
					// pans by at most VelocidadPanning on each axis.
					float dxMax = Mathf.Max(f0.x, f1.x);
					float dyMax = Mathf.Max(f0.y, f1.y);
				
					_camaraOrbital.PanX += dxMax * VelocidadPanning;
					_camaraOrbital.PanY += dyMax * VelocidadPanning;
				}

				_pinchDistance = mag;
			}
		}
	}
}
