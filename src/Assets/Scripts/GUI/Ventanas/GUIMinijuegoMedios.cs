/*
 * Runs a timed tap minigame against an interview character. BeginState reads the current job's
 * config and resets scores, and ProcesoArranque loads the character scene and fades it in before
 * showing the tutorial. OnJugar checks energy and calls DatosJugador.IniciarTrabajo; Update waits
 * for pending requests, then reveals the play button. OnPlay starts the countdown and the
 * GenerarBocadillos spawner, whose bubbles call back SumarPuntos or RestarVidas. When time or
 * lives run out, Update stops spawning, reports the score and shows results, and OnVolver fades
 * out and returns to GUICiudad.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Firebase.Analytics;
using UnityEngine;


public class GUIMinijuegoMedios : GUIEstadoBase
{
	public GameObject _prefabSprite;
	public GameObject goRaizBocadillos;

	public UILabel lbTiempo;
	public UILabel lbPuntos;

	public Color[] colores;
	public Rect AreaAparicion;

	public Transform ReferenciaCaretoPersonaje;

	public UISprite[] spVidas;
	public UISprite slTiempo;
	public GameObject frontTimer;

	public GameObject btnPlay;
	public TutorialMinijuego Tutorial;
	public ResultadosMinijuego Resultados;

	public Texture2D txTutorial;

	public UILabel lbRefFinish;
	public AudioClip sndExito;         //! Sonido reproducido al acertar.
	public AudioClip sndFracaso;       //! Sonido reproducido al fallar.
	public AudioSource sndFondo;


	public UIAlphaFader FaderMapa;

	/// <summary>
	/// Lives left. RestarVidas decrements it before indexing spVidas, so starting at 3 it touches
	/// spVidas[2], [1] and [0] in turn.
	/// </summary>
	private int vidas = 3;

	private int puntuacion;
	/// <summary>
	/// Running total across replays: Reboot clears puntuacion but keeps this, and only BeginState
	/// sets it back to zero. Both values go to PuntuarTrabajo.
	/// </summary>
	private int puntuacionTotal;
	/// <summary>
	/// Null means no round is running. StartGame sets it to tiempolimite, and Update sets it back
	/// to null after the end-of-round block, so that block runs once per round.
	/// </summary>
	private float? tiempoRestante;
	/// <summary>
	/// Both flags are polled in Update and acted on only once DatosJugador is no longer resolving
	/// requests.
	/// </summary>
	private Boolean esperandoInicio;
	private Boolean esperandoPuntuacion;

	private TipoTrabajoCarrera infoTrabajo;
	public ConfigMinijuegoMedios configbase;

	private EscenaEntrevistaJugador ControlEntrevista;
	/// <summary>
	/// Tap count per bubble type, indexed 0–3 like puntosporbocadillo. It is allocated only in
	/// BeginState, so Reboot does not clear it.
	/// </summary>
	private int[] pulsados;

	//----------------------------------------------------
	//  GUIEstadoBase
	//----------------------------------------------------

	public override void BeginState() 
	{
		base.BeginState();

		infoTrabajo = DatosJugador.Jugador.carrera.GetInfoTrabajo();
		// The game parameters are deserialized from the job's extra data, so each job can tune
		// timing and points.
		configbase = infoTrabajo.DatosExtraToObject<ConfigMinijuegoMedios>();

		pulsados = new int[4];

		vidas = 3;
		puntuacionTotal = 0;
		puntuacion = 0;

		Resultados.lbCosteEnergia.text = infoTrabajo.energia.ToString();

		lbPuntos.text = puntuacionTotal.ToString("N0");
		foreach (UISprite sp in spVidas)
		{
			sp.spriteName = "vida-on";
		}

		Resultados.Clear(false);
		Resultados.SetCabeceraActual();
		// Marker rows map to bubble types as row 0 to type 1, row 1 to type 3 and row 2 to type 2.
		// Type 0 has no row, and ShowResultados uses the same mapping.
		Resultados.UpdateMarcador(0, I18N.GetString("minijuego_medios_bocadillos_bota_pulsados").ToUpper() + " (x" + configbase.puntosporbocadillo[1] + ")", string.Empty, string.Empty, 0f, 1f);
		Resultados.UpdateMarcador(1, I18N.GetString("minijuego_medios_bocadillos_botella_pulsados").ToUpper() + " (x" + configbase.puntosporbocadillo[3] + ")", string.Empty, string.Empty, 0f, 1f);
		Resultados.UpdateMarcador(2, I18N.GetString("minijuego_medios_bocadillos_copa_pulsados").ToUpper() + " (x" + configbase.puntosporbocadillo[2] + ")", string.Empty, string.Empty, 0f, 1f);

		Tutorial.SetTutorial(txTutorial, I18N.GetString("carrera_medios_tutorial").ToUpper());
		Tutorial.lbCosteEnergia.text = infoTrabajo.energia.ToString();
		Tutorial.SetCabeceraActual();

		NGUITools.SetActive(Tutorial.gameObject, false);
		NGUITools.SetActive(Resultados.gameObject, false);

		lbTiempo.text = string.Empty;
		slTiempo.fillAmount = 0.0f;
		StartCoroutine(ProcesoArranque());
	}

	IEnumerator ProcesoArranque()
	{
		pnFullScreen.ShowLoading(true);
	  
		// The additive scene is loaded only when no interview controller is held. Salir destroys
		// it and clears the reference, so the next visit reloads it.
		if (ControlEntrevista == null)
		{
			AsyncOperation _loadMinijuego = Application.LoadLevelAdditiveAsync("MinijuegoMedios");
			
			// Waiting the end of the load
			while (!_loadMinijuego.isDone)
			{
				yield return new WaitForEndOfFrame();
			}

			ControlEntrevista = GameObject.FindObjectOfType<EscenaEntrevistaJugador>();
			if (ControlEntrevista == null)
			{
				PRINOTRADebug.LogError("ProcesoArranqueMedios: No puede cargar la entrevista!");
				yield break;
			}
		}

		// FadeIn returns a duration, which drives both the map fader and the wait so the GUI and
		// the scene finish together.
		float f = ControlEntrevista.FadeIn();
		NGUITools.SetActive(FaderMapa.gameObject, true);
		UtilidadesNGUI.PlayAllTweens(PanelGUI.gameObject, true, true, 1337);
		FaderMapa.FadeFromCurrent(true, 0.0f, f, true);
		yield return new WaitForSeconds(f);

		// PlayAllTweens returns the tweens' duration, so the loading screen stays until the camera
		// animation ends.
		yield return new WaitForSeconds(UtilidadesNGUI.PlayAllTweens(ControlEntrevista.CamaraEscena.gameObject, true, true));
		pnFullScreen.ShowLoading(false);
		ShowPresentacion();
	}

	private IEnumerator GenerarBocadillos()
	{
		// Spawning continues while lives remain. Update also stops this coroutine by name, which
		// works because StartGame starts it with the string overload.
		while (vidas > 0)
		{
			GameObject bocadillo = NGUITools.AddChild(goRaizBocadillos, _prefabSprite);
			BehaviourBocadillo scr = bocadillo.GetComponent<BehaviourBocadillo>();

			float duracion = AlterarValor(configbase.duracionbocadillo);
			// The jittered value is clamped, e.g. a base of 2.0 with porcentajedesvio 0.25 gives
			// 1.5–2.5, which becomes 1.5–2.0.
			duracion = Mathf.Clamp(duracion, 0.4f, 2.0f);
			scr.SetDuracion(duracion);

			float escala = AlterarValor(configbase.escalabocadillo);
			escala = Mathf.Clamp(escala, 0.6f, 1.4f);
			scr.SetEscala(escala);

			scr.Controlador = this;

			// The integer Random.Range excludes its max, giving 0–3. colores and
			// puntosporbocadillo therefore both need four entries.
			int tBocata = UnityEngine.Random.Range(0, 4);

			scr.spFondo.color = colores[tBocata];
			// With the default points, type 0 is worth 0, which SumarPuntos treats as a miss that
			// costs a life.
			scr.valor = configbase.puntosporbocadillo[tBocata];
			scr.indice = tBocata;

			switch (tBocata)
			{
				case (0):		//! Corazones.
					scr.spIcono.spriteName = "ico-corazon";
					break;
				case (1):
					scr.spIcono.spriteName = "ico-bota";
					break;
				case (2):
					scr.spIcono.spriteName = "ico-copa";
					break;
				case (3):
					scr.spIcono.spriteName = "ico-botella";
					break;
			}

			// Up to three random placements are tried. If all land too close to the character, the
			// last one is kept.
			int intentos = 3;

			do
			{
				bocadillo.transform.localPosition = new Vector3(AreaAparicion.x + UnityEngine.Random.Range(0.0f, AreaAparicion.width), AreaAparicion.y + UnityEngine.Random.Range(0.0f, AreaAparicion.height), bocadillo.transform.position.z);
				intentos--;
			}
			while (scr.DemasiadoCerca(ReferenciaCaretoPersonaje.localPosition) && intentos > 0);

			// The background is rotated so its right axis points at the character reference.
			Vector3 targetDir = ReferenciaCaretoPersonaje.position - scr.spFondo.transform.position;
			Quaternion angle = Quaternion.FromToRotation(Vector3.right, targetDir);
			scr.spFondo.transform.rotation = angle;

			float siguiente = AlterarValor(configbase.velocidadaparicion);
			siguiente = Mathf.Clamp(siguiente, 0.4f, 2.0f);
			yield return new WaitForSeconds(siguiente);
		}
	}


	public override void Update() 
	{
		base.Update();

		// This branch counts down. For example, with tiempolimite 30 and 12.4 s left, the label
		// shows 12" and the fill is 1 − 12.4/30 ≈ 0.59.
		if ((tiempoRestante != null && (float)tiempoRestante > 0) && vidas > 0)
		{
			tiempoRestante -= Time.deltaTime;
			lbTiempo.text = string.Format("{0:D}\"", (int)(float)tiempoRestante);
			slTiempo.fillAmount = 1 - ((float)tiempoRestante / configbase.tiempolimite);
		}
		else if (tiempoRestante != null)
		{
			esperandoPuntuacion = true;

			if (puntuacion > 0)
			{
				if (vidas > 0)
				{
					GA.API.Design.NewEvent("Minijuego:Medios:TiempoAgotado");
				}
				else
				{
					GA.API.Design.NewEvent("Minijuego:Medios:VidasAgotadas");
				}

				DatosJugador.PuntuarTrabajo(puntuacion, puntuacionTotal);				
			}
			
			StopCoroutine("GenerarBocadillos");
			sndFondo.Pause();
			// Any bubbles still on screen are told to Die, and receivers are optional.
			goRaizBocadillos.BroadcastMessage("Die", SendMessageOptions.DontRequireReceiver);

			tiempoRestante = null;
		}


		if (esperandoInicio && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
		{
			// The flag is cleared after starting the coroutine so it runs only once per request.
			StartCoroutine(HidePresentacionAndShowPlay());
			esperandoInicio = false;
		}

		if (esperandoPuntuacion && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
		{
			StartCoroutine(ShowResultados());
			esperandoPuntuacion = false;
		}
	}

	//----------------------------------------------------
	// callbacks de botones
	//----------------------------------------------------
	public void OnEmpezar()
	{
		OnJugar();
	}

	public void OnJugar()
	{
		// Without enough energy, the job is not started and a recharge message is queued instead.
		if (DatosJugador.Jugador.recursos.energiaactual >= infoTrabajo.energia)
		{
			DatosJugador.IniciarTrabajo();
			esperandoInicio = true;
		}
		else
		{
			ColaMensajes.EncolarMensajeRecargaEnergia();
		}
	}

	public void OnVolver()
	{
		StartCoroutine(HideResultadosAndExit(true));
	}

	public void OnVolverSinJugar()
	{
		StartCoroutine(HideResultadosAndExit(false));
	}

	public void OnPlay()
	{
		StartCoroutine(StartGame());
	}

	/// <summary>
	/// Every tap is counted in pulsados, including zero-value ones.
	/// </summary>
	public void SumarPuntos(BehaviourBocadillo bocadillo)
	{
		puntuacion += bocadillo.valor;
		puntuacionTotal += bocadillo.valor;

		lbPuntos.text = puntuacionTotal.ToString("N0");
		pulsados[bocadillo.indice]++;
		
		// A non-positive value is a miss. It plays ANIM_FATAL and calls RestarVidas(false) so
		// ANIM_MAL does not override it.
		if (bocadillo.valor <= 0)
		{
			ControlEntrevista.PlayAnimation(EscenaEntrevistaJugador.Animacion.ANIM_FATAL);

			UIEffect.PresetAnimacionConfigurable(bocadillo.lbReferencia, goRaizBocadillos, ":(", -30.0f, true, 0.8f, bocadillo.spFondo.color);
			RestarVidas(false);
			GA.API.Design.NewEvent("Minijuego:Medios:Fallo", bocadillo.valor);			
		}
		else 
		{
			UIEffect.PresetAnimacionSubiendo(lbPuntos, "+" + bocadillo.valor, 50.0f);
			UIEffect.PresetAnimacionConfigurable(bocadillo.lbReferencia, goRaizBocadillos, "+" + bocadillo.valor, 100.0f, true, 1.0f, bocadillo.spFondo.color);
			// The threshold is the type-2 value, so with defaults 5 and 10 play ANIM_BIEN and 2
			// plays ANIM_REGULAR.
			if (bocadillo.valor >= configbase.puntosporbocadillo[2])
			{
				ControlEntrevista.PlayAnimation(EscenaEntrevistaJugador.Animacion.ANIM_BIEN);
			}
			else
			{
				ControlEntrevista.PlayAnimation(EscenaEntrevistaJugador.Animacion.ANIM_REGULAR);
			}
			GA.API.Design.NewEvent("Minijuego:Medios:Acierto", bocadillo.valor);
			if (sndExito != null)
			{
				NGUITools.PlaySound(sndExito);
			}
		}
	}

	/*
	 * Quita una vida.
	 */
	public void RestarVidas(Boolean playAnim = true)
	{
		// This is only valid while vidas > 0, because the decremented count indexes spVidas.
		vidas--;
		spVidas[vidas].spriteName = "vida-off";
		if (playAnim) ControlEntrevista.PlayAnimation(EscenaEntrevistaJugador.Animacion.ANIM_MAL);

		if (sndFracaso != null)
		{
			NGUITools.PlaySound(sndFracaso);
		}
	}

	//----------------------------------------------------
	// privados
	//----------------------------------------------------

	/*
	 * Inicializa todo para volver a jugar.
	 */
	private void Reboot()
	{
		// Readies a replay by restoring lives, the round score and the HUD, and by re-reading the
		// config. puntuacionTotal and pulsados are kept.
		puntuacion = 0;
		vidas = 3;

		infoTrabajo = DatosJugador.Jugador.carrera.GetInfoTrabajo();
		configbase = infoTrabajo.DatosExtraToObject<ConfigMinijuegoMedios>();

		lbPuntos.text = puntuacionTotal.ToString("N0");

		lbTiempo.text = string.Empty;
		slTiempo.fillAmount = 0.0f;

		foreach (UISprite sp in spVidas)
		{
			sp.spriteName = "vida-on";
		}
	}

	/*
	 * Muestra el panel de presentación.
	 */
	void ShowPresentacion()
	{
		NGUITools.SetActive(Tutorial.gameObject, true);
		NGUITools.SetActive(Resultados.gameObject, false);
		AnimarPanel(Tutorial.gameObject, true);
	}

	/*
	 * Muestra el panel de resultados.
	 */
	IEnumerator ShowResultados()
	{
		UIEffect.PresetAnimacionSubiendo(lbRefFinish, I18N.GetString("carrera_medios_final").ToUpper(), 100.0f);
		// The finish label animates for one second before the results panel appears.
		yield return new WaitForSeconds(1.0f);

		Resultados.Clear(false);

		NGUITools.SetActive(Tutorial.gameObject, false);
		NGUITools.SetActive(Resultados.gameObject, true);

		TrabajoCarreraAsignado t = DatosJugador.Jugador.carrera.getTrabajoActual();
		Resultados.ShowRecompensas(t.recompensa, true, 1.25f, 0.25f);

		float delay_base = 0.2f;
		float inter_animation_delay = 0.25f;
		int i = 0;

		// Row points are count × per-type value, e.g. 4 boots × 2 = 8. Row delays step by 0.25
		// from 0.2, giving 0.2, 0.45 and 0.7, with the totals at 0.95.
		Resultados.UpdateMarcador(
			0,
			string.Format(I18N.GetString("minijuego_equipo_formato_puntos"), (pulsados[1] * (configbase.puntosporbocadillo[1])).ToString("N0")),
			pulsados[1].ToString("N0"),
			delay_base + (i * inter_animation_delay), 0.25f);
		i++;

		Resultados.UpdateMarcador(
			1,
			string.Format(I18N.GetString("minijuego_equipo_formato_puntos"), (pulsados[3] * (configbase.puntosporbocadillo[3])).ToString("N0")),
			pulsados[3].ToString("N0"),
			delay_base + (i * inter_animation_delay), 0.25f);
		i++;

		Resultados.UpdateMarcador(
			2,
			string.Format(I18N.GetString("minijuego_equipo_formato_puntos"), (pulsados[2] * (configbase.puntosporbocadillo[2])).ToString("N0")),
			pulsados[2].ToString("N0"),
			delay_base + (i * inter_animation_delay), 0.25f);
		i++;

		Resultados.SetTotales(puntuacionTotal.ToString("N0"),
							string.Empty,
							delay_base + (i * inter_animation_delay), 0.25f);

		Resultados.UpdateRanking(puntuacionTotal);

		yield return new WaitForSeconds(AnimarPanel(Resultados.gameObject, true));
		// Reboot runs only after the results panel has finished animating in.
		Reboot();
	}

	/*
	 * Oculta la presentación y muestra la botonera para empezar el juego. 
	 */
	IEnumerator HidePresentacionAndShowPlay()
	{
		lbTiempo.text = string.Empty;
		slTiempo.fillAmount = 1;

		if (Tutorial.gameObject.activeInHierarchy && Tutorial.gameObject.activeInHierarchy)
		{
			yield return new WaitForSeconds(AnimarPanel(Tutorial.gameObject, false));
		}
		else if (Resultados.gameObject.activeInHierarchy && Resultados.gameObject.activeSelf)
		{
			yield return new WaitForSeconds(AnimarPanel(Resultados.gameObject, false));
		}

		NGUITools.SetActive(Tutorial.gameObject, false);
		NGUITools.SetActive(Resultados.gameObject, false);

		NGUITools.SetActive(btnPlay, true);
		lbTiempo.text = string.Empty;

		TweenPosition[] ts = frontTimer.GetComponents<TweenPosition>();
		if (ts != null)
		{
			// Reajusta las posiciones movidas.
			Vector3 v = frontTimer.transform.parent.InverseTransformPoint(goRaizBocadillos.transform.position);

			foreach (TweenPosition t in ts)
			{
				if (t.tweenGroup == 3) t.to = v;
				else t.from = v;
			}
		}

		// Group 3 plays the timer's reveal animation.
		yield return new WaitForSeconds(AnimarPanel(frontTimer, true, 3));
	}

	/*
	 * Inicia el juego con todo listo.
	 */
	IEnumerator StartGame()
	{
		NGUITools.SetActive(btnPlay, false);
		// The label shows the full time while the timer animates. tiempoRestante is set last, so
		// the countdown starts only once spawning and music begin.
		lbTiempo.text = string.Format("{0:D}\"", configbase.tiempolimite);
		slTiempo.fillAmount = 0.0f;
		yield return new WaitForSeconds(AnimarPanel(frontTimer, true));

		StartCoroutine("GenerarBocadillos");
		sndFondo.Play();
		tiempoRestante = configbase.tiempolimite;
	}

	/// <summary>
	/// Reverses ProcesoArranque: it hides whichever panel is visible, reverses the camera tweens,
	/// fades out the scene and GUI, then calls Salir.
	/// </summary>
	IEnumerator HideResultadosAndExit(Boolean jugado)
	{
		if (Tutorial.gameObject.activeSelf && Tutorial.gameObject.activeInHierarchy)
		{

			yield return new WaitForSeconds(AnimarPanel(Tutorial.gameObject, false));
		}
		else if (Resultados.gameObject.activeSelf && Resultados.gameObject.activeInHierarchy)
		{
			yield return new WaitForSeconds(AnimarPanel(Resultados.gameObject, false));
		}

		NGUITools.SetActive(Tutorial.gameObject, false);
		NGUITools.SetActive(Resultados.gameObject, false);

		yield return new WaitForSeconds(UtilidadesNGUI.PlayAllTweens(ControlEntrevista.CamaraEscena.gameObject, false, true));
		float f = ControlEntrevista.FadeOut();
		NGUITools.SetActive(FaderMapa.gameObject, true);
		UtilidadesNGUI.PlayAllTweens(PanelGUI.gameObject, false, true, 1337);
		FaderMapa.FadeFromCurrent(true, 1.0f, f, false);
		yield return new WaitForSeconds(f);
		Salir(jugado);
	}

	private void Salir(Boolean jugado)
	{
		// The job is marked finished only when the player actually played, not on
		// OnVolverSinJugar.
		if (jugado)
		{
			TrabajoCarreraAsignado ta = DatosJugador.Jugador.carrera.getTrabajoActual();
			if (ta != null) ta.terminado = true;
		}
		if (ControlEntrevista != null)
		{
			Destroy(ControlEntrevista.gameObject);
			ControlEntrevista = null;
		}
		StateManager.Instance.currentState = "GUICiudad";
	}

	/// <summary>
	/// Returns the tween duration so callers can wait on it. Group 2 is the default panel group,
	/// and the timer also uses group 3.
	/// </summary>
	float AnimarPanel(GameObject panel, bool direction, int grupo=2)
	{
		return UtilidadesNGUI.PlayAllTweens(panel, direction, true, grupo);
	}

	/*
	 * Obtendremos un valor alterado en función de un porcentaje de desvío sobre el valor recibido.
	 * Desvio = valobase * porcentajededesvio.
	 */
	float AlterarValor(float valorbase)
	{
		// The result lies uniformly within ±valorbase×porcentajedesvio. For example, 1.5 with 0.2
		// gives 1.2–1.8, and a deviation of 0 returns the base unchanged.
		float desvio = (valorbase * configbase.porcentajedesvio);
		float res = valorbase + UnityEngine.Random.Range(-desvio, desvio);

		return (res);
	}

	//! Configuración del juego.
	[Serializable]
	public class ConfigMinijuegoMedios
	{
		//! Variación que puede sufrir el resto de los parámetros (velocidad de aparición, duración del bocadillo, etc).
		public float porcentajedesvio;						
		//! Tiempo de espera en segundos para aparición de los bocadillos. 
		public float velocidadaparicion = 1.5f;            
		//! Tiempo que tarda en desaparecer el bocadillo.
		public float duracionbocadillo = 2.0f;             
		//! Puntos por cada tipo de bocadillo.
		public int[] puntosporbocadillo = { 0, 2, 5, 10 }; 			
		//! Tiempo de juego.
		public int tiempolimite = 30;
		//! Tamaño final a aplicar al bocadillo.
		public float escalabocadillo = 1.0f;
	}
}
