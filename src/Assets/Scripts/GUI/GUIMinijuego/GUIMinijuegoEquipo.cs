#region using
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using i18n=I18N;
#endregion

/// <summary>
/// GUI de interacción con el jugador cuando realiza el minijuego de equipo tecnico
/// </summary>
public class GUIMinijuegoEquipo : GUIEstadoBase
{
    /// <summary>
    /// Componentes a setear referenciados
    /// </summary>
    public TutorialMinijuego PanelTutorial;

    /// <summary>
    /// Panel de resultados del minijuego
    /// </summary>
    public ResultadosMinijuego PanelPost;

	/// <summary>
	/// Scripts referenciados
	/// </summary>
	public Camera CamaraMapaMundi;

    /// <summary>
    /// Fader usado al entrar y salir del minijuego
    /// </summary>
    public UIAlphaFader FaderMapa;

    /// <summary>
    /// Estado interno del minijuego
    /// </summary>
    private TipoTrabajoCarrera infoTrabajo;
    private ControlMinijuegoEquipo miniJuegoEquipo;
    private ConfigMinijuegoEquipoBase configBase;
    private ConfigMinijuegoEquipo configSeleccionada;
    private int puntosBase = 0;
    private int puntosBonus = 0;
    private int comboStatus = 0;
    private int puntosPenalizacion = 0;
    private int numeroRonda = 0;
    private int puntuacionTotal = 0;
    private bool _minijuegoListo;
    private int totalGanadas = 0;
    private int totalFallidas = 0;
    private int totalCombo = 0;
    private int _tipoMinijuegoEscogido = 0;

    private LightmapData[] old_lightmaps = null;

    #region helpers
    /// <summary>
    /// Pinta el titulo y los puntos en las etiquetas indicadas
    /// </summary>
    public void ActualizarPuntos(UILabel LabelTitulo, string titulo, UILabel Label, int puntos)
    {
		LabelTitulo.text = titulo;
        string sPuntos = String.Empty;

        // Falls back to the plain number if the key is missing or the format string is invalid,
        // for example when it uses an index above {0}.
        if (i18n.ExisteCadena("minijuego_equipo_formato_puntos"))
        {
            try
            {
                sPuntos = String.Format(i18n.GetString("minijuego_equipo_formato_puntos"), puntos);
            }
            catch (Exception ex)
            {
                PRINOTRADebug.LogWarning("GUIMinijuegoEquipo : Error formateando puntos " + ex.Message);
                sPuntos = puntos.ToString();
            }
        }
        else
        {
            sPuntos = puntos.ToString();
        }

		Label.text = sPuntos;
    }

	/// <summary>
	/// Actualiza la informacion de resumen final de trabajo
	/// </summary>
    public float ActualizarResumen()
    {
        // Always returns 0; callers wait on AnimarPanel instead.
        PanelPost.Clear(true);

        PanelPost.lbTitulo.text = PanelTutorial.lbTitulo.text;
        PanelPost.lbCosteEnergia.text = infoTrabajo.energia.ToString();

		TrabajoCarreraAsignado trabajoAsignado = DatosJugador.Jugador.carrera.getTrabajoActual();
        PanelPost.blRecompensas.Configurar(trabajoAsignado.recompensa, true, 1.25f, 0.25f);

		int[] valoresPuntos = new int[] { puntosBase, puntosBonus };
		int[] valoresContadores = new int[] { totalGanadas, totalCombo };
        string[] nombresContadores = new string[] { "minijuego_equipo_jugadas_acertadas", "minijuego_equipo_racha_aciertos" };

        float retrasoMarcador = 0.2f;
        float intervaloMarcadores = 0.25f;
        int i = 0;
        // The loop leaves i at 2, so the totals get the next stagger slot: rows at 0.2 and 0.45 s,
        // totals at 0.7 s.
        for (i = 0; i < 2; i++)
        {
			PanelPost.UpdateMarcador(i, i18n.GetString(nombresContadores[i]),valoresPuntos[i].ToString(), valoresContadores[i].ToString(), retrasoMarcador + (i * intervaloMarcadores), 0.25f);
        }

		PanelPost.SetTotales(puntuacionTotal.ToString(), String.Empty, retrasoMarcador + (i * intervaloMarcadores), 0.25f);
		
		PanelPost.UpdateRanking(puntuacionTotal);

		return 0.0f;
    }
    
    /// <summary>
    /// Anima un panel lo escala
    /// </summary>
    /// <param name="panel"></param>
    /// <param name="direction"></param>
    private float AnimarPanel(GameObject panel, bool direction)
    {
		// Returns the tween duration, which callers use as their wait time.
		return UtilidadesNGUI.PlayAllTweens(panel, direction, false, 2); 
    }    
    #endregion    

    #region unity events
    public override void BeginState()
    {
		base.BeginState();
        // Pre init
        puntuacionTotal = 0;
        numeroRonda = 0;
        puntosBase = 0;
        puntosBonus = 0;
        comboStatus = 0;
        puntosPenalizacion = 0;
        numeroRonda = 0;
        totalGanadas = 0;
        totalFallidas = 0;
        totalCombo = 0;
        _tipoMinijuegoEscogido = 0;
        puntuacionTotal = 0;
        _minijuegoListo = false;
        infoTrabajo = DatosJugador.Jugador.carrera.GetInfoTrabajo();
        configBase = infoTrabajo.DatosExtraToObject<ConfigMinijuegoEquipoBase>();

        // Seteamos los valores predeterminados para el "post juego" y el "tutorial"
        PanelTutorial.lbCosteEnergia.text = infoTrabajo.energia.ToString();
        PanelPost.lbCosteEnergia.text = infoTrabajo.energia.ToString();

        
        // Nueva logica para escoger tipos aleatorios sin repetir el ultimo
        var list = new List<int>(configBase.tipos_activos);
        // Excludes the type played last time. If that leaves nothing, it is kept. Example: active
        // {0,1,2} with last 1 chooses from {0,2}; active {1} with last 1 gives 1. Values in
        // tipos_activos index configs.
        if (PlayerPrefs.HasKey("Carrera:Equipo:UltimoTipo"))
        {
            var ultimo = PlayerPrefs.GetInt("Carrera:Equipo:UltimoTipo", 0);

            list.RemoveAll( x => x == ultimo);
            if (list.Count == 0)
            {
                list.Add(ultimo);
            }
        }

        int roll = UnityEngine.Random.Range(0, list.Count);
        _tipoMinijuegoEscogido = list[roll];

        configSeleccionada = configBase.configs[_tipoMinijuegoEscogido];
        // Saved at once so the exclusion survives a restart.
        PlayerPrefs.SetInt("Carrera:Equipo:UltimoTipo",_tipoMinijuegoEscogido);
        PlayerPrefs.Save();


        string tipo = "corner";
        // Any value other than 0, 1 or 2 keeps "corner". The name builds the tutorial keys and the
        // texture path.
        switch (configSeleccionada.tipo)
        {
            case 0:
                tipo = "falta";
                break;
            case 1:
                tipo = "penalty";
                break;
            case 2:
                tipo = "corner";
                break;
        }        

        PanelTutorial.lbTutorial.text = i18n.GetString("carrera_tutorial_" + tipo);
        PanelTutorial.lbTitulo.text = i18n.GetString("carrera_tutorial_titulo_" + tipo);
        PanelPost.lbCosteEnergia.text = PanelTutorial.lbTitulo.text;
        
        // Loaded from Resources and unloaded in SalirRutina.
        PanelTutorial.txTutorial.mainTexture = Resources.Load("Texturas/tuto_"+tipo) as Texture2D;

        NGUITools.SetActive(PanelPost.gameObject, false);	
        NGUITools.SetActive(PanelTutorial.gameObject, false);
        StartCoroutine(RutinaJuego());
    }

    public void OnEmpezar()
    {
        OnJugar();                
    }

    public void OnJugar()
    {
        // The flag is set only when the control is LISTO or TERMINADO; RutinaJuego waits on it to
        // start a round.
        if (DatosJugador.Jugador.recursos.energiaactual >= infoTrabajo.energia)
        {            
            if (miniJuegoEquipo.Status == ControlMinijuegoEquipo.StatusJuego.LISTO 
                    || miniJuegoEquipo.Status == ControlMinijuegoEquipo.StatusJuego.TERMINADO)
            {
                _minijuegoListo = true;
            }
        }
        else
        {
            ColaMensajes.EncolarMensajeRecargaEnergia();
        }                
    }

    public void OnVolverSinJugar()
    {
        StartCoroutine(SalirRutina( PanelTutorial.gameObject));
    }

    public void OnVolver()
    {
		TrabajoCarreraAsignado asignado = DatosJugador.Jugador.carrera.getTrabajoActual();
		if(asignado != null)
		{
			// Este minijuego no falla con lo que en finalizarTrabajo no se activa esta flag
			// Hay que activarla para que vuelva bien al mapa con el boton
			asignado.terminado = true;
		}
		StartCoroutine(SalirRutina( PanelPost.gameObject));
    }

    /// <summary>
    /// Order matters. Fade out, tell the control to stop, wait until it can be destroyed, destroy
    /// it, then restore the camera and lightmaps, unload assets and change state.
    /// </summary>
    private IEnumerator SalirRutina(GameObject panel)
    {                
        float deltaTime = AnimarPanel(panel, false);
        NGUITools.SetActive(FaderMapa.gameObject, true);
        // Hacemos un fade para disimular el cambio de mapa a lo rebien
        FaderMapa.FadeFromCurrent(true,1.0f, deltaTime, false);
        yield return new WaitForSeconds(deltaTime);

        if (PanelTutorial.txTutorial.mainTexture != null)
        {
            Resources.UnloadAsset(PanelTutorial.txTutorial.mainTexture);
            PanelTutorial.txTutorial.mainTexture = null;
        }

        NGUITools.SetActive(panel.gameObject, false);
        // Releases RutinaJuego's wait loop, so it sees DESTROY and leaves.
        _minijuegoListo = true;
        miniJuegoEquipo.Status = ControlMinijuegoEquipo.StatusJuego.DESTROY;
        while(!miniJuegoEquipo.CanDestroy)
        {
            yield return new WaitForEndOfFrame();
        }

        GameObject.Destroy(miniJuegoEquipo.gameObject);
        miniJuegoEquipo = null;
		
		CamaraMapaMundi.enabled = true;

        //Restore  the lightmaps because AdditiveLoadLevel replace 'em
        LightmapSettings.lightmaps = old_lightmaps;

        // Runs after the destroy so the minigame's assets are no longer referenced.
        Resources.UnloadUnusedAssets();
        StateManager.Instance.currentState = "GUICiudad";
    }

    public override void Update()
    {
        base.Update();
    }
    #endregion

    /// <summary>
    /// Corutina del juego en general
    /// </summary>
    /// <returns></returns>
    public IEnumerator RutinaJuego()
    {        
        // Loads the minigame, shows the tutorial, then plays rounds until the control is set to
        // DESTROY.
        _minijuegoListo = false;

        // Fadeamos los paneles si esta haciendo falta
        if (PanelTutorial.gameObject.activeSelf && PanelTutorial.gameObject.activeInHierarchy)
        {
            yield return new WaitForSeconds(AnimarPanel(PanelTutorial.gameObject, false));
            NGUITools.SetActive(PanelTutorial.gameObject, false);
        }

        if (PanelPost.gameObject.activeSelf && PanelPost.gameObject.activeInHierarchy)
        {
            yield return new WaitForSeconds(AnimarPanel(PanelPost.gameObject, false));
            NGUITools.SetActive(PanelPost.gameObject, false);
        }

        pnFullScreen.ShowLoading(true);
		CamaraMapaMundi.enabled = false;
        
        
        // Kept to restore in SalirRutina.
        old_lightmaps = LightmapSettings.lightmaps;
        // Cargamos el nivel del minijuego en modo aditivo
        AsyncOperation _loadMinijuego = Application.LoadLevelAdditiveAsync("MinijuegoEquipo");        
        while (!_loadMinijuego.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        
        // Cuando ha cargado, buscamos el GUI del minijuego en escena
        miniJuegoEquipo = GameObject.FindObjectOfType<ControlMinijuegoEquipo>();
        // If the control is missing, the coroutine stops with the loading screen shown and the map
        // camera off.
        if (miniJuegoEquipo == null)
        {
            PRINOTRADebug.LogError("RutinaJuego: No puede cargar minijuego equipo!");
            yield break;
        }
        miniJuegoEquipo.EsStandalone = false;

        // Esperamos a que inicialice
        while(miniJuegoEquipo.Status == ControlMinijuegoEquipo.StatusJuego.LOADING)
        {
            yield return new WaitForEndOfFrame();
        }
        
        // Mostramos el panel del tutorial

        NGUITools.SetActive(PanelTutorial.gameObject, true);
        pnFullScreen.ShowLoading(false);

        float deltaTime = AnimarPanel(PanelTutorial.gameObject, true);
        NGUITools.SetActive(FaderMapa.gameObject, true);
        FaderMapa.FadeFromCurrent(true, 0.0f, deltaTime, true);
        yield return new WaitForSeconds(deltaTime);
               
        // Hacemos la logica de juego mientras el componente del minijuego no se destruya
        // (se destruye cuando el jugador sale del minijuego)
        while (miniJuegoEquipo.Status != ControlMinijuegoEquipo.StatusJuego.DESTROY)
        {
            // Esperamos movimiento del usuario en los paneles para iniciar la ronda
            while (!_minijuegoListo)
            {
                yield return new WaitForEndOfFrame();
            }

            // Fadeamos los paneles si esta haciendo falta            
            if (PanelTutorial.gameObject.activeInHierarchy && PanelTutorial.gameObject.activeSelf)
            {
                yield return new WaitForSeconds(AnimarPanel(PanelTutorial.gameObject,false));
                NGUITools.SetActive(PanelTutorial.gameObject,false);
            }


            if (PanelPost.gameObject.activeInHierarchy && PanelPost.gameObject.activeSelf)
            {
                yield return new WaitForSeconds(AnimarPanel(PanelPost.gameObject,false));
                NGUITools.SetActive(PanelPost.gameObject,false);
            }

            // Salimos de la carrera chupi
            if (miniJuegoEquipo.Status == ControlMinijuegoEquipo.StatusJuego.DESTROY)
            {
                break;
            }
            
            // Atualizamos el token del trabajo por si expiro en medio de la partida
            DatosJugador.IniciarTrabajo();
            while (DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
            {
                yield return new WaitForEndOfFrame();
            }            
            
            // Comenzamos la ronda            
			miniJuegoEquipo.EsStandalone = false;
			// Passes the carried combo state, the round number and the running total, so scoring
			// continues across rounds.
			miniJuegoEquipo.Comenzar(0, 0, 0, comboStatus, configSeleccionada, numeroRonda, puntuacionTotal);
            numeroRonda++;

            Debug.Log("Comenzamos ronda !");
            while (miniJuegoEquipo.Status == ControlMinijuegoEquipo.StatusJuego.IN_GAME)
            {
                yield return new WaitForEndOfFrame();              
            }
            Debug.Log("Fin de la ronda ");

            // Sumamos los puntos de esta ronda
            puntosBase += miniJuegoEquipo.PuntosBase;
            puntosBonus += miniJuegoEquipo.PuntosBonus;
            puntosPenalizacion += miniJuegoEquipo.PuntosPenalizados;
            comboStatus = miniJuegoEquipo.EstadoCombo;
            totalGanadas += miniJuegoEquipo.JugadasGanadas;
            totalFallidas += miniJuegoEquipo.JugadasFalladas;
            totalCombo += miniJuegoEquipo.TotalCombo;
            
            //Enviamos puntuaciones al servidor si se han hecho puntos
            if(miniJuegoEquipo.PuntosTotales > 0)
            {
                // Each round reports its own points along with the running total.
                puntuacionTotal += miniJuegoEquipo.PuntosTotales;
				DatosJugador.PuntuarTrabajo(miniJuegoEquipo.PuntosTotales, puntuacionTotal);
                
                while(DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
                {
                    yield return new WaitForEndOfFrame();
                }

                // Job data is read again after the score reply. The chosen type index is kept, so
                // the same type continues.
                infoTrabajo = DatosJugador.Jugador.carrera.GetInfoTrabajo();
                configBase = infoTrabajo.DatosExtraToObject<ConfigMinijuegoEquipoBase>();
                configSeleccionada = configBase.configs[_tipoMinijuegoEscogido];
            }            

            NGUITools.SetActive(PanelPost.gameObject, true);
            ActualizarResumen();
            yield return new WaitForSeconds(AnimarPanel(PanelPost.gameObject,true));
            
            // Makes the loop wait for the next OnJugar or the exit.
            _minijuegoListo = false;
        }

        yield return new WaitForSeconds(AnimarPanel(PanelPost.gameObject,true));

    }
}
