/*
 * Survives scene loads and logs any error string passed to OnError.
 */
using UnityEngine;

public class AndroidExceptionHandler : MonoBehaviour {

	
	void Awake() {
		DontDestroyOnLoad(gameObject);
	}

	void OnError(string error) {
		Debug.Log("AndroidExceptionHandler :" + error);
	}
}
