using UnityEngine;

/// <summary>
/// Holds references only. MsjSubidaNvlController reads camara and jugador from a spawned copy of
/// this prefab.
/// </summary>
public class JugadorCamaraSubidaNvl : MonoBehaviour
{
	public Camera camara; 
	public Character jugador;
	public ControlesJugador controles;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
