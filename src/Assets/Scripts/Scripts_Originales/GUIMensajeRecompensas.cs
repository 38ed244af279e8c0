/*
 * Shows the rewards of a combat or mission as animated effects placed on anchors.
 * ConfigurarWidgets sets the title and hides the window, button and tap label, then
 * ConfigurarRecompensas checks the message, builds the reward list through CalcularNumRecompensas
 * and picks an anchor set sized to the count. AnclarRecompensas spawns one effect prefab per
 * anchor through staggered coroutines that fill _efectosRecompensa, and DesbloqueaBoton shows the
 * button once every effect exists and is static. OnAceptarRecompensa then starts AnimacionCierre,
 * which closes all effects, waits for the slowest, destroys them, calls the message callback and
 * closes the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Clase que muestra las las recompensas al ganar un combate o mision
/// </summary>
public class GUIMensajeRecompensas : GUIPanelesFront
{
    #region Referenciasprefabs
    public GameObject Ventana;
	public GameObject btnAceptar;
	public UILabel  LabelTap;
	public UILabel LabelRecompensa;

	/// <summary>
	/// Conjunto de anclas para poner las recompensas
	/// </summary>
	[System.Serializable]
	public class ConjuntoAnclasRecompensa
	{
		public GameObject Raiz;
		public GameObject[] Anclas;
	}
	/// <summary>
	/// Indexed by reward count minus one, so entry 0 lays out one reward and entry 2 lays out
	/// three.
	/// </summary>
	public ConjuntoAnclasRecompensa[] AnclasRecompensa;
	
	public string PathPrefabRecompensa = "Prefabs/MensajesGUI/Prefab_EfectoRecompensa";

	public AudioClip SonidoExito;

	#endregion

	#region Variables

	/// <summary>
	/// Seconds between spawns: effect i starts after i times this value, so with 0.3 the third
	/// effect appears at 0.6 s.
	/// </summary>
	public float DelayEntreRecompensas = 0.3f;

	/// <summary>
	/// Set by CalcularNumRecompensas, then clamped by AnclarRecompensas to the chosen anchors;
	/// DesbloqueaBoton and OnAceptarRecompensa compare it with the number of spawned effects.
	/// </summary>
	private int _numRecompensas;
	private RecompensaMision _recompensa;

	private ConjuntoAnclasRecompensa _conjuntoAnclas;
	private GameObject _prefabEfectoRecompensa;
	private List<EfectoRecompensaGenerico.ContenidoRecompensa> _contenidosRecompensa;
	private List<EfectoRecompensaGenerico> _efectosRecompensa;

	#endregion

	#region implemented abstract members of GUIPanelesFront

	protected override void ConfigurarWidgets (MensajeGUI msg)
	{
		base.ConfigurarWidgets (msg);

		// An empty or null title falls back to the localized default in upper case.
		if (string.IsNullOrEmpty(msg.titulo))
		{
			LabelRecompensa.text = I18N.GetString("recompensas_titulo").ToUpper();
		}
		else
		{
			LabelRecompensa.text = msg.titulo;
		}

		// All stay hidden until AnclarRecompensas shows the window and DesbloqueaBoton reveals the
		// button and tap label.
		NGUITools.SetActive(Ventana, false);
		NGUITools.SetActive(btnAceptar, false);
		NGUITools.SetActive(LabelTap.gameObject, false);

		ConfigurarRecompensas(msg);
		
	}
	#endregion

	private void ConfigurarRecompensas(MensajeGUI msg)
	{
		if (AnclasRecompensa == null || AnclasRecompensa.Length == 0)
		{
			PRINOTRADebug.LogError("GUIMensajeRecompensas: Anclas mal configuradas!");
			return;
		}

		var m = msg as MensajeGUIObtencion; 

		if (m == null)
		{
			PRINOTRADebug.LogError("GUIMensajeRecompensas: Mensaje obtención inválido!");
			return;
		}

		_recompensa = m.recompensa;

		if (_recompensa == null)
		{
			PRINOTRADebug.LogError("GUIMensajeRecompensas: Recompensa inválida!");
			return;
		}

		CalcularNumRecompensas();

		// Nothing to show: the window stays hidden and no button appears.
		if (_numRecompensas == 0)
		{
			PRINOTRADebug.LogWarning("GUIMensajeRecompensas: No hubo recompensas");
			return;
		}

		//El conjunto de anclas que nos interesa es el de indice num recompensas-1
		_conjuntoAnclas = null;

		// Picks the largest set not beyond the count: 5 rewards with 3 sets gives Min 3, index 2,
		// and the extra two rewards are dropped later.
		var numOptimoAnclas = Mathf.Min(_numRecompensas, AnclasRecompensa.Length)-1;
			
		_conjuntoAnclas = AnclasRecompensa[numOptimoAnclas];

		if (_numRecompensas > AnclasRecompensa.Length)
		{
			PRINOTRADebug.LogWarning("GUIMensajeRecompensas: No hay suficienes anclas para toda las recompensas");
		}

		AnclarRecompensas();
	}

	private void CalcularNumRecompensas()
	{
		_numRecompensas = 0;
		_contenidosRecompensa = new List<EfectoRecompensaGenerico.ContenidoRecompensa>();

		// These checks fix the order in which rewards fill anchors: fame, credits, shields, skill
		// points, items, then division rise; zero or negative amounts are skipped.
		if (_recompensa.fama > 0)
		{
			_contenidosRecompensa.Add
			(	new EfectoRecompensaGenerico.ContenidoRecompensa() 
					{ 	Tipo = EfectoRecompensaGenerico.TipoRecompensa.RecompensaFama, 
						Cantidad = _recompensa.fama 
					}
			);
			_numRecompensas++;
		}

		if(_recompensa.creditos > 0)
		{
			_contenidosRecompensa.Add
			(	new EfectoRecompensaGenerico.ContenidoRecompensa() 
			 		{ 	Tipo = EfectoRecompensaGenerico.TipoRecompensa.RecompensaCash, 
						Cantidad = _recompensa.creditos 
					}
			);
			_numRecompensas++;
		}
		
		if(_recompensa.escudos > 0)
		{
			_contenidosRecompensa.Add
			(	new EfectoRecompensaGenerico.ContenidoRecompensa() 
					{ 	Tipo = EfectoRecompensaGenerico.TipoRecompensa.RecompensaEscudos, 
						Cantidad = _recompensa.escudos 
					}
			);
			_numRecompensas++;
		}
		
		if(_recompensa.phabilidad > 0)
		{
			_contenidosRecompensa.Add(
				new EfectoRecompensaGenerico.ContenidoRecompensa() 
					{ 	Tipo = EfectoRecompensaGenerico.TipoRecompensa.RecompensaPHabilidad, 
						Cantidad = _recompensa.phabilidad 
					}
			);
			_numRecompensas++;
		}
		
		if(_recompensa.objetos != null && _recompensa.objetos.Count > 0)
		{
			// Each item is its own reward with quantity 1, so three items take three anchors.
			_numRecompensas+=_recompensa.objetos.Count;
			foreach(var item in _recompensa.objetos)
			{
				_contenidosRecompensa.Add
				(	new EfectoRecompensaGenerico.ContenidoRecompensa()  
					{ 
						Tipo = EfectoRecompensaGenerico.TipoRecompensa.RecompensaItem, 
						Cantidad = 1,
						ItemRecompensa = item
					}
				);
			}
		}

		if(_recompensa.subidaDivision > 0)
		{
			_contenidosRecompensa.Add(
				new EfectoRecompensaGenerico.ContenidoRecompensa() 
					{ 	Tipo = EfectoRecompensaGenerico.TipoRecompensa.RecompensaSubida, 
						Cantidad = _recompensa.subidaDivision 
					}
			);
			_numRecompensas++;
		}

	}

	private void AnclarRecompensas()
	{
		NGUITools.SetActive(Ventana, true);

		if (_numRecompensas <= 0) { return; }

		NGUITools.SetActive(_conjuntoAnclas.Raiz, true);

		_prefabEfectoRecompensa = Resources.Load<GameObject>(PathPrefabRecompensa);

		if (_prefabEfectoRecompensa == null)
		{
			PRINOTRADebug.LogError("AnclarRecompensas: Prefab de efectos no encontrado !");
			return;
		}
		NGUITools.PlaySound(SonidoExito);
		_efectosRecompensa = new List<EfectoRecompensaGenerico>();

		// Clamp to the set's anchor count so indexing both Anclas and _contenidosRecompensa stays
		// in range; the wait in DesbloqueaBoton needs this final count.
		_numRecompensas = Mathf.Min(_numRecompensas, _conjuntoAnclas.Anclas.Length);

		for (int index = 0; index < _numRecompensas; index++)
		{
			StartCoroutine(AddChildDelayed(_conjuntoAnclas.Anclas[index], _prefabEfectoRecompensa, DelayEntreRecompensas*index, _contenidosRecompensa[index]));
		}

		StartCoroutine(DesbloqueaBoton());
	}

	private IEnumerator DesbloqueaBoton()
	{
		// Waits first for every delayed spawn to register, since checking states on a partial list
		// would pass too early.
		while (_efectosRecompensa.Count != _numRecompensas) { yield return new WaitForEndOfFrame(); }

		while (!TodosEfectosEnEstado(EfectoRecompensaGenerico.EstadoEfecto.Estatico)) { yield return new WaitForEndOfFrame(); }

		NGUITools.SetActive(btnAceptar, true);
		NGUITools.SetActive(LabelTap.gameObject, true);
	}

	private bool TodosEfectosEnEstado(EfectoRecompensaGenerico.EstadoEfecto estado)
	{
		foreach (var efecto in _efectosRecompensa)
		{
			if (efecto.Estado != estado) { return false; }
		}

		return true;
	}

	public void OnAceptarRecompensa()
	{
		// Ignores taps until the same conditions that revealed the button hold.
		if (_numRecompensas == _efectosRecompensa.Count && TodosEfectosEnEstado(EfectoRecompensaGenerico.EstadoEfecto.Estatico))
		{
            NGUITools.SetActive(btnAceptar, false);

			StartCoroutine("AnimacionCierre");
		}
	}

	private IEnumerator AddChildDelayed(GameObject root, GameObject prefab, float delay, EfectoRecompensaGenerico.ContenidoRecompensa contenido)
	{
		yield return new WaitForSeconds(delay);
		var efecto = NGUITools.AddChild(root, prefab);

		if (efecto != null)
		{
			var efectoScript = efecto.GetComponent<EfectoRecompensaGenerico>();

			if (efectoScript != null)
			{
				efectoScript.Configurar(contenido);
				efectoScript.Comenzar();
			}

			_efectosRecompensa.Add(efectoScript);
		}
	
	}

	private IEnumerator AnimacionCierre()
	{
		var tiempoEsperaMaximo = 0.0f;
		foreach (var efecto in _efectosRecompensa)
		{
			//El tween que más tarde en acabar de todos los que haya es el que hay que esperar
			var tiempo = efecto.Cerrar();
			// Cerrar returns a time per effect; waiting for the maximum, e.g. 0.7 s from 0.4 and
			// 0.7, keeps effects from being destroyed mid-animation.
			tiempoEsperaMaximo = Mathf.Max(tiempo, tiempoEsperaMaximo);
		}

		yield return new WaitForSeconds(tiempoEsperaMaximo);

		foreach (var efecto in _efectosRecompensa)
		{
			Destroy(efecto.gameObject);
		}

		_efectosRecompensa.Clear();
		_efectosRecompensa = null;

		// Reports acceptance with true before the panel closes.
		if (mensajeActual.callback != null)
		{
			mensajeActual.callback(true);
		}

		OnCerrar();
	}

}
