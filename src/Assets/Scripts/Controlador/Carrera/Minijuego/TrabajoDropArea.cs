/*
 * Passes a dropped TrabajoDrag to Parent through SendMessage, and turns a click into a request to
 * remove Parent's last item.
 */
using UnityEngine;

public class TrabajoDropArea : MonoBehaviour
{
	public GameObject Parent;

	public void OnDrop(GameObject item)
	{
		TrabajoDrag t = item.GetComponent<TrabajoDrag>();
		if (t != null)
		{
			Parent.SendMessage("OnAgregarTrabajo", t);
		}
	}

	public void OnClick()
	{
		Parent.SendMessage("OnRemoveLast");
	}
}
