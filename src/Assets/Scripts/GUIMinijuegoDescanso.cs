/*
 * Runs the rest mini-game screen through three states: choosing one of three rest lengths, waiting
 * at night for the chosen time to pass, and resolving once morning returns. Choosing an option
 * sends a start request. Update watches esperandoPeticion, and once the player data no longer
 * reports pending requests it advances the state, sets the end time and schedules a local
 * notification. The static horafinal and indiceElegido outlive the screen, so BeginState resumes
 * in the waiting state with the night backdrop whenever horafinal still has a value. Finishing by
 * waiting or by paying shields marks the current career job finished, clears horafinal and returns
 * to the city.
 */
using System;
using System.Collections;

public class GUIMinijuegoDescanso : GUIEstadoBase
{
	/// <summary>
	/// Each option block shows cost, duration and skill points from the config. ConfigInterface
	/// resets the blocks and then enables, disables or highlights each one according to the state.
	/// </summary>
	public BloqueOpcionMinijuegoDescanso bloqueCorto;
	public BloqueOpcionMinijuegoDescanso bloqueMedio;
	public BloqueOpcionMinijuegoDescanso bloqueLargo;
	public UIPanelAlpha goDia;
	public UIPanelAlpha goNoche;
	public UnityEngine.GameObject btnAcelerar;
    public UILabel lbAcelerar;
	public UnityEngine.GameObject btnConcluir;
    public UILabel lbRestante;

    /// <summary>
    /// Set when a server request has been issued. Update acts on a state transition only when this
    /// is true and the player data is no longer resolving requests, then clears it.
    /// </summary>
    bool esperandoPeticion = false;
    EstadosMinijuegoDescanso estado;
	
    TipoTrabajoCarrera infoTrabajo;
    ConfigMinijuegoDescanso config;

    /// <summary>
    /// Static so the chosen rest's end time survives leaving and reopening the screen; having a
    /// value means a rest is in progress.
    /// </summary>
    static public DateTime? horafinal;
    /// <summary>
    /// Static index of the chosen option. It is compared with the config's indicecorto, indicemedio
    /// and indicelargo to highlight a block and to pick the finish-now cost.
    /// </summary>
    static public int indiceElegido;
    /// <summary>
    /// Seconds of the chosen option, kept until Update turns the confirmed request into horafinal.
    /// </summary>
    int segundosElegidos;

    public GUIMinijuegoDescanso()
    {
    }
    private enum EstadosMinijuegoDescanso
    {
        eligiendo,
        esperando,
        resolviendo
    }

    public override void BeginState()
    {
        base.BeginState();

		// The config is read again from the current job's extra data each time the state begins,
		// so the block labels show the values currently held for the job.
		this.infoTrabajo = DatosJugador.Jugador.carrera.GetInfoTrabajo();
		this.config = this.infoTrabajo.DatosExtraToObject<ConfigMinijuegoDescanso>();
		this.ConfigInfoBloques();
		lbAcelerar.text = "0";

		if (GUIMinijuegoDescanso.horafinal.HasValue)
		{
			this.SetNoche();
			this.estado = (EstadosMinijuegoDescanso.esperando);
		}
		else
		{
			this.SetDia();
            this.lbRestante.text = string.Format("BAL:02");
            this.estado = (GUIMinijuegoDescanso.EstadosMinijuegoDescanso.eligiendo);
		}
		this.ConfigInterface();
        esperandoPeticion = false;
    }

	private void ConfigInfoBloques()
	{
		// Each duration becomes a TimeSpan of whole seconds so it can use the short display
		// format; for example, 3600 seconds is one hour.
		var segs = new TimeSpan(0, 0, config.segundoscorto);
		bloqueCorto.lbCoste.text = config.costecorto.ToString();
		bloqueCorto.lbCabecera.text = segs.ToStringFormatShort();
		bloqueCorto.lbPuntosGanados.text = config.puntoshabilidadcorto.ToString();

		segs = new TimeSpan(0, 0, config.segundosmedio);
		bloqueMedio.lbCoste.text = config.costemedio.ToString();
		bloqueMedio.lbCabecera.text = segs.ToStringFormatShort();
		bloqueMedio.lbPuntosGanados.text = config.puntoshabilidadmedio.ToString();

		segs = new TimeSpan(0, 0, config.segundoslargo);
		bloqueLargo.lbCoste.text = config.costelargo.ToString();
		bloqueLargo.lbCabecera.text = segs.ToStringFormatShort();
		bloqueLargo.lbPuntosGanados.text = config.puntoshabilidadlargo.ToString();
	}

	private void ConfigInterface()
	{
		this.bloqueCorto.Reset();
		this.bloqueMedio.Reset();
		this.bloqueLargo.Reset();

		// Reset shows every button and background first; each branch then hides what does not
		// apply to that state.
		switch (this.estado)
		{
			case EstadosMinijuegoDescanso.eligiendo:
				this.ConfigEleccion();
				break;
			case EstadosMinijuegoDescanso.esperando:
				this.ConfigEspera();
				break;
			case EstadosMinijuegoDescanso.resolviendo:
				this.ConfigResolucion();
				break;
		}
	}
    private void ConfigEleccion()
    {
		Carrera carrera = DatosJugador.Jugador.carrera;
		// Seconds left until the career day ends. An option is offered only if it fits strictly
		// inside that time: with 1000 seconds left, a 1200-second option is disabled and a
		// 900-second one stays enabled.
		double finTimeSecs = (carrera.tiempos.findia - System.DateTime.Now).TotalSeconds;

		this.bloqueCorto.Enabled(finTimeSecs > config.segundoscorto);
		this.bloqueMedio.Enabled(finTimeSecs > config.segundosmedio);
		this.bloqueLargo.Enabled(finTimeSecs > config.segundoslargo);

        // When even the short rest no longer fits, a notice is queued and the state manager is
        // sent back to the city.
        if(finTimeSecs <= config.segundoscorto)
        {
            ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("aviso_carrera_tiempoinsuficientedescansos"));
            StateManager.Instance.currentState = "GUICiudad";
        }

        NGUITools.SetActive(btnAcelerar, false);
        NGUITools.SetActive(btnConcluir, false);
    }
	private void ConfigEspera()
	{
		this.bloqueCorto.Resaltar(GUIMinijuegoDescanso.indiceElegido == this.config.indicecorto);
		this.bloqueMedio.Resaltar(GUIMinijuegoDescanso.indiceElegido == this.config.indicemedio);
		this.bloqueLargo.Resaltar(GUIMinijuegoDescanso.indiceElegido == this.config.indicelargo);

		NGUITools.SetActive(btnAcelerar, true);
		// Shield cost to finish at once: the short or medium finish cost when the stored index
		// matches that option, otherwise the long one.
		int coste = GUIMinijuegoDescanso.indiceElegido == this.config.indicecorto ? this.config.costeacabarcorto : (GUIMinijuegoDescanso.indiceElegido == this.config.indicemedio ? this.config.costeacabarmedio : this.config.costeacabarlargo);
		this.lbAcelerar.text = coste.ToString();

		NGUITools.SetActive(btnConcluir, false);
	}
	private void ConfigResolucion()
	{
		this.bloqueCorto.Resaltar(GUIMinijuegoDescanso.indiceElegido == this.config.indicecorto);
		this.bloqueMedio.Resaltar(GUIMinijuegoDescanso.indiceElegido == this.config.indicemedio);
		this.bloqueLargo.Resaltar(GUIMinijuegoDescanso.indiceElegido == this.config.indicelargo);

		NGUITools.SetActive(btnAcelerar, false);
		NGUITools.SetActive(btnConcluir, true);
	}
	public void OnEmpezarCorto()
	{
		// The start handlers act only while choosing, so taps during waiting or resolving do
		// nothing.
		if (this.estado == EstadosMinijuegoDescanso.eligiendo)
		{
			this.OnEmpezarJuego(this.config.segundoscorto, this.config.costecorto, this.config.indicecorto, this.config.costecorto);
            GA.API.Design.NewEvent("Minijuego:Descanso:Corto", config.costecorto);
		}
    }
	public void OnEmpezarMedio()
	{
		if (this.estado == EstadosMinijuegoDescanso.eligiendo)
		{
			this.OnEmpezarJuego(this.config.segundosmedio, this.config.costemedio, this.config.indicemedio, this.config.costemedio);
            GA.API.Design.NewEvent("Minijuego:Descanso:Medio", config.costemedio);
		}
	}
	public void OnEmpezarLargo()
	{
		if (this.estado == EstadosMinijuegoDescanso.eligiendo)
		{
			this.OnEmpezarJuego(this.config.segundoslargo, this.config.costelargo, this.config.indicelargo, this.config.costelargo);
            GA.API.Design.NewEvent("Minijuego:Descanso:Largo", config.costelargo);
		}
	}
	public void OnEmpezarJuego(int tiempo, int energia,int indice,int coste)
	{
		// Energy is checked locally before the request is sent; without enough, a recharge prompt
		// is queued instead.
		if (DatosJugador.Jugador.recursos.energiaactual >= coste)
		{
	        Carrera carrera = DatosJugador.Jugador.carrera;
	        double finTimeSecs = (carrera.tiempos.findia - System.DateTime.Now).TotalSeconds;
	        if(finTimeSecs <= config.segundoscorto) {
				ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("aviso_carrera_tiempoinsuficientedescansos"));
			}

			// The chosen index goes to the server as a string. The state change itself waits until
			// Update sees that the request has finished.
			DatosJugador.IniciarTrabajo(energia, indice.ToString());
			this.esperandoPeticion = true;
			this.segundosElegidos = tiempo;
			GUIMinijuegoDescanso.indiceElegido = indice;
			// Waits until Update clears esperandoPeticion, then highlights the chosen block and
			// shows the speed-up button with its cost.
			base.StartCoroutine(RutinaConfigOnEspera());
		}
		else
		{
			ColaMensajes.EncolarMensajeRecargaEnergia();
		}
    }

    IEnumerator RutinaConfigOnEspera()
    {
        while (esperandoPeticion)
            yield return new UnityEngine.WaitForEndOfFrame();

        ConfigEspera();
    }

	public void OnAcabar()
	{
		// Scoring with zeros completes the rest. Setting esperandoPeticion lets Update, in the
		// resolving state, mark the job finished and leave once the request is done.
		DatosJugador.PuntuarTrabajo(0, 0);
		esperandoPeticion = true;
        GA.API.Design.NewEvent("Minijuego:Descanso:Completar");
    }

	public void OnAcelerar()
	{
		// The confirmation dialog calls OnRealmenteAcelerar with the player's answer.
		ColaMensajes.EncolarMensajeBasicoServerConfirmacion(Config.Localizacion.GetMensaje("confirmacion_acelerardescanso"), OnRealmenteAcelerar);
	}
	public void OnRealmenteAcelerar(bool aceptado)
	{
		if(aceptado == false)
			return;

		// Speeding up applies only while waiting, because the state may have moved on while the
		// dialog was open.
		if (this.estado != EstadosMinijuegoDescanso.esperando)
			return;

		int coste = GUIMinijuegoDescanso.indiceElegido == this.config.indicecorto ? this.config.costeacabarcorto : (GUIMinijuegoDescanso.indiceElegido == this.config.indicemedio ? this.config.costeacabarmedio : this.config.costeacabarlargo);
		// This cost is paid in shields, while starting a rest costs energy.
		if (DatosJugador.Jugador.recursos.escudos >= coste)
		{
			// After completion is requested, Update's waiting branch marks the job finished,
			// clears horafinal, cancels the notification and exits.
			DatosJugador.CompletarDescanso();
			esperandoPeticion = true;
            GA.API.Design.NewEvent("Minijuego:Descanso:CompletarPagando", coste);
            GA.API.Design.NewEvent("EscudosGastados:AcelerarDescanso", coste);
        }
        else
		{
            ColaMensajes.EncolarMensajeCompraEscudos();
        }
    }

    public void OnSalir()
    {
        StateManager.Instance.currentState = "GUICiudad";
    }

	public override void Update()
	{
		base.Update();

		// Transitions run only after a request was issued and the player data reports no pending
		// requests, so each server reply is handled once.
		if (esperandoPeticion && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
		{
			switch (this.estado)
			{
				case EstadosMinijuegoDescanso.eligiendo:
                    this.estado = EstadosMinijuegoDescanso.esperando;
                    // The end time is measured from when the reply is handled, not from when the
                    // button was pressed.
                    horafinal = System.DateTime.Now.AddSeconds(segundosElegidos);
					this.ConfigInterface();
					this.Anochecer();
                    // The local notification fires after the same number of seconds. Both
                    // finishing branches cancel it by its id.
                    PRINOTRA.PushMsgManager.PushLocalNotification(segundosElegidos, "balf_carrera_descanso", I18N.GetString("carrera_descanso_notificacionlocal"), string.Empty);
					break;
				case EstadosMinijuegoDescanso.esperando:
					TrabajoCarreraAsignado trabajoactual = DatosJugador.Jugador.carrera.getTrabajoActual();
					this.estado = (GUIMinijuegoDescanso.EstadosMinijuegoDescanso.eligiendo);
					trabajoactual.terminado = true;
					GUIMinijuegoDescanso.horafinal = null;
                    PRINOTRA.PushMsgManager.ClearLocalNotificationWithId("balf_carrera_descanso");
                    this.OnSalir();
					break;
				case EstadosMinijuegoDescanso.resolviendo:
					TrabajoCarreraAsignado trabajoactual2 = DatosJugador.Jugador.carrera.getTrabajoActual();
					trabajoactual2.terminado = true;

					GUIMinijuegoDescanso.horafinal = null;

					this.OnSalir();
                    PRINOTRA.PushMsgManager.ClearLocalNotificationWithId("balf_carrera_descanso");
                    break;
			}
			this.esperandoPeticion = false;
		}

		// Per-frame work: while choosing, the options that still fit in the day are checked again;
		// while waiting, the countdown is refreshed.
		switch (this.estado)
		{
			case EstadosMinijuegoDescanso.eligiendo:
				this.ConfigEleccion();
				break;
			case EstadosMinijuegoDescanso.esperando:
				// Relies on horafinal having a value whenever the state is waiting; BeginState and
				// the choosing transition both set the state only alongside such a value.
				TimeSpan restante = GUIMinijuegoDescanso.horafinal.Value - System.DateTime.Now;
				if (restante > TimeSpan.Zero)
				{
					// Shows total minutes with three digits and the leftover seconds; for example,
					// 125 seconds left shows 002:05.
					this.lbRestante.text = string.Format("{0:D3}:{1:D2}", (int)restante.TotalMinutes, restante.Seconds);
				}
				else
				{
					this.lbRestante.text = string.Format("{0:D3}:{1:D2}", 0, 0);
				}
				// Once time is up, the state becomes resolving, the interface shows the conclude
				// button and the scene fades back to day.
				if (restante <= TimeSpan.Zero)
				{
					this.estado = EstadosMinijuegoDescanso.resolviendo;
					this.ConfigInterface();
					this.Amanecer();
				}
				break;
			case EstadosMinijuegoDescanso.resolviendo:
				break;
		}
	}

	private void SetDia()
	{
		this.goDia.alpha = 1f;
		this.goNoche.alpha = 0f;
		NGUITools.SetActive(this.goDia.gameObject, true);
		NGUITools.SetActive(this.goNoche.gameObject, false);
	}
	private void SetNoche()
	{
		this.goDia.alpha = 0f;
		this.goNoche.alpha = 1f;
		NGUITools.SetActive(this.goDia.gameObject, false);
		NGUITools.SetActive(this.goNoche.gameObject, true);
	}

	private void Anochecer()
	{
		base.StartCoroutine(Transicion(false));
	}
	private void Amanecer()
	{
		base.StartCoroutine(Transicion(true));
	}
	/// <summary>
	/// Cross-fades the day and night panels over about two seconds. It first snaps both panels to
	/// the starting side and activates both, then moves their alphas linearly each frame, so
	/// halfway through (curr 1 of 2) both are 0.5. The buttons stay hidden during the fade, and
	/// ConfigInterface restores the right ones at the end.
	/// </summary>
	public IEnumerator Transicion(bool aDia)
	{
		NGUITools.SetActive(btnAcelerar, false);
		NGUITools.SetActive(btnConcluir, false);
		float tiempo = (float)2.0;
		float curr = (float)0.0;
		if (aDia)
		{
			this.SetNoche();
		}
		else
		{
			this.SetDia();
		}
		NGUITools.SetActive(this.goDia.gameObject, true);
		NGUITools.SetActive(this.goNoche.gameObject, true);
		while (curr < tiempo)
		{
			float currAlpha = UnityEngine.Mathf.Lerp((float)1.0, (float)0.0, curr / tiempo);
			this.goDia.alpha = (aDia ? ((float)1.0 - currAlpha) : currAlpha);
			this.goNoche.alpha = (aDia ? currAlpha : ((float)1.0 - currAlpha));
			yield return new UnityEngine.WaitForEndOfFrame();
			// Frame time is added after the yield, so the loop stops once about two seconds have
			// passed, and the final SetDia or SetNoche snaps the alphas to exactly 1 and 0.
			curr += UnityEngine.Time.deltaTime;
		}
		if (aDia)
		{
			this.SetDia();
		}
		else
		{
			this.SetNoche();
		}
		this.ConfigInterface();
	}
	/// <summary>
	/// One option block. Reset shows both background and button, Enabled toggles only the button,
	/// and Resaltar shows the background only on the chosen block and always hides the button.
	/// </summary>
	[Serializable]
	public class BloqueOpcionMinijuegoDescanso
	{
		public UnityEngine.GameObject go;
		public UILabel lbCoste;
		public UILabel lbCabecera;
		public UISprite spFondo;
		public UILabel lbPuntosGanados;
		public UnityEngine.GameObject goBoton;
				
		public void Reset()
		{
			NGUITools.SetActive(this.spFondo.gameObject, true);
			NGUITools.SetActive(this.goBoton, true);
		}
		public void Enabled(bool activo)
		{
			NGUITools.SetActive(this.goBoton, activo);
		}
		public void Resaltar(bool resalte)
		{
			NGUITools.SetActive(this.spFondo.gameObject, resalte);
			NGUITools.SetActive(this.goBoton, false);
		}
	}
}
