/*
 * Lets a click on a job tile act as a drop: it finds a TrabajoDropArea in the scene and hands it
 * this object.
 */
using UnityEngine;


[RequireComponent(typeof(UIDragDropObject))]
public class TrabajoDrag : MonoBehaviour
{
	public Carrera.TiposTrabajo tipo;
	public UISprite spFondo;
	public UISprite spIcono;

	public void OnClick()
	{
		TrabajoDropArea a = FindObjectOfType(typeof(TrabajoDropArea)) as TrabajoDropArea;
		if (a != null)
		{
			a.OnDrop(gameObject);
		}
		return;		
	}
}
