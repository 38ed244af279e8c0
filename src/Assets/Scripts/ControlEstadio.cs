/*
 * Groups inspector references to stadium objects such as goal nets, flags and fireworks.
 */
using UnityEngine;

public class ControlEstadio : MonoBehaviour
{
	public GameObject[] RedesPorteria;
	public GameObject Banderas;
	public GameObject BordeCampo;
	public GameObject FuegosArtificiales;
	public GameObject CartelesPresentacion;
	public GameObject Flashes;
}
