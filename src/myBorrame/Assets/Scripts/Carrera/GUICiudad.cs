using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUICiudad : GUIEstadoBase
{
	public GameObject VentanaAsignar;
	public List<ControladorTipoTrabajo> controlesDragables;
	public List<WidgetListadoAsignable> elementosAsignacionConfigurados;
	public GameObject btnContinuar;
	public GameObject lbTipAsignar;
	private bool procesandoAsignacion = false;
	private bool esperandoRecogida = false;

	private bool trabajoAcabado = true;

	private bool bloquearCrono = false;

	public GameObject bloqueTrabajosHoy;
	public WidgetsBloquePartido bloquePartidoHoy;

	public GameObject bloqueTrabajosAyer;
	public WidgetsBloquePartido bloquePartidoAyer;

	public WidgetsBloquePartido bloquePartidoManana;

	public UILabel lbSemanaActual;
	public UILabel lbDiaManana;
	public UILabel lbDiaActual;
	public UILabel lbDiaAyer;
	public UILabel lbTiempoRestante;

	public List<WidgetListadoAsignable> elementosAsignacionActuales;
	public List<WidgetListadoAsignable> elementosAsignacionAyer;

	public GameObject btnRecoger;
	public GameObject btnRecogerDesactivado;

	public UIBloqueRecompensas recompensasAcumuladas;
	public UIBloqueRecompensas blRecompensasRecogidas;

	public GameObject plRecompensasRecogidas;
	public UILabel lbMensajeRecompensasRecogidas;
	public UILabel lbCosteSalto;
	public GameObject plSubidaNivel;
	public EfectosSubidaNivel SubidaNivel;
	public GameObject plMejoraPuntos;

	public GameObject goJugador;
	public Camera CamaraJugador;

	public UITweener VentanaAnimada;
	public UIAlphaFader FaderMapa;

	//Variables para los efectos
	public UIEfectosRecompensasCarrera efRecompensas;

	private static RecompensaTrabajo recompensasVisualizadas = null;


	//Audios
	public AudioClip RemoveSound;
	public AudioClip AddSound;

	public override void BeginState()
	{
		base.BeginState();
		Init();

		//Empieza la musica
		MusicManager.Instance.StartBackGroundMusic();
	}

	private void Init()
	{
		Carrera carrera = DatosJugador.Jugador.carrera;

		//Si la jornada esta resuelta, directamente pasamos a la ventana de carrera
		if (carrera.jornadaresuelta)
		{
			StateManager.Instance.currentState = typeof(GUICarrera).Name;
			return;
		}

		//Configuramos el bloque central
		NGUITools.SetActive(bloqueTrabajosHoy, !carrera.TocaPartido());
		NGUITools.SetActive(bloquePartidoHoy.goRaiz, carrera.TocaPartido());

		NGUITools.SetActive(bloqueTrabajosAyer, !carrera.AyerTocaPartido());
		NGUITools.SetActive(bloquePartidoAyer.goRaiz, carrera.AyerTocaPartido());

		NGUITools.SetActive(bloquePartidoManana.goRaiz, carrera.MananaTocaPartido());
		if (carrera.TocaPartido())
		{
			bloquePartidoHoy.Config(carrera.proximoenfrentamiento.rival);
		}

		if (carrera.MananaTocaPartido())
		{
			bloquePartidoManana.Config(carrera.proximoenfrentamiento.rival);
		}

		RellenarAsignadosAyerYHoy();

		//Si nos quedan trabajos o es un partido
		if (carrera.TenemosAsignacion() || carrera.TocaPartido())
		{
			NGUITools.SetActive(VentanaAsignar, false);
		}
		else
			OnAsignar();

		lbSemanaActual.text = I18N.GetString("carrera_semanasformat").ToUpper() + " " + carrera.tiempos.semana;
		// Yesterday wraps within the 1..7 week: dia 1 gives 0, which becomes 7.
		int dia = carrera.tiempos.dia - 1;
		dia = dia <= 0 ? 7 : dia;
		lbDiaAyer.text = I18N.GetString("carrera_dia" + dia + "format").ToUpper();
		lbDiaActual.text = I18N.GetString("carrera_dia" + carrera.tiempos.dia + "format").ToUpper();
		// Tomorrow wraps the same way: dia 7 gives 8, which becomes 1.
		int diaSiguiente = carrera.tiempos.dia + 1;
		diaSiguiente = diaSiguiente > 7 ? 1 : diaSiguiente;
		lbDiaManana.text = I18N.GetString("carrera_dia" + diaSiguiente + "format").ToUpper();

		// recompensasVisualizadas is static, so it outlives this state. It is set from the server
		// total only when null, that is, on first entry or after a day change or a resolved
		// jornada. Otherwise trabajoAcabado is raised so ProcesoEfectos animates the rewards of
		// jobs finished since the last visit.
		if (recompensasVisualizadas == null)
		{
			recompensasVisualizadas = carrera.recompensaAcumulada;
		}
		else
			trabajoAcabado = true;
		recompensasAcumuladas.Configurar(recompensasVisualizadas, false, 0,0);


		//Mostramos la ventana
		NGUITools.SetActive(FaderMapa.gameObject, true);
		FaderMapa.FadeFromCurrent(true, 0, VentanaAnimada.duration, true);

		// Started by name so that StopCoroutine("ProcesoEfectos") in InterrumpirEfectosRecompensas
		// can stop it; Unity only stops a coroutine by name if it was started by name.
		StartCoroutine("ProcesoEfectos");
	}

	public void RellenarAsignadosAyerYHoy()
	{
		Carrera carrera = DatosJugador.Jugador.carrera;

		//HOY
		//Tenemos trabajos asignados?
		if (carrera.TenemosAsignacion())
		{
			int i = 0;
			//Para cada trabajo asignado, buscamos su widget correspondiente y lo configuramos
			bool primeroLibre = false;
			foreach (TrabajoCarreraAsignado trabajo in carrera.trabajosasignados)
			{
				//Si no esta terminado y no hemos usado el primero libre
				if (!trabajo.terminado && !primeroLibre)
				{
					elementosAsignacionActuales[i].Activar(trabajo, true);
					primeroLibre = true;
				}
				else
				{
					elementosAsignacionActuales[i].Activar(trabajo, false);
				}
				i++;
			}

			//El resto hasta 5 puestos marcados en el interfaz se desactivan
			for (int j = i; j < elementosAsignacionActuales.Count; ++j)
			{
				elementosAsignacionActuales[j].Bloquear();
			}
		}
		else
		{
			//Todos los trabajos deben quedar desactivados
			foreach (WidgetListadoAsignable widget in elementosAsignacionActuales)
			{
				widget.Desactivar();
			}
		}

		//AYER
		//Tenemos trabajos asignados ayer?
		if (carrera.trabajosasignadosprevios != null && carrera.trabajosasignadosprevios.Count > 0)
		{
			int i = 0;
			//Para cada trabajo asignado, buscamos su widget correspondiente y lo configuramos
			foreach (TrabajoCarreraAsignado trabajo in carrera.trabajosasignadosprevios)
			{
				elementosAsignacionAyer[i].Activar(trabajo, false);
				i++;
			}

			//El resto hasta 5 puestos marcados en el interfaz se desactivan
			for (int j = i; j < elementosAsignacionAyer.Count; ++j)
			{
				elementosAsignacionAyer[j].Bloquear();
			}
		}
		else
		{
			//Todos los trabajos deben quedar desactivados
			foreach (WidgetListadoAsignable widget in elementosAsignacionAyer)
			{
				widget.Desactivar();
			}
		}


		// Exactly one of the two collect buttons is visible, depending on whether every job is
		// completed.
		NGUITools.SetActive(btnRecoger, carrera.TrabajosCompletados());
		NGUITools.SetActive(btnRecogerDesactivado, !carrera.TrabajosCompletados());
	}

	private void OnCerrar()
	{
		//Cambiamos de estado
		StateManager.Instance.currentState = typeof(GUICarrera).Name;

		VentanaAnimada.Toggle();
		VentanaAnimada.eventReceiver = null;
	}

	public override void EndState()
	{
		base.EndState();

		InterrumpirEfectosRecompensas();
	}


	#region ASIGNACION

	public void OnAsignar()
	{
		NGUITools.SetActive(VentanaAsignar, true);

		//Ponemos los palos que quedan libres
		//Obtenemos los libres para el dia de hoy
		int n = elementosAsignacionConfigurados.Count;
		int libresTrabajo = DatosJugador.Jugador.carrera.countavailableworks;
		
		Debug.Log("Numero de trabajos permitidos este dia " + libresTrabajo);
		//Desactivamos los les sobran
		for (int i = 0; i < elementosAsignacionConfigurados.Count; i++)
		{
			// The first libresTrabajo slots are left empty and usable, the rest are blocked; with
			// 0 free jobs every slot is blocked.
			if (i < libresTrabajo)
			{
				elementosAsignacionConfigurados[i].Desactivar();
			}
			else
			{
				elementosAsignacionConfigurados[i].Bloquear();
			}
		}

	    foreach (ControladorTipoTrabajo controlador in controlesDragables)
	    {
	        controlador.Configurar(lbTipAsignar.transform.position);
	    }

	    NGUITools.SetActive(btnContinuar, false);
		NGUITools.SetActive(lbTipAsignar, true);
	}

	public void OnMandarAsignacion()
	{
	    OnMandarAsignacionRandom();
	}

    public void OnMandarAsignacionRandom()
	{
	    int libresTrabajo = DatosJugador.Jugador.carrera.countavailableworks;
	    List<TrabajoCarreraAsignado> lista = new List<TrabajoCarreraAsignado>();
	    // Job t gets entry t of this fixed rotation, cast to TiposTrabajo; with 3 free slots the
	    // types are 1, 4, 2. libresTrabajo must not exceed 8, the length of the table.
	    int[] trabajos = new int[8] {1, 4, 2, 3, 1, 4, 2, 3};
	    for (int t = 0; t < libresTrabajo; t++)
	    {
	        lista.Add(new TrabajoCarreraAsignado() { tipo = (Carrera.TiposTrabajo) trabajos[t] });
	    }
		// Update waits for ResolviendoPeticiones to clear and then closes the window. The clock
		// stays blocked meanwhile, so a day change cannot fire while the assignment request is
		// pending.
		procesandoAsignacion = true;
		bloquearCrono = true;
		DatosJugador.AsignarTrabajos(lista);
	}

	public void OnCerrarAsignacion()
	{
		NGUITools.SetActive(VentanaAsignar, false);
		RellenarAsignadosAyerYHoy();
	}

	public void OnAgregarTrabajo(TrabajoDrag trabajo)
	{
		//Buscamos un libre
		WidgetListadoAsignable w = elementosAsignacionConfigurados.Find(el => el.libre && !el.bloqueado);

		//Si no hay libre no hacemos nada
		if (w == null) return;

		//Sonido
		if (AddSound != null)
		{
			NGUITools.PlaySound(AddSound);
		}

		//En caso contrario ponemos un trabajo en ese hueco y actualizamos el número de trabajos
		w.Activar(trabajo);

		//Actualizamos los tipos de trabajo posibles
		foreach (ControladorTipoTrabajo controlador in controlesDragables)
		{
			controlador.Desactivar(trabajo);
		}

		//Si no quedan huecos libres que no esten bloqueados, el boton continuar se muestra
		bool continuar = elementosAsignacionConfigurados.TrueForAll(el => !el.libre || el.bloqueado);
		NGUITools.SetActive(btnContinuar, continuar);
		NGUITools.SetActive(lbTipAsignar, false);

	}

	public void OnRemoveLast()
	{

		//Buscamos el ultimo trabajo agregado
		WidgetListadoAsignable w = elementosAsignacionConfigurados.FindLast((el) => !el.libre );


		//Si no hay usado no hacemos nada
		if (w == null) return;

		//Sonido
		if (RemoveSound != null)
		{
			NGUITools.PlaySound(RemoveSound);
		}

		//Restauramos uno del tipo del trabajo que hemos perdido 
		foreach (ControladorTipoTrabajo controlador in controlesDragables)
		{
			// Only the first controller whose type matches gets its element back, hence the break.
			if (w.tipo == controlador.tipo)
			{
				controlador.RecargarElemento();
				break;
			}
		}
		//Desactivamos el elemento
		w.Desactivar();
		//Actualizamos los tipos de trabajo posibles
		//Si no quedan huecos libres que no esten bloqueados, el boton continuar se muestra
		NGUITools.SetActive(btnContinuar, false);
		// The tip comes back only when every slot is empty again.
		bool vacio = elementosAsignacionConfigurados.TrueForAll(el => el.libre);
		NGUITools.SetActive(lbTipAsignar, vacio);

	}

	#endregion


	public void OnRecoger()
	{
		Carrera carrera = DatosJugador.Jugador.carrera;

		if (carrera.TrabajosCompletados())
		{
			DatosJugador.RecogerRecompensas();
			esperandoRecogida = true;
			bloquearCrono = true;
		}
		else
		{
			ErrorRedBase error = Config.Localizacion.GetMensaje("aviso_carrera_completarantesderecoger");
			ColaMensajes.EncolarMensajeBasicoServer(error);
		}
	}

	public void DebugAvanzarDia()
	{
		DatosJugador.Jugador.carrera.SaltarDia();
		Init();
	}

	#region TRABAJOS

	public IEnumerator IrAMinijuego(string minijuego)
	{
		//Ocultamos la ventana
		VentanaAnimada.PlayReverse();
		VentanaAnimada.eventReceiver = null;
		float t = VentanaAnimada.duration;

		NGUITools.SetActive(FaderMapa.gameObject, true);
		FaderMapa.Fade(true, 0, 1, t, false);

		yield return new WaitForSeconds(VentanaAnimada.duration);

		//Cambiamos de estado
		StateManager.Instance.currentState = minijuego;

		VentanaAnimada.Toggle();
	}

	public void OnRelizarTrabajo()
	{
		//Si esta el boton de recoger no podemos hacer nada
		if (btnRecoger.activeInHierarchy) return;

		//Si tenemos algun trabajo pendiente
		if (!DatosJugador.Jugador.carrera.TrabajosCompletados())
		{
			//Si tenemos alguno asignado
			if (DatosJugador.Jugador.carrera.TenemosAsignacion())
			{
				//Paramos la música
				MusicManager.Instance.StopBackgroundMusic();
				switch (DatosJugador.Jugador.carrera.getTrabajoActual().tipo)
				{
					case Carrera.TiposTrabajo.equipo:
						StartCoroutine(IrAMinijuego(typeof(GUIMinijuegoEquipo).Name));
						break;

					case Carrera.TiposTrabajo.jackpot:
						StartCoroutine(IrAMinijuego(typeof(GUIMinijuegoTragaperras).Name));
						break;

					case Carrera.TiposTrabajo.medios:
						StartCoroutine(IrAMinijuego(typeof(GUIMinijuegoMedios).Name));
						break;

					case Carrera.TiposTrabajo.entrenar:
						StartCoroutine(IrAMinijuego(typeof(GUIMinijuegoEntrenamiento).Name));
						break;

					case Carrera.TiposTrabajo.descanso:
						StartCoroutine(IrAMinijuego(typeof(GUIMinijuegoDescanso).Name));
						break;
				}
			    return;
			}

			//Si no tenemos nada asignado y ya hemos completado los trabajos vamos a por lo que sea
			if (!DatosJugador.Jugador.carrera.TocaPartido() || DatosJugador.Jugador.carrera.jornadaresuelta)
			{
				
				OnAsignar();
				OnMandarAsignacionRandom();

				//Vamos a esperar por si acaso y luego vemos que has asignado
				StartCoroutine(EsperaAsignacion());
			}

		}
		else
		{
			OnAsignar();
			OnMandarAsignacionRandom();

			//Vamos a esperar por si acaso y luego vemos que has asignado
			StartCoroutine(EsperaAsignacion());

		}
	}

	/// <summary>
	/// Polls once per second until the server reply gives an assignment, then opens the minigame
	/// for the current job.
	/// </summary>
	private IEnumerator EsperaAsignacion()
	{
		while (true)
		{
			yield return new WaitForSeconds(1);
			if (DatosJugador.Jugador.carrera.TenemosAsignacion())
				break;
		}
		switch (DatosJugador.Jugador.carrera.getTrabajoActual().tipo)
		{
			case Carrera.TiposTrabajo.equipo:
				StartCoroutine(IrAMinijuego(typeof(GUIMinijuegoEquipo).Name));
				break;

			case Carrera.TiposTrabajo.jackpot:
				StartCoroutine(IrAMinijuego(typeof(GUIMinijuegoTragaperras).Name));
				break;

			case Carrera.TiposTrabajo.medios:
				StartCoroutine(IrAMinijuego(typeof(GUIMinijuegoMedios).Name));
				break;

			case Carrera.TiposTrabajo.entrenar:
				StartCoroutine(IrAMinijuego(typeof(GUIMinijuegoEntrenamiento).Name));
				break;
		}
	}


	public void OnEmpezarPartido()
	{
		Carrera carrera = DatosJugador.Jugador.carrera;

		// Without a rival there is nothing to start; the state stays as it is.
		if (carrera.proximoenfrentamiento == null)
		{
			Debug.LogError("No tengo rival para un enfrentamiento de carrera");
			return;
		}
		Retos.LimpiarDatos();
		Retos.isDeCarrera = true;
		Retos.energiaTrabajo = carrera.proximoenfrentamiento.costeenergia;
		Retos.RivalSeleccionado = carrera.proximoenfrentamiento.rival;

		//Call de initial state
		PlayerPrefs.SetString("StateManager_InitialState", typeof(GUISeleccionarRival).Name);
		StateManager.Instance.LoadLevel(typeof(Retos).Name);
	}

	#endregion

	public override void Update()
	{
		base.Update();

		//Esperamos a que lleguen los datos de lo que se ha asignado
		if (procesandoAsignacion && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
		{
			OnCerrarAsignacion();
			procesandoAsignacion = false;
			bloquearCrono = false;
		}

		//Esperamos a que confime la recogida de trabajos
		if (esperandoRecogida && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
		{
			esperandoRecogida = false;
			bloquearCrono = false;

			// Once the jornada is resolved, the static rewards are dropped and the clock stays
			// blocked, so no day change replaces the collected-rewards panel while it is shown.
			if (DatosJugador.Jugador.carrera.jornadaresuelta)
			{
				recompensasVisualizadas = null;
				bloquearCrono = true;
				AjustarWidgetsRecompensas();
			}
		}

		ConfigurarCronometro();
	}

	public void ConfigurarCronometro()
	{
		//Si es necesario blocquear el cronometro... no lo hacemos
		if (bloquearCrono)
			return;

		Carrera carrera = DatosJugador.Jugador.carrera;

		//Configuramos el cronometro
		TimeSpan tiempo = carrera.tiempos.findia - DateTime.Now;
		if (tiempo <= TimeSpan.Zero)
		{
			//Cambiamos de dia
			ErrorRedBase error = Config.Localizacion.GetMensaje(carrera.TocaPartido() ? "aviso_carrera_tiempocumplidopartido" : "aviso_carrera_tiempocumplido");
			ColaMensajes.EncolarMensajeBasicoServer(error);
			carrera.CambiarDia();

			recompensasVisualizadas = null;
			//Cambiamos de estado
			StateManager.Instance.currentState = typeof(GUICarrera).Name;

		}
		// TimeSpan.Hours excludes whole days; 1 h 5 min 9 s shows as "01:05:09".
		lbTiempoRestante.text = string.Format("{0:D2}:{1:D2}:{2:D2}", tiempo.Hours, tiempo.Minutes, tiempo.Seconds);
	}

	public void AjustarWidgetsRecompensas()
	{
		RecompensaTrabajo rt =  DatosJugador.Jugador.carrera.recompensaAcumulada;
		RecompensaMision rm= new RecompensaMision();
		rm.creditos = rt.creditos;
		rm.fama = rt.fama;
		rm.energia = rt.energia;
		rm.phabilidad = rt.phabilidad;
		rm.tickets = rt.tickets;
		// With nothing to animate, the panel is shown at once; otherwise it is shown from the
		// animated message's callback.
		if (rm.NumRecompensas <= 0)
		{
			ReallyAjustarWidgetsRecompensas();
			return;
		}

		ColaMensajes.EncolarMensajeRecompensasAnimadas(rm, delegate(bool a)
		{
			ReallyAjustarWidgetsRecompensas();
			return;
		});

	}

	private void ReallyAjustarWidgetsRecompensas()
	{
		Carrera carrera = DatosJugador.Jugador.carrera;

		NGUITools.SetActive(plRecompensasRecogidas, true);

		lbMensajeRecompensasRecogidas.text = I18N.GetString("carrera_recompensarecogida").ToUpper();
		TimeSpan tiempo = carrera.tiempos.findia - DateTime.Now;
		// The warning with the remaining time is added only while the day has not ended.
		if (tiempo > TimeSpan.Zero)
		{
			string tiempoString = string.Format("{0:D2}:{1:D2}:{2:D2}", tiempo.Hours, tiempo.Minutes, tiempo.Seconds);
			string advertencia = I18N.GetString("carrera_recompensarecogida_advertencia").ToUpper();
			advertencia = string.Format(advertencia, tiempoString);
			lbMensajeRecompensasRecogidas.text += "\n\n" + advertencia;
		}

		UtilidadesNGUI.PlayAllTweens(plRecompensasRecogidas, true);

		lbCosteSalto.text = string.Empty;

		//Configuramos las recompensas
		blRecompensasRecogidas.Configurar(DatosJugador.Jugador.carrera.recompensaAcumulada, true, 0, 0);
	}

	public void OnCerrarRecompensasPagando()
	{
		OnCerrarMensajeRecompensas(true, false);
	}

	public void OnCerrarRecompensas()
	{
		OnCerrarMensajeRecompensas(false, false);
	}
	public void OnCerrarMensajeRecompensas(bool paga, bool recargavideo)
	{
		// The video path always reaches AnimarCerrarRecompensa as paid, whatever paga holds.
		if (recargavideo)
		{
			StartCoroutine(AnimarCerrarRecompensa(true, true));
			return;
		}
		//Comprobamos que si paga tiene escudos
		if (paga && DatosJugador.Jugador.recursos.escudos < Config.Configuracion.costedesbloqueodiacarrera)
		{
			ColaMensajes.EncolarMensajeCompraEscudos();
			return;
		}
		StartCoroutine(AnimarCerrarRecompensa(paga, recargavideo));
	}

	public void OnCerrarMensajeRecarga()
	{
		// The message calls OnCerrarMensajeRecompensas back with its own paga and recargavideo
		// values.
		ColaMensajes.EncolarMensajeRecargaDia(OnCerrarMensajeRecompensas);
	}

	private IEnumerator AnimarCerrarRecompensa(bool paga, bool recargavideo)
	{
		NGUITools.SetActive(PanelGUI, false);

		//Si ha recargado con video, avisamos del exito
		if (paga && recargavideo)
		{
			ErrorRedBase error = Config.Localizacion.GetMensaje("recarga_dia_carrera_exito");
			ColaMensajes.EncolarMensajeBasicoServer(error);
		}
		UtilidadesNGUI.PlayAllTweens(plRecompensasRecogidas, false);
		// Gives the closing tweens of the panel time to play before it is hidden.
		yield return new WaitForSeconds(1.2f);

		if (paga)
		{
			// Paying with escudos goes through DatosJugador; the video reload skips the day
			// locally. Either way the state change waits for pending requests.
			if (!recargavideo)
				DatosJugador.SaltarDiaCarrera();
			else DatosJugador.Jugador.carrera.SaltarDia();

			while (DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
			{

				yield return new WaitForEndOfFrame();
			}
		}

		NGUITools.SetActive(plRecompensasRecogidas, false);

		//Cambiamos de estado
		StateManager.Instance.currentState = typeof(GUICarrera).Name;
	}

	#region SUBIDA DE NIVEL

	public void AjustarWidgetsSubidaNivel()
	{
		NGUITools.SetActive(plSubidaNivel, true);
		NGUITools.SetActive(PanelGUI, false);

		StartCoroutine(AnimarNivel());
	}

	private IEnumerator AnimarNivel()
	{

		SubidaNivel.gameObject.SetActive(true);
		SubidaNivel.PanelesFS = pnFullScreen;
		// Points scale with levels gained: 3 points per level and a rise from 4 to 6 give 6.
		SubidaNivel.PuntosHabilidad = Config.Configuracion.puntoshabilidadnivel * (SubidaNivel.NivelNuevo - SubidaNivel.NivelAntiguo);
		SubidaNivel.Play();

		yield break;
	}

	public void OnEndLevelup()
	{
		SubidaNivel.ResetStatus();
		SubidaNivel.gameObject.SetActive(false);
		AjustarWidgetsHabilidades();
	}

	public void AjustarWidgetsHabilidades()
	{
		AdManager.CheckInterstitial("SubidaNivel");
		NGUITools.SetActive(plSubidaNivel, true);
		NGUITools.SetActive(plMejoraPuntos, true);
		NGUITools.SetActive(PanelGUI, false);
		plMejoraPuntos.BroadcastMessage("Reactivar");

		//Mostramos el personaje y activamos su camara
		pnFullScreen.MostrarFondoNegroAlpha();
		pnFullScreen.ActivarDestello(false);
		NGUITools.SetActive(goJugador, true);
		Character c = goJugador.GetComponentInChildren<Character>();
		if (c != null)
		{
			c.StopIdle();
			c.GoIdle();
			c.GetComponent<ControlesJugador>().SetRotacion(180);
		}
		//Activamos camara solo aqui y despues lo desactivamos ( si lo hacemos en el Start, todas las camaras quedan desactivadas )
		CamaraJugador.enabled = true;
	}

	//Cuando se pulsa boton continuar despues de subir de nivel
	public void OnContinuar()
	{
		//Ocultamos fondo
		pnFullScreen.OcultarFondo();
		pnFullScreen.ActivarDestello(false);
		//Desactivamos el goJugador
		NGUITools.SetActive(goJugador, false);
		//Desactivamos la camara del jugador
		CamaraJugador.enabled = false;

		NGUITools.SetActive(plSubidaNivel, false);

		//Cambiamos de estado
		StateManager.Instance.currentState = typeof(GUICarrera).Name;

	}

	#endregion

	#region EFECTOS

	private IEnumerator ProcesoEfectos()
	{
		while (true)
		{
			//Comprobamos si tenemos trabajos pendientes con recompensas no procesadas
			if (trabajoAcabado)
			{
				if (DatosJugador.Jugador.carrera.trabajosasignados != null)
				{
					int nTrabajo = 0;
					foreach (TrabajoCarreraAsignado trabajo in
						DatosJugador.Jugador.carrera.trabajosasignados)
					{
						// Only jobs whose reward is present and not yet animated are handled.
						// nTrabajo advances for every job, so it keeps matching the widget row of
						// that job.
						if (!trabajo.recompensaProcesada && trabajo.recompensa != null)
						{
							if (trabajo.recompensa.creditos > 0)
							{
								//Preparamos el efecto y animamos la linea
								efRecompensas.SetupTweener
								(
									efRecompensas.twPositionCreditos,
									elementosAsignacionActuales[nTrabajo].recompensasObtenidas.Creditos,
									recompensasAcumuladas.Creditos
								);
								// Waits for the line tween plus 0.1 s, so the line is hidden only
								// after it arrives.
								yield return new WaitForSeconds(efRecompensas.twPositionCreditos.duration + 0.1f);
								//Desactivamos tweener de la linea de recompensa
								efRecompensas.DesactivarEfectos();
								//Mostramos el efecto de suma de creditos y actualizamos el bloque de recompensas
								UIEffect.PresetAnimacionSubiendo
								(
									recompensasAcumuladas.lbCreditos,
									"+" + trabajo.recompensa.creditos, 20, true,
									recompensasAcumuladas.lbCreditos.color
								);
								// The displayed total grows step by step, so it lags the server
								// total until every job is processed.
								recompensasVisualizadas.creditos += trabajo.recompensa.creditos;
								recompensasAcumuladas.Configurar(recompensasVisualizadas, false, 0,0);

							}

							if (trabajo.recompensa.fama > 0)
							{
								//Preparamos el efecto y animamos la linea
								efRecompensas.SetupTweener
								(
									efRecompensas.twPositionFama,
									elementosAsignacionActuales[nTrabajo].recompensasObtenidas.Fama,
									recompensasAcumuladas.Fama
								);
								yield return new WaitForSeconds(efRecompensas.twPositionFama.duration + 0.1f);
								//Desactivamos tweener de la linea de recompensa
								efRecompensas.DesactivarEfectos();
								//Mostramos el efecto de suma de creditos y actualizamos el bloque de recompensas
								UIEffect.PresetAnimacionSubiendo
								(
									recompensasAcumuladas.lbFama,
									"+" + trabajo.recompensa.fama, 20, true,
									recompensasAcumuladas.lbFama.color
								);
								recompensasVisualizadas.fama += trabajo.recompensa.fama;
								recompensasAcumuladas.Configurar(recompensasVisualizadas, false, 0,0);
							}

							if (trabajo.recompensa.phabilidad > 0)
							{
								//Preparamos el efecto y animamos la linea
								efRecompensas.SetupTweener
								(
									efRecompensas.twPositionPHabilidad,
									elementosAsignacionActuales[nTrabajo].recompensasObtenidas.PuntosHabilidad,
									recompensasAcumuladas.PuntosHabilidad
								);
								yield return new WaitForSeconds(efRecompensas.twPositionPHabilidad.duration + 0.1f);
								//Desactivamos tweener de la linea de recompensa
								efRecompensas.DesactivarEfectos();
								//Mostramos el efecto de suma de creditos y actualizamos el bloque de recompensas
								UIEffect.PresetAnimacionSubiendo
								(
									recompensasAcumuladas.lbPuntosHabilidad,
									"+" + trabajo.recompensa.phabilidad, 20, true,
									recompensasAcumuladas.lbPuntosHabilidad.color
								);
								recompensasVisualizadas.phabilidad += trabajo.recompensa.phabilidad;
								recompensasAcumuladas.Configurar(recompensasVisualizadas, false, 0,0);
							}

							if (trabajo.recompensa.items != null)
							{
								foreach (ObjetoRecompensaTrabajo elemento in trabajo.recompensa.items)
								{
									//Buscamos el slot al que corresponde el item
									int indice = 0;
									if (recompensasVisualizadas.items != null)
									{
										indice = recompensasVisualizadas.items.FindIndex(itm => itm.id == elemento.id);
									}
									// FindIndex gives -1 for an item not yet shown, which goes to
									// the last slot. With no items yet, indice stays 0.
									indice = (indice < 0) ? recompensasAcumuladas.wgItems.Length - 1 : indice;
									efRecompensas.SetupExtra(elemento.imagen);
									//Preparamos el efecto y animamos la linea
									efRecompensas.SetupTweener
									(
										efRecompensas.twPosicionItemExtra,
										elementosAsignacionActuales[nTrabajo].recompensasObtenidas.wgItems[0].goElemento,
										recompensasAcumuladas.wgItems[indice].goElemento
									);
									yield return new WaitForSeconds(efRecompensas.twPosicionItemExtra.duration + 0.1f);
									//Desactivamos tweener de la linea de recompensa
									efRecompensas.DesactivarEfectos();
									//Mostramos el efecto de suma de creditos y actualizamos el bloque de recompensas
									UIEffect.PresetAnimacionSubiendo
									(
										recompensasAcumuladas.wgItems[indice].lbTexto,
										"+" + elemento.cantidad, 20, true,
										recompensasAcumuladas.wgItems[indice].lbTexto.color
									);
									if (recompensasVisualizadas.items == null)
									{
										recompensasVisualizadas.items = new List<ObjetoRecompensaTrabajo>();
									}
									recompensasVisualizadas.AddItem(elemento.Clone());
									recompensasAcumuladas.Configurar(recompensasVisualizadas, false, 0,0);

								}
							}
							// Marked so later passes and later visits skip this job.
							trabajo.recompensaProcesada = true;
							//A esperar el siguiente trabajo que mostrar
						}
						nTrabajo++;
					}
				}
				// One pass per raised flag; new rewards animate only after trabajoAcabado is set
				// again.
				trabajoAcabado = false;
			}

			yield return new WaitForSeconds(1);
		}
	}

	/// <summary>
	/// Metodo que se llama para que cancele todos los efectos de recompensas que quedan
	/// </summary>
	private void InterrumpirEfectosRecompensas()
	{
		// If the pass was interrupted, every job counts as processed and the display jumps
		// straight to the server total.
		StopCoroutine("ProcesoEfectos");

		//Marcamos todos los trabajos como procesados y fuera
		if (DatosJugador.Jugador.carrera.trabajosasignados != null)
		{
			foreach (TrabajoCarreraAsignado trabajo in DatosJugador.Jugador.carrera.trabajosasignados)
			{
				trabajo.recompensaProcesada = true;
			}
		}

		//Desactivamos todo
		efRecompensas.DesactivarEfectos();

		//Si acabamos de terminar un trabajo tomamos las recompensas acumuladas
		if (trabajoAcabado)
		{
			recompensasVisualizadas = DatosJugador.Jugador.carrera.recompensaAcumulada;
			trabajoAcabado = false;
		}
	}

	#endregion
}

/// <summary>
/// Clase serializable que contiene toda la estructura del efecto que hay que mostrar por cada recompensa
/// </summary>
[System.Serializable]
public class UIEfectosRecompensasCarrera
{
	public TweenPosition twPositionCreditos;
	public TweenPosition twPositionFama;
	public TweenPosition twPositionPHabilidad;
	public TweenPosition twPosicionItemExtra;
	public UIRemoteTexture spItemExtra;

	public void SetupExtra(ImagenCacheable img)
	{
		spItemExtra.LoadTexture(Config.CDN, img);
	}

	public void SetupTweener(TweenPosition tw, GameObject origen, GameObject destino)
	{
		tw.gameObject.SetActive(true);
		tw.Reset();
		// The tween object is put at the world origin before the end points are converted into its
		// local space. Z is dropped so the line stays in the UI plane.
		tw.transform.position = Vector3.zero;
		Vector3 localizacionOrigen = tw.transform.InverseTransformPoint(origen.transform.position);
		tw.from = new Vector3(localizacionOrigen.x, localizacionOrigen.y, 0);
		Vector3 localizacionDestino = tw.transform.InverseTransformPoint(destino.transform.position);
		tw.to = new Vector3(localizacionDestino.x, localizacionDestino.y, 0);
		tw.PlayForward();
	}

	public void DesactivarEfectos()
	{
		twPositionCreditos.gameObject.SetActive(false);
		twPositionFama.gameObject.SetActive(false);
		twPositionPHabilidad.gameObject.SetActive(false);
		twPosicionItemExtra.gameObject.SetActive(false);
	}
}


public class GUIFakeMinijuego : GUIEstadoBase
{
	public GameObject btnEmpezar;
	public GameObject btnAcabar;
	public UILabel lbCoste;
	public UIBloqueRecompensas recompensas;

	private bool esperandoInicio;
	private bool esperandoRealizacion;

	private TipoTrabajoCarrera infoTrabajo;

	public override void BeginState()
	{
		base.BeginState();

		NGUITools.SetActive(btnEmpezar, true);
		NGUITools.SetActive(btnAcabar, false);
		recompensas.Configurar(null, true, 0, 0);
		
		infoTrabajo = DatosJugador.Jugador.carrera.GetInfoTrabajo();

		lbCoste.text = "Te va a costar " + infoTrabajo.energia.ToString() + " de energia la tonteria";

		esperandoRealizacion = false;
		esperandoInicio = false;

	}

	public void OnEmpezarJuego()
	{
		// The job starts only if the current energy covers its cost; otherwise the energy reload
		// message is queued.
		if (DatosJugador.Jugador.recursos.energiaactual >= infoTrabajo.energia)
		{
			DatosJugador.IniciarTrabajo();
			esperandoInicio = true;
		}
		else
		{
			ColaMensajes.EncolarMensajeRecargaEnergia();
		}
	}

	public void OnAcabar()
	{
		// Random.Range with ints excludes the upper bound, so the score is 0 to 999.
		DatosJugador.PuntuarTrabajo(UnityEngine.Random.Range(0, 1000), 0);
		esperandoRealizacion = true;
	}

	public void OnSalir()
	{
		//Marcamos el trabajo actual como terminado
		TrabajoCarreraAsignado trabajo = DatosJugador.Jugador.carrera.getTrabajoActual();
		// Marked locally, so on return GUICiudad activates the next unfinished job as the current
		// one.
		trabajo.terminado = true;
		StateManager.Instance.currentState = typeof(GUICiudad).Name;
	}

	public override void Update()
	{
		base.Update();

		if (esperandoInicio && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
		{
			esperandoInicio = false;
			NGUITools.SetActive(btnEmpezar, false);
			NGUITools.SetActive(btnAcabar, true);
		}

		// Once the score request resolves, the job's reward is shown and Start is offered again.
		if (esperandoRealizacion && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
		{
			TrabajoCarreraAsignado trabajo = DatosJugador.Jugador.carrera.getTrabajoActual();
			recompensas.Configurar(trabajo.recompensa, true, 0,0);
			esperandoRealizacion = false;
			NGUITools.SetActive(btnEmpezar, true);
			NGUITools.SetActive(btnAcabar, false);
		}
	}
}
