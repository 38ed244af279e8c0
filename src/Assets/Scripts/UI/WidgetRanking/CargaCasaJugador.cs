/*
 * Loads the player's house scene additively, by default on Start. The coroutine first polls once a
 * second until player data has finished its requests and has properties. It then picks a scene
 * from CasasDisponibles and sets CasaCargada when the load completes.
 */
using UnityEngine;
using System.Collections;

public class CargaCasaJugador : MonoBehaviour {

	public string [] CasasDisponibles;

    public bool CasaCargada = false;
	
	AsyncOperation _loadOp;

	public int casaACargar = -1; //-1 Usar Casa Equipada
	public bool AutoCargarAlArrancar = true;

	// Use this for initialization
	void Start () {
		if(AutoCargarAlArrancar)
		{
			Recargar();
		}
	}

    IEnumerator CargaCasa()
    {
		while(DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones 
		      || DatosJugador.Jugador.propiedades == null)
		{
			yield return new WaitForSeconds(1.0f);
		}
		
		// Cleared before loading, so a reload reports not loaded until the new scene finishes;
		// with no scenes listed it stays false.
		CasaCargada = false;

        if(CasasDisponibles.Length > 0)
        {
        	// Indexes are one-based: casaACargar 3, or an equipped skin 3, loads element 2, and
        	// values below 1 fall back to the first scene.
        	int casaActual = casaACargar >= 0 ? casaACargar - 1 : DatosJugador.Jugador.propiedades.GetCasaActualSkin() - 1;
			casaActual = casaActual < 0 ? 0 : casaActual;
					
			string casa = CasasDisponibles[casaActual];
					
		    _loadOp = Application.LoadLevelAdditiveAsync(casa);
		    yield return _loadOp;
					
            CasaCargada = true;
        }

        yield return null;
    }

    /// <summary>
    /// Zero until a load has started.
    /// </summary>
    float ProgresoCarga
    {
        get
        {
            if(_loadOp == null)
                return 0.0f;
            return _loadOp.progress;
        }
    }
	
	public void Recargar()
	{
		StartCoroutine(CargaCasa());
	}
}
