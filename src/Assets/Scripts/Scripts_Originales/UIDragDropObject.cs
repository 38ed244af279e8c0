using System;
using UnityEngine;

/// <summary>
/// Maneja el arrastre de un objeto y lo resetea si no es lanzado sobre un contenedor.
/// </summary>
[AddComponentMenu("NGUI/Interaction/Drag&Drop Object")]
public class UIDragDropObject : UIDragObject
{
	private Vector3 InitialPos;

	private void Awake()
	{
		if(target == null)
			return;
		
		// The return position is captured once, in Awake.
		InitialPos = target.position;
	}
	
	private void LateUpdate()
	{
		// Called before the null check, so the real-time delta keeps tracking every frame.
		float delta = UpdateRealTimeDelta();
		
		if (target == null)
			return;
		
		//Si no ha sido arrastrado, vuelve a su posición inicial.
		if (!mPressed)
		{
			// Springs back toward the start position at strength 6 whenever not pressed.
			target.position = NGUIMath.SpringLerp(target.position, InitialPos, Mathf.Round(6f), delta);

			GetComponent<Collider>().enabled = true;
		}
		else
		{
			GetComponent<Collider>().enabled = false;
		}
	}
}
