/*
 * Loads the interview scene additively, keeps its EscenaEntrevistaJugador once loading finishes,
 * and plays a random reaction on G when the scene reports Lista.
 */
using UnityEngine;
using System.Collections;

public class EjemploUsoEntrevista : MonoBehaviour {

	#region "MEMBERS"

	EscenaEntrevistaJugador Escena;

	#endregion

	#region "UNITY METHODS"

	void Start(){
		StartCoroutine(RutinaStart());
	}

	IEnumerator RutinaStart(){
		AsyncOperation load = Application.LoadLevelAdditiveAsync("EntrevistaJugador");
		while(!load.isDone) yield return new WaitForEndOfFrame();
		Escena = GameObject.FindObjectOfType<EscenaEntrevistaJugador>();
	}

	void Update(){
		if(Input.GetKeyDown(KeyCode.G) && Escena != null && Escena.Lista){
			// Integer Range excludes 5, so this picks 1–4: ANIM_BIEN to ANIM_FATAL, never
			// ANIM_NINGUNA.
			Escena.PlayAnimation((EscenaEntrevistaJugador.Animacion)UnityEngine.Random.Range(1, 5));
		}
	}

	void OnDisable(){
		if (Escena != null) Destroy(Escena.gameObject);
	}

	#endregion

}
