/*
 * Shows the daily bonus window: it takes the bonus data from a copy cached on the player or from
 * the server, fills five day widgets plus a today's-prize widget, and reveals today's prize when
 * the player presses collect. BeginState leads to CargarDatos, which stores the data in premios
 * and draws the days in their hidden state. OnRecoger then redraws them in their revealed state
 * and plays the reveal tweens. An error or an empty prize list sends the state machine back to
 * GUIPrincipal.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GUIDailyBonus : GUIEstadoBase 
{
	
	#region Mebers
	public GameObject Panel;
    public WidgetsPremiosDailyBonus[] widgetsPremios;
    public GameObject btnSalir;
    public GameObject btnRecoger;
    public GameObject RecompensaHoy;
    public WidgetsPremiosDailyBonus widgetsPremioHoy;
    public GameObject anDesvelar;

    /// <summary>
    /// Last data that passed isReady. RecargarDias reads it, so OnRecoger only works after
    /// CargarDatos has set it.
    /// </summary>
    DatosDailyBonus premios;

    /// <summary>
    /// RecargarDias indexes widgetsPremios from 0 to this value minus one, so the array must hold
    /// at least this many widgets.
    /// </summary>
    const int totalPremios = 5; //Tiene que ser igual al número de premios que puedes ganar al día
	
	#endregion
	
	#region MonoBehaviours
	
	// Use this for initialization
	public override void Awake() 
    {
		base.Awake();
		
		// Desactivamos las Paneles
	    if (Panel != null)
	    {
            NGUITools.SetActive(Panel, false);
	    }
	}
	
    public override void BeginState()
    {
        base.BeginState();
        // The cached copy is cleared after use, so only the first entry skips the request and
        // later entries go through GetDailyBonus.
        if (DatosJugador.Jugador.PrimerDailyBonus != null)
        {
            // Si tenemos datos previos de los que nos llegaron en el build
            // abrimos la ventana sin tener que hacer petición de datos al server
            CargarDatos(new ErrorRedBase { codigo = 0 }, DatosJugador.Jugador.PrimerDailyBonus);

            // reseteamos el daily bonus inicial
            DatosJugador.Jugador.PrimerDailyBonus = null;
        }
        else
        {
            pnFullScreen.ShowLoading(true);
            // CargarDatos is called back with the parsed result and an error object once the
            // request finishes.
            StartCoroutine(GetDailyBonus(CargarDatos));
        }
    }

    public override void EndState()
    {
        base.EndState();

        pnFullScreen.OcultarFondo();

        // Aseguramos que la ventana sale cerrada
        if (Panel != null)
        {
            NGUITools.SetActive(Panel.gameObject, false);
        }
    }
	
	#endregion
	
	#region PublicMethods
	
	public void OnCerrar()
	{
		StateManager.Instance.currentState = "GUIPrincipal";
	}
	
	#endregion

    #region PrivateMethods

    void CargarDatos(ErrorRedBase error, DatosDailyBonus prD)
    {
        if (error.isOK)
        {
            // The next bonus time is now plus siguientebonus seconds, or 86400 seconds (one day)
            // with no data; for example, siguientebonus 3600 puts it one hour ahead. It is set
            // before the isReady check, so it is stored even when the window then closes.
            DatosJugador.Jugador.SiguienteDailybonus = System.DateTime.Now.AddSeconds(prD != null ? prD.siguientebonus : 86400);
            if (prD != null && prD.isReady)
            {
                premios = prD;

                pnFullScreen.ShowLoading(false);
                pnFullScreen.MostrarFondo("fondocrearavatar");

                // Reactivamos la ventana general
                if (Panel != null)
                {
                    NGUITools.SetActive(Panel.gameObject, true);
                }

                //mostramos solo el botón de recoger y despues dependiendo de si se ha recogido el premio mostramos el resto
                NGUITools.SetActive(btnRecoger, true);
                NGUITools.SetActive(btnSalir, false);
                NGUITools.SetActive(RecompensaHoy, false);

                // Passing true draws the pre-collect view, with pending prizes visible and today's
                // prize hidden on its day.
                RecargarDias(true);

				// GOOGLE-ANALYTICS
				GA.API.Design.NewEvent("DailyBonus");
				
				// Sends one analytics event for each non-zero amount of each prize obtained today.
				foreach (PremioDailyBonus premio in prD.premios)
				{
					if ( premio.obtenidohoy )
					{
						if ( premio.fama > 0 )
							GA.API.Design.NewEvent("FamaGanada:DailyBonus", premio.fama);
						if ( premio.escudos > 0 )
							GA.API.Design.NewEvent("EscudosGanados:DailyBonus", premio.escudos);
						if ( premio.creditos > 0 )
							GA.API.Design.NewEvent("DineroGanado:DailyBonus", premio.creditos);
					}
				}
            
            	if (prD.recursos != null)
					DatosJugador.Jugador.recursos = prD.recursos;
            }
            else
            {
                OnCerrar();
            }
        }
        else
        {
            ColaMensajes.EncolarMensajeBasicoServer(error);
            OnCerrar();
        }
    }

    /// <summary>
    /// Days fill from the front, but the newest entry always goes on the last widget. For example,
    /// with three prizes, widgets 0 and 1 get prizes 0 and 1, widgets 2 and 3 get null and are
    /// blanked, and widget 4 gets prize 2. The premios list must be non-empty, which isReady
    /// ensures.
    /// </summary>
    void RecargarDias(bool sinMostrar)
    {
        int numDiasCompletos = premios.premios.Count;
        for (int i = 0; i < totalPremios; i++)
        {
            PremioDailyBonus premio = null;
            if (i < numDiasCompletos - 1)
                premio = premios.premios[i];

            if (i == totalPremios - 1)
                premio = premios.premios[numDiasCompletos - 1];

            RellenarDia(widgetsPremios[i], premio, sinMostrar, i == (totalPremios - 1));
        }
    }

    void RellenarDia(WidgetsPremiosDailyBonus widget, PremioDailyBonus premio, bool sinMostrar, bool final)
    {
        //si todavia no tengo ese dia completado
        if (premio == null)
        {
            widget.lbNombre.text = string.Empty;
            if(widget.spResalteDia != null)
                NGUITools.SetActive(widget.spResalteDia, false);

            NGUITools.SetActive(widget.anSello.gameObject, false);
            return;
        }
        //si quiero montar la informacion de un premio pendiente
        //o si quiero montar la informacion de un premio ya cogido
        if ((sinMostrar && premio.obtenidohoy == false) || (sinMostrar == false && premio.obtenidohoy == true))
        {
            widget.lbNombre.text = premio.nombre;

            if (premio.imagen != null)
                widget.spImagen.LoadTexture(Config.CDN, premio.imagen);

            // The stamp shows on every filled day except a pending prize on the last widget. Its
            // tween is enabled only for today's prize, which animates it after OnRecoger.
            if (final == false || premio.obtenidohoy == true)
            {
                NGUITools.SetActive(widget.anSello.gameObject, true);
                if (premio.obtenidohoy)
                    widget.anSello.enabled = true;
            }
            else
                NGUITools.SetActive(widget.anSello.gameObject, false);
        }
        //Si quiero montar la informacion del premio del día
        if (sinMostrar == true && premio.obtenidohoy == true)
        {
            widget.lbNombre.text = string.Empty;
            NGUITools.SetActive(widget.anSello.gameObject, false);

            widgetsPremioHoy.lbNombre.text = premio.nombre;
            widgetsPremioHoy.spImagen.LoadTexture(Config.CDN, premio.imagen);
        }

        // The highlight marks only today's day.
        if (widget.spResalteDia != null)
            NGUITools.SetActive(widget.spResalteDia, premio.obtenidohoy);
    }

    /// <summary>
    /// Swaps collect for exit, shows today's prize and redraws with sinMostrar false, so today's
    /// day is filled and stamped.
    /// </summary>
    public void OnRecoger()
    {
        NGUITools.SetActive(btnRecoger, false);
        NGUITools.SetActive(btnSalir, true);
        NGUITools.SetActive(RecompensaHoy, true);

        RecargarDias(false);

        if (anDesvelar != null)
            UtilidadesNGUI.PlayAllTweens(anDesvelar, true, true);
    }


    #endregion

    #region Json Data Classes

    [System.Serializable]
    public class WidgetsPremiosDailyBonus
    {
        public UILabel lbNombre;
        public UIRemoteTexture spImagen;
        public UITweener anSello;
        public GameObject spResalteDia;
    }

    public class DatosDailyBonus
    {
        public List<PremioDailyBonus> premios;
        public Jugador_Recursos recursos;
        public int siguientebonus;

        /// <summary>
        /// Data with a null or empty list counts as no bonus and closes the window.
        /// </summary>
        public bool isReady { get { return premios != null && premios.Count > 0; } }
    }

    public class PremioDailyBonus
    {
        public string nombre;
        public ImagenCacheable imagen;
        public bool obtenidohoy;

        public int fama;
        public int creditos;
        public int escudos;
    }
    #endregion

    #region Network Methods

    /// <summary>
    /// Requests home/getDailyBonus and passes the JSON-parsed DatosDailyBonus to callback. The
    /// caller must run the returned enumerator as a coroutine.
    /// </summary>
    public static IEnumerator GetDailyBonus(ComunRed.CallbackGen<DatosDailyBonus> callback)
    {
        return ComunRed.GetDatos("home" ,"getDailyBonus", ComunRed.GetJSONCallback<DatosDailyBonus>(callback));   
    }

    #endregion
}
