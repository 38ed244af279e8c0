using UnityEngine;

public class OsciladorJugador: MonoBehaviour
{
	public float Amplitud = 0.12f;
	public float Frecuencia = 1.0f;
	public bool Absoluto = true;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 tr = transform.position;
		// Sets y outright, replacing any other height. Absoluto folds the wave into 0..Amplitud
		// instead of -Amplitud..Amplitud. Real time is used, so timeScale has no effect.
		tr.y = Mathf.Sin(Time.realtimeSinceStartup * Frecuencia) * Amplitud;
		if (Absoluto)
		{
			tr.y = Mathf.Abs(tr.y);
		}
		transform.position = tr;
	}
}
