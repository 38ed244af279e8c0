/*
 * Runs a three-reel slot-machine minigame as a GUI state. BeginState reads the job's config and
 * starts ProcesoArranque, which loads the slot scene if needed, resets reels and scoreboards, and
 * shows the tutorial. Each frame Update drives a phase machine: wait for a lever tap, pull the
 * lever, spin the reels left to right, then show the prize. Paid spins wait on a player-data
 * request that ComprobarPeticiones polls, while free spins skip it. Results and exit arrive
 * through SendMessage handlers, and Salir destroys the loaded scene and returns to GUICiudad.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using JsonFx.Json;

public class GUIMinijuegoTragaperras : GUIEstadoBase
{
	public GameObject RaizEfectoPremio;
	public GameObject PrefabEfectoPremio;
	public TutorialMinijuego Tutorial;
	public Texture2D txTutorial;
	public ResultadosMinijuego Resultados;

	public ControlMinijuegoTragaperras ControlTragaperras;

	public int maxGradosPalanca;
	public int velocidadPalanca;
	public int numVueltasExtra;
	public int velocidadCilindro;

	public AudioClip sndPalanca;
	public AudioSource sndFondo;
	public AudioClip sndParada;
	public AudioClip sndPremio;

	public UIAlphaFader FaderMapa;

	/// <summary>
	/// Loading lasts until startup ends and tutorial while the intro panel is up. esperarInput
	/// accepts a lever tap, and tirarPalanca, girarCilindros and mostrarResultados cover one spin.
	/// fasefinal is set once the results panel is open.
	/// </summary>
	private enum Fase {Loading, tutorial, esperarInput, tirarPalanca, girarCilindros, mostrarResultados, fasefinal};

	int[] carasElegidas;
	bool mediaVuelta;
	bool[] rotacionCompletada;
	Transform[] transformCilindros;
	float[] gradosObjetivoCilindros;
	float[] gradosActualesCils;
	float contGradosPalanca;
	bool tiradaGratis;
	/// <summary>
	/// puntos holds the points of the current paid spin plus its chained free spins and is what
	/// PuntuarTrabajo scores; puntosAcumulados grows over the whole visit and feeds the results
	/// panel.
	/// </summary>
	int puntos;
	int puntosAcumulados;

	/// <summary>
	/// True while a player-data request is pending: Update freezes the phase machine and
	/// ComprobarPeticiones acts once the request resolves.
	/// </summary>
	bool esperandoPeticion;
	bool hayPremio;
	int idPremio;
	int gradosIniPalanca;
	/// <summary>
	/// Counts consecutive free spins so the chain can be capped at config.maxTiradasGratis.
	/// </summary>
	int contTiradasGratis;
	bool volverDisponible;
	// Tira de la palanca en la primera tirada
	bool primeraTirada;

	TipoTrabajoCarrera infoTrabajo;
	InfoTragaperras config;
	Fase faseJuego;
	public int combisnormales, combisestrellas, combiscopas;

	public override void BeginState()
	{
		base.BeginState();

		faseJuego = Fase.Loading;

		infoTrabajo = DatosJugador.Jugador.carrera.GetInfoTrabajo();
		config = infoTrabajo.DatosExtraToObject<InfoTragaperras>();

		// Stays false until the first spin starts; until then Init keeps the exit button dimmed
		// and OnResultados ignores the exit.
		primeraTirada = false;

		StartCoroutine(ProcesoArranque());
	}

	IEnumerator ProcesoArranque()
	{
		pnFullScreen.ShowLoading(true);

		NGUITools.SetActive(Resultados.gameObject, false);

		if(ControlTragaperras == null)
		{
			// Loaded additively so this GUI state stays alive; isDone is polled once per frame.
			AsyncOperation _loadMinijuego = Application.LoadLevelAdditiveAsync("MinijuegoTragaperras");

			while(!_loadMinijuego.isDone)
			{
				yield return new WaitForEndOfFrame();
			}

			ControlTragaperras = GameObject.FindObjectOfType<ControlMinijuegoTragaperras>();
			if(ControlTragaperras == null)
			{
				PRINOTRADebug.LogError("ProcesoArranqueTragaperras: No puede cargar minijuego tragaperras!");
				// Startup ends here, so faseJuego stays at Loading.
				yield break;
			}
		}

		NGUITools.SetActive(FaderMapa.gameObject, true);
		FaderMapa.FadeFromCurrent(true, 0f, 0.25f, true);

		// Routes the exit button's messages to this component.
		ControlTragaperras.spBtnSalir.transform.parent.GetComponent<UIButtonMessage>().target = this.gameObject;

		transformCilindros = new Transform[3];
		transformCilindros[0] = ControlTragaperras.transCilindroIzq;
		transformCilindros[1] = ControlTragaperras.transCilindroCentro;
		transformCilindros[2] = ControlTragaperras.transCilindroDer;

		carasElegidas = new int[3];
		for(short f=0; f<3; f++)
		{
			transformCilindros[f].eulerAngles = new Vector3(10f, 0f, 0f);
			carasElegidas[f] = 0;
		}

		tiradaGratis = false;
		puntos = 0;
		puntosAcumulados = 0;
		// Lever rest angle, restored at the end of every pull in TirarPalanca.
		gradosIniPalanca = (int)ControlTragaperras.transformPalanca.eulerAngles.x;
		contTiradasGratis = 0;
		volverDisponible = false;
		combisnormales = 0;
		combisestrellas = 0;
		combiscopas = 0;

		Resultados.Clear(false);
		Resultados.SetCabeceraActual();
		Resultados.UpdateMarcador(0, I18N.GetString("minijuego_vida_numero_combos").ToUpper(), string.Empty, string.Empty);
		Resultados.UpdateMarcador(1, I18N.GetString("minijuego_vida_combosestrella").ToUpper(), string.Empty, string.Empty);
		Resultados.UpdateMarcador(2, I18N.GetString("minijuego_vida_comboscopa").ToUpper(), string.Empty, string.Empty);
		Resultados.lbCosteEnergia.text = infoTrabajo.energia.ToString();

		Tutorial.SetCabeceraActual();
		Tutorial.SetTutorial(txTutorial, I18N.GetString("carrera_vida_tutorial").ToUpper());
		Tutorial.lbCosteEnergia.text = infoTrabajo.energia.ToString();

		Init();

		faseJuego = Fase.tutorial;
		ShowPresentacion();
		pnFullScreen.ShowLoading(false);
	}

	/// <summary>
	/// Prepares the next spin by clearing reel progress and the prize. Exit is enabled only after
	/// at least one spin and with no free spin pending. puntos is cleared only in that same case,
	/// so points from a chain of free spins are scored together.
	/// </summary>
	void Init()
	{
		// Tira de la palanca en la primera tirada
		if(!tiradaGratis && primeraTirada)
		{
			puntos = 0;
			esperandoPeticion = false;
		}
		contGradosPalanca = 0;

		ControlTragaperras.spBtnSalir.spriteName = !tiradaGratis && primeraTirada ? "btn-continuar-on" : "btn-continuar-off";
		ControlTragaperras.lbRecaudar.alpha = !tiradaGratis && primeraTirada ? 1f : 0.1f;

		gradosObjetivoCilindros = new float[3];
		mediaVuelta = false;
		gradosActualesCils = new float[3];
		rotacionCompletada = new bool[3];
		for (short f = 0; f < 3; f++)
		{
			gradosActualesCils[f] = 0;
			rotacionCompletada[f] = false;
		}
		hayPremio = false;
		idPremio = -1;
	}

	public override void Update()
	{
		base.Update();

		if (ControlTragaperras != null && ControlTragaperras.lbEnergia != null) {
			ControlTragaperras.lbEnergia.text = DatosJugador.Jugador.recursos.energiaactual.ToString();
		}

		//Mostrar TapTap en activo solo en el estado esperar Input
		if (ControlTragaperras != null && faseJuego == Fase.esperarInput && !ControlTragaperras.goTapTap.activeInHierarchy)
		{
			NGUITools.SetActive(ControlTragaperras.goTapTap, true);
		}

		if (ControlTragaperras != null && faseJuego != Fase.esperarInput && ControlTragaperras.goTapTap.activeInHierarchy)
		{
			NGUITools.SetActive(ControlTragaperras.goTapTap, false);
		}
		
		// The phase machine only advances while no request is pending.
		if(!esperandoPeticion)
		{
			switch(faseJuego)
			{
				case Fase.esperarInput:
					break;
					
				case Fase.tirarPalanca:
					TirarPalanca();
					break;
					
				case Fase.girarCilindros:
					GirarCilindros();
					break;
					
				case Fase.mostrarResultados:
					break;
			}
		}
		
		ComprobarPeticiones();
	}
	
	void ComprobarPeticiones()
	{
		// When a pending request resolves in esperarInput, it was the paid-spin start from
		// OnTirarPalanca, so the energy cost is shown and the spin begins. In mostrarResultados it
		// was set by Terminar, so the game resets for a new paid spin.
		if(esperandoPeticion && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
		{
			if(faseJuego == Fase.esperarInput)
			{
				esperandoPeticion = false;
				if(infoTrabajo.energia > 0) UIEffect.PresetAnimacionBajando(ControlTragaperras.lbRefEnergia, "-" + infoTrabajo.energia, (-50));
				
				EmpezarProcesoJuego();
				ControlTragaperras.spBtnSalir.spriteName = "btn-continuar-off";
				ControlTragaperras.lbRecaudar.alpha = 0.1f;
					
				if(sndPalanca != null) NGUITools.PlaySound(sndPalanca);
			}
			else if(faseJuego == Fase.mostrarResultados)
			{
				esperandoPeticion = false;
				
				Init();
				faseJuego = Fase.esperarInput;
			}
		}
	}
	
	/// <summary>
	/// Picks a face per reel and sets its target rotation to NCaraToGrados(face) plus
	/// numVueltasExtra full turns, with one more turn for faces 0 to 4. Example: numVueltasExtra =
	/// 2 and face 3 give NCaraToGrados(3) + 1080.
	/// </summary>
	void EmpezarProcesoJuego()
	{
		// Tira de la palanca en la primera tirada
		primeraTirada = true;
		
		for(short f=0; f<3; f++)
		{
			// Integer Random.Range excludes the upper bound, so faces are 0 to 16.
			carasElegidas[f] = UnityEngine.Random.Range(0, 17);
			
			gradosObjetivoCilindros[f] = ControlMinijuegoTragaperras.NCaraToGrados(carasElegidas[f]);
			gradosObjetivoCilindros[f]+= (numVueltasExtra*360);
			if(carasElegidas[f] <= 4){
				gradosObjetivoCilindros[f]+= 360;
			}
		}
		
		faseJuego = Fase.tirarPalanca;
	}
	
	/// <summary>
	/// Rotates the lever forward by velocidadPalanca degrees per second until contGradosPalanca
	/// reaches maxGradosPalanca, then back until the count reaches 0. After that it starts the
	/// reels.
	/// </summary>
	void TirarPalanca()
	{
		float vel = velocidadPalanca*Time.deltaTime;
		
		if(!mediaVuelta)
		{
			if(contGradosPalanca >= maxGradosPalanca)
			{
				mediaVuelta = true;
			}
			else
			{
				ControlTragaperras.transformPalanca.Rotate(new Vector3(vel, 0f, 0f));
				contGradosPalanca+= vel;
			}
		}
		else
		{
			if(contGradosPalanca <= 0)
			{
				faseJuego = Fase.girarCilindros;
				
				sndFondo.Play();
				// The last frame's step can overshoot zero, so the lever is snapped to its saved
				// rest angle.
				ControlTragaperras.transformPalanca.eulerAngles = new Vector3(gradosIniPalanca, 0f, 0f);
			}
			else
			{
				ControlTragaperras.transformPalanca.Rotate(new Vector3(-vel, 0f, 0f));
				contGradosPalanca-= vel;
			}
		}
	}
	
	/// <summary>
	/// Advances every unstopped reel by velocidadCilindro degrees per second, counting degrees
	/// toward its target.
	/// </summary>
	void GirarCilindros()
	{
		float vel = velocidadCilindro*Time.deltaTime;
		
		for(short f=0; f<3; f++)
		{
			if(!rotacionCompletada[f])
			{
				switch(f)
				{
				   case 0:
						if(gradosActualesCils[f] < gradosObjetivoCilindros[f])
						{
							transformCilindros[f].Rotate(new Vector3(vel, 0f, 0f));
							gradosActualesCils[f]+= vel;
						}
						else 
						{
							rotacionCompletada[f] = true;
							
							if(sndParada != null) NGUITools.PlaySound(sndParada);
							// The last step overshoots the target, so the reel is snapped onto its
							// chosen face.
							FixCilindro(f);
						}
						
						break;							
				   case 1:
				   case 2:
						// Reels 1 and 2 spin without counting until the reel to their left has
						// stopped, so they stop in order. Example: with every target at 1000 and
						// speed 500, reels stop after about 2, 4 and 6 seconds.
						if(!rotacionCompletada[f-1])
						{
							transformCilindros[f].Rotate(new Vector3(vel, 0f, 0f));
						}
						else
						{
							if(gradosActualesCils[f] < gradosObjetivoCilindros[f])
							{
								transformCilindros[f].Rotate(new Vector3(vel, 0f, 0f));
								gradosActualesCils[f]+= vel;
							}
							else 
							{
								rotacionCompletada[f] = true;
								
								if(sndParada != null) NGUITools.PlaySound(sndParada);
								FixCilindro(f);
								
								// Reel 2 stops last, so its stop scores the spin and starts the
								// prize display.
								if(f == 2)
								{
									CalcularPremio();
									faseJuego = Fase.mostrarResultados;
									
									sndFondo.Stop();
									StartCoroutine(MostrarResultados());
								}
							}
						}
						
						break;
				}
			}
		}
	}
	
	void FixCilindro(int n)
	{
		// SetRodilloACara numbers reels from 1.
		ControlTragaperras.SetRodilloACara(n + 1, carasElegidas[n]);
	}
	
	/// <summary>
	/// Maps each face to a figure (for example faces 3, 12, 4 give copa, estrella, estrella) and
	/// asks config.IsPremio for a matching combination. A match stores its index for
	/// MostrarResultados and adds one to exactly one counter, checking copas first, then estrellas.
	/// </summary>
	void CalcularPremio()
	{
		FigurasTragaperras[] figuras = new FigurasTragaperras[3];
		
		for(int f=0; f<3; f++)
		{
			switch (carasElegidas[f]%18)
			{
				case 3:
					figuras[f] = FigurasTragaperras.copa;
					break;
				case 4:
				case 12:
					figuras[f] = FigurasTragaperras.estrella;
					break;
				case 5:
				case 14:
					figuras[f] = FigurasTragaperras.lingote;
					break;
				case 7:
				case 16:
					figuras[f] = FigurasTragaperras.matlegendario;
					break;
				case 1:
				case 11:
					figuras[f] = FigurasTragaperras.matunico;
					break;
				case 0:
				case 2:
				case 6:
				case 8:
				case 9:
				case 10:
				case 13:
				case 15:
				case 17:
					figuras[f] = FigurasTragaperras.matespecial;
					break;
				default:
					figuras[f] = FigurasTragaperras.none;
					break;
			}
		}

		CombinacionTragaperras comb = config.IsPremio(figuras);

		// Cleared first so that a miss ends any free-spin chain.
		tiradaGratis = false;	
		if(comb != null)
		{
			idPremio = config.listacombinaciones.IndexOf(comb);
			hayPremio = true;
			tiradaGratis = comb.tiradaGratis;

			//Contabilidad interna
			if(CombinacionTragaperras.IsEspecialCopas(figuras))
			{
				combiscopas++;
			}
			else if (CombinacionTragaperras.IsEspecialEstrellas(figuras))
			{
				combisestrellas++;
			}
			else
			{
				combisnormales++;
			}
		}
	}
		
	/// <summary>
	/// On a prize, adds its points, shows the confetti for five seconds, then either allows another
	/// free spin or ends the round.
	/// </summary>
	IEnumerator MostrarResultados()
	{
		GameObject goConfeti = null;

		if(hayPremio)
		{
			if(sndPremio != null) NGUITools.PlaySound(sndPremio);
			
			pnFullScreen.MostrarFondoNegroAlpha();
			
			tiradaGratis = config.listacombinaciones[idPremio].tiradaGratis;
			puntos+= config.listacombinaciones[idPremio].puntos;
			puntosAcumulados+= config.listacombinaciones[idPremio].puntos;
			
			ControlTragaperras.lbPuntos.text = puntosAcumulados.ToString();
			if(config.listacombinaciones[idPremio].puntos > 0) {
				UIEffect.PresetAnimacionSubiendo(ControlTragaperras.lbPuntos, "+" + config.listacombinaciones[idPremio].puntos.ToString("N0"), 75);
			}
			
			goConfeti = NGUITools.AddChild(RaizEfectoPremio, PrefabEfectoPremio);
			UILabel[] lbs = goConfeti.GetComponentsInChildren<UILabel>();
			if(lbs != null)
			{
				foreach (UILabel lb in lbs)
				{
					// Labels named TiradaExtra are shown only when the prize grants a free spin;
					// all other labels show the prize points.
					if(lb.name.Contains("TiradaExtra"))
					{
						NGUITools.SetActive(lb.gameObject, tiradaGratis);
					}
					else
					{
						lb.text = config.listacombinaciones[idPremio].puntos.ToString("N0");
					}
				}
			}
			
			yield return new WaitForSeconds(5f);
			
			pnFullScreen.OcultarFondo();
			if(goConfeti != null) Destroy(goConfeti);
		}

		// The counter is pre-incremented. Example: with maxTiradasGratis 2, the first two
		// consecutive free awards are played and the third ends the round.
		if(tiradaGratis && (++contTiradasGratis <= config.maxTiradasGratis))
		{
			Init();
			faseJuego = Fase.esperarInput;
		}
		else
		{
			tiradaGratis = false;
			Terminar();
			contTiradasGratis = 0;
		}
	}
	
	/// <summary>
	/// Sends the score only when puntos &gt; 0 and no request is pending. esperandoPeticion is set
	/// in every case, so ComprobarPeticiones takes its mostrarResultados path and resets for the
	/// next spin.
	/// </summary>
	void Terminar()
	{
		volverDisponible = true;
		
		if(!esperandoPeticion && puntos > 0)
		{
			DatosJugador.PuntuarTrabajo(puntos, puntosAcumulados);
		}
		
		esperandoPeticion = true;
	}
	
	float AnimarPanel(GameObject panel, bool direction)
	{
		return UtilidadesNGUI.PlayAllTweens(panel, direction, true);
	}

	//Llamadores desde SendMessage Escenario.

	public void OnEmpezar()
	{
		StartCoroutine(HidePresentacionAndPlay());
	}

	public void OnJugar()
	{
		StartCoroutine(HidePresentacionAndPlay());
	}

	/// <summary>
	/// Only accepted in esperarInput with no pending request. A free spin starts at once; a paid
	/// spin needs enough energy and starts the job request, which ComprobarPeticiones then turns
	/// into a spin. Without enough energy a recharge message is queued.
	/// </summary>
	public void OnTirarPalanca()
	{
		if(faseJuego == Fase.esperarInput && !esperandoPeticion)
		{
			NGUITools.SetActive(ControlTragaperras.goTapTap, false);

			if (tiradaGratis) {
				EmpezarProcesoJuego ();
				ControlTragaperras.spBtnSalir.spriteName = "btn-continuar-off";
				ControlTragaperras.lbRecaudar.alpha = 0.1f;
			}

			// Tira de la palanca en la primera tirada			
			if(!tiradaGratis)
			{
				if(DatosJugador.Jugador.recursos.energiaactual >= infoTrabajo.energia)
				{
					DatosJugador.IniciarTrabajo();
					esperandoPeticion = true;
				}
				else
				{
					ColaMensajes.EncolarMensajeRecargaEnergia();
				}
			}
		}
	}

	/// <summary>
	/// Only acts between paid spins after at least one spin. It opens the results when Terminar has
	/// run and otherwise goes back to the tutorial.
	/// </summary>
	void OnResultados()
	{
		if(faseJuego == Fase.esperarInput && !tiradaGratis && primeraTirada)
		{
			if(volverDisponible)
			{
				TrabajoCarreraAsignado trabajo = DatosJugador.Jugador.carrera.getTrabajoActual();

				MostrarPanelResultados(trabajo);

				faseJuego = Fase.fasefinal;
			}
			else
			{
				ShowPresentacion();
				faseJuego = Fase.tutorial;
			}
		}
	}

	void OnVolver()
	{
		StartCoroutine(HideResultadosAndExit(true));
	}

	public void OnVolverSinJugar()
	{
		StartCoroutine(HideResultadosAndExit(false));
	}

	void ShowPresentacion()
	{
		NGUITools.SetActive(Tutorial.gameObject, true);
		NGUITools.SetActive(Resultados.gameObject, false);
		AnimarPanel(Tutorial.gameObject, true);
	}

	IEnumerator HidePresentacionAndPlay()
	{
		if(Tutorial.gameObject.activeInHierarchy)
		{
			yield return new WaitForSeconds(AnimarPanel(Tutorial.gameObject, false));
		}
		else if(Resultados.gameObject.activeInHierarchy)
		{
			yield return new WaitForSeconds(AnimarPanel(Resultados.gameObject, false));
		}

		NGUITools.SetActive(Tutorial.gameObject, false);
		NGUITools.SetActive(Resultados.gameObject, false);
		faseJuego = Fase.esperarInput;
	}

	/// <summary>
	/// Splits the total by combination type. Example: copa worth 500 won twice gives 1000, estrella
	/// worth 200 won once gives 200, and puntosAcumulados 1500 leaves 300 common points. A missing
	/// special combination counts as 0.
	/// </summary>
	private void MostrarPanelResultados(TrabajoCarreraAsignado t)
	{
		NGUITools.SetActive(Resultados.gameObject, true);
		AnimarPanel(Resultados.gameObject, true);

		Resultados.Clear(false);

		CombinacionTragaperras combiEspecialEstrella = config.listacombinaciones.Find(obj => obj.IsEspecialEstrellas());
		CombinacionTragaperras combiEspecialCopa = config.listacombinaciones.Find(obj => obj.IsEspecialCopas());

		int puntosCopa = combiEspecialCopa != null ? combiEspecialCopa.puntos*combiscopas : 0;
		int puntosEstrella = combiEspecialEstrella != null ? combiEspecialEstrella.puntos*combisestrellas : 0;
		int puntosComunes = puntosAcumulados - puntosCopa - puntosEstrella;

		float timer1 = 0.2f;
		float timerDelta = 0.25f;
		int n = 0;
		
		// Rows appear staggered at 0.2, 0.45 and 0.7 seconds, with the totals at 0.95.
		Resultados.UpdateMarcador(0, string.Format(I18N.GetString("minijuego_equipo_formato_puntos"), puntosComunes.ToString("N0")), combisnormales.ToString("N0"), timer1 + n*timerDelta, 0.25f);
		n++;
		Resultados.UpdateMarcador(1, string.Format(I18N.GetString("minijuego_equipo_formato_puntos"), puntosEstrella.ToString("N0")), combisestrellas.ToString("N0"), timer1 + n*timerDelta, 0.25f);
		n++;
		Resultados.UpdateMarcador(2, string.Format(I18N.GetString("minijuego_equipo_formato_puntos"), puntosCopa.ToString("N0")), combiscopas.ToString("N0"), timer1 + n*timerDelta, 0.25f);
		n++;

		Resultados.SetTotales(puntosAcumulados.ToString(), (combisnormales+combiscopas+combisestrellas).ToString(), timer1 + n*timerDelta, 0.25f);
		Resultados.UpdateRanking(puntosAcumulados);
		Resultados.ShowRecompensas(t.recompensa, true, 1.25f, 0.25f);
	}

	/// <summary>
	/// jugado comes from OnVolver (true) or OnVolverSinJugar (false) and decides whether Salir
	/// marks the job finished.
	/// </summary>
	IEnumerator HideResultadosAndExit(bool jugado)
	{
		NGUITools.SetActive(FaderMapa.gameObject, true);
		FaderMapa.FadeFromCurrent(true, 1f, 0.25f, false);

		if(Tutorial.gameObject.activeInHierarchy)
		{
			yield return new WaitForSeconds(AnimarPanel(Tutorial.gameObject, false));
		}
		else if(Resultados.gameObject.activeInHierarchy)
		{
			yield return new WaitForSeconds(AnimarPanel(Resultados.gameObject, false));
		}

		NGUITools.SetActive(Tutorial.gameObject, false);
		NGUITools.SetActive(Resultados.gameObject, false);
		Salir(jugado);
	}

	void Salir(bool jugado)
	{
		if(jugado)
		{
			TrabajoCarreraAsignado trabajo = DatosJugador.Jugador.carrera.getTrabajoActual();

			if(trabajo != null) trabajo.terminado = true;
		}

		if(ControlTragaperras != null)
		{
			// With the reference cleared, the next BeginState loads the slot scene again.
			Destroy(ControlTragaperras.gameObject);
			ControlTragaperras = null;
		}

		StateManager.Instance.currentState = "GUICiudad";
	}
}
