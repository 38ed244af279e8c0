/*
 * Switches on one particle effect object, chosen by its index in EfectosParticulas.
 */
using UnityEngine;

public class EfectoAnimadoRecompensa : MonoBehaviour {
	public GameObject[] EfectosParticulas;

	private void ActivarEfecto(int numEfecto){
		NGUITools.SetActive(EfectosParticulas[numEfecto],true);
	}
}
