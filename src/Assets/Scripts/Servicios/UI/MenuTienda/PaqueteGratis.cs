/*
 * Forwards a free-pack purchase click to Controlador as an OnComprarGratis message, passing
 * itself.
 */
using UnityEngine;


public class PaqueteGratis : MonoBehaviour
{
	public GameObject Controlador;

	private void OnComprar()
	{
		if (Controlador != null)
		{
			Controlador.SendMessage("OnComprarGratis", this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
