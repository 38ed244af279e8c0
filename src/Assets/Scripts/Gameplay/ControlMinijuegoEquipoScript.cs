/*
 * Runs a three-round set-piece minigame (free kick, penalty or corner) on top of an additively
 * loaded stadium scene. RutinaMinijuego, started from Start, loads the stadium and team textures,
 * then waits until Comenzar switches Status to IN_GAME and plays one round coroutine per entry in
 * Rondas, chosen by Tipo. Each round coroutine drives UIBotones, unlocks input through
 * _desbloquearBotones and waits on a countdown, while the public button handlers only change the
 * shared round state (_estadoPenalty, _estadoFalta) that the coroutine polls. Round outcomes go
 * through ActualizarPuntos, which updates the score and combo fields read by PuntosTotales.
 * Setting Status to DESTROY ends the loop, destroys the stadium and makes CanDestroy true.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ControlMinijuegoEquipo : MonoBehaviour {

	/// <summary>
	/// Durations in seconds: AnuncioRonda is how long round announcements stay on screen,
	/// TimeoutBotonesRonda is the pause before the buttons animate in, and TimeoutPulsacionBoton is
	/// the pause after a choice before the round resolves.
	/// </summary>
	[System.Serializable]
	public class TiemposInterfaz {
		public float AnuncioInicioFin = 1.0f;
		public float AnuncioRonda = 0.5f;
		public float TimeoutBotonesRonda = 0.5f;
		public float TimeoutPulsacionBoton = 0.5f;
	}

	/// <summary>
	/// When false, the routine also waits for Jugador to be ready, dresses it with the team kit and
	/// swaps its skin during corner goals; when true those steps on Jugador are skipped.
	/// </summary>
	public bool									EsStandalone = true;
	public float								FOVCamaraInicial = 45.0f;
	/// <summary>
	/// Scene playback speed, passed to RetosPlayer.LoadEscena and used as the divisor for scene
	/// waits, so a 2.5 second wait with 1.33 lasts about 1.88 seconds.
	/// </summary>
	public float								FactorAnimacionGlobal = 1.33f;

	public Character							Jugador;
	public Camera								Camara;
	public Transform							AnclaCamaraInicial;
	public UIContenedorBotonesReto				UIBotones;
	public UIMensajesExitoReto					UIExito;
	public UIContenedorMensajesReto				UIMensajes;
	public UIAlphaFader							BlackFaderBack;
	public UIMarcadorMinijuegoEquipo			UIMinijuego;
	public RetosPlayer							RetosPlayer;

	public AudioClip							SonidoAplauso;
	public AudioClip							SonidoUy;
	public AudioClip							SonidoPito;
	public AudioClip							SonidoBoton;
	public AudioClip							SonidoTiempo;

	
	public GameObject							PrefabFlechaCorner;
	public GameObject							PrefabFlechaSombra;
	public Gradient								GradienteColorFlecha;

	/// <summary>
	/// These are inspector defaults only; Comenzar overwrites BonusCombo and BonusGanar from its
	/// config and sets BonusPerder to 0.
	/// </summary>
	public int									BonusGanar = 100;
	public int									BonusPerder = -50;
	public int									BonusCombo = 10;

	public TiemposInterfaz						Tiempos;

	/// <summary>
	/// PuntosPrevios is left out here and added only where the score is shown. Example: base 200,
	/// bonus 10 and penalized -250 sum to -40, which is clamped to 0.
	/// </summary>
	public int PuntosTotales { get { return Mathf.Max(0, PuntosBase + PuntosBonus + PuntosPenalizados); } }

	/// <summary>
	/// Per-round tuning copied from the session config in Comenzar. Precision is the threshold each
	/// mode compares its own measured value against, ProbabilidadGol is a 0 to 100 percentage
	/// tested against Random.Range(0, 100), TiempoLimiteRonda is the countdown in seconds, and
	/// Tiempos feeds the mode's UI timing (penalty uses [0], free kick [0] and [1], corner the
	/// whole array).
	/// </summary>
	[System.Serializable]
	public class ConfiguracionRonda {
		public float 			Precision;
		public float[] 			Tiempos;
		public float 			ProbabilidadGol;
		public float 			TiempoLimiteRonda;
	}

	public enum TipoJuego {
		FALTA,
		PENALTY,
		CORNER
	}

	/// <summary>
	/// LOADING until the stadium and textures are ready, LISTO while waiting for Comenzar, IN_GAME
	/// while rounds play, TERMINADO after a set, DESTROY when closing is requested, ERROR when no
	/// ControlEstadio was found after loading.
	/// </summary>
	public enum StatusJuego {
		LOADING,
		LISTO,
		IN_GAME,
		TERMINADO,
		DESTROY,
		ERROR
	}

	public StatusJuego			Status;
	public TipoJuego			Tipo = TipoJuego.FALTA;
	/// <summary>
	/// _controlEstadio goes back to null only after RutinaMinijuego leaves its loop and destroys
	/// the stadium, so this turns true after that teardown rather than at the moment Status is set.
	/// In the ERROR path _controlEstadio is also null, but Status is not DESTROY, so it stays
	/// false.
	/// </summary>
	public bool CanDestroy { get { return Status == StatusJuego.DESTROY && _controlEstadio == null; } }

	public string				EstadioCargar = "Estadio_nivel1";
	public ConfiguracionRonda[]	Rondas;
	public int					PuntosBase = 0;
	public int					PuntosBonus = 0;
	public int					PuntosPenalizados = 0;
	public int					PuntosPrevios = 0;
	/// <summary>
	/// Consecutive-goal counter that ActualizarPuntos advances and resets; Comenzar seeds it, so a
	/// streak can carry over from earlier sessions.
	/// </summary>
	public int					EstadoCombo = 0;

	public int					JugadasGanadas = 0;
	public int					JugadasFalladas = 0;
	public int					TotalCombo = 0;

	private int					_rondasGanadas = 0;
	/// <summary>
	/// Index of the round being played, passed to UIMinijuego.ActivarMarcador; Comenzar resets it
	/// and it advances after each round coroutine finishes.
	/// </summary>
	private int					_rondaActual = 0;

	/// <summary>
	/// Input gate: the button handlers ignore presses while it is false. Round routines set it true
	/// when the countdown starts, and penalty and free-kick choices set it false again.
	/// </summary>
	private bool				_desbloquearBotones = false;
	/// <summary>
	/// Remaining seconds of the current countdown, decreased by Time.deltaTime each frame in the
	/// round loops.
	/// </summary>
	private float 				_segundosRonda = 0.0f;
	private ControlEstadio		_controlEstadio;

	private EstadoPenalty 		_estadoPenalty;
	private EstadoFalta 		_estadoFalta;

	/// <summary>
	/// A free kick goes from LISTO to power chosen on the first press, then to precision chosen on
	/// the second press, which ends the wait loop.
	/// </summary>
	private enum EstadoFalta {
		LISTO= 0,
		FUERZA_SELECCIONADA,
		PRECISION_SELECCIONADA
	}

	/// <summary>
	/// Stays LISTO until a side is chosen; any other value ends the penalty wait loop.
	/// </summary>
	private enum EstadoPenalty {
		LISTO = 0,
		DERECHA,
		IZQUIERDA
	}


	private void Start () {
		StartCoroutine(RutinaMinijuego());
	}

	/// <summary>
	/// Parents the camera to the initial anchor with zero local offset and rotation, so it follows
	/// the anchor instead of keeping its world pose.
	/// </summary>
	public void ReposicionarCamara() {
		Camara.transform.parent = AnclaCamaraInicial;
		Camara.transform.localPosition = Vector3.zero;
		Camara.transform.localRotation = Quaternion.identity;
		Camara.fieldOfView = FOVCamaraInicial;
	}

	/// <summary>
	/// Resets the round counters, builds three identical rounds from config and loads the
	/// carried-over score and combo. config.tipo values other than 0, 1 and 2 leave Tipo as it was.
	/// Status becomes IN_GAME only from LISTO or TERMINADO, so a call while LOADING fills the data
	/// but leaves Status unchanged, and RutinaMinijuego then sets LISTO and waits for IN_GAME.
	/// </summary>
	public void Comenzar(int puntos_base, int puntos_pena, int puntos_bonus, int combo_status, ConfigMinijuegoEquipo config, int intento, int puntos_previos) {
		JugadasGanadas = 0;
		JugadasFalladas = 0;
		TotalCombo = 0;
		_rondaActual = 0;
		_rondasGanadas = 0;
		_desbloquearBotones = false;
		_segundosRonda = 0.0f;
		switch (config.tipo) {
			case 0: Tipo = TipoJuego.FALTA; break;
			case 1: Tipo = TipoJuego.PENALTY; break;
			case 2: Tipo = TipoJuego.CORNER; break;
		}

		Debug.Log("Comenzar ! " + config.tipo + " Tipo " + Tipo);

		Rondas = new ConfiguracionRonda[3];
		for (int ii=0; ii<3; ii++) {
			ConfiguracionRonda ronda = new ConfiguracionRonda();
			ronda.Precision = config.precisionbase;
			ronda.ProbabilidadGol = config.aciertobase;
			// Each round gets its own copy of tiemposbase, so when RutinaCorner flips the sign of
			// Tiempos[0] it changes only that round and never config.
			ronda.Tiempos = new float[config.tiemposbase.Length];
			Array.Copy(config.tiemposbase, ronda.Tiempos, config.tiemposbase.Length);
			ronda.TiempoLimiteRonda = config.tiempointento;
			Rondas[ii] = ronda;
		}

		BonusCombo = config.bonuscombo;
		BonusGanar = config.bonusacierto;
		// With BonusPerder at 0, a miss adds nothing to PuntosPenalizados; it only counts in
		// JugadasFalladas and resets the combo.
		BonusPerder = 0;

		PuntosPrevios = puntos_previos;
		PuntosBase = puntos_base;
		PuntosPenalizados = puntos_pena;
		PuntosBonus = puntos_bonus;
		EstadoCombo = combo_status;

		if (!EsStandalone) {
			Jugador.StopIdle();
		}

		if (Status == StatusJuego.LISTO || Status == StatusJuego.TERMINADO) {
			Status = StatusJuego.IN_GAME;
		}
	}

	/// <summary>
	/// Fades the black overlay from alpha 0 to 1 and returns the value callers wait on as seconds;
	/// FadeIn runs the reverse. Calls that ignore the return let the fade run during the next wait.
	/// </summary>
	public float FadeOut() {
		return BlackFaderBack.Fade(true, 0.0f, 1.0f, 0.4f);
	}

	public float FadeIn() {
		return BlackFaderBack.Fade(true, 1.0f, 0.0f, 0.4f, true);
	}

	/// <summary>
	/// Example with BonusCombo 10 and EstadoCombo starting at 0: the third goal in a row reaches 3
	/// and adds 10 * 1, and the sixth reaches 6 and adds 10 * 2. Goals 1, 2, 4 and 5 add only
	/// BonusGanar, and a miss sets the streak back to 0.
	/// </summary>
	private void ActualizarPuntos(bool marca) {
		if (marca) {
			JugadasGanadas += 1;
			_rondasGanadas += 1;
			EstadoCombo += 1;
			if (EstadoCombo % 3 == 0) {
				PuntosBonus += BonusCombo * (EstadoCombo / 3);
				TotalCombo += 1;
			}
			PuntosBase += BonusGanar;
		} else {
			JugadasFalladas += 1;
			EstadoCombo = 0;
			PuntosPenalizados += BonusPerder;
		}
	}

	/// <summary>
	/// Looks key up in Config.DiccionarioImagenes and requests that image from cdn; when the
	/// texture arrives, it is installed in RetosPlayer under the name overr. A missing dictionary,
	/// a missing entry or a null texture only logs a warning.
	/// </summary>
	private void CargarOverrideDiccionario(string key, string overr, string cdn) {
		if (Config.ConfigActual != null && Config.DiccionarioImagenes != null) {
			ImagenCacheable cacheable;
			if (Config.DiccionarioImagenes.TryGetValue(key, out cacheable)) {
				ImageManager.Instance.RequestImage(
					cdn,
					cacheable.ruta,
					cacheable.version,
					true,
					true,
					false,
					(ImageManager.RequestStatus st, Texture2D tx) => {
						if (tx != null) {
							RetosPlayer.SetTextureOverride(overr, tx);
						} else {
							Debug.LogWarning("CargaOverrideDiccionario: Null texture for key " + key + " override " + overr);
						}
					}
				);
			} else {
				Debug.LogWarning("CargaOverrideDiccionario: No pude encontrar entrada para " + key + " override " + overr);
			}
		} else {
			Debug.LogWarning("CargaOverrideDiccionario: Diccionario es NULL");
		}
	}
	/// <summary>
	/// Requests kit textures for the character's shirt, shorts and socks, and the team's low and
	/// ultralow images as RetosPlayer overrides; the low image serves both "low" and
	/// "persolow_prepenalty". Requests complete asynchronously, and RutinaMinijuego waits on
	/// ImageManager.PendingRequests before showing the scene. The "low2" dictionary override is
	/// requested even when Config.Cuenta is null.
	/// </summary>
	private void CargarEquipaciones() {
		// Texturas equipaciones
		if (Config.Cuenta != null && Config.Cuenta.equipoactual.equipacionoficial != null) {
			ImagenCacheable camisetatex = Config.Cuenta.equipoactual.equipacionoficial.camiseta.textura;
			ImagenCacheable mediastex = Config.Cuenta.equipoactual.equipacionoficial.medias.textura;
			ImagenCacheable pantalontex = Config.Cuenta.equipoactual.equipacionoficial.pantalon.textura;

			if (camisetatex != null){
				Jugador.ShowRemotePart("camisa-1", Config.CDN, camisetatex.ruta, camisetatex.version );
			} else {
				Debug.LogWarning("No pude encontrar camisa para el jugador");
			}
			if (pantalontex != null) {
				Jugador.ShowRemotePart("pantalon-1", Config.CDN, pantalontex.ruta, pantalontex.version);
			} else {
				Debug.LogWarning("No pude equipar pantalon para el jugador");
			}
			if (mediastex != null) {
				Jugador.ShowRemotePart("medias-1", Config.CDN, mediastex.ruta, mediastex.version);
			} else {
				Debug.LogWarning("No pude equipar medias para el jugador");
			}
		}
		if (Config.Cuenta != null) {
			if(Config.Cuenta.equipoactual.imagenlow != null) {
				ImageManager.Instance.RequestImage(
					Config.CDN,
					Config.Cuenta.equipoactual.imagenlow.ruta,
					Config.Cuenta.equipoactual.imagenlow.version,
					true, true, false,
					(ImageManager.RequestStatus st, Texture2D tx) => {
						if (tx != null) {
							RetosPlayer.SetTextureOverride("low", tx);
							RetosPlayer.SetTextureOverride("persolow_prepenalty", tx);
						} else {
							Debug.LogWarning("ObtenerTexturasEquipoPropio : No encuentro la textura para low propio " + Config.Cuenta.equipoactual.idequipo);
						}
					}
				);
			} else {
				Debug.LogWarning("Minijuego-Equipo sin textura low !" + Config.Cuenta.equipoactual.idequipo);
			}

			// ultralow
			if(Config.Cuenta.equipoactual.imagenultralow != null) {
				ImageManager.Instance.RequestImage(
					Config.CDN,
					Config.Cuenta.equipoactual.imagenultralow.ruta,
					Config.Cuenta.equipoactual.imagenultralow.version,
					true, true, false,
					(ImageManager.RequestStatus st, Texture2D tx) => {
						
						if (tx != null) {
							RetosPlayer.SetTextureOverride("ultralow", tx);
						} else {
							Debug.LogWarning("ObtenerTexturasEquipoPropio : No encuentro la textura para ultralow propio " + Config.Cuenta.equipoactual.idequipo);
						}
					}
				);
			} else {
				Debug.LogWarning("Minijuego-Equipo sin textura utralow ! " + Config.Cuenta.equipoactual.idequipo);
			}
		} else {
			PRINOTRADebug.LogError("LogicaPartido: No se que textura ponerle al equipo propio");
		} 
		CargarOverrideDiccionario("minijuego_equipo_low2", "low2", Config.CDN);
	}
	/// <summary>
	/// Main lifecycle coroutine. It waits for the character when not standalone, loads the stadium
	/// additively, stops with ERROR if no ControlEstadio is found, waits for pending image requests
	/// and fades in. It then loops: wait for IN_GAME or DESTROY, play every round, reset the camera
	/// and scene, fade in and mark TERMINADO.
	/// </summary>
	private IEnumerator RutinaMinijuego() {
		Status = StatusJuego.LOADING;
		
		// Shows the carried-over total before any round is played.
		UIMinijuego.Reset(PuntosTotales + PuntosPrevios);

		ReposicionarCamara();

		UIBotones.MostrarFlechas(false);
		UIBotones.MostrarMarcadorTiempo(false);

		if (!EsStandalone) {
			while (!Jugador.IsCharacterReady) {
				yield return new WaitForEndOfFrame();
			}
		}

		// Cargar estadio
		AsyncOperation estadio_cargado = Application.LoadLevelAdditiveAsync(EstadioCargar);
		while (!estadio_cargado.isDone) {
			yield return new WaitForEndOfFrame();
		}

		// Encontrar control estadio
		_controlEstadio = GameObject.FindObjectOfType<ControlEstadio>();
		if (_controlEstadio == null) {
			PRINOTRADebug.LogWarning("MinijuegoEquipo: No pude cargar estadio " + EstadioCargar);
			Status = StatusJuego.ERROR;
			yield break;
		}

		if (!EsStandalone) {
			CargarEquipaciones();
		}
		// Holds the fade-in until every image request has finished, including the ones
		// CargarEquipaciones just issued.
		while (ImageManager.Instance.PendingRequests > 0) {
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(FadeIn());

		Status = StatusJuego.LISTO;

		// Mientras no nos cierren esto
		while (Status != StatusJuego.DESTROY) {
			// Esperar a que comience a jugar o nos cierren
			while (Status != StatusJuego.DESTROY && Status != StatusJuego.IN_GAME) {
				yield return new WaitForEndOfFrame();
			}

			// fade out
			yield return new WaitForSeconds(FadeOut());

			// DESTROY may arrive while waiting or during the fade, so it is checked again after
			// fading out.
			if (Status == StatusJuego.DESTROY) {
				break;
			}

			// Non-penalty sessions adjust the precision tween heights for the set and restore them
			// after TERMINADO.
			if (Tipo != TipoJuego.PENALTY) {
				UIBotones.ModificarAlturaTweensPrecision();
			}

			UIMinijuego.Reset(PuntosTotales + PuntosPrevios);
			UIBotones.MostrarFlechas(false);
			UIBotones.MostrarMarcadorTiempo(false);

			Debug.Log("Jugando rondas");

			// Ejecutar rondas
			foreach (ConfiguracionRonda ronda in Rondas) {
				_segundosRonda = 0.0f;

				IEnumerator rutina = null;
				switch (Tipo) {
					case TipoJuego.CORNER:
						rutina = RutinaCorner(ronda);
						break;
					case TipoJuego.FALTA:
						rutina = RutinaFalta(ronda);
						break;
					case TipoJuego.PENALTY:
						rutina = RutinaPenalty(ronda);
						break;
				}
				if (rutina != null) {
					yield return rutina.Current;
					while (rutina.MoveNext()) {
						yield return rutina.Current;
					}
				}

				_rondaActual += 1;
			}

			// The camera and scene are reset before fading in, so the view shown after TERMINADO
			// is the initial anchor view rather than the last round's scene.
			ReposicionarCamara();
			RetosPlayer.LoadEscena(string.Empty, string.Empty, RetosPlayer.AnclasJugada.VISIT, false, false, FactorAnimacionGlobal);

			yield return new WaitForSeconds(FadeIn());

			Status = StatusJuego.TERMINADO;

			if (Tipo != TipoJuego.PENALTY) {
				UIBotones.RecuperarAlturaTweensPrecision();
			}
		}

		// Reached only after DESTROY; nulling _controlEstadio after destroying the stadium is what
		// makes CanDestroy true.
		Camara.enabled = false;
		Destroy(_controlEstadio.gameObject);
		_controlEstadio = null;
	}

	/// <summary>
	/// Penalty round: shows the pre-penalty scene, announces it, animates the buttons in, then lets
	/// the player pick a side before the countdown expires. The side only chooses the animation;
	/// the result depends on the precision marker value compared with config.Precision and then a
	/// ProbabilidadGol roll.
	/// </summary>
	private IEnumerator RutinaPenalty(ConfiguracionRonda config) {
		UIBotones.MarcadorPrecision.duration = config.Tiempos[0];
		// Starts the precision marker at a random point of its cycle so each attempt begins
		// differently.
		UIBotones.MarcadorPrecision.Sample(UnityEngine.Random.Range(0.0f, 1.0f), false);

		RetosPlayer.LoadEscena("prejugada", "penalty", RetosPlayer.AnclasJugada.VISIT, false, false, FactorAnimacionGlobal);

		yield return new WaitForSeconds(FadeIn());

		yield return new WaitForSeconds(UIExito.MostrarExitoDurante(I18N.GetString("minijuego_equipo_penalty"), Color.white, Tiempos.AnuncioRonda));

		yield return new WaitForSeconds(Tiempos.TimeoutBotonesRonda);

		UIBotones.OcultarIconosAccion();
		UIBotones.MostrarMarcadorTiempo(false);
		UIBotones.MostrarFlechas(false);

		// Animacion botones entrando
		yield return new WaitForSeconds(UIBotones.Animar(true));
		
		// tiempo para acertar la jugada
		yield return new WaitForSeconds(UIBotones.MostrarMarcadorTiempo(true));
		UIBotones.MostrarFlechas(true);

		MostrarOpcionPenaltiDerecho();
		MostrarOpcionPenaltiIzquierdo();

		_estadoPenalty = EstadoPenalty.LISTO;
		_segundosRonda = config.TiempoLimiteRonda;
		_desbloquearBotones = true;
		UIBotones.ActualizarTemporizadorEvento(false, _segundosRonda, config.TiempoLimiteRonda, null);

		UIBotones.MostrarMarcadorTiempo(true);
		UIBotones.MostrarFlechas(true);

		// Ends when time runs out or a penalty button sets the side. The tick flag is true when
		// the countdown crosses a whole second: going from 3.02 to 2.99 gives floors of 3 and 2,
		// so SonidoTiempo is passed with that update.
		while (_segundosRonda > 0.0f && _estadoPenalty == EstadoPenalty.LISTO) {
			int secs_prev = Mathf.FloorToInt(_segundosRonda);
			_segundosRonda -= Time.deltaTime;
			int secs_post = Mathf.FloorToInt(_segundosRonda);

			UIBotones.ActualizarTemporizadorEvento((secs_prev != secs_post), _segundosRonda, config.TiempoLimiteRonda, SonidoTiempo);
			yield return new WaitForEndOfFrame();
		}

		float precision = UIBotones.GetPrecision();

		// Timeout sin seleccionar penalti?
		if (_estadoPenalty == EstadoPenalty.LISTO) {
			precision = 0.0f;
			_estadoPenalty = UnityEngine.Random.Range(0, 2) > 0 ? EstadoPenalty.IZQUIERDA : EstadoPenalty.DERECHA;
		} else {
			yield return new WaitForSeconds(Tiempos.TimeoutPulsacionBoton);
		}

		_desbloquearBotones = false;

		UIBotones.MostrarMarcadorTiempo(false);
		UIBotones.MostrarFlechas(false);

		yield return new WaitForSeconds(UIBotones.Animar(false));

		yield return new WaitForSeconds(FadeOut());

		bool fuera = precision < config.Precision;
		bool marca = false;

		if (!fuera) {
			marca = UnityEngine.Random.Range(0.0f, 100.0f) <= config.ProbabilidadGol;
		}

		// Scene names combine outcome and side: an out shot gives penaltyfuera, a save gives
		// penaltyparada and a goal gives penaltygol, each followed by der or izq. After the
		// timeout branch the side is never LISTO, so this default is always overwritten.
		string jugada = "penaltyfuerader";
		switch (_estadoPenalty) {
			case EstadoPenalty.DERECHA:
				if (fuera) {
					jugada = "penaltyfuerader";
				} else {
					if (marca) {
						jugada = "penaltygolder";
					} else {
						jugada = "penaltyparadader";
					}
				}
				break;
			case EstadoPenalty.IZQUIERDA:
				if (fuera) {
					jugada = "penaltyfueraizq";
				} else {
					if (marca) {
						jugada = "penaltygolizq";
					} else {
						jugada = "penaltyparadaizq";
					}
				}
				break;
		}

		if (marca) {
			GA.API.Design.NewEvent("Minijuego:Equipo:Penalty:Acierto");
			// Half of the goals play the alternate animation, for example penaltygolizqalt.
			if (UnityEngine.Random.Range(0, 2) > 0) {
				jugada += "alt";
			}
		} else {
			GA.API.Design.NewEvent("Minijuego:Equipo:Penalty:Fallo");
		}

		RetosPlayer.LoadEscena("jugada", jugada, RetosPlayer.AnclasJugada.VISIT, false, false, FactorAnimacionGlobal);

		// The fade is not awaited here; the fixed wait below covers it while the shot scene plays,
		// for example 2.5 / 1.33 is about 1.88 seconds.
		FadeIn();
		yield return new WaitForSeconds(2.5f / FactorAnimacionGlobal);

		string marca_texto = marca ? "minijuego_equipo_marca_penalty" : "minijuego_equipo_falla_penalty";
		// The score and round marker update only after the shot animation, so the counter changes
		// together with the result message.
		ActualizarPuntos(marca);

		UIMinijuego.ActivarMarcador(_rondaActual, marca);
		UIMinijuego.ActualizarPuntos(PuntosTotales + PuntosPrevios);

		NGUITools.PlaySound(marca ? SonidoAplauso : SonidoUy);

		yield return new WaitForSeconds(UIExito.MostrarExitoDurante(I18N.GetString(marca_texto), Color.white, Tiempos.AnuncioRonda));
		yield return new WaitForSeconds(FadeOut());
	}


	/// <summary>
	/// Free-kick round with two presses: the first press (either button) fixes the power bar and
	/// reveals the precision option, and the second fixes precision and ends the wait. Each value
	/// must reach config.Precision, and then the ProbabilidadGol roll decides the goal.
	/// </summary>
	private IEnumerator RutinaFalta(ConfiguracionRonda config) {
		_estadoFalta = EstadoFalta.LISTO;

		// Preparar escena jugada falta izquierda o derecha
		bool is_derecha = UnityEngine.Random.Range(0, 2) > 0;
		string direccion_falta = is_derecha ? "der" : "izq";

		RetosPlayer.LoadEscena("prejugada", "falta" + direccion_falta, RetosPlayer.AnclasJugada.CENTRO, false, false, FactorAnimacionGlobal);

		yield return new WaitForSeconds(FadeIn());

		yield return new WaitForSeconds(UIExito.MostrarExitoDurante(I18N.GetString("minijuego_equipo_falta"), UnityEngine.Color.white, Tiempos.AnuncioRonda));
		yield return new WaitForSeconds(Tiempos.TimeoutBotonesRonda);

		UIBotones.OcultarIconosAccion();
		UIBotones.MostrarMarcadorTiempo(false);
		UIBotones.MostrarFlechas(false);

		// Animacion botones entrando
		yield return new WaitForSeconds(UIBotones.Animar(true));
	
		// tiempo para acertar la jugada
		yield return new WaitForSeconds(UIBotones.MostrarMarcadorTiempo(true));
		UIBotones.MostrarFlechas(true);

		_segundosRonda = config.TiempoLimiteRonda;
		UIBotones.ActualizarTemporizadorEvento(false, _segundosRonda, config.TiempoLimiteRonda, null);

		UIBotones.ResetTweensFalta(config.Tiempos[0], config.Tiempos[1]);
		MostrarOpcionFaltaDerecha();

		UIBotones.MostrarFuerzaFalta(true);
		UIBotones.AnimarFuerzaFalta(true);

		_desbloquearBotones = true;

		// Unlike the penalty loop, this one keeps running after the power press and stops only on
		// precision selection or timeout.
		while (_segundosRonda > 0.0f && _estadoFalta != EstadoFalta.PRECISION_SELECCIONADA) {
			int secs_prev = Mathf.FloorToInt(_segundosRonda);
			_segundosRonda -= Time.deltaTime;
			int secs_post = Mathf.FloorToInt(_segundosRonda);

			UIBotones.ActualizarTemporizadorEvento((secs_prev != secs_post), _segundosRonda, config.TiempoLimiteRonda, SonidoTiempo);

			yield return new WaitForEndOfFrame();
		}

		// This pause happens both on timeout and after a selection.
		yield return new WaitForSeconds(Tiempos.TimeoutPulsacionBoton);

		UIBotones.AnimarFuerzaFalta(false);
		UIBotones.AnimarPrecisionFalta(false);

		_desbloquearBotones = false;

		UIBotones.MostrarMarcadorTiempo(false);
		UIBotones.MostrarFlechas(false);

		yield return new WaitForSeconds(UIBotones.Animar(false));

		yield return new WaitForSeconds(FadeOut());

		float _valorPotencia = 0.0f;
		float _valorPrecision = 0.0f;

		// Without both presses the values stay 0, so potencia_ok fails unless config.Precision is
		// 0 or less, and the wall animation plays.
		if (_estadoFalta == EstadoFalta.PRECISION_SELECCIONADA) {
			_valorPotencia = UIBotones.GetValorFuerzaFalta();
			_valorPrecision = UIBotones.GetValorPrecisionFalta();
		}

		bool potencia_ok = _valorPotencia >= config.Precision;
		bool precision_ok = _valorPrecision >= config.Precision;

		bool marca = potencia_ok && precision_ok && (UnityEngine.Random.Range(0.0f, 100.0f) <= config.ProbabilidadGol);

		FadeIn();

		// An empty suffix plays the goal scene (for example "faltader"). Failures add barrera when
		// power is short, fuera when only precision is short, and parada when both passed but the
		// roll failed, for example "faltaizqparada".
		string nombre_jugada = string.Empty;

		if (!marca) {
			GA.API.Design.NewEvent("Minijuego:Equipo:Falta:Fallo");

			if (!potencia_ok) {
				nombre_jugada = "barrera";
			} else {
				if (!precision_ok) {
					nombre_jugada = "fuera";
				} else {
					nombre_jugada = "parada";
				}
			}
		} else {
			GA.API.Design.NewEvent("Minijuego:Equipo:Falta:Acierto");
		}

		RetosPlayer.LoadEscena("jugada", "falta" + direccion_falta + nombre_jugada, RetosPlayer.AnclasJugada.CENTRO, false, false, FactorAnimacionGlobal);

		FadeIn();
		yield return new WaitForSeconds(3.0f / FactorAnimacionGlobal);

		string marca_texto = marca ? "minijuego_equipo_marca_falta" : "minijuego_equipo_falla_falta";
		ActualizarPuntos(marca);

		UIMinijuego.ActivarMarcador(_rondaActual, marca);
		UIMinijuego.ActualizarPuntos(PuntosTotales + PuntosPrevios);

		NGUITools.PlaySound(marca ? SonidoAplauso : SonidoUy);

		yield return new WaitForSeconds(UIExito.MostrarExitoDurante(I18N.GetString(marca_texto), Color.white, Tiempos.AnuncioRonda));

		yield return new WaitForSeconds(FadeOut());

		// Hides both bars that the round and BotonFalta showed, so the next round starts clean.
		UIBotones.MostrarFuerzaFalta(false);
		UIBotones.MostrarPrecisionFalta(false);
	}

	/// <summary>
	/// Corner round: the player steers an arrow with the two buttons for the full time limit, and
	/// CalcularPrecisionCorner turns elapsed time and held buttons into a signed precision in which
	/// 0 is centred. Success needs (1 - |precision|) * 100 to reach config.Precision plus a
	/// ProbabilidadGol roll. It then plays a finishing header or shot and a net goal, and restores
	/// the nets and the skin.
	/// </summary>
	private IEnumerator RutinaCorner(ConfiguracionRonda config) {
		// Preparar escena jugada corner izquierda o derecha
		bool is_derecha = UnityEngine.Random.Range(0, 2) > 0;
		Debug.Log("Corner derecho ?" + is_derecha);

		string direccion_corner = is_derecha ? "der" : "izq";

		// Arrow rotation limits in degrees around Z for each side; precision -1 maps to angulo_ini
		// and +1 maps to angulo_fin.
		float angulo_ini = (is_derecha ? -8 : 45);
		float angulo_fin = (is_derecha ? 32 : 0);

		RetosPlayer.LoadEscena("prejugada", "corner" + direccion_corner, RetosPlayer.AnclasJugada.CENTRO, false, false, FactorAnimacionGlobal);

		// Añadir flecha
		GameObject flecha_corner = null;
		GameObject flecha_sombra = null;

		Renderer render_flecha_corner = null;

		// The per-frame loop below uses flecha_corner and render_flecha_corner, so the prejugada
		// scene needs an AnclaFlechaPrejugada child for the round to run.
		if (RetosPlayer.EscenaActual != null) {
			Transform ancla_flecha = RetosPlayer.EscenaActual.transform.Find("AnclaFlechaPrejugada");
			if (ancla_flecha != null) {
				flecha_corner = NGUITools.AddChild(ancla_flecha.gameObject, PrefabFlechaCorner);
				flecha_sombra = NGUITools.AddChild(ancla_flecha.gameObject, PrefabFlechaSombra);
				render_flecha_corner = flecha_corner.GetComponentInChildren<Renderer>();
				render_flecha_corner.material.color = GradienteColorFlecha.Evaluate(0.0f);
				flecha_sombra.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(angulo_ini, angulo_fin, 0.5f));
				flecha_corner.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(angulo_ini, angulo_fin, 0.5f));
				flecha_corner.transform.localPosition = new Vector3(0.0f, 0.0f, 0.05f);
			}
		}

		yield return new WaitForSeconds(FadeIn());

		yield return new WaitForSeconds(UIExito.MostrarExitoDurante(I18N.GetString("minijuego_equipo_corner"), UnityEngine.Color.white, Tiempos.AnuncioRonda));

		// The corner buttons animate in without waiting for the animation to finish, unlike in the
		// penalty and free-kick rounds.
		yield return new WaitForSeconds(0.25f);

		UIBotones.Animar(true);
		UIBotones.OcultarIconosAccion();
		UIBotones.MostrarMarcadorTiempo(false);

		yield return new WaitForSeconds(0.25f);

		MostrarOpcionPenaltiDerecho();
		MostrarOpcionPenaltiIzquierdo();

		// tiempo para acertar la jugada
		yield return new WaitForSeconds(UIBotones.MostrarMarcadorTiempo(true));
		UIBotones.MostrarFlechas(true);

		_segundosRonda = config.TiempoLimiteRonda;
		UIBotones.ActualizarTemporizadorEvento(false, _segundosRonda, config.TiempoLimiteRonda, null);

		float segundosTotales = 0.0f;
		float precision = 0.0f;

		// Clears leftover pressed flags so input from an earlier round does not steer this one.
		UIBotones.BotonOpcion1.ResetPulsado();
		UIBotones.BotonOpcion2.ResetPulsado();

		_desbloquearBotones = true;

		// Randomly flips the sign of this round's Tiempos[0] and keeps its magnitude, before the
		// array is passed to CalcularPrecisionCorner each frame.
		config.Tiempos[0] = Mathf.Abs(config.Tiempos[0]) * ((UnityEngine.Random.Range(0, 2) > 0) ? 1.0f : -1.0f);

		// Runs for the whole TiempoLimiteRonda. The buttons are polled through Pulsado rather than
		// through the empty BotonIzquierdoCorner and BotonDerechoCorner handlers, so no press ends
		// the loop early.
		while (_segundosRonda > 0.0f) {
			yield return new WaitForEndOfFrame();

			segundosTotales += Time.deltaTime;

			int secs_prev = Mathf.FloorToInt(_segundosRonda);
			_segundosRonda -= Time.deltaTime;
			int secs_post = Mathf.FloorToInt(_segundosRonda);

			UIBotones.ActualizarTemporizadorEvento((secs_prev != secs_post), _segundosRonda, config.TiempoLimiteRonda, SonidoTiempo);

			precision = UIBotones.CalcularPrecisionCorner(precision, config.Tiempos, segundosTotales, config.TiempoLimiteRonda, Time.deltaTime, is_derecha, UIBotones.BotonOpcion1.Pulsado, UIBotones.BotonOpcion2.Pulsado);

			Color color_flecha = GradienteColorFlecha.Evaluate(Mathf.Abs(precision));
			render_flecha_corner.material.color = color_flecha;

			// Maps precision from -1..1 to 0..1 for the angle. Example on the right side:
			// precision -0.2 gives 0.4, and Lerp(-8, 32, 0.4) is 8 degrees, while the colour is
			// the gradient at 0.2.
			float precision_acot = (precision +  1.0f) / 2.0f;
			float angulo = Mathf.Lerp(angulo_ini, angulo_fin, precision_acot);
			flecha_corner.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, angulo);
		}

		UIBotones.MostrarOpcion1(string.Empty);
		UIBotones.MostrarOpcion2(string.Empty);

		UIBotones.MostrarFlechas(false);
		UIBotones.MostrarMarcadorTiempo(false);

		UIBotones.LimpiarRadiales(true);

		yield return new WaitForSeconds(UIBotones.Animar(false));
		yield return new WaitForSeconds(FadeOut());

		// Example: a final precision of -0.2 gives 80, which passes a config.Precision of 70 and
		// then faces the ProbabilidadGol roll.
		float precision_porcentaje = ((1.0f - Mathf.Abs(precision)) * 100.0f);

		bool marca_corner = precision_porcentaje >= config.Precision && (UnityEngine.Random.Range(0.0f, 100.0f) <= config.ProbabilidadGol);

		string nombre_jugada = "corner" + direccion_corner;
		if (!marca_corner) {
			GA.API.Design.NewEvent("Minijuego:Equipo:Corner:Fallo");
			nombre_jugada += "fallo";
		} else {
			GA.API.Design.NewEvent("Minijuego:Equipo:Corner:Acierto");
		}

		RetosPlayer.LoadEscena("jugada", nombre_jugada, RetosPlayer.AnclasJugada.CENTRO, false, false, FactorAnimacionGlobal);

		FadeIn();
		yield return new WaitForSeconds(2.5f / FactorAnimacionGlobal);

		yield return new WaitForSeconds(FadeOut());


		// Guardar skin del jugador actual para recuperarla luego
		Character.SkinOptions skin_jugador = Jugador.GetSkinOptions();

		float t_escena;

		if (marca_corner) {
			// Randomizar jugador completamente
			if (!EsStandalone) {
				Jugador.ShowRandomSkin();
			}

			// The set of executions depends on the corner side, and one of its three entries is
			// played at random.
			string[] j1 = new string[3] { "cabeza", "disparo_inv", "volea" };
			string[] j2 = new string[3] { "cabeza_inv", "disparo", "volea_inv" };
			string[] ejecuciones = is_derecha ? j1 : j2;

			int n_ejecucion = UnityEngine.Random.Range(0, ejecuciones.Length);
			string nombre_ejecucion = ejecuciones[n_ejecucion];
			RetosPlayer.LoadEscena("jugada", nombre_ejecucion, RetosPlayer.AnclasJugada.VISIT, false, false, FactorAnimacionGlobal);
			t_escena = 1.25f;
		} else {
			// The miss scene plays at speed 1, while its wait is still divided by
			// FactorAnimacionGlobal: 2.0 / 1.33 is about 1.5 seconds.
			RetosPlayer.LoadEscena("jugada", is_derecha ? "balonsolo" : "balonsolo_aizq", RetosPlayer.AnclasJugada.VISIT, false, false, 1);
			t_escena = 2.0f;
		}

		// Mostrar animacion previa marcar corner
		yield return new WaitForSeconds(FadeIn());

		// No marcó, mostrar inmediatamente mensaje de error
		if (!marca_corner) {
			NGUITools.PlaySound(SonidoUy);

			ActualizarPuntos(false);

			UIMinijuego.ActivarMarcador(_rondaActual, false);
			UIMinijuego.ActualizarPuntos(PuntosTotales + PuntosPrevios);

			UIExito.MostrarExitoDurante(I18N.GetString("minijuego_equipo_corner_falla"), Color.white, Tiempos.AnuncioRonda);

		}

		yield return new WaitForSeconds(t_escena / FactorAnimacionGlobal);
		yield return new WaitForSeconds(FadeOut());
		
		// Si no marcó, terminamos aqui
		if (!marca_corner) {
			yield break;
		}

		// Mostrar animación gol
		RetosPlayer.LoadEscena("jugada", "gol_red2", RetosPlayer.AnclasJugada.CENTRO, false, false, 1.0f);
		
		// Desactivar red portería para que el balón pase por dentro
		foreach (GameObject red in _controlEstadio.RedesPorteria) {
			NGUITools.SetActive(red, false);
		}

		FadeIn();
		yield return new WaitForSeconds(0.5f / FactorAnimacionGlobal);

		if (marca_corner) {
			NGUITools.PlaySound(SonidoAplauso);

			// On success, points are awarded only now, during the goal scene, and not when the
			// result is decided.
			ActualizarPuntos(true);

			UIMinijuego.ActivarMarcador(_rondaActual, true);
			UIMinijuego.ActualizarPuntos(PuntosTotales + PuntosPrevios);

			UIExito.MostrarExitoDurante(I18N.GetString("minijuego_equipo_corner_marca"), Color.white, Tiempos.AnuncioRonda);
		} 

		yield return new WaitForSeconds(2.5f / FactorAnimacionGlobal);
		yield return new WaitForSeconds(FadeOut());

		// Recuperar red portería
		foreach (GameObject red in _controlEstadio.RedesPorteria) {
			NGUITools.SetActive(red, true);
		}

		// Recuperar skin jugador actual
		if (!EsStandalone) {
			Jugador.SetSkinOptions(skin_jugador);
		}
	}

	/// <summary>
	/// Shows the power option on button 2; MostrarOpcionFaltaIzquierda later shows precision on
	/// button 1 and starts its bar.
	/// </summary>
	private void MostrarOpcionFaltaDerecha() {
		UIBotones.MostrarJugadaBoton2(I18N.GetString("retos_falta_potencia").ToUpper(), null, UIBotones.IconoFaltaPotencia);
	}

	private void MostrarOpcionFaltaIzquierda() {
		UIBotones.MostrarJugadaBoton1(I18N.GetString("retos_falta_precision").ToUpper(), null, UIBotones.IconoFaltaPrecision);
		UIBotones.MostrarPrecisionFalta(true);
		UIBotones.AnimarPrecisionFalta(true);
	}

	private void MostrarOpcionPenaltiDerecho() {
		UIBotones.MostrarJugadaBoton2(I18N.GetString("retos_penalti_derecho").ToUpper(), null, UIBotones.IconoPenaltyDerecha);
	}

	private void MostrarOpcionPenaltiIzquierdo() {
		UIBotones.MostrarJugadaBoton1(I18N.GetString("retos_penalti_izquierdo").ToUpper(), null, UIBotones.IconoPenaltyIzquierda);
	}

	#region Botones

	/// <summary>
	/// Ignores presses outside IN_GAME or while input is locked, punches the button scale and
	/// routes the press by Tipo. Corner presses play no sound and their handler does nothing, since
	/// RutinaCorner reads the buttons directly.
	/// </summary>
	public void BotonIzquierdoPulsado() {
		if (Status != StatusJuego.IN_GAME) {
			return;
		}
		if (!_desbloquearBotones) {
			return;
		}
		
		iTween.PunchScale(UIBotones.BotonOpcion1.gameObject, new Vector3(0.5f, 0.5f, 0.0f), 1.0f);

		switch (Tipo) {
			case TipoJuego.PENALTY:
				NGUITools.PlaySound(SonidoBoton);
				BotonIzquierdoPenalty();
				break;
			case TipoJuego.FALTA:
				NGUITools.PlaySound(SonidoBoton);
				BotonFalta();
				break;
			case TipoJuego.CORNER:
				BotonIzquierdoCorner();
				break;
		}
	}

	public void BotonDerechoPulsado() {
		if (Status != StatusJuego.IN_GAME) {
			return;
		}
		if (!_desbloquearBotones) {
			return;
		}

		iTween.PunchScale(UIBotones.BotonOpcion2.gameObject, new Vector3(0.5f, 0.5f, 0.0f), 1.0f);

		switch (Tipo) {
			case TipoJuego.PENALTY:
				NGUITools.PlaySound(SonidoBoton);
				BotonDerechoPenalty();
				break;
			case TipoJuego.FALTA:
				NGUITools.PlaySound(SonidoBoton);
				BotonFalta();
				break;
			case TipoJuego.CORNER:
				BotonDerechoCorner();
				break;
		}
	}	
	/// <summary>
	/// Accepts only the first choice: it stops the precision marker, clears the right option, locks
	/// input and sets IZQUIERDA, which ends the wait loop in RutinaPenalty.
	/// </summary>
	public void BotonIzquierdoPenalty() {
		if (_estadoPenalty == EstadoPenalty.LISTO) {
			UIBotones.MarcadorPrecision.enabled = false;
			
			UIBotones.OcultarIconoAccion2();
			UIBotones.MostrarOpcion2(string.Empty);
			
			_desbloquearBotones = false;
			_estadoPenalty = EstadoPenalty.IZQUIERDA;
		}
	}

	/// <summary>
	/// Shared by both buttons during a free kick, so which side is pressed does not matter. The
	/// first press stops the power tween and shows the precision option; the second locks input and
	/// stops every precision tween before RutinaFalta reads the values.
	/// </summary>
	public void BotonFalta() {
		switch (_estadoFalta) {
			case EstadoFalta.LISTO:
				_estadoFalta = EstadoFalta.FUERZA_SELECCIONADA;

				UIBotones.MostrarOpcion2(string.Empty);
				UIBotones.OcultarIconoAccion2();

				MostrarOpcionFaltaIzquierda();

				UIBotones.TweenFuerzaFalta.enabled = false;
				break;
			
			case EstadoFalta.FUERZA_SELECCIONADA:
				_estadoFalta = EstadoFalta.PRECISION_SELECCIONADA;
				_desbloquearBotones = false;

				UIBotones.MostrarOpcion1(string.Empty);
				UIBotones.OcultarIconoAccion1();

				foreach (UITweener tweener in UIBotones.TweensPrecisionFalta) {
					tweener.enabled = false;
				}
				break;
			
			case EstadoFalta.PRECISION_SELECCIONADA:
				// Nada
				break;
		}
	}
	
	public void BotonIzquierdoCorner() {
	}	
	
	/// <summary>
	/// Mirror of BotonIzquierdoPenalty: it clears the left option and sets DERECHA.
	/// </summary>
	public void BotonDerechoPenalty() {
		if (_estadoPenalty == EstadoPenalty.LISTO) {
			UIBotones.MarcadorPrecision.enabled = false;

			UIBotones.OcultarIconoAccion1();
			UIBotones.MostrarOpcion1(string.Empty);

			Debug.Log("Boton derecho penalty");

			_desbloquearBotones = false;
			_estadoPenalty = EstadoPenalty.DERECHA;
		}
	}
	
	public void BotonDerechoCorner() {
	}


	#endregion
}
