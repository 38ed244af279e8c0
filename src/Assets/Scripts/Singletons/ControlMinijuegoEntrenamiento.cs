using UnityEngine;
using System.Collections;

// Contiene la lógica de un minijuego de entrenamiento individual
public class ControlMinijuegoEntrenamiento : MonoBehaviour
{
	public bool EsStandalone = true;
	public string EstadioCargar = "Estadio_nivel1";
	
	public float AlturaBalonToqueMax = 1f;			// El balón solo cuenta cuando está a esta altura
	public float AlturaBalonToqueMin = 0.1f;		// El balón solo cuenta cuando está a esta altura
	public float TiempoFuerzaMax = 0.5f;			// Durante este tiempo se evalúa la fuerza del toque. Se puede poner más para balonazos
	public float FuerzaBase = 1;					// Fuerza mínima que siempre da el toque
	public float FuerzaMaxima = 3f;					// Fuerza extra que se puede escoger
	public float FuerzaInicial = 6f;					// Fuerza Inicial que se aplica al balón
	public float FuerzaCombo = 0.5f;					// Fuerza que se aumenta por cada combo
	public int ComboDificultad = 10;				// Cada 10 toques se incrementa la dificultad

	public float IncrementoGravedad = 1f;			// Cuánta gravedad se incrementa al balón cuando se incrementa la dificultad

	public float MultAnimacion = 1;					// El multiplicador de velocidad del personaje
	public float IdleTrasAnimacion = 0.2f;			// Tiempo de parón en el toque
	public Character	Jugador;
	public UnityEngine.Camera CamaraJuego;
	public UIAlphaFader Fader;
	public ControlBalonEntrenamiento Balon;

	public AnimationCurve CurvaContacto;   // Cuánto se inclina hacia delante mientras toca el balón
	public AnimationCurve CurvaFuerza;     // Cuánta fuerza calcula en función del tiempo
	public string[] AnimationList = new string[] { "toque-pie-izq", "toque-pie-der", "toque-muslo-der", "toque-muslo-izq", "toque-cabeza" };
	public string[] BoneNames = new string[] { "Bip001 L Foot", "Bip001 R Foot" };
	Transform[] FootBones;

	public int UltimaPuntuacion;
	public int PuntosAnteriores;
	public int PuntuacionBase;
	public int PuntuacionBonus;
	public int BonusToque = 10;
	public int BonusCombo = 10;	
	public int ToquesCombo = 5;

	public int PuntuacionTotal {
		get { return PuntuacionBase + PuntuacionBonus; }
	}
	public int PuntuacionTotalRondas {
		get { return PuntuacionTotal + PuntosAnteriores; }
	}
	public int TotalToques;

	public GameObject Controlador;

	public AudioClip[] SonidosBalon;
	public AudioClip SonidoFail;

	public void ReproducirSonidoBalon()
	{
		// The int overload of Random.Range excludes the upper bound. An empty SonidosBalon throws
		// here.
		int index = Random.Range (0, SonidosBalon.Length);
		NGUITools.PlaySound(SonidosBalon[index], Random.Range(0.5f, 0.8f), Random.Range(1.0f, 1.5f));
	}

	void EnviarMensajeControlador( string msg )
	{
		if( Controlador != null )
		{
			Controlador.SendMessage(msg, SendMessageOptions.DontRequireReceiver);
		}
	}

	public enum PlayerState { READY, ANIM}
	public enum State { READY, LOADING, IN_AIR, IN_GROUND, ROUND_FINISHED, ROUND_BEGINS, DESTROYED, ERROR}
	ControlEstadio _controlEstadio;
	Animation _animacionJugador;
	AnimationState _clipActual;
	Transform _transBalon;
	Transform _boneToque;
	float 	_tiempoFuerzaActual;
	bool 	_botonPulsado;
	float 	_fuerzaDificultad;


	// Esto es necesario para que el minijuego no se destruya a sí mismo
	public bool CanDestroy {
		// This is true only once GameRoutine has finished its exit and destroyed the stadium.
		get { return gameState == State.DESTROYED && _controlEstadio == null; }
	}
	
	//=====================================================================
	// Particular de cada minijuego
	//=====================================================================	
	void Puntuar()
	{
		// El toque siempre puntúa
		int ptsTotal = 0;
		TotalToques++;

		PuntuacionBase += BonusToque;
		ptsTotal += BonusToque;
		// The combo bonus grows with each combo. With ToquesCombo 5 and BonusCombo 10, touch 5
		// adds 10, touch 10 adds 20 and touch 15 adds 30. ToquesCombo must be non-zero, or the
		// modulo throws.
		if( (TotalToques % ToquesCombo) == 0 ) {
			int bonusCalculado = BonusCombo*(TotalToques/ToquesCombo);
			PuntuacionBonus += bonusCalculado;
			ptsTotal += bonusCalculado;
			EnviarMensajeControlador("PuntuarCombo");
		}

		// Incrementamos la dificultad?
		if( (TotalToques % ComboDificultad) == 0 ) {
			_fuerzaDificultad += FuerzaCombo;
			Balon.Gravedad += IncrementoGravedad;
		}

		UltimaPuntuacion = ptsTotal;
		EnviarMensajeControlador("PuntuarToque");
	}

	float GetJittered( float val ) 
	{
		// The result is a random value between 0 and val.
		return (val)*Random.Range(0.0f, 1.0f);
	}
	//=====================================================================

	State gameState;
	public State GameState {
		get { return gameState; }
		set { gameState = value; 
		}
	}
	PlayerState playerState;

	// Use this for initialization
	void Start ()
	{
		StartCoroutine(GameRoutine());
	}

	public void StartGame()
	{
		TotalToques = 0;
		PuntuacionBase = 0;
		PuntuacionBonus = 0;
		_fuerzaDificultad = 0;

		// Scores are reset in any state, but a round only starts from READY or ROUND_FINISHED.
		if( gameState == State.READY || gameState == State.ROUND_FINISHED ) 
		{
			gameState = State.ROUND_BEGINS;
		}
	}
	public void Destroy()
	{
		gameState = State.DESTROYED;
	}

	public float FadeIn()
	{
		NGUITools.SetActive(Fader.gameObject, true);
		return Fader.FadeFromCurrent(true, 0, 0.3f, true);
	}

	public float FadeOut()
	{
		NGUITools.SetActive(Fader.gameObject, false);
		return Fader.FadeFromCurrent(true, 1, 0.3f, false);
	}

	// Helper recursivo
	Transform FindRecursive( Transform rootBone, string name ) {
		Transform bone = null;

		bone = rootBone.Find(name);
		if( bone == null ) {
			int numChildren = rootBone.childCount;
			for( int i=0; i<numChildren; i++) {
				Transform child = rootBone.GetChild(i);
				bone = FindRecursive(child, name);
				if( bone != null ) {
					return bone;
				}			
			}
			return bone;
		}
		return bone;
	}

	IEnumerator GameRoutine() 
	{
		_botonPulsado = false;
		_transBalon = Balon.transform;

		gameState = State.LOADING;

		// Cargar el estadio
		AsyncOperation estadio_cargado = Application.LoadLevelAdditiveAsync(EstadioCargar);
		// FindObjectOfType must wait until the additive load finishes, or the stadium's
		// ControlEstadio is not found yet.
		while( !estadio_cargado.isDone )
		{
			yield return new WaitForEndOfFrame();
		}
		_controlEstadio = FindObjectOfType<ControlEstadio>();
		if( _controlEstadio == null ) {
			PRINOTRADebug.LogWarning("MinijuegoEquipo: No pude cargar estadio " + EstadioCargar );
			gameState = State.ERROR;
			yield break;
		}

		// Esperar a que el jugador esté listo
		if( !EsStandalone ) {
			while( Jugador.IsCharacterReady == false ) {
				yield return new WaitForEndOfFrame();
			}
			Jugador.StopIdle();
		}

		_animacionJugador = Jugador.GetComponentInChildren<Animation>();
		FootBones = new Transform[BoneNames.Length];
		for( int i=0; i<BoneNames.Length; i++ ) {
			FootBones[i] = FindRecursive(_animacionJugador.transform, BoneNames[i]);
		}

		Jugador.PlayAnimation("toque-respirar", true, 0.1f);

		// Cargar cámara, empezar a fadeIn
		CamaraJuego.enabled = true;
		FadeIn();

		// Ya podemos marcar ready y empezar a darle la patada
		yield return new WaitForSeconds(UtilidadesNGUI.PlayAllTweens( CamaraJuego.gameObject, true, true ));
		gameState = State.READY;

		while( gameState != State.DESTROYED )
		{
			while( gameState != State.ROUND_BEGINS && gameState != State.DESTROYED ) 
			{
				yield return new WaitForEndOfFrame();
			}
			if( gameState == State.DESTROYED ) {
				break;
			}

			// Comienza el minijuego
			_fuerzaDificultad = 0;
			gameState = State.IN_GROUND;
			playerState = PlayerState.READY;
			Debug.Log("Minijuego comienza");
            EnviarMensajeControlador("MinijuegoComienza");

			// Esperamos a que se acabe la ronda
			while( gameState== State.IN_AIR || gameState == State.IN_GROUND ) 
			{
				yield return new WaitForEndOfFrame();
			}

			// Esperamos a que el balón toque el suelo antes de finalizar
			while( !Balon.EnSuelo ) {
				yield return new WaitForEndOfFrame();
			}
			Debug.Log("Minijuego termina");
            EnviarMensajeControlador("MinijuegoTermina");
		}

		// Transición de salida
		// la última antes de cambiar de escena
		yield return new WaitForSeconds(UtilidadesNGUI.PlayAllTweens( CamaraJuego.gameObject, false, true)-0.3f);
		yield return new WaitForSeconds(FadeOut());
			
		yield return new WaitForSeconds(0.2f);
		CamaraJuego.enabled = false;
		Destroy(_controlEstadio.gameObject);
		_controlEstadio = null;

		yield break;
	}

	IEnumerator RutinaToque()
	{
		playerState = PlayerState.ANIM;
		int index = Random.Range(0, AnimationList.Length);
		string anim_name = AnimationList[index];
		_boneToque = FootBones[index];

		// Obtenemos el clip de animación, para poder averiguar el tiempo en tiempo real
		_clipActual = _animacionJugador[anim_name];

		// Hacemos la patada		
		yield return new WaitForSeconds(Jugador.PlayAnimation(anim_name, false, 0.01f, MultAnimacion));

		_clipActual = null;
		Jugador.PlayAnimation("toque-respirar", true, 0.1f);
		yield return new WaitForSeconds(IdleTrasAnimacion);
		playerState = PlayerState.READY;
	}
	IEnumerator Fallo()
	{
		playerState = PlayerState.ANIM;
		string anim_name = "toque-fallo";

		_clipActual = null;
		_boneToque = null;

		if( SonidoFail != null ) {
			NGUITools.PlaySound(SonidoFail);
		}

		yield return new WaitForSeconds(Jugador.PlayAnimation(anim_name, false, 0.01f, MultAnimacion));
		Jugador.PlayAnimation("toque-respirar", true, 0.1f);

		gameState = State.ROUND_FINISHED;
		// The press is cleared so that the next round's first press is seen as new.
		_botonPulsado = false;
		yield break;
	}

	IEnumerator RutinaToqueInicial()
	{
		// Unity's StopCoroutine with a name only stops coroutines started with that same name, so
		// both calls must use the string form.
		StopCoroutine("RutinaToque");
		StartCoroutine("RutinaToque");
		// RutinaToque sets _boneToque before its first yield. The short wait also lets the kick
		// animation start before the ball is pushed.
		yield return new WaitForSeconds(0.1f);

		Balon.Tocar(FuerzaInicial, _boneToque);
		ReproducirSonidoBalon();
	}

	void ContactoSuelo() 
	{
		if( gameState == State.IN_AIR ) {
			EnviarMensajeControlador("BalonAlSuelo");
			// A landing before any scored touch is not a fail. The round returns to IN_GROUND so
			// the player can kick again.
			if( PuntuacionTotal > 0 ) {
				StopCoroutine("RutinaToque");
				StartCoroutine("Fallo");
			}
			else {
				gameState = State.IN_GROUND;
				_clipActual = null;
				_botonPulsado = false;
			}
		}
	}

	// Update is called once per frame
	void Update () 
	{
		bool botonPulsado = Input.GetMouseButton(0);

		if( gameState == State.IN_AIR ) {
			if( Input.GetKeyDown( KeyCode.Escape ) ) {
				gameState = State.DESTROYED;
			}

			// Si el botón sigue pulsado, aumentamos la fuerza
			if( botonPulsado ) {

				// El primer frame que pulsamos, empezamos el toque
				if( playerState == PlayerState.READY && _botonPulsado == false ) {
					StopCoroutine("RutinaToque");
					StartCoroutine("RutinaToque");

					_tiempoFuerzaActual = 0;
				}

				// Y acumulamos la fuerza que se ha pulsado el botón
				_tiempoFuerzaActual = Mathf.Min(TiempoFuerzaMax, _tiempoFuerzaActual + Time.deltaTime);
				_botonPulsado = true;
			}
			else {
				_botonPulsado = false;
			}

			// Si estamos en medio de un toque, comprobamos la altura del balón
			if( playerState == PlayerState.ANIM && _clipActual != null ) {

				// Comprobamos si el balón ya está a la altura
				float ballHeight = _transBalon.position.y;
				if( ballHeight <= AlturaBalonToqueMax && ballHeight >= AlturaBalonToqueMin ) {

					float tiempoNormalizado = _clipActual.normalizedTime;
					float inclinacionHaciaDelante = CurvaContacto.Evaluate(tiempoNormalizado);

					if( inclinacionHaciaDelante >= 0.5f) {
						// Clearing the clip makes each animation hit the ball at most once, even
						// if the ball stays in the height window for several frames.
						_clipActual = null;

						// Calculamos cuánta fuerza daremos
						float fuerza = CurvaFuerza.Evaluate(_tiempoFuerzaActual / TiempoFuerzaMax);							

						// Force is the base, plus the curve share of FuerzaMaxima, plus a random
						// part up to _fuerzaDificultad. With curve 0.5 after 20 touches, that is 1
						// + 1.5 + a value in 0 to 1.
						Balon.Tocar(FuerzaBase + FuerzaMaxima*fuerza + GetJittered(_fuerzaDificultad), _boneToque);
						ReproducirSonidoBalon();
						Puntuar();
					}
				}
			}
		}
		else if( gameState == State.IN_GROUND ) {
			if( botonPulsado && Balon.EnSuelo ) {

				gameState = State.IN_AIR;
				StartCoroutine(RutinaToqueInicial());	

			    EnviarMensajeControlador("ToqueInicial");
					
				// The press is marked as held so that the same press does not start another
				// RutinaToque on the first IN_AIR frame.
				_botonPulsado = true;
				_clipActual = null;
			}
		}
	}
}
