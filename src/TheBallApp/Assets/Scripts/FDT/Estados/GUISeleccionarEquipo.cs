using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Implementación del estado de seleccionar equipo.
/// </summary>
public class GUISeleccionarEquipo : GUIEstadoBase 
{
	/// <summary>
	/// Cámara para la escena.
	/// </summary>
	public Camera CamaraEscena;
	/// <summary>
	/// Cámara para el jugador.
	/// </summary>
	public Camera CamaraJugador;
	/// <summary>
	/// Personaje del jugador.
	/// </summary>
	public Character PersonajeJugador;
	/// <summary>
	/// Controles del jugador.
	/// </summary>
	public ControlesJugador ControlJugador;
	/// <summary>
	/// Selectores de equipo.
	/// </summary>
	public SelectorEquipo[] SelectoresEquipo;
	/// <summary>
	/// Oferta seleccionada.
	/// </summary>
	public Liga.OfertaEquipo OfertaSeleccionada
	{
		get { return _ofertaSeleccionada; }
		set
		{
			_ofertaSeleccionada = value;
			// The first premium offer ever assigned is kept in _ofertaPremiumMostrada and never
			// cleared here, so the "Mostrada" event is sent at most once per component. The accept
			// and reject handlers later read this field to report the premium offer as rejected.
			if (_ofertaPremiumMostrada == null)
			{
				if (_ofertaSeleccionada != null)
				{
					if (_ofertaSeleccionada.isPremium)
					{
						_ofertaPremiumMostrada = _ofertaSeleccionada;
						GA.API.Design.NewEvent("OfertaPremium:Mostrada:" + _ofertaSeleccionada.costeescudos, _ofertaSeleccionada.costeescudos);
					}
				}
			}
		}
	}
	/// <summary>
	/// Botón de aceptar.
	/// </summary>
	public GameObject BotonAceptar;
	/// <summary>
	/// Botón de cancelar.
	/// </summary>
	public GameObject BotonCancelar;
	/// <summary>
	/// Botón de atrás.
	/// </summary>
	public GameObject BotonAtras;
	/// <summary>
	/// Spinner de elegir equipo.
	/// </summary>
	public GameObject Spinner;
	/// <summary>
	/// Panel de ofertas por elección.
	/// </summary>
	public GameObject PanelOfertaMultiple;

	public GameObject PanelFader;

	/// <summary>
	/// Elementos mutables para Oferta premium
	/// </summary>
	public MutablesOfertaPremium ElementosMutablesOfertaPremium;
	/// <summary>
	/// Define si se está mostrando el mensaje de oferta premium.
	/// </summary>
	private bool mensajePremiumMostrado = false;

	#region Oferta Simple
	[System.Serializable]
	public class InfoOfertaSimple
	{
		/// <summary>
		/// Panel de la infoofertasimple
		/// </summary>
		public GameObject Panel;
		/// <summary>
		/// Label del nombre del equipo.
		/// </summary>
		public UILabel LabelNombre;
		/// <summary>
		/// Label de la división.
		/// </summary>
		public UILabel LabelDivision;
		/// <summary>
		/// Label de escudos.
		/// </summary>
		public UILabel LabelEscudos;
		/// <summary>
		/// Label de dinero.
		/// </summary>
		public UILabel LabelDinero;
		/// <summary>
		/// Label de temporadas.
		/// </summary>
		public UILabel LabelTemporadas;
		/// <summary>
		/// Label de posición.
		/// </summary>
		public UILabel LabelPosicion;
		/// <summary>
		/// Escudo.
		/// </summary>
		public UIEscudoConfigurable Escudo;
		/// <summary>
		/// Textura del país.
		/// </summary>
		public UIRemoteTexture TexturaPais;
		/// <summary>
		/// Panel de incrementos.
		/// </summary>
		public UIIncrementos bonusEquipo;
	}

	public InfoOfertaSimple PanelOfertaSimple;
	#endregion

	#region Equipo Actual
	/// <summary>
	/// Clase de Datos sobre el equipo actual en las ofertas.
	/// </summary>
	[System.Serializable]
	public class DatosEquipoActualEnOfertas
	{
		/// <summary>
		/// Panel de la infoofertasimple
		/// </summary>
		public GameObject Panel;
		/// <summary>
		/// Label del nombre del equipo.
		/// </summary>
		public UILabel LabelNombre;
		/// <summary>
		/// Label de la división.
		/// </summary>
		public UILabel LabelDivision;
		/// <summary>
		/// Label de posición.
		/// </summary>
		public UILabel LabelPosicion;
		/// <summary>
		/// Escudo.
		/// </summary>
		public UIEscudoConfigurable Escudo;
		/// <summary>
		/// Textura del país.
		/// </summary>
		public UIRemoteTexture TexturaPais;
		/// <summary>
		/// Panel de incrementos.
		/// </summary>
		public UIIncrementos bonusEquipo;
	}
	public DatosEquipoActualEnOfertas PanelEquipoActual;
	#endregion

	#region Standalone
	/// <summary>
	/// Especifica si el equipo es standalone.
	/// </summary>
	public bool Standalone;

	/// <summary>
	/// Ofertada seleccionada en modo Standalone.
	/// </summary>
	private Liga.OfertaEquipo _ofertaSeleccionada;
	/// <summary>
	/// Oferta premium mostrada.
	/// </summary>
	private Liga.OfertaEquipo _ofertaPremiumMostrada = null;
	#endregion
	/// <summary>
	/// Es simple, sabemos que hay sólo una oferta.
	/// </summary>
	private bool _ofertaSimple = false;

	private AsyncOperation _loadOp;

	/// <summary>
	/// Awake de GUISeleccionarEquipo
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		if (_loadOp == null)
		{
			// The press scene is loaded additively only once. SetImagenFotocol waits on this
			// operation before it looks for "prensa_panel_logo".
			_loadOp = Application.LoadLevelAdditiveAsync("Prensa_1");
		}
		foreach (SelectorEquipo sel in SelectoresEquipo)
		{
			// Each selector needs this back-reference so that it can call SeleccionarEquipo and
			// Deseleccionar.
			sel.Controlador = this;
		}
	}

	#region Ofertas modo creador
	private Liga.OfertaEquipo[] _ofertasEquipos = null;
	private bool _errorOfertas = false;

	public void LimpiarOfertas()
	{
		_ofertasEquipos = null;
		OfertaSeleccionada = null;
	}

	private void ActualizarBotones()
	{
		// In standalone mode _ofertasEquipos is only filled in the multiple view. While it stays
		// null, the offer count is treated as 1.
		int numeroOfertas = 1;
		if (_ofertasEquipos != null)
		{
			numeroOfertas = _ofertasEquipos.Length;
		}

		NGUITools.SetActive(BotonAceptar, OfertaSeleccionada != null);
		if (Standalone)
		{
			NGUITools.SetActive(BotonAtras, numeroOfertas > 1 && OfertaSeleccionada != null);
			NGUITools.SetActive(BotonCancelar, numeroOfertas == 1 && OfertaSeleccionada.rechazable == 1);
			if ((null != OfertaSeleccionada) && OfertaSeleccionada.isPremium)
			{
				NGUITools.SetActive(ElementosMutablesOfertaPremium.btnAceptar, OfertaSeleccionada != null && !OfertaSeleccionada.isPremium);
			}
			NGUITools.SetActive(ElementosMutablesOfertaPremium.btnAceptarEscudos, OfertaSeleccionada != null && OfertaSeleccionada.isPremium);
		}
	}

	private void SetupStandalone()
	{
		int numeroOfertas = DatosJugador.Jugador.liga.ofertaspendientes.Count;
		if (numeroOfertas <= 0)
		{
			PRINOTRADebug.LogWarning("GUIEquipoInicial: No hay ofertas iniciales");
		}
		if (numeroOfertas == 1)
		{
			OfertaSeleccionada = DatosJugador.Jugador.liga.ofertaspendientes[0];
		}
		// Any selected offer switches to the single-offer view. This happens when there is exactly
		// one pending offer, or when the player picked one from the multiple view, because
		// SeleccionarEquipo calls back into this method.
		if (OfertaSeleccionada == null)
		{
			_ofertaSimple = false;
		}
		else
		{
			_ofertaSimple = true;
		}
		if (_ofertaSimple)
		{
			NGUITools.SetActive(PanelOfertaSimple.Panel, true);
			NGUITools.SetActive(PanelOfertaMultiple, false);
			InfoOfertaSimple info = PanelOfertaSimple;
			info.LabelDinero.text = "+" + OfertaSeleccionada.creditos.ToString("N0");
			if (info.LabelEscudos != null)
			{
				info.LabelEscudos.text = "+" + OfertaSeleccionada.escudos.ToString("N0");
			}

			info.LabelPosicion.text = string.Format(I18N.GetString("oferta_formato_posicion"), OfertaSeleccionada.puesto.ToString());
			info.LabelDivision.text = string.Format(I18N.GetString("oferta_formato_division"), OfertaSeleccionada.nombredivision.ToString());
			info.LabelNombre.text = OfertaSeleccionada.datosequipo.datosbaseequipo.nombreequipo.ToString();
			// An offer from the team the account already has uses the "re" variants of the season
			// keys. More than one season picks the plural key; 1 or fewer picks the singular one.
			if (Config.Cuenta == null || OfertaSeleccionada.datosequipo.idequipo != Config.Cuenta.equipoactual.idequipo)
			{
				info.LabelTemporadas.text = string.Format(I18N.GetString(OfertaSeleccionada.temporadas > 1 ? "oferta_formato_portemporadas" : "oferta_formato_portemporada"), OfertaSeleccionada.temporadas.ToString()).ToUpper();
			}
			else
			{
				info.LabelTemporadas.text = string.Format(I18N.GetString(OfertaSeleccionada.temporadas > 1 ? "oferta_formato_reportemporadas" : "oferta_formato_reportemporada"), OfertaSeleccionada.temporadas.ToString()).ToUpper();
			}
			info.TexturaPais.LoadTexture(Config.CDN, OfertaSeleccionada.imagenpais);
			// An image crest is preferred over a JSON crest. If neither exists, the crest widget
			// keeps whatever it showed before.
			if (OfertaSeleccionada.datosequipo.datosbaseequipo.imagenescudo != null)
			{
				info.Escudo.Configurar(OfertaSeleccionada.datosequipo.datosbaseequipo.imagenescudo);
			}
			else if (OfertaSeleccionada.datosequipo.datosbaseequipo.jsonescudo != null)
			{
				info.Escudo.Configurar(OfertaSeleccionada.datosequipo.datosbaseequipo.jsonescudo);
			}
			else
			{
				Debug.LogWarning("GUIEquipoInicial:SetupStandalone: No pude configurar el escudo del equipo sencilo!");
			}
			Incremento incrementoActual = OfertaSeleccionada.datosequipo.bonusequipo;
			if (incrementoActual != null && info.bonusEquipo != null)
			{
				info.bonusEquipo.Configurar(incrementoActual);
			}
			var miequipo = DatosJugador.Jugador.liga.GetMio();
			// The current-team panel is shown only when the offer comes from a different team.
			if (miequipo.id != OfertaSeleccionada.datosequipo.idequipo && DatosJugador.Jugador != null && DatosJugador.Jugador.liga != null)
			{
				NGUITools.SetActive(PanelEquipoActual.Panel, true);
				PanelEquipoActual.LabelNombre.text = miequipo.datosbaseequipo.nombreequipo;
				PanelEquipoActual.LabelPosicion.text = string.Format(I18N.GetString("oferta_formato_posicion"), miequipo.posicion.ToString());
				PanelEquipoActual.LabelDivision.text = string.Format(I18N.GetString("oferta_formato_division"), DatosJugador.Jugador.liga.divisionActual.nombredivision);
				if (DatosJugador.Jugador.liga.imagenpais != null)
				{
					PanelEquipoActual.TexturaPais.LoadTexture(Config.CDN, DatosJugador.Jugador.liga.imagenpais);
				}
				PanelEquipoActual.Escudo.ConfigurarMiEscudo();
				Incremento actualIncrement = Config.Cuenta.equipoactual.bonusequipo;
				if (actualIncrement != null && PanelEquipoActual.bonusEquipo != null)
				{
					PanelEquipoActual.bonusEquipo.Configurar(actualIncrement);
				}
			}
			else
			{
				NGUITools.SetActive(PanelEquipoActual.Panel, false);
			}
			ActualizarJugador();
			//mostramos oferta premium.
			if (OfertaSeleccionada.isPremium)
			{
				ElementosMutablesOfertaPremium.AplicarOfertaPremium(OfertaSeleccionada);
				//muestra de mensaje premium.
				if (!mensajePremiumMostrado)
				{
					var mensaje = Config.Localizacion.GetMensaje("oferta_mensaje_oferta_premium");
					if (null != mensaje)
					{
						// A null format string is replaced by an empty one, because string.Format
						// throws on null.
						if (null == mensaje.mensaje)
						{
							mensaje.mensaje = string.Empty;
						}
						mensaje.mensaje = string.Format(mensaje.mensaje,
							OfertaSeleccionada.datosequipo.datosbaseequipo.nombreequipo,
							OfertaSeleccionada.costeescudos.ToString("N0"));
						ColaMensajes.EncolarMensajeBasicoServer(mensaje);
					}
				}
				//Seteado de imágen de fotocol. Quizá se deba cargar un avance previamente
				//para no malograr la experiencia de usuario.
				if (OfertaSeleccionada.datosequipo.datosbaseequipo.imagenescudo != null)
				{
					// Started by name so that RestaurarImagenFotocol can stop it by name. It is
					// only started when imagenescudo exists, because the coroutine reads its ruta
					// and version.
					StartCoroutine("SetImagenFotocol");
				}
			}
		}
		else
		{
			NGUITools.SetActive(PanelOfertaSimple.Panel, false);
			NGUITools.SetActive(PanelOfertaMultiple, true);
			_ofertasEquipos = DatosJugador.Jugador.liga.ofertaspendientes.ToArray();
			// Ordenamos por ID de equipo
			System.Array.Sort(_ofertasEquipos, (Liga.OfertaEquipo a,Liga.OfertaEquipo b) => {
				return a.datosequipo.idequipo.CompareTo(b.datosequipo.idequipo);
			});
			// Only the first three offers get a selector. Any extra offers are not shown, and
			// selectors beyond the offer count keep their previous Oferta.
			for (int i = 0; i < 3; ++i)
			{
				if (i < _ofertasEquipos.Length)
				{
					Liga.OfertaEquipo of = _ofertasEquipos[i];
					SelectoresEquipo[i].Oferta = of;
				}
			}

			NGUITools.SetActive(PanelEquipoActual.Panel, false);
			// Returning to the multiple view undoes the press logo and the premium styling from an
			// earlier single-offer view.
			RestaurarImagenFotocol();
			ElementosMutablesOfertaPremium.DesaplicarOfertaPremium();
		}
		ActualizarBotones();
		MostrarManager();
	}

	private void MostrarManager()
	{
		// The manager message is skipped entirely for the "balf" franchise.
		if (BALF_Settings.Instance.Franquicia != "balf")
		{
			if (null != OfertaSeleccionada)
			{
				//el ascenso tiene menos nivel de divisíón.
				string mensajeKeySeleccionado = string.Empty;
				int nivelActual = Config.Cuenta.equipoactual.niveldivision;
				int nivelNuevo = OfertaSeleccionada.datosequipo.niveldivision;
				// A lower niveldivision means a higher division. For example, going from current
				// level 3 to new level 2 selects "mensaje_manager_ascenso".
				if (nivelActual > nivelNuevo)
				{
					mensajeKeySeleccionado = "mensaje_manager_ascenso";
				}
				else if (nivelActual < nivelNuevo)
				{
					mensajeKeySeleccionado = "mensaje_manager_descenso";
				}
				else
				{
					mensajeKeySeleccionado = "mensaje_manager_permanencia";
				}
				// Each manager message is shown once per device. The flag is set only after the
				// message is queued. Any exception, including one from a missing message, is
				// logged and leaves the flag at 0, so the message is tried again next time.
				if (PlayerPrefs.GetInt("BALF:MensajeManager:" + mensajeKeySeleccionado, 0) == 0)
				{
					var mensaje = Config.Localizacion.GetMensaje(mensajeKeySeleccionado);
					try
					{
						var mensajeFormateado = string.Format(mensaje.mensaje, OfertaSeleccionada.datosequipo.datosbaseequipo.nombreequipo);
						mensaje.mensaje = mensajeFormateado;
						ColaMensajes.EncolarMensajeBasicoServer(mensaje);
						PlayerPrefs.SetInt("BALF:MensajeManager:" + mensajeKeySeleccionado, 1);
					}
					catch (Exception ex)
					{
						Debug.LogWarning("GUISeleccionarEquipo:MostrarManager: Format exception " + ex.Message);
					}
				}
			}
		}
	}

	private void GetOfertasIniciales(ErrorRedBase error, Liga.OfertaEquipo[] ofertas)
	{
		// The loading overlay is hidden on both outcomes. On error, only the flag is set; the
		// waiting coroutine sees it and stops.
		pnFullScreen.ShowLoading(false);
		if (error.isOK)
		{
			_ofertasEquipos = ofertas;
		}
		else
		{
			_errorOfertas = true;
			ColaMensajes.EncolarMensajeBasicoServer(error);
		}
	}

	private int ComparaEquipos(Liga.OfertaEquipo a, Liga.OfertaEquipo b)
	{
		return a.datosequipo.idequipo.CompareTo(b.datosequipo.idequipo);
	}

	private int GetIdLiga()
	{
		GUISeleccionarLiga sl = StateManager.Instance.GetComponentInChildren<GUISeleccionarLiga>();
		if (sl != null)
		{
			Liga.LigaInicial liga = sl.LigaSeleccionada;
			if (liga != null)
			{
				return liga.idliga;
			}
			else
			{
				PRINOTRADebug.LogError("GetIdLiga: No hay liga seleccionada");
			}
		}
		else
		{
			PRINOTRADebug.LogError("GetIdLiga: No existe GUISeleccionarLiga");
		}
		// Returns -1 when there is no league selector or no league is selected. The request is
		// still sent with this value.
		return -1;
	}

	private IEnumerator RutinaSetupCreador()
	{
		if (PanelOfertaSimple.Panel != null)
		{
			NGUITools.SetActive(PanelOfertaSimple.Panel, false);
		}
		NGUITools.SetActive(PanelOfertaMultiple, false);
		// Offers already fetched are reused when the state is re-entered. LimpiarOfertas forces a
		// new fetch.
		if (_ofertasEquipos == null)
		{
			pnFullScreen.ShowLoading(true);
			// No hay ofertas o se han limpiado
			_errorOfertas = false;
			// The error flag is cleared before the request. Otherwise an error left from an
			// earlier attempt would end the wait loop at once.
			StartCoroutine(UtilidadesRedRegistro.GetOfertasIniciales(GetIdLiga(), GetOfertasIniciales));
			while (_ofertasEquipos == null)
			{
				if (_errorOfertas)
				{
					// Las ofertas siguen a null; se vuelven a pedir al volver a entrar en el estado
					ActualizarBotones();
					yield break;
				}
				yield return new WaitForEndOfFrame();
			}
			NGUITools.SetActive(PanelOfertaMultiple, true);
			System.Array.Sort(_ofertasEquipos, ComparaEquipos);
			for (int i = 0; i < 3; ++i)
			{
				if (i < _ofertasEquipos.Length)
				{
					Liga.OfertaEquipo of = _ofertasEquipos[i];
					SelectoresEquipo[i].Oferta = of;
					// Selectors are reset only after a fresh fetch. Cached offers keep the
					// selector state they already had.
					SelectoresEquipo[i].Reset();
				}
			}
		}
		else
		{
			NGUITools.SetActive(PanelOfertaMultiple, true);
		}
		ActualizarBotones();
	}

	private void SetupCreador()
	{
		// Stopping and then starting by name means re-entering the state never leaves two loops
		// polling the same offers. StopCoroutine with a string only stops coroutines that were
		// started with the same string, so both calls must keep the name form.
		StopCoroutine("RutinaSetupCreador");
		StartCoroutine("RutinaSetupCreador");
	}
	#endregion



	/// <summary>
	/// Método invocado al comenzar el estado.
	/// </summary>
	public override void BeginState()
	{
		base.BeginState();
		// Clears a flag that an interrupted EquiparJugador could leave set. If it stayed set,
		// every later EquiparJugador would wait forever.
		_cargandoEquipamiento = false;
		CamaraEscena.enabled = true;
		CamaraJugador.enabled = true;
		ControlJugador.SetRotacion(0);
		pnFullScreen.OcultarFondo();
		NGUITools.SetActive(Spinner, false);
		PersonajeJugador.HidePartType("balon", true);
		if (Standalone)
		{
			GA.API.Design.NewEvent("OfertaLiga:Mostrada");
			SetupStandalone();
		}
		else
		{
			SetupCreador();
		}
	}

	/// <summary>
	/// Método invocado al terminar el estado.
	/// </summary>
	public override void EndState()
	{
		base.EndState();
		CamaraEscena.enabled = false;
		CamaraJugador.enabled = false;
	}

	private void OnAceptar()
	{
		if (OfertaSeleccionada == null)
		{
			return;
		}
		if (!Standalone)
		{
			StateManager.Instance.currentState = "GUIFirmaContrato";
		}
		else
		{
			// Sólo tenemos una oferta o esa oferta seleccionada no es rechazable
			if ((_ofertasEquipos == null || _ofertasEquipos.Length == 1) && OfertaSeleccionada.rechazable != 1)
			{
				// No hay confirmación
				OnAceptarRealmente(true);
			}
			else
			{
				// Mensaje de confirmación
				var mensaje = Config.Localizacion.GetMensaje("ligas_confirmaroferta");
				if (mensaje != null)
				{
					if (mensaje.mensaje == null)
					{
						mensaje.mensaje = string.Empty;
					}
					mensaje.mensaje = string.Format(mensaje.mensaje, OfertaSeleccionada.datosequipo.datosbaseequipo.nombreequipo);
					if (mensaje.titulo == null)
					{
						mensaje.titulo = string.Empty;
					}
					else
					{
						mensaje.titulo = mensaje.titulo.ToUpper();
					}
					ColaMensajes.EncolarMensajeBasicoServerConfirmacion(mensaje, OnAceptarRealmente);
				}
				else
				{
					// Error de localización o no configurada, simulamos que se ha aceptado la confirmación.
					Debug.Log("GUISeleccionarEquipo: No tengo mensaje de confirmación adecuado");
					// When the localized text is missing, the offer is accepted without
					// confirmation.
					OnAceptarRealmente(true);
				}
			}
		}
	}



	private void OnAceptarRealmente(bool aceptada)
	{
		if (!aceptada)
		{
			return;
		}

		if (OfertaSeleccionada == null)
		{
			return;
		}
		if (true == Standalone)
		{
			// If the shield cost exceeds the player's shields, only the shield purchase message is
			// queued and no request is sent.
			if (OfertaSeleccionada.costeescudos > DatosJugador.Jugador.recursos.escudos)
			{
				ColaMensajes.EncolarMensajeCompraEscudos();
			}
			else
			{
				StartCoroutine(UtilidadesRedLigas.SeleccionarOferta(OfertaSeleccionada.datosequipo.idequipo, true, OnAceptadaOferta));
				pnFullScreen.ShowLoading(true);
			}
		}
	}

	private void OnAceptadaOferta(ErrorRedBase err, Liga liga)
	{
		pnFullScreen.ShowLoading(false);
		if (!err.isOK)
		{
			ColaMensajes.EncolarMensajeBasicoServer(err);
		}
		else
		{
			// The account's team and the analytics events change only when the accepted offer is
			// for a different team. Accepting an offer from the current team skips all of this.
			if (Config.Cuenta.equipoactual.idequipo != OfertaSeleccionada.datosequipo.idequipo)
			{
				Config.Cuenta.equipoactual = OfertaSeleccionada.datosequipo;
				if (OfertaSeleccionada.isPremium)
				{
					int escudos = OfertaSeleccionada.costeescudos;
					GA.API.Design.NewEvent("EscudosGastados:OfertaEquipoPremium", escudos);
					GA.API.Design.NewEvent("OfertaPremium:Aceptada:" + escudos);
				}
				else 
					if (_ofertaPremiumMostrada != null)
				{
					GA.API.Design.NewEvent("OfertaPremium:Rechazada:" + _ofertaPremiumMostrada.costeescudos);
				}


				if (OfertaSeleccionada.creditos > 0)
				{
					GA.API.Design.NewEvent("DineroGanado:OfertaEquipo", OfertaSeleccionada.creditos);
				}

				if (OfertaSeleccionada.escudos > 0)
				{
					GA.API.Design.NewEvent("EscudosGanados:OfertaEquipo", OfertaSeleccionada.escudos);
				}
				if (Standalone)
				{
					GA.API.Design.NewEvent("OfertaLiga:Aceptada");
				}
			}

			Liga.ProcesarOfertas(liga);
			// The next launch of the state manager starts in GUILigas.
			PlayerPrefs.SetString("StateManager_InitialState", "GUILigas");
			var presentacion = StateManager.Instance.GetComponentInChildren<GUIPresentacionEquipo>();
			// Without a GUIPresentacionEquipo child, the flow goes straight to the Retos level.
			if (presentacion != null)
			{
				presentacion.Setup(Config.Cuenta.nombreusuario, OfertaSeleccionada.datosequipo.datosbaseequipo.nombreequipo, OfertaSeleccionada.datosequipo.niveldivision);
				StartCoroutine(Presentacion());
			}
			else
			{
				StateManager.Instance.LoadLevel("Retos");
			}
		}
	}

	private IEnumerator Presentacion()
	{
		CamaraJugador.enabled = false;
		NGUITools.SetActive(PanelFader, true);
		float t = UtilidadesNGUI.PlayAllTweens(PanelFader, true, true);
		// Waits for the fader tweens to finish, plus a 0.2 s margin, before changing state.
		yield return new WaitForSeconds(t + 0.2f);
		StateManager.Instance.currentState = "GUIPresentacionEquipo";
	}

	private void OnRechazarOferta(ErrorRedBase err, Liga liga)
	{
		pnFullScreen.ShowLoading(false);
		if (!err.isOK)
		{
			ColaMensajes.EncolarMensajeBasicoServer(err);
		}
		else
		{
			if (_ofertaPremiumMostrada != null)
			{
				GA.API.Design.NewEvent("OfertaPremium:Rechazada:" + _ofertaPremiumMostrada.costeescudos);
			}

			if (Standalone)
			{
				GA.API.Design.NewEvent("OfertaLiga:Rechazada");
			}
			Liga.ProcesarOfertas(liga);
			PlayerPrefs.SetString("StateManager_InitialState", "GUILigas");
			StateManager.Instance.LoadLevel("Retos");
		}
	}

	private void OnAtras()
	{
		if (!Standalone)
		{
			PersonajeJugador.LoadConfig();
			PersonajeJugador.HidePartType("balon", true);
			StateManager.Instance.currentState = "GUISeleccionarLiga";
		}
		else
		{
			var mensaje = Config.Localizacion.GetMensaje("ligas_rechazaroferta");
			if (mensaje != null)
			{
				if (mensaje.mensaje == null)
				{
					mensaje.mensaje = string.Empty;
				}
				mensaje.mensaje = string.Format(mensaje.mensaje, Config.Cuenta.equipoactual.datosbaseequipo.nombreequipo);
				if (mensaje.titulo == null)
				{
					mensaje.titulo = string.Empty;
				}
				else
				{
					mensaje.titulo = mensaje.titulo.ToUpper();
				}
				ColaMensajes.EncolarMensajeBasicoServerConfirmacion(mensaje, OnAtrasRealmente);
			}
			else
			{
				// Error de localización o no configurada, simulamos que se ha aceptado la confirmación.
				Debug.Log("GUISeleccionarEquipo: No tengo mensaje de confirmación adecuado");
				OnAtrasRealmente(true);
			}
		}
	}

	private void OnAtrasRealmente(bool aceptada)
	{
		if (!aceptada)
		{
			return;
		}

		PersonajeJugador.LoadConfig();
		PersonajeJugador.HidePartType("balon", true);
		if (Standalone)
		{
			// Rejecting is sent as selecting the current team with false.
			StartCoroutine(UtilidadesRedLigas.SeleccionarOferta(Config.Cuenta.equipoactual.idequipo, false, OnRechazarOferta));
			pnFullScreen.ShowLoading(true);
		}
	}

	private void ActualizarJugador()
	{
		if (OfertaSeleccionada != null && OfertaSeleccionada.datosequipo.equipacionoficial != null)
		{
			StartCoroutine(EquiparJugador(OfertaSeleccionada.datosequipo.equipacionoficial));
		}
		else
		{
			Debug.LogWarning("GUIEquipoInicial:ActualizarJugador. Equipamiento es null o no hay oferta!");
		}
	}

	/// <summary>
	/// Seleccionar la oferta de equipo.
	/// </summary>
	/// <param name="sel">Oferta de equipo seleccionada.</param>
	public void SeleccionarEquipo(SelectorEquipo sel)
	{
		if (!Standalone)
		{
			foreach (SelectorEquipo selec in SelectoresEquipo)
			{
				// In creator mode the other selectors are turned off first, so at most one
				// selector is active.
				if (selec != sel)
				{
					selec.Desactivar();
				}
			}
		}
		if (sel.Oferta != OfertaSeleccionada)
		{
			OfertaSeleccionada = sel.Oferta;
			ActualizarJugador();
			if (Standalone)
			{
				SetupStandalone();
			}
			else
			{
				sel.Activar();
				ActualizarBotones();
			}
		}
	}

	public void Deseleccionar()
	{
		OfertaSeleccionada = null;
		if (!Standalone)
		{
			foreach (SelectorEquipo selec in SelectoresEquipo)
			{
				selec.Desactivar();
			}
		}
		ActualizarJugador();
		if (Standalone)
		{
			SetupStandalone();
		}
		else
		{
			ActualizarBotones();
		}
	}


	private bool _cargandoEquipamiento = false;
	private IEnumerator EquiparJugador(Equipo equipo)
	{
		// Equipment loads run one at a time. A newer call waits here until the previous one
		// finishes, so fast reselection applies kits in order.
		while (_cargandoEquipamiento)
		{
			yield return new WaitForEndOfFrame();
		}
		_cargandoEquipamiento = true;
		NGUITools.SetActive(Spinner, true);
		CamaraJugador.enabled = false;
		// The character must be ready both before ShowFromEquipo and after it. The camera stays
		// off for the whole load, so a half-built model is never rendered.
		while (!PersonajeJugador.IsCharacterReady)
		{
			yield return new WaitForEndOfFrame();
		}
		PersonajeJugador.ShowFromEquipo(equipo);
		while (!PersonajeJugador.IsCharacterReady)
		{
			yield return new WaitForEndOfFrame();
		}
		PersonajeJugador.HidePartType("balon", true);
		NGUITools.SetActive(Spinner, false);
		CamaraJugador.enabled = true;
		_cargandoEquipamiento = false;
	}

	/// <summary>
	/// Método Update para la actualización del estado.
	/// </summary>
	public override void Update()
	{
		base.Update();
	}
	private Texture textFotocolbase;
	/// <summary>
	/// Waits for the additive press scene to load, then replaces the logo texture with the offer's
	/// crest. The callback ignores the request status.
	/// </summary>
	private IEnumerator SetImagenFotocol()
	{
		while (!_loadOp.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		GameObject panellogo = GameObject.Find("prensa_panel_logo");
		if (null != panellogo)
		{
			// The original texture is captured only once, so later calls cannot overwrite it with
			// a crest.
			if (null == textFotocolbase)
			{
				textFotocolbase = panellogo.GetComponent<Renderer>().material.mainTexture;
			}

			ImageManager.Instance.RequestImage(Config.CDN, OfertaSeleccionada.datosequipo.datosbaseequipo.imagenescudo.ruta,
				OfertaSeleccionada.datosequipo.datosbaseequipo.imagenescudo.version, true,
				delegate(ImageManager.RequestStatus status, Texture2D texture)
				{
					panellogo.GetComponent<Renderer>().material.mainTexture = texture;
				});
		}
		yield return null;
	}

	private void RestaurarImagenFotocol()
	{
		StopCoroutine("SetImagenFotocol");
		// If no texture was ever captured, the logo was never changed and there is nothing to
		// restore.
		if (null == textFotocolbase)
		{
			return;
		}
		GameObject panellogo = GameObject.Find("prensa_panel_logo");
		if (null != panellogo)
		{
			panellogo.GetComponent<Renderer>().material.mainTexture = textFotocolbase;
		}
	}
}

[System.Serializable]
public class MutablesOfertaPremium
{
	/// <summary>
	/// Imagen de la barra principal.
	/// </summary>
	public UITexture txBarraMain;
	/// <summary>
	/// Color para la barra principal.
	/// </summary>
	public Color clBarraMain;
	/// <summary>
	/// El número de temporadas.
	/// </summary>
	public UILabel lbTemporadas;
	/// <summary>
	/// Color para el label del número de temporadas.
	/// </summary>
	public Color clLabelTemporadas;
	/// <summary>
	/// Cuadro de bonuses de la oferta en cuestión.
	/// Si este valor no es null, se mostrará con textura diferente.
	/// </summary>
	public UITexture txCuadroBonuses;
	/// <summary>
	/// Cuadro de bonuses del equipo actual. Si este valor no es null,
	/// se mostrará con textura diferente.
	/// </summary>
	public UITexture txCuadroBonusesActual;
	/// <summary>
	/// Textura para txCuadroBonusesBack. En caso de ser null, no se aplicará la textura.
	/// </summary>
	public Texture2D txCuadroBonusesPremium;
	/// <summary>
	/// Efecto de flashes. En caso de ser null, este efecto se ignorará.
	/// </summary>
	public GameObject goEfectoFlashes;
	/// <summary>
	/// Botón de Aceptar Oferta Normal.
	/// </summary>
	public GameObject btnAceptar;
	/// <summary>
	/// Botón de Aceptar Oferta Premiun, debido a que cuesta escudos.
	/// </summary>
	public GameObject btnAceptarEscudos;
	/// <summary>
	/// Label de coste de la oferta premium.
	/// </summary>
	public UILabel lbCosteOfertaPremium;

	/// <summary>
	/// These colors have a value only after the first Aplicar call. Later calls keep the original
	/// colors instead of storing the premium ones.
	/// </summary>
	private Color? clBarraMainBack;
	private Color? clLabelTemporadasBack;
	public Texture txCuadroBonusesPremiumBack;

	/// <summary>
	/// Aplica las texturas y elementos correspondientes a la oferta premium.
	/// </summary>
	public void AplicarOfertaPremium(Liga.OfertaEquipo OfertaSeleccionada)
	{

		//guardamos el color antiguo de la barraMain.
		if (!clBarraMainBack.HasValue)
		{
			clBarraMainBack = txBarraMain.color;
		}
		txBarraMain.color = clBarraMain;
		//guardamos el color antiguo de lbTemporadas
		if (!clLabelTemporadasBack.HasValue)
		{
			clLabelTemporadasBack = lbTemporadas.color;
		}
		lbTemporadas.color = clLabelTemporadas;
		if ((txCuadroBonuses != null) && (txCuadroBonusesPremium != null))
		{
			//guardamos la textura antigua
			if (txCuadroBonusesPremiumBack == null)
			{
				txCuadroBonusesPremiumBack = txCuadroBonuses.mainTexture;
			}
			txCuadroBonuses.mainTexture = txCuadroBonusesPremium;
		}
		if ((txCuadroBonusesActual != null) && (txCuadroBonusesPremium != null))
		{
			//guardamos la textura antigua
			if (txCuadroBonusesPremiumBack == null)
			{
				txCuadroBonusesPremiumBack = txCuadroBonusesActual.mainTexture;
			}
			txCuadroBonusesActual.mainTexture = txCuadroBonusesPremium;
		}
		if (goEfectoFlashes != null)
		{
			NGUITools.SetActive(goEfectoFlashes, true);
		}
		//ajustamos el mensaje del botón.
		lbCosteOfertaPremium.text = OfertaSeleccionada.costeescudos.ToString("N0");
	}

	/// <summary>
	/// Restores only what Aplicar changed. Parts that were never captured are left as they are, and
	/// the flashes effect is always turned off.
	/// </summary>
	public void DesaplicarOfertaPremium()
	{
		//ajustamos la imagen de la barra main.
		if (clBarraMainBack.HasValue)
		{
			txBarraMain.color = clBarraMainBack.Value;
		}
		//ajustamos la imagen del lblTemporadas
		if (clLabelTemporadasBack.HasValue)
		{
			lbTemporadas.color = clLabelTemporadasBack.Value;
		}
		//textura del cuadro de bonuses de la oferta.
		if ((null != txCuadroBonuses) && (null != txCuadroBonusesPremiumBack))
		{
			txCuadroBonuses.mainTexture = txCuadroBonusesPremiumBack;
		}
		//textura del cuadro de bonuses del equipo actual.
		if ((null != txCuadroBonusesActual) && (null != txCuadroBonusesPremiumBack))
		{
			txCuadroBonusesActual.mainTexture = txCuadroBonusesPremiumBack;
		}
		//Efecto de flashes de la oferta.
		if (null != goEfectoFlashes)
		{
			NGUITools.SetActive(goEfectoFlashes, false);
		}
	}
}
