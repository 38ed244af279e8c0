/*
 * Loads the training minigame scene additively, then finds its ControlMinijuegoEntrenamiento,
 * marks it as not standalone and starts it; disabling this component destroys that object.
 */
using UnityEngine;
using System.Collections;

public class EjemploUsoToques : MonoBehaviour {

	#region "MEMBERS"

	ControlMinijuegoEntrenamiento Escena;

	#endregion

	#region "UNITY METHODS"

	void Start () {
		StartCoroutine(RutinaStart());
	}

	IEnumerator RutinaStart(){
		AsyncOperation load = Application.LoadLevelAdditiveAsync("MinijuegoEntrenamiento");
		while(!load.isDone) yield return new WaitForEndOfFrame();
		Escena = GameObject.FindObjectOfType<ControlMinijuegoEntrenamiento>();
		Escena.EsStandalone = false;
		Escena.StartGame();
	}

	void OnDisable(){
		if (Escena != null) Destroy(Escena.gameObject);
	}

	#endregion

}
