/*
 * Drives the end-of-match screen for a challenge. On the first BeginState it copies the stored
 * match result and reward from Retos, or builds a fixed one when none is stored.
 * ActualizarPantalla then fills the score, the win/draw/loss banner, the star ratings, the skill
 * comparison, the shields and the goal list. Each later BeginState only re-frames the two player
 * cameras and characters and sets the background, and EndState turns the cameras off. Continuing
 * first queues the animated reward message when the computed reward is non-empty, then may show an
 * ad and switches to the extras state, while Twitter and Facebook posting run as coroutines
 * guarded by flags that their callbacks clear.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Groups the widgets of one reward slot; ActualizarResultadoFinal hides Contenedor and
/// PlayRecompensas starts twArranqueAnimacion.
/// </summary>
[System.Serializable]
public class WidgetPremioRetoCarrera{
	public GameObject Contenedor;
	public UILabel lbCantidad;
	public UIRemoteTexture spIcono;
	public UISprite spFondo;
	public UITweener twArranqueAnimacion;
}


public class GUIFinalReto : GUIEstadoBase {
	public Camera CamaraJugador1;
	public Camera CamaraJugador2;
	
	public Transform Jugador1;
	public Transform Jugador2;

	private ControlesJugador _rotarJugador1;
	private ControlesJugador _rotarJugador2;

	private Character _persoJugador1;
	private Character _persoJugador2;

	/// <summary>
	/// Set false after the first BeginState, so the result, reward and screen contents are built
	/// once per instance while camera and idle setup repeats on every entry.
	/// </summary>
	bool _firstTime = true;

	public WidgetPremioRetoCarrera ContenedorPremio;
	public WidgetPremioRetoCarrera RecompensaFama;
	public WidgetPremioRetoCarrera RecompensaDinero;

	public UIPanelPageElement PaginaExtra;
	public GameObject ExtraItem;
	public GameObject ExtraTorneo;

	public UIIncrementos Incrementos;
	public UIEstadisticasTorneo EstadisticasTorneo;

	public UILabel LabelPuntosTorneo;
	
    public GameObject LabelNombreJugador;
    public GameObject LabelNombreOponente;

	public GameObject ContenedorAtaque;
	public GameObject ContenedorDefensa;
	public GameObject ContenedorMoral;
	public GameObject ContenedorTecnica;
	public GameObject ContenedorVelocidad;

    public GameObject LabelResultadoJugador;
    public GameObject LabelResultadoOponente;

    public GameObject LabelResultadoFinal;

    public GameObject FondoNubesFinal;

	public GameObject ContenedorBotonesFinal;
	public GameObject BotonTwitter;
	public GameObject BotonFacebook;

	public UIPanelPageController ControladorTablero;

	public UIGrid TableroGoles;
    public UILabel lbCartelNoGoles;
	public GameObject PrefabLineaGol;

	public UIEstrellasFinalReto EstrellasCalidad;
	public UIEstrellasFinalReto EstrellasAcierto;
	public UIEstrellasFinalReto EstrellasReaccion;
	public UILabel LabelActuacion;

	public GameObject btnDetallesOponente;

	public GameObject EscudoOponente;
	public GameObject EscudoJugador;


	//Ventana efecto objeto obtenido
	public GameObject PrefabEfectoObjeto;
	public GameObject BloqueEfectoObjeto;
	private EfectoObjetoObtenido goEfectoObjeto;

    public Texture2D TexturaVictoria;
    public Texture2D TexturaDerrota;
    public Texture2D TexturaEmpate;

	public Color ColorVictoria;
	public Color ColorDerrota;
	public Color ColorEmpate;

	/// <summary>
	/// Result read by the reward, analytics and banner code; assigned in the first BeginState and
	/// not null after it, because a fixed career result is built when Retos has none.
	/// </summary>
	Retos.RecompensaPartidoBase _resultadosPartido;
	public Retos.Rival RivalActual{get;set;}

	public Texture2D TexturaFondo;

	/// <summary>
	/// True while a tweet is in progress; TwitterStatus ignores new requests until the Tweet
	/// callback or an authentication failure clears it.
	/// </summary>
	bool _postingTwitter;
	/// <summary>
	/// Set by FacebookStatus and cleared or flagged by the Facebook callback methods further down;
	/// the coroutine polls both each frame to decide when to stop waiting.
	/// </summary>
	bool _postingFacebook;
	bool _facebookFailed;

	/// <summary>
	/// Reward handed to the animated reward message in GoContinuar; only credits, fame and a career
	/// item are filled in.
	/// </summary>
	RecompensaMision _recompensaCalculada;

	public override void Start()
	{
		base.Start();
	}
	
	/// <summary>
	/// Turns both player cameras off; BeginState turns them back on each time the state is entered.
	/// </summary>
	public override void EndState()
	{
		base.EndState();
		CamaraJugador2.enabled = false;
		CamaraJugador1.enabled = false;
	}

	public override void BeginState()
	{
		base.BeginState();
		
		// One-time setup; later entries skip straight to re-framing the cameras below.
		if(_firstTime)
		{
			_recompensaCalculada = new RecompensaMision();

			//Aqui cambiamos a la musica de jugar
			MusicManager.Instance.StartBackGroundMusic();
			
			_firstTime = false;

			// Jugador1 and Jugador2 must carry ControlesJugador and a Character child, since the
			// code after this block uses them with no null check.
			_rotarJugador1 = Jugador1.GetComponent<ControlesJugador>();
			_rotarJugador2 = Jugador2.GetComponent<ControlesJugador>();
			
			_persoJugador1 = Jugador1.GetComponentInChildren<Character>();
			_persoJugador2 = Jugador2.GetComponentInChildren<Character>();
			
			_rotarJugador1.CambiarZoom(EPosicionesCamaraJugador.General, true);
			_rotarJugador2.CambiarZoom(EPosicionesCamaraJugador.General, true);

			RivalActual = Retos.RivalSeleccionado;

			
			// Copies credits and fame into the reward; in career challenges the reward item is
			// added and reported to analytics with the challenge type and the item category.
			if(Retos.ResultadoPartido != null)
			{
				_resultadosPartido = Retos.ResultadoPartido;
				_recompensaCalculada.creditos = _resultadosPartido.creditos;
				_recompensaCalculada.fama = _resultadosPartido.fama;
				if (Retos.isDeCarrera)
				{
					var res = _resultadosPartido as ResolucionPartidoCarrera;
					if (res != null && res.objetorecompensa != null)
					{
						_recompensaCalculada.objetos = new System.Collections.Generic.List<Item>();
						_recompensaCalculada.objetos.Add(res.objetorecompensa);
						
						GA.API.Design.NewEvent("ItemGanado:Partido:" + Retos.TipoRetoActual + res.objetorecompensa.GetCategoria().ToString());
					}
				}
			}
			else
			{
                // With no stored result, a fixed career result with -100 credits, a three-goal
                // history and a reward item are built, and isDeCarrera is forced on;
                // _recompensaCalculada is not filled in this branch.
                _resultadosPartido = new ResolucionPartidoCarrera(){creditos = -100, fama=0, nivel=42};
				Retos.HistorialGolesActual = new Retos.HistoriaGoles();
				Retos.HistorialGolesActual.AddGol("Messias", 10, true, false);
				Retos.HistorialGolesActual.AddGol("Isaias", 25, false, false);
				Retos.HistorialGolesActual.AddGol("Yo", 90, true, true);

				var res = _resultadosPartido as ResolucionPartidoCarrera;
				res.objetorecompensa = new Item() 
                {
					id=899, 
					idobjeto = 590,
	                nombre = "Camiseta set grana",
	                idcategoria = 1, 
	                duracionactual = 10.0f,
	                duracionmaxima = 10.0f,
	                imagen = new ImagenCacheable(){ruta="objeto-ICO190_CAM_grana.png", version=3},
	                textura = new ImagenCacheable(){ruta="textura-camisa-1_TEX_CAM_grana.jpg", version=2},
	                vo = 350f,
	                precio = 7000
                };

				
				
				Retos.isDeCarrera = true;
			}

			// A missing rival is replaced with a default rival object, so RivalActual is not null
			// after this.
			if(RivalActual == null)
			{
				RivalActual = new Retos.Rival(){nombre = "SINNOMBRE", nivel = 42};
			}
			
			// Shows the background before the screen is filled; every entry then sets TexturaFondo
			// on it below.
			pnFullScreen.MostrarFondo();
			
			ActualizarPantalla();
		}

		// Runs on every entry: resets both cameras to the general view, re-enables them after
		// EndState and puts both characters back to idle.
		_rotarJugador1.CambiarZoom(EPosicionesCamaraJugador.General, true);
		_rotarJugador2.CambiarZoom(EPosicionesCamaraJugador.General, true);

		CamaraJugador1.enabled = true;
		CamaraJugador2.enabled = true;
		
		_persoJugador1.GoIdle();
		_persoJugador2.GoIdle();

		pnFullScreen.MostrarFondo(TexturaFondo);
	}

	/// <summary>
	/// Sets text and color on the UILabel of obj; a null obj is ignored and a missing label only
	/// logs a warning.
	/// </summary>
	public void SetUILabelText(GameObject obj, string text, Color col)
    {
        if(obj != null)
        {
            var lbl = obj.GetComponent<UILabel>();
            if(lbl != null)
            {
                lbl.text = text;
                lbl.color = col;
            }
            else
            {
                Debug.LogWarning("SetLabelText: UILabel: Label not found for object " + obj.name);
            }
        }
    }

    /// <summary>
    /// Same as the overload above, but the label color is left unchanged.
    /// </summary>
    public void SetUILabelText(GameObject obj, string text)
    {
        if(obj != null)
        {
            var lbl = obj.GetComponent<UILabel>();
            if(lbl != null)
            {
                lbl.text = text;
            }
            else
            {
                Debug.LogWarning("SetLabelText: UILabel: Label not found for object " + obj.name);
            }
        }
    }

    /// <summary>
    /// Fills the score, the result banner and the cloud background, and hides both reward
    /// containers and the extra page. Analytics get credits when they are non-zero, including
    /// negative, and fame only when it is positive.
    /// </summary>
    public void ActualizarResultadoFinal()
    {
        if (Retos.HistorialPartido != null)
        {
            SetUILabelText(LabelResultadoJugador, Retos.HistorialPartido.golesfavor.ToString());
            SetUILabelText(LabelResultadoOponente, Retos.HistorialPartido.golescontra.ToString());
        }

		NGUITools.SetActive(RecompensaDinero.Contenedor, false);
		NGUITools.SetActive(RecompensaFama.Contenedor, false);

		if(_resultadosPartido.creditos != 0)
		{
			GA.API.Design.NewEvent("DineroGanado:Partido:" + Retos.TipoRetoActual, _resultadosPartido.creditos);
		}

		if(_resultadosPartido.fama > 0)
		{
			GA.API.Design.NewEvent("FamaGanada:Partido:" + Retos.TipoRetoActual, _resultadosPartido.fama);
		}

		// Both counts stay 0 when there is no match history, which yields a draw below.
		int golesCampo = 0;
		int golesJugadorCampo = 0;
		string tipopenalti = string.Empty;


		if (Retos.HistorialPartido != null)
		{
			golesCampo = Retos.HistorialPartido.golescontra;
			golesJugadorCampo = Retos.HistorialPartido.golesfavor;

			// A tied score is decided by penalties: 2-2 with penalties 4-3 becomes a victory, and
			// its analytics event gets the Penaltis suffix.
			if(golesJugadorCampo == golesCampo)
			{
				golesJugadorCampo = Retos.HistorialPartido.penaltisfavor;
				golesCampo = Retos.HistorialPartido.penaltiscontra;
				tipopenalti = ":Penaltis";
			}
		}
		

		// Draw is the default; texture and color follow the same three-way choice, and a draw
		// after equal penalties reports no penalty suffix.
		string txt = "empate";
		Texture2D text = TexturaEmpate;
        Color colr = ColorEmpate;

		if(golesJugadorCampo > golesCampo)
		{
			txt = "victoria";
			text = TexturaVictoria;
			colr = ColorVictoria;

			GA.API.Design.NewEvent("RetoGanado:" + Retos.TipoRetoActual.ToString() + tipopenalti);
		}
		else if(golesJugadorCampo < golesCampo)
		{
			txt = "derrota";
			text = TexturaDerrota;
            colr = ColorDerrota;
			
			GA.API.Design.NewEvent("RetoPerdido:" + Retos.TipoRetoActual.ToString() + tipopenalti);
		}
		else
		{
			GA.API.Design.NewEvent("RetoEmpatado:" + Retos.TipoRetoActual.ToString());
		}

        // The localization key doubles as the result word, and the banner shows it upper-cased in
        // the chosen color.
        SetUILabelText(LabelResultadoFinal, I18N.GetString(txt).ToUpper (), colr);
        
        // FondoNubesFinal must have a UITexture, since the result is used without a null check.
        UITexture uitex = FondoNubesFinal.GetComponent<UITexture>();
        uitex.mainTexture = text;

        NGUITools.SetActive(PaginaExtra.gameObject, false);

		// Sets up the closing buttons once the result is known.
		FinalizarAnimacionItems();
    }

	/// <summary>
	/// Fills the four screen sections in a fixed order; each section reads the shared Retos data on
	/// its own.
	/// </summary>
	public void ActualizarPantalla()
	{
        ActualizarResultadoFinal();
        ActualizarEstadisticas();
        ActualizarDatosJugadores();
		ActualizarTableroGoles();
	}

	// Una línea por gol del partido (minuto y quien marca, a favor o en contra); sin goles, el cartel
	public void ActualizarTableroGoles()
	{
		int goles = 0;
		if (Retos.HistorialGolesActual != null)
		{
			// Each goal adds a new prefab row to the grid and existing rows are not removed, so
			// each call appends another full list.
			foreach (Retos.HistoriaGoles.Gol gol in Retos.HistorialGolesActual.goles)
			{
				GameObject go = NGUITools.AddChild(TableroGoles.gameObject, PrefabLineaGol);
				UILineaGolFinReto linea = go.GetComponent<UILineaGolFinReto>();
				// The minute gets a trailing apostrophe, so 25 becomes 25'. The scorer goes in the
				// left column for goals in favor and in the right one otherwise, with only the
				// matching icon active.
				linea.LabelMinuto.text = string.Format("{0}'", gol.minuto);
				linea.LabelJugadorFavor.text = gol.afavor ? gol.autor.ToUpper() : string.Empty;
				linea.LabelJugadorContra.text = gol.afavor ? string.Empty : gol.autor.ToUpper();
				NGUITools.SetActive(linea.IconoFavor.gameObject, gol.afavor);
				NGUITools.SetActive(linea.IconoContra.gameObject, !gol.afavor);
				goles++;
			}
		}
		NGUITools.SetActive(lbCartelNoGoles.gameObject, goles == 0);
		// Lays out the newly added rows in the grid.
		TableroGoles.Reposition();
	}

	/// <summary>
	/// Obtained-item effect chain: a ready texture starts the entry animation, and the end of that
	/// animation starts the loop. 2.5 s later the exit animation plays, and its end hides
	/// BloqueEfectoObjeto.
	/// </summary>
	public void TexturaObjetoObtenidoLista(){
		goEfectoObjeto.PlayEntrada();
	
	}
    
	public void FinAnimacionEntradaObjetoObtenido(){
		goEfectoObjeto.PlayBucle();
		StartCoroutine(OcultarObjetoObtenido());
	}

	private IEnumerator OcultarObjetoObtenido(){
		yield return new WaitForSeconds(2.5f);
		
		// The exit animation reports its end by this method name, so renaming
		// FinAnimacionSalidaObjetoObtenido breaks the hide step.
		goEfectoObjeto.llamarAlTerminarAnimacion = "FinAnimacionSalidaObjetoObtenido";
		goEfectoObjeto.PlaySalida();
	}

	public void FinAnimacionSalidaObjetoObtenido(){
		NGUITools.SetActive(BloqueEfectoObjeto, false);
	}

    /// <summary>
    /// Quality percent is accumulated points over the sum of the four base skills, clamped to ±100;
    /// 50 points with skills totalling 200 give 25%. The config maps the percent to stars, drawn
    /// green from 2.5 stars up, and the method returns the config mean, not the star count.
    /// </summary>
    public float CalcularEstrellasCalidad()
    {
		Jugador_Habilidades habilidades = DatosJugador.Jugador.habilidades;
		
		float totalHabilidades = habilidades.ataque + habilidades.defensa + habilidades.tecnica + habilidades.velocidad;
		// Expects Retos.HistorialPartido to be set; ActualizarEstadisticas checks this before
		// calling.
		float nivelHistorial = Retos.HistorialPartido.puntos_acumulados;
        float porcent = ((float)nivelHistorial / (float)totalHabilidades) * 100.0f;

        porcent = Mathf.Clamp(porcent, -100.0f, 100.0f);

        float mediaCalidad = 0.0f;
        float estrellas = Config.ConfigActual.config.GetCalidad(porcent, out mediaCalidad);
		EstrellasCalidad.Actualizar(estrellas, estrellas >= 2.5f);
		Debug.Log(string.Format("CalcularEstrellasCalidad: Porcentaje {0} Estrellas {1} Media {2}", porcent, estrellas, mediaCalidad));
        
        return mediaCalidad;
    }

	/// <summary>
	/// respuesta_acumulado is scaled by 100, so 0.75 becomes 75 before the config lookup; star
	/// color and return value follow the same rules as quality.
	/// </summary>
	public float CalcularEstrellasReaccion()
	{

		float porcent = Retos.HistorialPartido.respuesta_acumulado * 100.0f;
		
		float mediaReaccion = 0;
		float estrellas = Config.ConfigActual.config.GetReaccion(porcent, out mediaReaccion);

		EstrellasReaccion.Actualizar(estrellas, estrellas >= 2.5f);

		Debug.Log(string.Format("CalcularEstrellasReaccion: Porcentaje {0} Estrellas {1} Media {2}", porcent, estrellas, mediaReaccion));

		return mediaReaccion;
	}

	/// <summary>
	/// Uses the raw ganadas count with no scaling and returns the config mean, like the other two
	/// ratings.
	/// </summary>
	public float CalcularEstrellasAcierto()
	{

		float media = 0;
		float valorObtenido = Retos.HistorialPartido.ganadas;
		
		float estrellas = Config.ConfigActual.config.GetAcierto(valorObtenido, out media);
		
		EstrellasAcierto.Actualizar(estrellas, estrellas >= 2.5f);

		Debug.Log(string.Format("CalcularEstrellasAcierto: Acierto {0} Estrellas {1} Media {2}", valorObtenido, estrellas, media));

		return media;
	}

	/// <summary>
	/// Waits for the end of the frame before jumping the board to page 3 without animation.
	/// </summary>
	IEnumerator ReposicionarATorneos()
	{
		yield return new WaitForEndOfFrame();
		ControladorTablero.GotoPage(3, false);

		yield return null;
	}
    
    /// <summary>
    /// Averages the three config means and rounds the result to one decimal: 3.0, 2.5 and 4.2 give
    /// 3.233, which times 10 rounds to 32, so 3.2 is shown. Nothing changes when there is no match
    /// history.
    /// </summary>
    public void ActualizarEstadisticas()
    {
        if (Retos.HistorialPartido != null)
        {
			float estrellasCalidad = CalcularEstrellasCalidad();
			float estrellasReaccion = CalcularEstrellasReaccion();
			float estrellasAcierto = CalcularEstrellasAcierto();

			float totalDesempenyo = (estrellasCalidad + estrellasReaccion + estrellasAcierto) / 3.0f;
			
			totalDesempenyo = Mathf.RoundToInt(totalDesempenyo * 10.0f) / 10.0f;
			
			LabelActuacion.text = totalDesempenyo.ToString();
        }
    }
    
	/// <summary>
	/// Writes the two values into the children named exactly Valor Jugador and Valor Oponente;
	/// other labels in the container are left untouched.
	/// </summary>
	private void MostrarHabilidad(GameObject container, int jugador, int oponente)
    {
		UILabel[] lbls = container.GetComponentsInChildren<UILabel>();
		foreach(UILabel lbl in lbls)
        {
			if(lbl.name == "Valor Jugador")
            {
				lbl.text = jugador.ToString();
            }
			else if(lbl.name == "Valor Oponente")
            {
				lbl.text = oponente.ToString();
            }
        }
    }

    /// <summary>
    /// Player skills include the current equipment. Rival skills start at defaults and, when rival
    /// details exist, copy the rival's base skills and apply equipment increments with the team
    /// bonus.
    /// </summary>
    public void ActualizarDatosJugadores()
    {

		Jugador_Habilidades habilidades = DatosJugador.Jugador.GetHabilidadesConEquipoActual();

		Jugador_Habilidades habRival = new Jugador_Habilidades();

		if(Retos.DetallesRival != null)
        {
            habRival =  new Jugador_Habilidades(Retos.DetallesRival.habilidades);
            if(Retos.DetallesRival.equipacion != null)
            {
                Retos.DetallesRival.equipacion.AplicarIncrementos(ref habRival, Retos.DetallesRival.bonusequipo);
            }
        }

		// Attack is compared against the rival's defense and defense against its attack; technique
		// and speed are compared directly.
		MostrarHabilidad(ContenedorAtaque, habilidades.ataque, habRival.defensa);
		MostrarHabilidad(ContenedorDefensa, habilidades.defensa, habRival.ataque);
		MostrarHabilidad(ContenedorTecnica, habilidades.tecnica, habRival.tecnica);
		MostrarHabilidad(ContenedorVelocidad, habilidades.velocidad, habRival.velocidad);
        
		string nombreRival = string.Empty;
		if(Retos.RivalSeleccionado != null)
        {
			nombreRival = Retos.RivalSeleccionado.nombre.ToUpper();
        }

		// Falls back to a fixed name when there is no current config.
		string miNombre = "noname";
		if(Config.ConfigActual != null)
		{
			miNombre = Config.ConfigActual.cuenta.nombreusuario;
        }
        
		SetUILabelText(LabelNombreJugador, miNombre.ToUpper());
        SetUILabelText(LabelNombreOponente, nombreRival);




		//Escudo Oponente

		UIEscudoConfigurable escudoOponente = EscudoOponente.GetComponentInChildren<UIEscudoConfigurable>();

		UIEscudoConfigurable escudoJugador = EscudoJugador.GetComponentInChildren<UIEscudoConfigurable>();

		if(escudoJugador != null)
		{
			escudoJugador.ConfigurarMiEscudo();
		}

		// The rival shield is set only when rival details exist, preferring the selected rival's
		// team image over its JSON description; any other case logs an error and leaves the shield
		// as it is.
		if(escudoOponente != null)
		{

			if(Retos.DetallesRival != null)
			{

				if(Retos.RivalSeleccionado.datosbaseequipo.imagenescudo != null)
				{
					escudoOponente.Configurar(Retos.RivalSeleccionado.datosbaseequipo.imagenescudo);
				}
				else if(Retos.RivalSeleccionado.datosbaseequipo.jsonescudo != null)
				{
					escudoOponente.Configurar(Retos.RivalSeleccionado.datosbaseequipo.jsonescudo);
				}
				else
				{
					Debug.LogError("GUIFinalReto: Me falta un escudo de un rival");
				}
				
			}
			else
			{
				Debug.LogError("GUIFinalReto: Me falta un escudo de un rival");
			}
		}

		// Career challenges remove the rival-details button entirely.
		if(Retos.isDeCarrera)
		{
			if(btnDetallesOponente != null){
				Destroy(btnDetallesOponente );
			}
		}




    }

	/// <summary>
	/// With at least one reward, the animated reward message is queued and continuing waits for its
	/// callback, whose bool is ignored; otherwise it continues at once.
	/// </summary>
	public void GoContinuar()
	{
		if(_recompensaCalculada != null && _recompensaCalculada.NumRecompensas > 0)
		{
			ColaMensajes.EncolarMensajeRecompensasAnimadas(_recompensaCalculada, delegate(bool val) {
				ReallyGoContinuar();
			});
		}
		else
		{
			ReallyGoContinuar();
		}
	}

	/// <summary>
	/// An interstitial is requested unless both the config flag for paying players and the player's
	/// no-ads flag are set. Any exception from the ad call is swallowed, so the state change always
	/// happens.
	/// </summary>
	public void ReallyGoContinuar()
	{
        if(!(Config.ConfigActual.config.publicidadpagadores && DatosJugador.Jugador.sinpublicidad))
        {
            try
            {
                AdManager.Instance.FetchAndShow("ganar_partido", "interstitial", "chartboost", (int)PRINOTRA.PlatformInfo.UnixTime, 0);
            }
            catch{}
        }
        
        StateManager.Instance.currentState = "GUIExtrasFinalReto";
	}

	public void GoTwitter()
	{
		StartCoroutine(TwitterStatus());
	}
	
	/// <summary>
	/// Runs only when no tweet is pending. It waits for the Twitter manager to initialize, resets a
	/// failed or logged-off session and waits out authentication; a failed authentication shows a
	/// message and clears the guard.
	/// </summary>
	private IEnumerator TwitterStatus()
	{
		if(!_postingTwitter)
		{
			_postingTwitter = true;
			pnFullScreen.ShowLoading(true);
			
			while(!MonoSingleton<PRINOTRATwitterManager>.Instance.IsInitilized)
			{
				yield return new WaitForEndOfFrame();
			}
			
			PRINOTRATwitterManager tw = MonoSingleton<PRINOTRATwitterManager>.Instance;
			
			if(tw.Status == PRINOTRATwitterManager.AuthStatus.FAILED
			   || tw.Status == PRINOTRATwitterManager.AuthStatus.LOGGED_OFF)
			{
				// Limpiar y volver a probar
				tw.Reset();
			}
			
			while(tw.Status == PRINOTRATwitterManager.AuthStatus.AUTHENTICATING)
			{
				yield return new WaitForEndOfFrame();
			}
			
			if(tw.Status == PRINOTRATwitterManager.AuthStatus.FAILED)
			{
				ColaMensajes.EncolarMensajeBasico(I18N.GetString("tweet_fallido_titulo"), I18N.GetString("tweet_fallido_cuerpo"));
				_postingTwitter = false;
				pnFullScreen.ShowLoading(false);
				yield break;
			}
			
			string formato = string.Empty;
			// Picks the template key by challenge type, with the generic key for any other type.
			// The arguments are rival name, goals for, goals against, member code and username; if
			// formatting throws, the localized template is tweeted unformatted.
			switch(Retos.TipoRetoActual)
			{
			case Retos.TipoReto.BOSS:
				formato = "retos_tweet_cuerpo_boss";
				break;
			case Retos.TipoReto.LIGA:
				formato = "retos_tweet_cuerpo_liga";
				break;
			case Retos.TipoReto.TORNEO:
				formato = "retos_tweet_cuerpo_torneo";
				break;
			default:
				formato = "retos_tweet_cuerpo_reto";
				break;
			}
			
			formato = I18N.GetString(formato);
			
			try
			{
				formato = string.Format(formato, Retos.RivalSeleccionado.nombre, Retos.HistorialPartido.golesfavor , Retos.HistorialPartido.golescontra, Config.Cuenta.codigosocio, Config.Cuenta.nombreusuario);
			}
			catch(System.Exception e)
			{
				Debug.LogWarning("GUIFinalReto:Twitter: Error formatting " + e.Message);
			}
			
			// The callback clears the guard and the loading overlay before reporting success or
			// failure.
			tw.Tweet(formato, delegate(bool success){
				_postingTwitter = false;
				pnFullScreen.ShowLoading(false);
				if(success)
				{
					ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("twitter_actualizado"));
					GA.API.Design.NewEvent("Publicar:Twitter:FinalReto");
				}
				else
				{
					string t = "tweet_fallido_titulo";
					string m = "tweet_fallido_cuerpo";
					
					ColaMensajes.EncolarMensajeBasico(I18N.GetString(t).ToUpper (), I18N.GetString(m));
				}
			});
			
		}
	}
	
	public void GoFacebook()
	{
	}
	
	/// <summary>
	/// Requires Facebook support and no pending post. It logs in and asks for write permission as
	/// needed, polling each frame; _facebookFailed, set by the callback methods below, aborts
	/// either wait with an error message.
	/// </summary>
	private IEnumerator FacebookStatus()
	{
		if(!_postingFacebook && PRINOTRAFacebookManager.Supported)
		{

			_postingFacebook = true;
			_facebookFailed = false;
			
			pnFullScreen.ShowLoading(true);
			
			PRINOTRAFacebookManager fb = MonoSingleton<PRINOTRAFacebookManager>.Instance;
			// Registers this object to receive the Facebook callbacks below.
			fb.SetDelegateGameObject(gameObject);

			if(!fb.IsSessionValid)
			{
				fb.Login(false);
			}
			
			while(!fb.IsSessionValid)
			{
				if(_facebookFailed)
				{
					_postingFacebook = false;
					pnFullScreen.ShowLoading(false);
					
					ColaMensajes.EncolarMensajeBasico(I18N.GetString("facebook_fallido_titulo"), I18N.GetString("facebook_fallido"));
					yield break;
				}
				
				yield return new WaitForEndOfFrame();
			}
			
			if(!fb.CanWrite)
			{
				fb.RequestWritePermission();
			}
			
			while(!fb.CanWrite)
			{
				if(_facebookFailed)
				{
					_postingFacebook = false;
					pnFullScreen.ShowLoading(false);
					
					ColaMensajes.EncolarMensajeBasico(I18N.GetString("facebook_fallido_titulo").ToUpper(), I18N.GetString("facebook_fallido"));
					yield break;					
				}
				
				yield return new WaitForEndOfFrame();
			}
			
			string formato = string.Empty;
			switch(Retos.TipoRetoActual)
			{
			case Retos.TipoReto.BOSS:
				formato = "retos_facebook_cuerpo_boss";
				break;
			case Retos.TipoReto.LIGA:
				formato = "retos_facebook_cuerpo_liga";
				break;
			case Retos.TipoReto.TORNEO:
				formato = "retos_facebook_cuerpo_torneo";
				break;
			default:
				formato = "retos_facebook_cuerpo_reto";
				break;
			}
			
			formato = I18N.GetString(formato);
			
			try
			{
				formato = string.Format(formato, Retos.RivalSeleccionado.nombre, Retos.HistorialPartido.golesfavor , Retos.HistorialPartido.golescontra, Config.Cuenta.codigosocio, Config.Cuenta.nombreusuario);
			}
			catch(System.Exception e)
			{
				Debug.LogWarning("GUIFinalReto:Facebook: Error formatting " + e.Message);
			}

			// FacebookStatusPosted clears _postingFacebook, which ends the wait below, and records
			// failure from its success flag.
			fb.PostMessage(formato, FacebookStatusPosted);


			while(_postingFacebook)
			{
				yield return new WaitForEndOfFrame();
			}
			
			pnFullScreen.ShowLoading(false);
			
			if(_facebookFailed)
			{
				ColaMensajes.EncolarMensajeBasico(I18N.GetString("facebook_fallido_titulo"), I18N.GetString("facebook_fallido"));
			}
			else
            {
                ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("facebook_actualizado"));
				GA.API.Design.NewEvent("Publicar:Facebook:FinalReto");
            }
		}
	}
	
	public void FacebookStatusPosted(bool success, object obj)
	{
		_postingFacebook = false;
		_facebookFailed = !success;
	}
	
	public void FacebookDidNotLogin()
	{
		_postingFacebook = false;
		_facebookFailed = true;
	}
	
	public void FacebookSessionInvalidated()
	{
		_postingFacebook = false;
		_facebookFailed = true;
	}
	
	/// <summary>
	/// Only clears the failure flag and does not end a pending post.
	/// </summary>
	public void FacebookSessionDidExtendToken()
	{
		_facebookFailed = false;
	}
	
	public void FacebookError()
	{
		_postingFacebook = false;
		_facebookFailed = true;
	}
	
	public void FinalizarAnimacionRecursos()
	{

	}

	/// <summary>
	/// The Twitter button is always hidden here, and the Facebook button shows only on a win by
	/// goals. Penalties are not considered, and no match history counts as no win.
	/// </summary>
	public void FinalizarAnimacionItems()
	{
		bool gane = false;

		if (Retos.HistorialPartido != null)
		{
			gane = Retos.HistorialPartido.golesfavor > Retos.HistorialPartido.golescontra;
		}
					
		NGUITools.SetActive(BotonTwitter, false);
		NGUITools.SetActive(BotonFacebook, gane);
		
		NGUITools.SetActive(ContenedorBotonesFinal, true);
	}

	public void CargadoItem()
	{
		StartCoroutine(ForzarActivacionIcono());
	}
	
	/// <summary>
	/// Waits one end of frame before enabling the reward icon's UITexture.
	/// </summary>
	private IEnumerator ForzarActivacionIcono()
	{
		yield return new WaitForEndOfFrame();
		
		ContenedorPremio.spIcono.GetComponent<UITexture>().enabled = true;
	}

	/// <summary>
	/// The fame animation takes precedence; the money animation plays only when fame is not
	/// positive and credits are non-zero, including negative.
	/// </summary>
	public void PlayRecompensas()
	{
		if(_resultadosPartido.fama > 0)
		{
			RecompensaFama.twArranqueAnimacion.PlayForward();
		}
		else if (_resultadosPartido.creditos != 0)
		{
			RecompensaDinero.twArranqueAnimacion.PlayForward();
		}
	}
}
