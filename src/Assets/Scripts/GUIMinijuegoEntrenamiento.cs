/*
 * Hosts the training touch mini-game over the city GUI. It hides the world map, loads the
 * mini-game scene additively, finds its controller and runs every round from one coroutine. Each
 * round starts a job request, feeds the controller values from the job's config and waits for
 * MinijuegoTermina; it then reports the score and shows a summary panel. The controller calls
 * PuntuarToque, PuntuarCombo and MinijuegoComienza to update labels, while the buttons set
 * _juegoListo and _juegoTerminado to release the coroutine's waits. Leaving destroys the
 * controller, restores lightmaps and the map, and returns to the city state.
 */
using System.Collections;

public class GUIMinijuegoEntrenamiento : GUIEstadoBase
{
	public UnityEngine.Camera CamaraMapaMundi;
	public UnityEngine.GameObject MapaMundi;
	public UnityEngine.GameObject PanelMensajes;
    public UILabel LabelMensajes;
	public UnityEngine.GameObject PanelMarcador;
    public UILabel LabelMarcador;
	public UnityEngine.AudioClip SonidoCombo;

    TipoTrabajoCarrera infoTrabajo;
    ConfigMinijuegoEntrenamiento configBase;

	//GUISub-States
	public TutorialMinijuego PanelTutorial;
	public ResultadosMinijuego PanelPost;
	public UnityEngine.GameObject PanelMinijuego;
	public UILabel MarcadorPuntosMinijuego;
    public UIAlphaFader FaderMapa;

	private ControlMinijuegoEntrenamiento _minijuego;
	/// <summary>
	/// Flags shared by the button handlers, the controller callbacks and RutinaJuego; the coroutine
	/// polls them each frame instead of receiving events.
	/// </summary>
	private bool _rondaTerminada;
	private bool _juegoTerminado;
	private bool _juegoListo;

	/// <summary>
	/// Running totals across all rounds of this visit, reset in BeginState and shown in the
	/// summary.
	/// </summary>
	private int _puntosTotales;
	private int _baseTotal;
	private int _bonusTotal;
	private int _combosTotales;
	private int _toquesTotales;

	public float MostrarPuntos(int puntos)
	{
		NGUITools.SetActive(this.PanelMarcador.gameObject, true);
		this.LabelMarcador.text = "+" + puntos;
		// Returns the tween duration so callers can wait for it.
		return UtilidadesNGUI.PlayAllTweens(this.PanelMarcador.gameObject, true, true);
	}

	public float MostrarMensaje(string mensaje)
	{
		NGUITools.SetActive(this.PanelMensajes, true);
        this.LabelMensajes.text = mensaje;
        return UtilidadesNGUI.PlayAllTweens(this.PanelMensajes, true, false);
	}
	public float OcultarMensaje()
	{
		return UtilidadesNGUI.PlayAllTweens(this.PanelMensajes, false, false);
	}

	private float AnimarPanel(UnityEngine.GameObject panel, bool direction)
	{
		// Returns how long the panel's tweens last, so callers can use WaitForSeconds to wait
		// until the panel has finished sliding in or out.
		return UtilidadesNGUI.PlayAllTweens(panel, direction, true, 2);
	}

	public override void BeginState()
	{
		base.BeginState();
		_puntosTotales = 0;
		_baseTotal = 0;
		_bonusTotal = 0;
		_combosTotales = 0;
		_toquesTotales = 0;

		this.PanelTutorial.SetCabeceraActual();

		infoTrabajo = DatosJugador.Jugador.carrera.GetInfoTrabajo();
        configBase = infoTrabajo.DatosExtraToObject<ConfigMinijuegoEntrenamiento>();
        PanelTutorial.lbCosteEnergia.text = infoTrabajo.energia.ToString();
        PanelTutorial.lbTutorial.text = I18N.GetString("carrera_tutorial_toques");
        PanelTutorial.txTutorial.mainTexture = UnityEngine.Resources.Load("Texturas/tuto_entrenamiento") as UnityEngine.Texture2D;

		NGUITools.SetActive(PanelMinijuego, false);
		NGUITools.SetActive(this.PanelPost.gameObject, false);
		NGUITools.SetActive(this.PanelTutorial.gameObject, false);
		NGUITools.SetActive(PanelMensajes, false);
		NGUITools.SetActive(this.PanelMarcador, true);
		StartCoroutine(RutinaJuego());
	}

	public void OnEmpezar()
	{
		this.OnJugar();
	}

    public void OnJugar()
	{
        // Energy is checked locally. With enough, setting _juegoListo releases the coroutine's
        // wait and the next round starts.
        if (DatosJugador.Jugador.recursos.energiaactual >= infoTrabajo.energia)
        {
            _juegoListo = true;
        }
        else
        {
            ColaMensajes.EncolarMensajeRecargaEnergia();
        }
	}

	public void OnVolverSinJugar()
	{
		StartCoroutine(SalirRutina(this.PanelTutorial.gameObject));
	}
	/// <summary>
	/// Marks the current job finished, when there is one, before leaving from the summary panel.
	/// </summary>
	public void OnVolver()
	{
		TrabajoCarreraAsignado trabajo = DatosJugador.Jugador.carrera.getTrabajoActual();
		if (trabajo != null)
		{
			trabajo.terminado = true;
		}
		StartCoroutine(SalirRutina(this.PanelPost.gameObject));
	}

	private IEnumerator SalirRutina(UnityEngine.GameObject panel)
	{
		yield return new UnityEngine.WaitForSeconds(AnimarPanel(panel, false));
		
		if (this.PanelTutorial.txTutorial.mainTexture != null)
		{
			UnityEngine.Resources.UnloadAsset(PanelTutorial.txTutorial.mainTexture);
			PanelTutorial.txTutorial.mainTexture = null;
		}

		NGUITools.SetActive(panel, false);
		NGUITools.SetActive(PanelMensajes, false);
		// Setting both flags lets RutinaJuego leave whichever wait it is in and break out of the
		// round loop. This routine then waits until RutinaJuego sets _minijuego to null after
		// destroying the scene, and only then restores the map.
		_juegoTerminado = true;
		_juegoListo = true;
		while (_minijuego != null)
		{
			yield return new UnityEngine.WaitForEndOfFrame();
		}
		this.CamaraMapaMundi.enabled = true;
		if (this.MapaMundi != null)
		{
			this.MapaMundi.SetActive(true);
		}

		StateManager.Instance.currentState = "GUICiudad";
		yield break;
	}

	public override void EndState()
	{
		base.EndState();
	}

	public float ActualizarResumen()
	{
		this.PanelPost.Clear(true);
		this.PanelPost.SetCabeceraActual();
		this.PanelPost.lbTitulo.text = this.PanelTutorial.lbTitulo.text;
		this.PanelPost.lbCosteEnergia.text = this.infoTrabajo.energia.ToString();

		TrabajoCarreraAsignado trabajo = DatosJugador.Jugador.carrera.getTrabajoActual();
        PanelPost.blRecompensas.Configurar(trabajo.recompensa,true,1f,0.25f);

		string[] textos = new string[]
		{
			"minijuego_entrenamiento_total_toques",
			"minijuego_entrenamiento_racha_aciertos"
		};
		// Row 0 pairs base points with the number of touches, and row 1 pairs bonus points with
		// the number of combos. Each row animates 0.25 s after the previous one, at 0.2 and 0.45
		// s, and the totals follow at 0.7 s.
		int[] puntuaciones = new int[] { _baseTotal, _bonusTotal};
		int[] multiplicadores = new int[] { _toquesTotales, _combosTotales};

		float inicio = 0.2f;
		float incremento = 0.25f;

		int i = 0;
		for (i = 0; i < puntuaciones.Length; i++)
		{
			this.PanelPost.UpdateMarcador(i, I18N.GetString(textos[i]), puntuaciones[i].ToString(), multiplicadores[i].ToString(), inicio + i * incremento, 0.25f);
		}
		this.PanelPost.SetTotales(this._minijuego.PuntuacionTotalRondas.ToString(), string.Empty, inicio + i * incremento, 1f);
		// The ranking uses the total accumulated over all rounds, not just the last one.
		this.PanelPost.UpdateRanking(this._puntosTotales);

		return 0.0f;
	}

	public void MinijuegoComienza()
	{
		this.MostrarMensaje(I18N.GetString("minijuego_entrenamiento_tocar_pantalla").ToUpper());
	}
	private IEnumerator OcultarMensajeEn(float s)
	{
		yield return new UnityEngine.WaitForSeconds(s);
		this.OcultarMensaje();
	}
	public void PuntuarCombo()
	{
		// The message format comes from localized text; a malformed format is logged and the combo
		// is still counted.
		try
		{
			string formato = I18N.GetString("minijuego_entrenamiento_racha_formato").ToUpper();
			this.MostrarMensaje(string.Format(formato, this._minijuego.TotalToques));
			StartCoroutine(OcultarMensajeEn(1.0f));
		}
		catch (System.Exception ex)
		{
			PRINOTRADebug.LogWarning("MinijuegoEntrenamiento: PuntuarCombo: Format Error " + ex.Message);
        }
		this._combosTotales++;

        if (this.SonidoCombo != null)
        {
            NGUITools.PlaySound(this.SonidoCombo);
        }
    }
    public void MinijuegoTermina()
	{
		this._rondaTerminada = true;
	}
	public void PuntuarToque()
	{
		// The start prompt shown by MinijuegoComienza is hidden on the first touch of a round.
		if (_minijuego.TotalToques == 1)
		{
			OcultarMensaje();
		}
		this.MarcadorPuntosMinijuego.text = this._minijuego.PuntuacionTotalRondas.ToString();
		
		UtilidadesNGUI.PlayAllTweens(this.MarcadorPuntosMinijuego.transform.parent.gameObject, true, true);

		MostrarPuntos(this._minijuego.UltimaPuntuacion);
		this._toquesTotales++;
    }

	private IEnumerator RutinaJuego()
	{
		_juegoTerminado = false;
		_juegoListo = false;
		_rondaTerminada = false;
		//Ocultar mapa
		this.CamaraMapaMundi.enabled = false;
		if (this.MapaMundi != null)
		{
			this.MapaMundi.SetActive(false);
        }

        // Guardar lightmaps para restaurar luego
        var old_lightmaps = UnityEngine.LightmapSettings.lightmaps;

        //Cargamos minijuego y pasamos datos
        UnityEngine.AsyncOperation load_minijuego_task = UnityEngine.Application.LoadLevelAdditiveAsync("MinijuegoEntrenamiento");
		// The additive load is polled each frame, and the controller is looked up only after
		// loading completes.
		while (!load_minijuego_task.isDone)
		{
			yield return new UnityEngine.WaitForEndOfFrame();
		}
		_minijuego = UnityEngine.Object.FindObjectOfType<ControlMinijuegoEntrenamiento>();
		if (_minijuego == null)
		{
			PRINOTRADebug.LogError("RutinaJuego: No puede cargar minijuego equipo!");
			yield break;
		}
		_minijuego.Fader = FaderMapa;
		this._minijuego.EsStandalone = false;
        this._minijuego.Jugador.StopIdle();

        //Esperar a Fader
        while (_minijuego.GameState == ControlMinijuegoEntrenamiento.State.LOADING)
        {
			yield return new UnityEngine.WaitForEndOfFrame();
		}
		
		NGUITools.SetActive(PanelTutorial.gameObject, true);
		NGUITools.SetActive(PanelMinijuego.gameObject, true);
		yield return new UnityEngine.WaitForSeconds(AnimarPanel(PanelTutorial.gameObject, true));
		AnimarPanel(PanelMinijuego, true);

		while (!_juegoTerminado)
		{
            //Rutina de ronda
            while (!_juegoListo)
			{
				yield return new UnityEngine.WaitForEndOfFrame();
			}
			// Panels still showing (the tutorial on the first round, the summary later) slide out
			// before the next round. _juegoTerminado is checked again afterwards, so pressing back
			// during these waits ends the loop.
			if (PanelTutorial.gameObject.activeInHierarchy && PanelTutorial.gameObject.activeSelf)
			{
				yield return new UnityEngine.WaitForSeconds(AnimarPanel(PanelTutorial.gameObject, false));
				NGUITools.SetActive(PanelTutorial.gameObject, false);
			}
			if (PanelPost.gameObject.activeInHierarchy && PanelPost.gameObject.activeSelf)
			{
				yield return new UnityEngine.WaitForSeconds(AnimarPanel(PanelPost.gameObject, false));
				NGUITools.SetActive(PanelPost.gameObject, false);
			}
			//Finalizar cada ronda
			if (this._juegoTerminado)
			{
				break;
			}

			// Each round starts a server job with no arguments and waits for pending requests to
			// clear before configuring the controller.
			DatosJugador.IniciarTrabajo(null, null);
			while (DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
			{
				yield return new UnityEngine.WaitForEndOfFrame();
			}

            _minijuego.EsStandalone = false;
			_minijuego.Controlador = gameObject;
            _minijuego.BonusToque = this.configBase.bonustoque;
            _minijuego.BonusCombo = this.configBase.bonuscombo;
            _minijuego.ToquesCombo = this.configBase.toquescombo;
            _minijuego.ComboDificultad = this.configBase.toquesnivel;
			_minijuego.FuerzaInicial = this.configBase.fuerzainicial;
			_minijuego.FuerzaBase = this.configBase.fuerzabase;
			_minijuego.FuerzaMaxima = this.configBase.fuerzamaxima;
			_minijuego.FuerzaCombo = this.configBase.fuerzanivel;
            _minijuego.Balon.Gravedad = this.configBase.gravedadinicial;
            _minijuego.IncrementoGravedad = this.configBase.gravedadnivel;
			// Passing the accumulated points lets the controller build its score on top of earlier
			// rounds.
			_minijuego.PuntosAnteriores = this._puntosTotales;
			_minijuego.StartGame();
			
			_rondaTerminada = false;
			this.MarcadorPuntosMinijuego.text = (_puntosTotales > 0) ? _puntosTotales.ToString() : string.Empty;

			while (!_rondaTerminada)
			{
				yield return new UnityEngine.WaitForEndOfFrame();
			}
            // Only rounds with a positive score are reported. The job info and config are then
            // reloaded, so the next round uses whatever values the player data holds after the
            // request.
            if (_minijuego.PuntuacionTotal > 0)
            {
                _baseTotal += _minijuego.PuntuacionBase;
                _bonusTotal += _minijuego.PuntuacionBonus;
                _puntosTotales += _minijuego.PuntuacionTotal;

                DatosJugador.PuntuarTrabajo(_minijuego.PuntuacionTotal, _puntosTotales);

                while (DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
                {
                    yield return new UnityEngine.WaitForEndOfFrame();
                }
                infoTrabajo = DatosJugador.Jugador.carrera.GetInfoTrabajo();
                configBase = infoTrabajo.DatosExtraToObject<ConfigMinijuegoEntrenamiento>();
            }

			NGUITools.SetActive(PanelPost.gameObject, true);
            ActualizarResumen();

            //Analytics
            GA.API.Design.NewEvent("Minijuego:Entrenamiento:TotalToques", UnityEngine.Mathf.FloorToInt(this._minijuego.TotalToques));

            yield return new UnityEngine.WaitForSeconds(AnimarPanel(this.PanelPost.gameObject, true));

			//Espera a botón para siguiente iteración
			_juegoListo = false;
			while (!_juegoListo)
			{
				yield return new UnityEngine.WaitForEndOfFrame();
			}
		}
		AnimarPanel(this.PanelMinijuego, false);
		OcultarMensaje();
		// Destroy asks the controller to wind down, and the scene object is removed only once
		// CanDestroy is true. _minijuego is set to null last so SalirRutina can continue.
		_minijuego.Destroy();
		//Esperar a que finalice
		while (!_minijuego.CanDestroy)
		{
			yield return new UnityEngine.WaitForEndOfFrame();
		}
		this.MarcadorPuntosMinijuego.text = string.Empty;
		NGUITools.SetActive(this.PanelMinijuego, false);
		UnityEngine.Object.Destroy(_minijuego.gameObject);
		_minijuego = null;

        // Restaurar lightmaps
        UnityEngine.LightmapSettings.lightmaps = old_lightmaps;

        // Se fuerza descarga de memoria para el blob del minijuego que no se destruye del todo.
        UnityEngine.Resources.UnloadUnusedAssets();
    }
}
