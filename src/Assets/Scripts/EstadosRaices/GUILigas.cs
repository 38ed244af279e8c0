/*
 * Runs the league and cup screen. BeginState hides every block, then either asks the server for
 * the league, sending a saved unreported match along when there is one, or lays out the league
 * already in memory. The server callbacks store what comes back and end in ConfigurarElementos,
 * which may jump to the offers scene and otherwise shows the league or cup panels, the title, the
 * play button and the backdrop. Button handlers change page, show prizes, collect rewards, leave
 * the league and share results. Facebook posting polls flags set by the delegate methods at the
 * end.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using static Retos;

[Serializable]
public class BotonJugarLiga
{
	public UILabel lbBotonJugar;
	public GameObject goBotonJugar;
}

public class GUILigas : GUIEstadoBase
{
	public GameObject ContenedorBanner;
	
	public GameObject bloquePanelesLiga;
	public PanelLiga[] panelesLiga;
	
	public GameObject bloquePanelesCopa;
	public PanelLiga[] panelesCopa;
	
	public GUIPremiosLiga pnPremios;
	public GUIRecogerRecompensas pnRecogerRecompensas;
	
	public GameObject CartelJugando;
	public BotonJugarLiga btnJugar;
	public UILabel lbNombreLiga;
	
	public WidgetsPersonalizacionCompeticiones personalizacionCompeticiones;
	
	/// <summary>
	/// Page shown now; set only by OnCambiarPanel, so OnJugar needs a page change to have happened
	/// first.
	/// </summary>
	private PanelLiga _panelActual;
	
	/// <summary>
	/// While set, a second share request does nothing.
	/// </summary>
	private bool _postingTwitter;
	private bool _postingFacebook;
	/// <summary>
	/// Set by the Facebook delegate methods; SendFacebook polls it to stop waiting.
	/// </summary>
	private bool _facebookFailed;
	
	/// <summary>
	/// Captured in OnRecoger before the request, because RecompensaRecogida reads it after the
	/// server answers.
	/// </summary>
	private PremioLiga premioRecogido;
	
	#region GUIEstadoBase override
	
	public override void BeginState()
	{
		base.BeginState();
		
		// Everything starts hidden; ConfigurarElementos shows what the loaded league needs.
		NGUITools.SetActive(this.bloquePanelesLiga.gameObject, false);
		NGUITools.SetActive(this.bloquePanelesCopa.gameObject, false);
		NGUITools.SetActive(btnJugar.goBotonJugar, false);
		NGUITools.SetActive(pnPremios.gameObject, false);
		NGUITools.SetActive(pnRecogerRecompensas.gameObject, false);
		NGUITools.SetActive(CartelJugando, false);
		NGUITools.SetActive(this.ContenedorBanner, false);
		
		// A nonzero flag forces a reload even with a league in memory; the key is deleted just
		// below, so it takes effect once.
		bool forzado = PlayerPrefs.GetInt("BALF:FixLigas", 0) != 0;
		
		// The key's presence alone means a league match result was saved but not sent.
		bool hayPartidoPerdido = PlayerPrefs.HasKey("PartidoLigaActual");
		
		// Si no hay Liga cargada (p.e. en login), cargue
		if (DatosJugador.Jugador.liga == null || forzado || hayPartidoPerdido)
		{
			PlayerPrefs.DeleteKey("BALF:FixLigas");
			
			DatosFinPartido partido = null;
			// Si se esta recuperando datos de torneo
			if (hayPartidoPerdido)
			{
				try
				{
					// The stored text is decrypted and then parsed as JSON; any failure only logs
					// and leaves partido null, so the plain league request is made.
					string salvado = PlayerPrefs.GetString("PartidoLigaActual", string.Empty);
					salvado = PRINOTRA.CryptoManager.Decrypt(salvado, PRINOTRA.CryptoManager.GlobalKey);
			
					DatosFinPartido part = JsonReader.Deserialize<DatosFinPartido>(salvado);
					partido = part;
				}
				catch (Exception ex)
				{
					PRINOTRADebug.LogWarning("Error recuperando partido liga " + ex.Message);
				}
				finally
				{
					// Asegura que no se repite recuperacion
					PlayerPrefs.DeleteKey("PartidoLigaActual");
					// Save writes the deletion out right away, on success and failure alike.
					PlayerPrefs.Save();
				}
			}
		
			// Si no se perdio ningun partido
			if (partido == null)
				this.StartCoroutine(UtilidadesRedLigas.GetLiga(GetDatosLiga));
			else
				// Si se perdio algun partido
				this.StartCoroutine(UtilidadesRedLigas.GetLigaConPartidoPerdido(partido, GetDatosLiga));									
			
			// The overlay stays until GetDatosLiga hides it.
			pnFullScreen.ShowLoading(true);
		}
		else
		{
			// Mostrar jornadas y posiciones preparadas		
			this.ConfigurarElementos ();
		}
		
		this.pnFullScreen.OcultarFondo();
	}
	
	public void OnVolver()
	{
		// Resetting the backdrop keeps the cup look from carrying over to the next state.
		StateManager.Instance.currentState = "GUIRetos";
		
		ResetFondoEscena();
	}
	
	public override void EndState()
	{
		base.EndState();
		
		ResetFondoEscena();
	}
	
	#endregion
	
	/// <summary>
	/// Callback of GetLiga, GetLigaConPartidoPerdido and AbandonarLiga. A null league leaves the
	/// stored one unchanged; after OnAbandonar that is null, so ConfigurarElementos returns early.
	/// </summary>
	private void GetDatosLiga(ErrorRedBase error, Liga liga)
	{
		this.pnFullScreen.ShowLoading(false);
		if (!error.isOK)
		{
			ColaMensajes.EncolarMensajeBasicoServer(error);			
			this.OnVolver();			
		}		
		
		// Puede venir a null si no hay liga
		if (liga != null)
		{
			DatosJugador.Jugador.liga = liga;
			// Modificar el resultado de la liga para agilizar el calculo
			if (liga.idliga != 0)
			{
				// Preprocessing and standings run only for a nonzero idliga.
				DatosJugador.Jugador.liga.PreprocesarJornadas();
				DatosJugador.Jugador.liga.CalcularPosiciones();
			}
		}		
		
		this.ConfigurarElementos();
	}
	
	private void RecompensaRecogida(ErrorRedBase error, RecogidoPremioLiga resultado)
	{						
		Liga liga = DatosJugador.Jugador.liga;
		
		// Read before tocacopa is cleared below, since event names and the achievement check
		// depend on whether this was the cup.
		bool esPremioCopa = liga.tocacopa;
		
		if (!error.isOK || resultado == null)
		{
			ColaMensajes.EncolarMensajeBasicoServer(error);
			this.OnVolver();
			return;
		}			
		
		// Clearing both flags marks the rewards as taken, so the next layout shows the league
		// block.
		liga.premiospendientes = false;
		liga.tocacopa = false;											
		
		this.pnFullScreen.ShowLoading(false);
		
		if (premioRecogido != null)
		{								
			// Estadisticas
			if (premioRecogido.creditos > 0)
			{
				// Events are sent only for positive amounts, named for cup or league.
				GA.API.Design.NewEvent(esPremioCopa ? "DineroGanado:RecompensaCopa" : "DineroGanado:RecompensaLiga", premioRecogido.creditos);
			}
			if (premioRecogido.escudos > 0)
			{
				GA.API.Design.NewEvent(esPremioCopa ? "EscudosGanados:RecompensaCopa" : "EscudosGanados:RecompensaLiga", premioRecogido.escudos);
			}
			if (premioRecogido.fama > 0)
			{
				GA.API.Design.NewEvent(esPremioCopa ? "FamaGanada:RecompensaCopa" : "FamaGanada:RecompensaLiga", premioRecogido.fama);
			}
			if (premioRecogido.puntoshabilidad > 0)
			{
				GA.API.Design.NewEvent(esPremioCopa ? "PuntosHabilidadGanados:RecompensaCopa" : "PuntosHabilidadGanados:RecompensaLiga", premioRecogido.puntoshabilidad);
			}
				
			// Points are added locally first; if the server sends habilidades, that object
			// replaces the local one, added points included.
			DatosJugador.Jugador.habilidades.phabilidad += premioRecogido.puntoshabilidad;
			// Level before the reward, compared later with resultado.nivelsubido.
			int nivelprevio = DatosJugador.Jugador.recursos.nivel;
			
			// PHabilidad cambia
			if (resultado.habilidades != null)
				DatosJugador.Jugador.habilidades = resultado.habilidades;
	
			if (esPremioCopa)
			{
				GA.API.Design.NewEvent(liga.copa.posicion == 1 ? "CopaGanada" : "CopaSubcampeon", premioRecogido.creditos);
			}
				
			// Desbloquear achievement Liga Champion
			if (!esPremioCopa && liga.GetMio().posicion == 1)
			{
				MonoSingleton<SocialManager>.Instance.UnlockAchievementFromApis("achievement_league_champion", null);
			}			
			
			// Mostrar premio obtenido
			RecompensaMision pr = new RecompensaMision();
			pr.creditos = premioRecogido.creditos;
			pr.escudos = premioRecogido.escudos;
			pr.fama = premioRecogido.escudos; // desactivado en GUI
			pr.phabilidad = premioRecogido.puntoshabilidad;
			// Ascenso2 is checked first, so a double promotion wins over a single one.
			if (premioRecogido.Ascenso2)
				pr.subidaDivision = 2;
			else if (premioRecogido.Ascenso1)
				pr.subidaDivision = 1;
			// Muestra mensajes animados			
			ColaMensajes.EncolarMensajeRecompensasAnimadas(pr, (bool b) => {
				// Lanza anuncio si sube de nivel (Nivel > 1) o si gana PH
				if (premioRecogido.puntoshabilidad > 0 || nivelprevio < resultado.nivelsubido)
					AdManager.CheckInterstitial("SubidaNivel");
				else
					this.ConfigurarElementos();
			});
		}
		else
			this.ConfigurarElementos();
	}
	
	/// <summary>
	/// Lays out the screen from the stored league; without one it only logs.
	/// </summary>
	private void ConfigurarElementos()
	{
		Liga liga = DatosJugador.Jugador.liga;
		if (liga == null)
		{
			Debug.Log("No puedo hacer nada sin liga");
			return;
		}
		
		// Si hay ofertas, llama a ofertas primero
		if (liga.ofertaspendientes != null && liga.ofertaspendientes.Count > 0)
		{
			// Pending offers send the player to the offers scene, unless the league is finished
			// with prizes still pending, so collecting comes first.
			if (!liga.LigaAcabada || !liga.premiospendientes)
			{
				this.StartCoroutine(CambiarAOfertas());
				return;
			}
		}

		// tocacopa picks the block, so exactly one of the two is active.
		NGUITools.SetActive(this.bloquePanelesLiga.gameObject, !liga.tocacopa);
		NGUITools.SetActive(this.bloquePanelesCopa.gameObject, liga.tocacopa);						

		PanelLiga[] paneles = null;
		
		// Copa o Liga
		if (liga.tocacopa)
		{
			paneles = this.panelesCopa;			
		}
		else
		{
			paneles = this.panelesLiga;
		}
		
		// An empty array leaves before the title, button and backdrop are set.
		if (paneles.Length == 0)
		{
			Debug.Log("No tengo paneles");
			return;
		}						
		
		foreach (PanelLiga panel in paneles)
		{
			NGUITools.SetActive(panel.gameObject, true);
			panel.Asignar(DatosJugador.Jugador.liga, this);
		}						
		
		// Nombre
		if (liga.tocacopa)
		{
			// The cup title is a localized format taking the league title as {0}; if formatting
			// throws, the raw format text is shown.
			string formato = I18N.GetString("titulo_copa_formato");
			try
			{
				string nombreCopa = string.Format(formato, DatosJugador.Jugador.liga.titulo);
				formato = nombreCopa;
			}
			catch (Exception ex)
			{
				PRINOTRADebug.LogWarning("GUILigas: Formato Copa Incorrecto "+ex.Message);
			}
			
			this.lbNombreLiga.text = formato;
		}
		else
		{
			this.lbNombreLiga.text = DatosJugador.Jugador.liga.titulo;
		}
		
		// Panel abierto actualmente se reconfigura
		if (this._panelActual != null)
			this._panelActual.ConfigurarBotonJugar(this.btnJugar);
			

		if (liga.tocacopa)
		{
			this.ConfigFondoCopa();
		}
		else
		{
			this.ResetFondoEscena();
		}			
		
		this.pnFullScreen.ShowLoading(false);
		
		// Mensaje adicional si se entra en Copa la primera vez: Bienvenida
		if (liga.tocacopa && liga.copa.MostrarMensajeBienvenida)
		{
			ErrorRedBase bienvenida = Config.Localizacion.GetMensaje("ligas_copa_bienvenida");
			ColaMensajes.EncolarMensajeObtencionesMisiones(new Mision(){ titulo = bienvenida.titulo, texto = bienvenida.mensaje, novolverhome = true}, null, true);
			liga.copa.MostrarMensajeBienvenida = false;
		}
	}
	
	/// <summary>
	/// Waits until no level is loading, then has StateManager load the offers scene.
	/// </summary>
	private IEnumerator CambiarAOfertas()
	{
		while (Application.isLoadingLevel)
			yield return new WaitForEndOfFrame();
			
		StateManager.Instance.LoadLevel("Oferta");
	}
	
	#region Interfaz GUI en estado
	
	public void OnJugar()
	{
		this._panelActual.OnJugar();
	}
	
	/// <summary>
	/// pagina indexes the active array. Page 0 hides the banner and any other page shows it; an
	/// index outside the array only toggles the banner.
	/// </summary>
	public void OnCambiarPanel(int pagina)
	{
		PanelLiga[] paneles = null;
		
		if (pagina == 0)
			NGUITools.SetActive(this.ContenedorBanner, false);
		else
			NGUITools.SetActive(this.ContenedorBanner, true);
		
		// Copa o Liga
		if (DatosJugador.Jugador.liga.tocacopa)
		{
			paneles = this.panelesCopa;			
		}
		else
		{
			paneles = this.panelesLiga;
		}
		
		if (paneles.Length > 0 && pagina >= 0 && pagina < paneles.Length)
		{
			this._panelActual = paneles[pagina];
			
			// Boton Jugar
			this._panelActual.ConfigurarBotonJugar(this.btnJugar);
			
			this._panelActual.Actualizar();
		}
	}
	
	public void OnPremios()
	{
		Liga liga = DatosJugador.Jugador.liga;
		// Cup prizes or the current division's prizes, per tocacopa.
		this.pnPremios.AsignarPremios(liga.tocacopa ? liga.copa.premios: liga.divisionActual.premios, liga.tocacopa);		
		NGUITools.SetActive(this.pnPremios.gameObject, true);
		UtilidadesNGUI.PlayAllTweens(this.pnPremios.gameObject, true, true, 2);
	}
	
	public void OnRecogerMostrar()
	{
		// Premios final liga / final copa
		Liga liga = DatosJugador.Jugador.liga;
		// A finished league takes priority over a finished cup when both are set.
		if (liga.LigaAcabada)
		{			
			this.pnRecogerRecompensas.Asignar(liga.PremioGanado, liga.GetMio().posicion, false);
			NGUITools.SetActive(this.pnRecogerRecompensas.gameObject, true);
		}
		else if (liga.CopaAcabada)
		{			
			this.pnRecogerRecompensas.Asignar(liga.PremioCopaGanado, liga.copa.posicion, true);
			NGUITools.SetActive(this.pnRecogerRecompensas.gameObject, true);
		}
	}
	
	public void OnRecoger()
	{
		Liga liga = DatosJugador.Jugador.liga;
		
		if (liga.LigaAcabada)
		{
			// Stored before the request so the callback can report it; when neither is finished no
			// request is made.
			premioRecogido = liga.PremioGanado;
		}
		else if (liga.CopaAcabada)
		{
			premioRecogido = liga.PremioCopaGanado;
		}
			
		// Premios final liga / final copa
		if (liga.LigaAcabada || liga.CopaAcabada)
		{
			// The second argument is true only when collecting the cup prize, as !LigaAcabada
			// holds in that branch.
			this.StartCoroutine(UtilidadesRedLigas.RecogerRecompensas(
				liga.idliga, !liga.LigaAcabada, RecompensaRecogida));
			// Mostrar loading
			this.pnFullScreen.ShowLoading(true);
			this.pnRecogerRecompensas.Ocultar();
			NGUITools.SetActive(this.pnRecogerRecompensas.gameObject, false);			
		}
	}
	
	public void OnAbandonar()
	{
		// idliga is read before the league is cleared just below; the callback then stores
		// whatever the server returns.
		this.StartCoroutine(UtilidadesRedLigas.AbandonarLiga(DatosJugador.Jugador.liga.idliga,
			this.GetDatosLiga));
		// Reiniciar liga para forzar recargado de datos en home
		DatosJugador.Jugador.liga = null;
		this.pnFullScreen.ShowLoading(true);
	}
	
	public void OnReconfigurarForzado()
	{
		this.pnFullScreen.ShowLoading(false);
		this.ConfigurarElementos();
	}
	
	public void OnMostrarLoading()
	{
		this.pnFullScreen.ShowLoading(true);
	}
	
	// Para Twitter/Facebook compartir resultado liga asegurar que hay algo que compartir
	public void OnFacebook()
	{
		// Posts only for a finished league or cup. League text includes the player's position; cup
		// text picks a champion or runner-up template. If formatting throws, the unformatted
		// template is posted.
		Liga liga = DatosJugador.Jugador.liga;
		if (liga.LigaAcabada)
		{			
			string cuerpo = I18N.GetString("liga_facebook_cuerpo");
			
			try
			{
				cuerpo = string.Format(cuerpo, Config.Cuenta.codigosocio, Config.Cuenta.nombreusuario,
					liga.GetMio().posicion, liga.temporada, liga.titulo);			
				Debug.Log("Posteando a Facebook: "+cuerpo);
			}
			catch (Exception ex)
			{
				Debug.LogWarning("OnFacebook(Liga):FormatException "+ex.Message);
			}
			this.StartCoroutine(this.SendFacebook(cuerpo));
		}
		else if(liga.CopaAcabada)
		{
			string cuerpo = I18N.GetString(liga.copa.posicion == 1 ?
				"copa_facebook_cuerpo_campeon" : "copa_facebook_cuerpo_subcampeon");			
			try
			{
				cuerpo = string.Format(cuerpo, Config.Cuenta.codigosocio, Config.Cuenta.nombreusuario,
					liga.temporada, liga.titulo);
				Debug.Log("Posteando a Facebook: "+cuerpo);
			}
			catch (Exception ex)
			{
				Debug.LogWarning("OnFacebook(copa):FormatException "+ex.Message);
			}
			this.StartCoroutine(this.SendFacebook(cuerpo));
		}
		
	}
	
	public void OnTwitter()
	{
		Liga liga = DatosJugador.Jugador.liga;
		if (liga.LigaAcabada)
		{			
			string cuerpo = I18N.GetString("liga_tweet_cuerpo");
			
			try
			{
				cuerpo = string.Format(cuerpo, Config.Cuenta.codigosocio, Config.Cuenta.nombreusuario,
					liga.GetMio().posicion, liga.temporada, liga.titulo);			
				Debug.Log("Posteando a Twitter: "+cuerpo);
			}
			catch (Exception ex)
			{
				Debug.LogWarning("OnTwitter(Liga):FormatException "+ex.Message);
			}
			this.StartCoroutine(this.SendTweet(cuerpo));
		}
		else if(liga.CopaAcabada)
		{
			string cuerpo = I18N.GetString(liga.copa.posicion == 1 ?
				"copa_tweet_cuerpo_campeon" : "copa_tweet_cuerpo_subcampeon");			
			try
			{
				cuerpo = string.Format(cuerpo, Config.Cuenta.codigosocio, Config.Cuenta.nombreusuario,								
					liga.temporada, liga.titulo);
				Debug.Log("Posteando a Twitter: "+cuerpo);
			}
			catch (Exception ex)
			{
				Debug.LogWarning("OnTwitter(copa):FormatException "+ex.Message);
			}
			this.StartCoroutine(this.SendTweet(cuerpo));
		}
	}
	
	/// <summary>
	/// Waits for the Twitter manager to start, resets a failed or logged-off session to force a new
	/// login, and waits out authentication before tweeting. The flag and overlay are cleared in the
	/// tweet callback or on an auth failure.
	/// </summary>
	private IEnumerator SendTweet(string cuerpo)
	{
		if (!this._postingTwitter)
		{
			this._postingTwitter = true;
			pnFullScreen.ShowLoading(true);		
			
			while (!MonoSingleton<PRINOTRATwitterManager>.Instance.IsInitilized)
				yield return new WaitForEndOfFrame();
			
			// Asegura nuevo login en caso de error antiguo (para otro usuario por ejemplo)
			PRINOTRATwitterManager tw = MonoSingleton<PRINOTRATwitterManager>.Instance;
			if (tw.Status == PRINOTRATwitterManager.AuthStatus.FAILED 
				|| tw.Status == PRINOTRATwitterManager.AuthStatus.LOGGED_OFF)
			{
				tw.Reset();
			}
			
			while (tw.Status == PRINOTRATwitterManager.AuthStatus.AUTHENTICATING)
				yield return new WaitForEndOfFrame();
			
			if (tw.Status == PRINOTRATwitterManager.AuthStatus.FAILED)
			{
				ColaMensajes.EncolarMensajeBasico(I18N.GetString("tweet_fallido_titulo"), I18N.GetString("tweet_fallido_cuerpo"));
				this._postingTwitter = false;
				pnFullScreen.ShowLoading(false);
				yield break;
			}
				
			tw.Tweet(cuerpo, (bool success) => {				
				this._postingTwitter = false;
				pnFullScreen.ShowLoading(false);
				if (!success)
				{
					string titulo = "tweet_fallido_titulo";
					string mensaje = "tweet_fallido_cuerpo";
					
					// La notificacion con titulo y mensaje la hace el servidor si se envia OK
					ColaMensajes.EncolarMensajeBasico(I18N.GetString(titulo).ToUpper(), 
							I18N.GetString(mensaje));
				}
			});
		}
	}
	
	private IEnumerator SendFacebook(string cuerpo)
	{
		// With a post in progress or no platform support, the coroutine ends without doing
		// anything.
		if (!this._postingFacebook && PRINOTRAFacebookManager.Supported)
		{
			this._postingFacebook = true;
			this._facebookFailed = false;
			pnFullScreen.ShowLoading(true);
			
			PRINOTRAFacebookManager fb = MonoSingleton<PRINOTRAFacebookManager>.Instance;
			
			// En Android se debe poner aqui delegate , en IOS se hara en GUILogin al cargar
			fb.SetDelegateGameObject(this.gameObject);
			
			if (!fb.IsSessionValid)
			{
				fb.Login(false);	
			}
			
			// Each wait polls once per frame; a failure reported by a delegate ends it with an
			// error message.
			while (!fb.IsSessionValid)
			{								
				if(this._facebookFailed)
				{
					this._postingFacebook = false;
					pnFullScreen.ShowLoading(false);
					ColaMensajes.EncolarMensajeBasico(I18N.GetString("facebook_fallido_titulo"), I18N.GetString("facebook_fallido"));
					yield break;
				}
				
				yield return new WaitForEndOfFrame();				
			}
			
			if (!fb.CanWrite)
			{
				fb.RequestWritePermission();
			}
			
			while (!fb.CanWrite)
			{
				
				if(this._facebookFailed)
				{
					this._postingFacebook = false;
					pnFullScreen.ShowLoading(false);
					ColaMensajes.EncolarMensajeBasico(I18N.GetString("facebook_fallido_titulo").ToUpper(), 
																I18N.GetString("facebook_fallido"));
					yield break;
				}				
				yield return new WaitForEndOfFrame();
			}
			
			// _postingFacebook stays true until FacebookStatusPosted or a failure delegate clears
			// it, which ends the wait below.
			fb.PostMessage(cuerpo, FacebookStatusPosted);
			
			while (this._postingFacebook)
			{
				yield return new WaitForEndOfFrame();
			}
			
			this.pnFullScreen.ShowLoading(false);
			
			// Se usa titulo y mensaje del servidor en lugar de local
			if (this._facebookFailed)
			{
				ColaMensajes.EncolarMensajeBasico(I18N.GetString("facebook_fallido_titulo"), I18N.GetString("facebook_fallido"));
			}
			else			
			{
				ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("facebook_actualizado"));
			}
		}
	}
	
	// Delegates FacebookManager
	public void FacebookStatusPosted(bool success, object obj)
	{
		this._postingFacebook = false;
		this._facebookFailed = !success;
	}
	
	public void FacebookDidNotLogin()
	{
		this._postingFacebook = false;
		this._facebookFailed = true;
	}
	
	public void FacebookSessionInvalidated()
	{
		this._postingFacebook = false;
		this._facebookFailed = true;
	}
	
	/// <summary>
	/// Only clears the failure flag; posting state is left as is.
	/// </summary>
	public void FacebookSessionDidExtendToken()
	{
		this._facebookFailed = false;
	}
	
	public void FacebookError()
	{
		this._postingFacebook = false;
		this._facebookFailed = true;
	}	

	#endregion
	
	
	/// <summary>
	/// Cup look: trophies on; orbit camera at distance 0 from a pivot raised 0.6, turning 10
	/// degrees per second; fog in the cup colour; cup skybox and flag texture.
	/// </summary>
	private void ConfigFondoCopa()
	{
		NGUITools.SetActive(this.personalizacionCompeticiones.goTrofeos, true);
		
		// The orbit component and the flag object are looked up on first use and cached in
		// personalizacionCompeticiones; a missing one is skipped.
		if (this.personalizacionCompeticiones.orbCamara == null)
		{
			this.personalizacionCompeticiones.orbCamara = this.personalizacionCompeticiones.camGeneral.GetComponent<CamaraAutoOrbit>();
		}		
		CamaraAutoOrbit orb = this.personalizacionCompeticiones.orbCamara;
		if (orb != null)
		{
			orb.Distancia = 0;
			orb.Velocidad = 10;
			orb.Offset = new Vector3(0, 0.6f, 0);
		}
		
		RenderSettings.fog = true;
		RenderSettings.fogColor = this.personalizacionCompeticiones.colorNieblaCopa;
		
		RenderSettings.skybox = this.personalizacionCompeticiones.skyboxCopa;
		
		if (this.personalizacionCompeticiones.banderas == null)
		{
			this.personalizacionCompeticiones.banderas = GameObject.Find("Banderas personalizadas");
		}
		if (this.personalizacionCompeticiones.banderas != null)
		{
			this.personalizacionCompeticiones.banderas.GetComponent<Renderer>().material.mainTexture = this.personalizacionCompeticiones.banderasCopa;
		}
	}
	
	/// <summary>
	/// Default look that undoes ConfigFondoCopa: trophies off, orbit at distance 25 turning 2.5
	/// degrees per second with no offset, fog off, default skybox and flags.
	/// </summary>
	private void ResetFondoEscena()
	{
		NGUITools.SetActive(this.personalizacionCompeticiones.goTrofeos, false);
		
		if (this.personalizacionCompeticiones.orbCamara == null)
		{
			this.personalizacionCompeticiones.orbCamara = this.personalizacionCompeticiones.camGeneral.GetComponent<CamaraAutoOrbit>();
		}		
		CamaraAutoOrbit orb = this.personalizacionCompeticiones.orbCamara;
		if (orb != null)
		{
			orb.Distancia = 25f;
			orb.Velocidad = 2.5f;
			orb.Offset = Vector3.zero;
		}
		
		RenderSettings.fog = false;
		
		RenderSettings.skybox = this.personalizacionCompeticiones.skyboxDefault;
		
		if (this.personalizacionCompeticiones.banderas == null)
		{
			this.personalizacionCompeticiones.banderas = GameObject.Find("Banderas personalizadas");
		}
		if (this.personalizacionCompeticiones.banderas != null)
		{
			this.personalizacionCompeticiones.banderas.GetComponent<Renderer>().material.mainTexture = this.personalizacionCompeticiones.banderasDefault;
		}
	}	
}
