using UnityEngine;
using System.Collections;

/// <summary>
/// Plays the level-up sequence on the player's character: turns it, waits until it is ready, runs
/// the animation, then spawns confetti and shows the continue button.
/// </summary>
public class EfectosSubidaNivel: MonoBehaviour {
	#region Propiedades

	///<summary>Estado del efecto</summary>
	public int NivelAntiguo;

	///<summary>Estado del efecto</summary>
	public int NivelNuevo;

	///<summary>Estado del efecto</summary>
	public int PuntosHabilidad;
	
	///<summary>Label del titulo de la subida de nivel</summary>
	public UILabel Titulo;

	///<summary>Label del subtitulo de la subida de nivel</summary>
	public UILabel Subtitulo;

	///<summary>Label de las estadisticas</summary>
	public UILabel LabelNivel;

	///<summary>Textura con el destello de fondo</summary>
	public UITexture Destello;

	///<summary>Personaje del jugador</summary>
	public GameObject Jugador;

	///<summary>Camara del jugador</summary>
	public Camera CamaraJugador;

	///<summary>Audio de aplausos</summary>
	public AudioClip AudioAplausos;

	///<summary>Referencia para bloqueo de paneles</summary>
	public PanelesFullscreen PanelesFS;

	///<summary>Angulo de rotacion del jugador</summary>
	public float AnguloRotacionJugador = 150.0f;
	
	///<summary>Orientacion antigua (para reset)</summary>
	private float _oldRotacion = 0.0f;

	///<summary>Character del jugador local</summary>
	private Character _charJugador;

	///<summary>Prefab del confetti</summary>
	public GameObject PrefabConfetti;

	///<summary>GameObject con el boton de continuar</summary>
	public GameObject BotonContinuar;

	///<summary>Transform donde anclar el confetti</summary>
	public Transform AnclaConfetti;

	///<summary>Tiempo tras la animacion del confetti</summary>
	public float TiempoConfetti;

	///<summary>Autostart</summary>
	public bool AutoStart = false;

	/// <summary>
	/// Stays false from the start of RutinaAnim until its last step; true before any run.
	/// </summary>
	private bool _animationEnd = true;
	public bool AnimationEnd {
		get {
			return _animationEnd;
		} 
	}

	#endregion



	#region Unity
	///<summary>Comprueba si se inicia la corutina automaticamente</summary>
	void Start() {
		if (AutoStart) {
			Play();
		}
	}
	#endregion



	#region Metodos
	///<summary>Reproduce la animacion de subida de nivel</summary>
	public void Play() {
		// Stopping by name first makes Play restart the sequence instead of running two copies;
		// the string form is needed to stop a coroutine started by name.
		StopCoroutine("RutinaAnim");
		StartCoroutine("RutinaAnim");
	}
	
	///<summary>Rutina asincrona de reproduccion de efecto</summary>
	private IEnumerator RutinaAnim() {
		NGUITools.SetActive(Jugador, true);
		NGUITools.SetActive(BotonContinuar, false);

		LabelNivel.text = I18N.GetString("Nivel").ToUpper() + " " + DatosJugador.Jugador.recursos.nivel;

		//Acceso al character en el personaje
		_charJugador = Jugador.GetComponentInChildren<Character>();
		ControlesJugador control = Jugador.GetComponentInChildren<ControlesJugador>();
		// Saved so ResetStatus can turn the character back.
		_oldRotacion = control.transform.eulerAngles.y;
		control.SetRotacion(AnguloRotacionJugador);

		//Indicamos que no ha terminado
		_animationEnd = false;

		//Esperamos a que se inicialice el personaje
		while(! _charJugador.IsCharacterReady) {
			// Polled once per frame; the applause and the animation must not start before the
			// character reports ready.
			yield return new WaitForEndOfFrame();
		}

		NGUITools.PlaySound(AudioAplausos);
		CamaraJugador.enabled = true;

		//OFF Idle
		_charJugador.StopIdle();
		_charJugador.PlayAnimation("levelup", false, 0.1f);

		//Esperamos el tiempo del confetti
		yield return new WaitForSeconds(TiempoConfetti);

		//Reproducimos confetti
		for (int i = 0; i < AnclaConfetti.childCount; i++) {
			// Destroy is deferred to the end of the frame, so childCount does not shrink and every
			// index stays valid during this loop.
			Destroy(AnclaConfetti.GetChild(i).gameObject);
		}

		NGUITools.AddChild(AnclaConfetti.gameObject, PrefabConfetti);

		//Mostramos los botones
		NGUITools.SetActive(BotonContinuar, true);

		_animationEnd = true;
	}

	///<summary>Resetea estado del efecto</summary>
	public void ResetStatus() {
		// _charJugador is only assigned in RutinaAnim, so this needs Play to have run at least
		// once.
		CamaraJugador.enabled = false;
		NGUITools.SetActive(BotonContinuar, false);
		_charJugador.GetComponent<ControlesJugador>().SetRotacion(_oldRotacion);
		_charJugador.GoIdle();
	}
	#endregion
}
