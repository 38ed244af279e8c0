/*
 * Shows the contract-signing screen and, when the player signs, registers the new character with
 * the server before loading the Home level. BeginState fills the labels from the
 * character-creation screens and the selected or franchise team offer. OnAceptar starts the
 * AnimacionFirma coroutine, which sends the registration request with PersonajeCreado as its
 * callback. That callback and the coroutine share _datosPedidos and _datosOK: the coroutine waits
 * until the callback clears _datosPedidos, then reads _datosOK to decide whether to record the
 * new-character flags.
 */
using System;
using System.Collections;
using UnityEngine;

public class GUIFirmaContrato : GUIEstadoBase
{
    public UILabel LabelNombreJugador;
    public UILabel LabelPosicionJugador;

    public UILabel LabelDineroInicial;
    public UILabel LabelEscudosInicial;
    public UILabel LabelAtaque;
    public UILabel LabelDefensa;
    public UILabel LabelMoral;
    public UILabel LabelTecnica;
    public UILabel LabelVelocidad;
    public UILabel LabelEnergia;
    public UILabel LabelContratoJugador;

    /// <summary>
    /// Seconds added after the signature tween's returned duration before the level changes.
    /// </summary>
    public float FirmaTimeout = 0.5f;

    public GameObject BotonFirmar;
    public GameObject FirmaJugador;

    public GameObject PanelFirma;

    public GameObject Escudo;

    public GameObject BotonAtras;

    public ScreenshotCamera CamaraScreenShots;
    public UITexture TexturaRetrato;

    /// <summary>
    /// State name OnAtras switches to.
    /// </summary>
    public string nombreEstadoReturn = "GUIEquipoInicial";

    /// <summary>
    /// Tween duration plus FirmaTimeout, set in OnAceptar and waited on in AnimacionFirma.
    /// </summary>
    float _waitTimeout;
    /// <summary>
    /// True while a registration request is in flight; blocks OnAtras and a second request, and
    /// holds the AnimacionFirma wait loop.
    /// </summary>
    bool _datosPedidos = false;
    bool _datosOK = false;

    /// <summary>
    /// Set by the first OnAceptar call; nothing in this class clears it, so later presses do
    /// nothing.
    /// </summary>
    bool firmaOn = false;

    public override void BeginState()
    {
        base.BeginState();

        TexturaRetrato.mainTexture = CamaraScreenShots.LastScreenShot;
        pnFullScreen.MostrarFondo("fondocrearavatar");

        NGUITools.SetActive(FirmaJugador, false);
        NGUITools.SetActive(BotonFirmar, true);
        UtilidadesNGUI.PlayAllTweens(PanelFirma, true, true);

        ActualizarDatos();

        // Cleared here so Back and Sign work again on re-entry.
        _datosPedidos = false;

        NGUITools.SetActive(BotonAtras, true);
    }

    void PersonajeCreado(ErrorRedBase error, UtilidadesRedConfig.ConfigInicialSesgada nuevosDatos)
    {
        // Cleared first so the AnimacionFirma wait loop ends on every outcome, including a null
        // error.
        _datosPedidos = false;
        
        // With a null error _datosOK keeps the false value AnimacionFirma set, so no new-character
        // flags are stored.
        if(error == null) return;
        
        if(error.isOK)
        {
            _datosOK = true;

            // Guardamos la cuenta
            Config.ConfigActual.cuenta = nuevosDatos.cuenta;
            
            // Y la config actual
            Config.ActualizarVersionTesting();
            if(nuevosDatos.config != null) Config.OverrideConfig(nuevosDatos.config);

			// Y seteamos los datos iniciales OJO! Esto tiene que estar antes de la sincronización de datosjugador
			DatosJugador.SetDatosIniciales(nuevosDatos.datosiniciales);
            
            // Usamos la oferta seleccionada para enviar a Google Analytics los datos de nuevo jugador
            Liga.OfertaEquipo oferta = null;
            // The selected offer wins; the franchise offer is only the fallback.
            GUISeleccionarEquipo equipo = StateManager.Instance.GetComponentInChildren<GUISeleccionarEquipo>();
            if(equipo != null)
            {
                oferta = equipo.OfertaSeleccionada;
            }

            if(oferta == null && Config.ConfigActual != null && Config.ConfigActual.config != null)
            {
                oferta = Config.ConfigActual.config.ofertafranquicia;
            }

            if(oferta != null)
            {
                GA.API.Design.NewEvent("DineroGanado:Inicial", oferta.creditos);
                GA.API.Design.NewEvent("EscudosGanados:Inicial", oferta.escudos);
            }
            
        }else{
            _datosOK = false;
            // Ha habido algun tipo de error asi que salimos de la pantalla y mostramos mensajito
            ColaMensajes.EncolarMensajeBasicoServer(error);
            NGUITools.SetActive(BotonFirmar, true);
            NGUITools.SetActive(BotonAtras, true);
        }
    }
    
    IEnumerator AnimacionFirma () 
    { 
        GUICreadorPersonajes _creador = StateManager.Instance.GetComponentInChildren<GUICreadorPersonajes>();
        GUIDatosPersonaje _datos = StateManager.Instance.GetComponentInChildren<GUIDatosPersonaje>();
        GUISeleccionarEquipo _equipo = StateManager.Instance.GetComponentInChildren<GUISeleccionarEquipo>();
        // Without both screens nothing is sent and the level is not changed.
        if(_creador != null && _datos != null)
        {
			// Selection indices are sent one-based: index 0 goes out as 1. The clothing index gets
			// the same +1 in the call below.
			int cabeza = _creador.CabezaSeleccionada+1;
			int piel = _creador.PielSeleccionada+1;
			int pelo = _creador.PeloSeleccionado+1;
			int colorpelo = _creador.ColorPeloSeleccionado+1;
			int barba = _creador.VelloSeleccionado+1;
			int equipo = _creador.RopaSeleccionada;
			int edad = 18;
			int posicion = 11;
			int dorsal = 10;
			string pais = "1";
			string nombre = String.IsNullOrEmpty(_creador.NombreSeleccionado) ? "JUGADOR" : _creador.NombreSeleccionado;
            
            int idequipo = 0;
            
            // Team id comes from the selected offer, else the franchise offer, else stays 0.
            if(_equipo != null && _equipo.OfertaSeleccionada != null)
            {
                idequipo = _equipo.OfertaSeleccionada.datosequipo.idequipo;
            }else if(Config.ConfigActual != null && Config.ConfigActual.config.ofertafranquicia != null){
                idequipo = Config.ConfigActual.config.ofertafranquicia.datosequipo.idequipo;
            }
			// Reset so a stale success from an earlier attempt cannot count.
			_datosOK = false;
			NGUITools.SetActive(BotonAtras, false);

            // Usamos lo de set usuario para crear el usuario o guardar el registro
			if(Config.Cuenta != null)
				StartCoroutine(UtilidadesRedRegistro.SetUsuario(cabeza, piel, pelo, colorpelo, barba, edad, posicion,pais,dorsal,nombre,equipo+1, idequipo, PersonajeCreado));
			else
				StartCoroutine(UtilidadesRedRegistro.SetUsuarioAnonimo(cabeza, piel, pelo, colorpelo, barba, edad, posicion,pais,dorsal,nombre,equipo+1, idequipo, PersonajeCreado));
		
			// Polls each frame until PersonajeCreado clears _datosPedidos.
			while(_datosPedidos)
            {
                yield return new WaitForEndOfFrame();
            }
            
            // Lets the signature tween finish; with a 1.2 s tween and the default FirmaTimeout
            // this waits 1.7 s.
            yield return new WaitForSeconds(_waitTimeout);
		
			if(_datosOK)
			{
				PlayerPrefs.SetInt("AcabamosDeCrearPJ", 1);
				PlayerPrefs.DeleteKey("BeALegend.ScreenshotTaken");
			}
			// Home is loaded whether the registration succeeded or not.
			StateManager.Instance.LoadLevel("Home");
        }else{
        	Debug.Log("No pude obtener los datos del personaje ni sus características físicas");
        }
    }

    public void OnAceptar()
    {
        // Only the first press can start a request.
        if(firmaOn == false) // Esto evita que el usuario pupuleé por ahí y quede con un usario fantasma
        {
            firmaOn = true;
            if(_datosPedidos == false)
            {
                _datosPedidos = true;
                NGUITools.SetActive(FirmaJugador, true);
                NGUITools.SetActive(BotonFirmar, false);
                // PlayAllTweens' return value plus FirmaTimeout, e.g. 1.2 + 0.5 = 1.7 s.
                _waitTimeout = UtilidadesNGUI.PlayAllTweens(FirmaJugador, true, true) + FirmaTimeout;
                // Started by name so it can also be stopped by name, leaving at most one running.
                StopCoroutine("AnimacionFirma");
                StartCoroutine("AnimacionFirma");
            }
        }
    }

    public void OnAtras()
    {
        // Ignored while a request is pending so the screen is not left during registration.
        if(_datosPedidos == false)
        {
            StateManager.Instance.currentState = nombreEstadoReturn;
        }
    }
    
    void ActivarBotonFirma()
    {
        NGUITools.SetActive(BotonFirmar, true);
    }
    
    void ActualizarDatos()
    {
        GUIDatosPersonaje _datos = StateManager.Instance.GetComponentInChildren<GUIDatosPersonaje>();
        GUICreadorPersonajes _creador = StateManager.Instance.GetComponentInChildren<GUICreadorPersonajes>();
        if(_datos != null)
        {
            // Bonuses come from the config's initial data, not from the creator's choices.
            Jugador_Habilidades habilidades = new Jugador_Habilidades{ ataque=Config.Configuracion.datosiniciales.ataque, defensa=Config.Configuracion.datosiniciales.defensa, energia=Config.Configuracion.datosiniciales.energia, tecnica=Config.Configuracion.datosiniciales.tecnica, velocidad=Config.Configuracion.datosiniciales.velocidad};
            LabelNombreJugador.text = _creador.NombreSeleccionado.ToString();
            LabelPosicionJugador.text = _datos.GetNombrePosicion().ToUpper();
            // For an attack value of 5 this shows "+5 " followed by the translated, upper-cased
            // word.
            LabelAtaque.text = String.Format("+{0} {1}", habilidades.ataque, I18N.GetString("ATAQUE").ToUpper());
            LabelDefensa.text = String.Format("+{0} {1}", habilidades.defensa, I18N.GetString("DEFENSA").ToUpper());
            LabelVelocidad.text = String.Format("+{0} {1}", habilidades.velocidad, I18N.GetString("VELOCIDAD").ToUpper());
            LabelTecnica.text = String.Format("+{0} {1}", habilidades.tecnica, I18N.GetString("TECNICA").ToUpper());
            LabelEnergia.text = String.Format("+{0} {1}", habilidades.energia, I18N.GetString("ENERGIA").ToUpper());
        }
        
        Liga.OfertaEquipo oferta = null;
        GUISeleccionarEquipo equipo = StateManager.Instance.GetComponentInChildren<GUISeleccionarEquipo>();
        if(equipo != null)
        {
            oferta = equipo.OfertaSeleccionada;
        }
        
        // Same order as in PersonajeCreado: selected offer, then the franchise offer.
        if(oferta == null)
        {
            oferta = Config.ConfigActual.config.ofertafranquicia;
        }
        
        if(oferta != null)
        {
            // The localized template gets the player name and the team name, and the result is
            // upper-cased.
            LabelContratoJugador.text = String.Format(I18N.GetString("creador_contratodescricion"), LabelNombreJugador.text, oferta.datosequipo.datosbaseequipo.nombreequipo).ToUpper();
            // N0 adds digit grouping with no decimals in the current culture, e.g. 15000 becomes
            // "15,000" under en-US.
            LabelDineroInicial.text = String.Format("{0:N0}", oferta.creditos);
            LabelEscudosInicial.text = String.Format("{0}", oferta.escudos);
            
            UIEscudoConfigurable escudoconf = Escudo.GetComponentInChildren<UIEscudoConfigurable>();
            if(escudoconf != null)
            {
                // The crest image is preferred; the JSON description is used only when there is no
                // image.
                if(oferta.datosequipo.datosbaseequipo.imagenescudo != null)
                {
                    escudoconf.Configurar(oferta.datosequipo.datosbaseequipo.imagenescudo);
                }else if(oferta.datosequipo.datosbaseequipo.jsonescudo != null){
                    escudoconf.Configurar(oferta.datosequipo.datosbaseequipo.jsonescudo);
                }else{
                    PRINOTRADebug.LogWarning("GUIFirmaContrato: No pude encontrar ningún escudo para el equipo " + oferta.datosequipo.datosbaseequipo.nombreequipo);
                }
            }
        }else{
            PRINOTRADebug.LogError("No hay ofertas disponibles seleccionadas !");
        }
    }
}
