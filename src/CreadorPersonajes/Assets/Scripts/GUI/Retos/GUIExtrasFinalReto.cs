/*
 * Runs the extra screens shown after a match. At BeginState it reads the match result, and a won
 * career match has its result recorded, moves the career to the next city and shows the
 * completed-city screen. Any other case sets CierrePrematuro, which Update turns into an OnCerrar
 * call. OnContinuar steps through completed city, then country unlock (only when the next city
 * lies in another country), then city unlock, and then closes. OnCerrar stores the state the next
 * scene should start in and loads either the Retos or the Carrera scene.
 */
using CarreraExtension;
using UnityEngine;

public class GUIExtrasFinalReto : GUIEstadoBase {
    public Texture2D txDesbloqueos;

    public GameObject goJugador;
    public Camera CamaraJugador1;

    public UITweener AnimSello;

    public GameObject plDesbloqueosCarrera;
    public GameObject btnNext;

    public UILabel lbSubtitulo;
    public UILabel lbElementosDesbloqueado;
    public UIRemoteTexture spIconoDesbloqueo;

    public AudioClip sndCompletarTrabajo;
    public AudioClip sndDesbloquearCiudad;
    public AudioClip sndDesbloquearPais;

    /// <summary>
    /// Current screen; OnContinuar chooses the next one from it and Update checks it for an early
    /// close.
    /// </summary>
    EPantallasExtraFinalReto estadoActual;
    Retos.RecompensaPartidoBase _resultados;
    ResolucionPartidoCarrera _resultadosCarrera;
    DatosCiudadCarrera _ciudadSiguiente;
    bool avancePais;
    bool _partidoGanado;

    public override void BeginState()
    {
        base.BeginState();
        OcultarTodo();
        _resultados = Retos.ResultadoPartido;
		// The result counts as career data only for career challenges; a failed "as" cast also
		// gives null and leads to the early close.
		if (Retos.isDeCarrera)
        {
            _resultadosCarrera = _resultados as ResolucionPartidoCarrera;
        }
        else
        {
            _resultadosCarrera = null;
        }

        // With no match history the match counts as lost, and a draw also counts as lost because
        // golesfavor must be strictly greater.
        if (Retos.HistorialPartido != null)
        {
            _partidoGanado = (Retos.HistorialPartido.golesfavor > Retos.HistorialPartido.golescontra);
        }
        else
        {
            _partidoGanado = false;
        }

        if (_resultadosCarrera != null) {
            Carrera carrera = DatosJugador.Jugador.carrera;
            DatosCiudadCarrera unaCiudad = carrera.GetCiudadActual();
            // The career result is stored for both wins and losses before the win check.
            DatosJugador.ObtenerDatosJugador().SetResultadoPartidoCarrera(_resultadosCarrera, _partidoGanado);
            if (_partidoGanado)
            {
                _ciudadSiguiente = unaCiudad.GetSiguienteCiudad();
                // True only when a next city exists and its country id differs from the current
                // city's; after the last city _ciudadSiguiente is null and avancePais is false.
                avancePais = _ciudadSiguiente != null && (unaCiudad.pais.idpais != _ciudadSiguiente.pais.idpais);

                if (_ciudadSiguiente != null)
                {
                    // Both id and index move forward here, so the career already points at the
                    // next city while the unlock screens are shown.
                    DatosJugador.Jugador.carrera.idciudadactual = _ciudadSiguiente.idciudad;
                    DatosJugador.Jugador.carrera.indiceCiudadActual = _ciudadSiguiente.indice;
                }
                estadoActual = EPantallasExtraFinalReto.CompletadaCiudad;
                // Uses the name of the city just completed, read before the move.
                AjustarWidgetsCompletadaCiudad(unaCiudad.nombre);
            }
            else
            {
                estadoActual = EPantallasExtraFinalReto.CierrePrematuro;
            }
        }
        else
        {
            estadoActual = EPantallasExtraFinalReto.CierrePrematuro;
        }
    }

    public override void EndState()
    {
        base.EndState();
        pnFullScreen.OcultarFondo();
        pnFullScreen.ActivarDestello(false);
        NGUITools.SetActive(goJugador, false);

    }

    void OnContinuar()
    {
        // The first switch picks the next screen and the second draws it. Winning the last city of
        // a country goes CompletadaCiudad, DesbloqueoPais, DesbloqueoCiudad and then closes, three
        // Continue presses in all.
        switch (estadoActual)
        {           
            case EPantallasExtraFinalReto.CompletadaCiudad:
                {
                    OcultarSello();
                    // The seal is hidden before leaving the completed-city screen, since the
                    // unlock screens reuse the same panel.
                    if (avancePais)
                    {
                        estadoActual = EPantallasExtraFinalReto.DesbloqueoPais;
                    }
                    else if (_ciudadSiguiente != null)
                    {
                        estadoActual = EPantallasExtraFinalReto.DesbloqueoCiudad;
                    }
                    else
                    {
                        // Era la última ciudad: no hay nada que desbloquear
                        OnCerrar();
                    }
                } break;
            case EPantallasExtraFinalReto.DesbloqueoPais:
                {
                    estadoActual = EPantallasExtraFinalReto.DesbloqueoCiudad;
                } break;
            case EPantallasExtraFinalReto.DesbloqueoCiudad:
                {
                    OnCerrar();
                } break;
            // BeginState never sets SubidaNivel; from it the flow goes to MejorasPersonaje, which
            // shows the player model, and then closes.
            case EPantallasExtraFinalReto.SubidaNivel:
                {
                    estadoActual = EPantallasExtraFinalReto.MejorasPersonaje;
                } break;
            case EPantallasExtraFinalReto.MejorasPersonaje:
                {
                    OnCerrar();
                } break;
        }
        // CompletadaCiudad has no case here because BeginState already drew it.
        switch (estadoActual)
        {
            case EPantallasExtraFinalReto.DesbloqueoCiudad:
                {
                    AjustarWidgetsDesbloqueoCiudad(_ciudadSiguiente.nombre);
                } break;
            case EPantallasExtraFinalReto.DesbloqueoPais:
                {
                    AjustarWidgetsDesbloqueoPais(_ciudadSiguiente.pais.nombre);
                } break;
            case EPantallasExtraFinalReto.MejorasPersonaje:
                {
                    AjustarWidgetsHabilidades();
                } break;
        }
    }

    void OnCerrar()
    {
        // A non-career challenge returns to the Retos scene. It starts in the tournament selector
        // when a tournament is selected, in the league screen when the challenge had an IdLiga
        // above 0, and otherwise leaves the stored key as it was.
        if (!Retos.isDeCarrera)
        {
            // Read before Retos.LimpiarDatos runs, so the league test uses the value the challenge
            // had.
            bool hayLiga = Retos.IdLiga > 0;
            Retos.LimpiarDatos();
            
            if (Torneos.TorneoSeleccionado != null)
            {
                PlayerPrefs.SetString("StateManager_InitialState", "GUISeleccionarTorneo");
            }
            else if (hayLiga)
            {
                PlayerPrefs.SetString("StateManager_InitialState", "GUILigas");
            }

            StateManager.Instance.LoadLevel("Retos");
        }
        else
        {
            PlayerPrefs.SetString("StateManager_InitialState", "GUICarrera");
            StateManager.Instance.LoadLevel("Carrera");
        }
    }
	
	
	/// <summary>
	/// An early close is handled here rather than inside BeginState, and OnCerrar is called every
	/// frame while the state stays CierrePrematuro.
	/// </summary>
	public override void Update()
	{
		base.Update();
		
		if (estadoActual == EPantallasExtraFinalReto.CierrePrematuro)
		{
			OnCerrar();
		}
	}
	/// <summary>
	/// Hides every panel, background, flash, the player model and its camera; BeginState calls it
	/// before choosing a screen.
	/// </summary>
	public void OcultarTodo()
    {
        NGUITools.SetActive(plDesbloqueosCarrera, false);
        NGUITools.SetActive(btnNext, false);

        pnFullScreen.OcultarFondo();
        pnFullScreen.ActivarDestello(false);

        NGUITools.SetActive(goJugador, false);
        
        CamaraJugador1.enabled = false;
    }

    public void AjustarWidgetsCompletadaCiudad(string nombreCiudad)
    {
        NGUITools.SetActive(plDesbloqueosCarrera, true);
        NGUITools.SetActive(btnNext, true);

        pnFullScreen.MostrarFondo(txDesbloqueos);
        pnFullScreen.ActivarDestello(true);
        LanzarSello();
        NGUITools.SetActive(goJugador, false);

        lbSubtitulo.text = I18N.GetString("retos_ciudadcompletada").ToUpper();
        lbElementosDesbloqueado.text = nombreCiudad;

        // When there is no image, the icon keeps whatever texture it already had.
        if (_resultadosCarrera.imagenciudadcompletada != null)
        {
            spIconoDesbloqueo.LoadTexture(Config.CDN, _resultadosCarrera.imagenciudadcompletada);
        }

        NGUITools.PlaySound(sndCompletarTrabajo);
    }
    public void LanzarSello()
    {
        AnimSello.enabled = true;
    }
    public void OcultarSello()
    {
        // The seal is reset, disabled and shrunk to a near-zero scale, so it is not visible until
        // LanzarSello enables the tween again.
        AnimSello.Reset();
        AnimSello.enabled = false;
        AnimSello.gameObject.transform.localScale = new Vector3(0.0001f, 0.0001f, 1.0f);
    }
    

    public void AjustarWidgetsDesbloqueoCiudad(string nombreCiudad)
    {
        NGUITools.SetActive(plDesbloqueosCarrera, true);
        NGUITools.SetActive(btnNext, true);

        pnFullScreen.MostrarFondo(txDesbloqueos);
        pnFullScreen.ActivarDestello(true);
        // Unlock sounds play only when assigned.
        if(sndDesbloquearCiudad!=null)
            NGUITools.PlaySound(sndDesbloquearCiudad);
        NGUITools.SetActive(goJugador, false);
        lbSubtitulo.text = I18N.GetString("carrera_ciudaddesbloqueada");
        lbElementosDesbloqueado.text = nombreCiudad;

        if (_resultadosCarrera.imagenciudaddesbloqueada != null)
        {
            spIconoDesbloqueo.LoadTexture(Config.CDN, _resultadosCarrera.imagenciudaddesbloqueada);
        }
    }

    public void AjustarWidgetsDesbloqueoPais(string nombrePais)
    {
        NGUITools.SetActive(plDesbloqueosCarrera, true);
        NGUITools.SetActive(btnNext, true);

        pnFullScreen.MostrarFondo(txDesbloqueos);
        pnFullScreen.ActivarDestello(true);
        if(sndDesbloquearPais!=null)
            NGUITools.PlaySound(sndDesbloquearPais);
        NGUITools.SetActive(goJugador, false);
        lbSubtitulo.text = I18N.GetString("carrera_paisdesbloqueado");
        lbElementosDesbloqueado.text = nombrePais;

        if (_resultadosCarrera.imagenpais != null)
        {
            spIconoDesbloqueo.LoadTexture(Config.CDN, _resultadosCarrera.imagenpais);
        }
    }

    public void AjustarWidgetsHabilidades()
    {
        // The level-up screen asks AdManager for an interstitial under the key SubidaNivel, hides
        // the unlock panel and button, and shows the player model on a dark translucent
        // background.
        AdManager.CheckInterstitial("SubidaNivel");
        NGUITools.SetActive(plDesbloqueosCarrera, false);
        NGUITools.SetActive(btnNext, false);

        pnFullScreen.MostrarFondoNegroAlpha();
        pnFullScreen.ActivarDestello(false);

        NGUITools.SetActive(goJugador, true);
        Character character = goJugador.GetComponentInChildren<Character>();
        if (character != null)
        {
            // Idle is stopped and started again, and the model is turned with SetRotacion(180)
            // before the player camera is enabled.
            character.StopIdle();
            character.GoIdle();

            character.GetComponent<ControlesJugador>().SetRotacion(180);
        }
        CamaraJugador1.enabled = true;
    }
}
