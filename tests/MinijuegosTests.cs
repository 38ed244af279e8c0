// Pruebas de los minijuegos de la carrera, cada uno desde GUICiudad (OnRelizarTrabajo -> IrAMinijuego) y de vuelta a
// ella: entrenamiento (toques con el dedo en la pantalla), entrevista (bocadillos), tragaperras (palanca), descanso
// (elegir tramo, esperar o acelerar pagando); y las reglas con las que puntúa cada uno.
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class MinijuegosTests : PruebaJuego
{
	JObject CarreraServidor { get { return (JObject)Servidor.Estado["carrera"]; } }
	JToken Recursos { get { return Servidor.Estado["recursos"]; } }
	JObject TrabajoServidor { get { return (JObject)CarreraServidor["trabajosasignados"][0]; } }

	/// <summary>Con ese trabajo asignado hoy, arranca, entra en la carrera y en la ciudad y empieza el trabajo.</summary>
	void EnMinijuego(string tipo, string estado)
	{
		// El descanso en marcha de otra prueba (estático del juego, como los que limpia la base)
		GUIMinijuegoDescanso.horafinal = null;
		// The job under test comes first. A pending "medios" job comes second, so the tests can
		// check that the current job moves on to it.
		CarreraServidor["trabajosasignados"] = new JArray(new JObject { ["tipo"] = tipo, ["terminado"] = false }, new JObject { ["tipo"] = "medios", ["terminado"] = false });
		CarreraServidor["primeracceso"] = false;
		Servidor.Estado["dailybonus"]["ultimo"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		Arrancar();
		Esperar(() => Estado == "GUIPrincipal");
		Orden("pulsar OnClick btnCarrera");
		// The city node must exist before ActivarCiudad is pressed.
		Esperar(() => Escena == "Carrera" && Estado == "GUICarrera" && Example.Consola.Buscar("RaizCiudades/ES_1") != null);
		Orden("pulsar ActivarCiudad");
		Esperar(() => Estado == "GUICiudad");
		EngineHost.Run(0.5f);
		Orden("pulsar OnRelizarTrabajo");
		Esperar(() => Estado == estado);
	}


	static bool Activo(string ruta)
	{
		return Example.Consola.Buscar(ruta) != null;
	}

	// Entrenamiento: tocar la pantalla saca el balón y lo mantiene en el aire; al caer termina la ronda, la puntuación va
	// cifrada al servidor, que da créditos y fama por punto; volver deja el trabajo hecho en la ciudad
	[Fact]
	public void Entrenamiento()
	{
		EnMinijuego("entrenar", "GUIMinijuegoEntrenamiento");
		Esperar(() => Activo("GUIMinijuegoEntrenamiento/PanelTutorial"));
		Assert.Equal("ENTRENAR", TextoEn("PanelTutorial/lbTitulo"));
		Assert.Equal("2", TextoEn("PanelTutorial/lbCosteEnergia"));
		Orden("pulsar OnEmpezar PanelTutorial");
		ControlMinijuegoEntrenamiento control = Buscar<ControlMinijuegoEntrenamiento>();
		Esperar(() => control.GameState == ControlMinijuegoEntrenamiento.State.IN_GROUND);
		Assert.NotNull(TrabajoServidor["iniciado"]);
		// The 2 energy is charged when the round starts, before any touch.
		Assert.Equal(6, (int)Recursos["energiaactual"]);

		// Toques cada décima de segundo durante tres segundos, y el balón cae
		for (int i = 0; i < 20; i++)
		{
			Orden("tocar 200,200");
			Orden("esperar 0.1");
		}
		Assert.True(control.TotalToques >= 2);
		Esperar(() => Activo("GUIMinijuegoEntrenamiento/PanelPost"));
		int puntos = control.PuntuacionTotal;
		// 10 per touch, plus 20 × (t / 5) for every touch t that is a multiple of 5. With 10
		// touches: 100 + 20 × (1 + 2) = 160.
		Assert.Equal(control.TotalToques * 10 + 20 * Enumerable.Range(1, control.TotalToques).Where(t => t % 5 == 0).Sum(t => t / 5), puntos);
		Esperar(() => (bool)TrabajoServidor["terminado"]);
		Assert.Equal(puntos, (int)TrabajoServidor["recompensa"]["creditos"]);
		// Integer division: 160 points give 5 + 16 = 21 fame.
		Assert.Equal(5 + puntos / 10, (int)TrabajoServidor["recompensa"]["fama"]);
		Assert.Equal(puntos, (int)CarreraServidor["records"]["entrenar"]);
		Assert.Equal(puntos.ToString(), TextoEn("PanelPost/EstadisticasTotales/lbValor"));
		Assert.Equal("+" + puntos, TextoEn("PanelPost/blRecompensas/lbCreditos"));
		// Sin cuenta de Facebook, el ranking de amigos pide iniciar sesión
		Assert.True(Activo("PanelPost/Facebook"));
		// Pulsar el inicio de sesión lo intenta: el sustituto lo rechaza y se vuelve a ofrecer
		Orden("pulsar OnFacebookLogin PanelPost");
		EngineHost.Run(1f);
		Assert.Equal(PRINOTRAFacebookManager.AuthStatus.FAILED, PRINOTRAFacebookManager.Instance.Status);
		Assert.True(Activo("PanelPost/Facebook"));

		Orden("pulsar OnVolver PanelPost");
		Esperar(() => Estado == "GUICiudad");
		Assert.True(DatosJugador.Jugador.carrera.trabajosasignados[0].terminado);
		Assert.Equal(Carrera.TiposTrabajo.medios, DatosJugador.Jugador.carrera.getTrabajoActual().tipo);
	}

	// Tragaperras: la palanca gasta la energía y gira los rodillos; dos lingotes dan 20 puntos, que el servidor paga a 2
	// créditos cada uno; los resultados cuentan la combinación y volver cierra el trabajo
	[Fact]
	public void Tragaperras()
	{
		EnMinijuego("jackpot", "GUIMinijuegoTragaperras");
		Esperar(() => Activo("GUIMinijuegoTragaperras/Tutorial") && TextoEn("Tutorial/lbTitulo") != "");
		Assert.Equal("VIDA", TextoEn("Tutorial/lbTitulo"));
		Orden("pulsar OnEmpezar Tutorial");
		EngineHost.Run(1f);
		Assert.True(Activo("MinijuegoTragaperras/goTapTap"));

		// Seeding right before the pull keeps other Random draws from shifting the reels.
		Random.seed = 29;   // rodillos: lingote, lingote, material especial
		Orden("pulsar OnTirarPalanca");
		Esperar(() => TrabajoServidor["iniciado"] != null);
		Assert.Equal(7, (int)Recursos["energiaactual"]);
		Esperar(() => (bool)TrabajoServidor["terminado"]);
		Assert.Equal("20", TextoEn("MinijuegoTragaperras/lbPuntos"));
		// 20 points at 2 credits each.
		Assert.Equal(40, (int)TrabajoServidor["recompensa"]["creditos"]);
		Assert.Equal(20, (int)CarreraServidor["records"]["jackpot"]);

		Esperar(() => Activo("MinijuegoTragaperras/goTapTap"));
		Orden("pulsar OnResultados");
		Esperar(() => Activo("GUIMinijuegoTragaperras/Resultados"));
		Assert.Equal("20", TextoEn("Resultados/EstadisticasTotales/lbValor"));
		Assert.Equal("1", TextoEn("Resultados/Estadisticas[0]/lbCantidad"));
		Assert.Equal("COMBINACIONES", TextoEn("Resultados/Estadisticas[0]/lbTitulo"));
		Orden("pulsar OnVolver Resultados");
		Esperar(() => Estado == "GUICiudad");
		Assert.Null(Buscar<ControlMinijuegoTragaperras>());
		Assert.Equal(Carrera.TiposTrabajo.medios, DatosJugador.Jugador.carrera.getTrabajoActual().tipo);
	}

	// Tirada gratis ganada en la última tirada gratis permitida: el juego acaba sin más tiradas gratis y los
	// resultados se abren
	[Fact]
	public void TragaperrasUltimaTiradaGratisAbreLosResultados()
	{
		JToken info = CarreraServidor["infotrabajos"].First(t => (string)t["tipo"] == "jackpot");
		// The replacements only take effect if the JSON text matches these spacings exactly.
		// Otherwise Replace changes nothing and the default limits apply.
		info["datosextra"] = ((string)info["datosextra"]).Replace("\"maxTiradasGratis\": 2", "\"maxTiradasGratis\": 0").Replace("\"puntos\": 20, \"tiradaGratis\": false", "\"puntos\": 20, \"tiradaGratis\": true");
		EnMinijuego("jackpot", "GUIMinijuegoTragaperras");
		Esperar(() => Activo("GUIMinijuegoTragaperras/Tutorial") && TextoEn("Tutorial/lbTitulo") != "");
		Orden("pulsar OnEmpezar Tutorial");
		EngineHost.Run(1f);
		Random.seed = 29;   // rodillos: lingote, lingote, material especial (ahora con tirada gratis)
		Orden("pulsar OnTirarPalanca");
		Esperar(() => (bool)TrabajoServidor["terminado"]);
		Esperar(() => Activo("MinijuegoTragaperras/goTapTap"));
		Orden("pulsar OnResultados");
		Esperar(() => Activo("GUIMinijuegoTragaperras/Resultados"));
		Assert.Equal("20", TextoEn("Resultados/EstadisticasTotales/lbValor"));
	}

	// Regla del servidor: una tirada sin premio no se puntúa; el trabajo empezado se cierra sin recompensa al empezar el
	// siguiente, que ya se puede hacer
	[Fact]
	public void TragaperrasSinPremioCierraElTrabajo()
	{
		EnMinijuego("jackpot", "GUIMinijuegoTragaperras");
		Esperar(() => Activo("GUIMinijuegoTragaperras/Tutorial") && TextoEn("Tutorial/lbTitulo") != "");
		Orden("pulsar OnEmpezar Tutorial");
		EngineHost.Run(1f);
		Random.seed = 1;   // rodillos: estrella y dos materiales especiales
		Orden("pulsar OnTirarPalanca");
		Esperar(() => TrabajoServidor["iniciado"] != null);
		EngineHost.Run(3f);
		Esperar(() => Activo("MinijuegoTragaperras/goTapTap"));
		// A spin without a prize leaves the points label empty, not "0".
		Assert.Equal("", TextoEn("MinijuegoTragaperras/lbPuntos"));
		Orden("pulsar OnResultados");
		Esperar(() => Activo("GUIMinijuegoTragaperras/Resultados"));
		Assert.Equal("0", TextoEn("Resultados/EstadisticasTotales/lbValor"));
		// The unscored spin stays open until the next job starts.
		Assert.False((bool)TrabajoServidor["terminado"]);
		Orden("pulsar OnVolver Resultados");
		Esperar(() => Estado == "GUICiudad");

		// El siguiente (la entrevista) empieza: el servidor da por cerrada la tirada
		Orden("pulsar OnRelizarTrabajo");
		Esperar(() => Estado == "GUIMinijuegoMedios");
		Esperar(() => Activo("GUIMinijuegoMedios/Tutorial"));
		Orden("pulsar OnEmpezar Tutorial");
		Esperar(() => CarreraServidor["trabajosasignados"][1]["iniciado"] != null);
		Assert.True((bool)TrabajoServidor["terminado"]);
		Assert.Equal(0, (int)TrabajoServidor["recompensa"]["creditos"]);
	}

	// Entrevista: cada bocadillo tocado suma sus puntos; tocar un corazón quita una vida y con tres se acaba; la
	// puntuación decide la recompensa (10 de fama más 0,2 por punto)
	[Fact]
	public void Entrevista()
	{
		EnMinijuego("medios", "GUIMinijuegoMedios");
		Esperar(() => Activo("GUIMinijuegoMedios/Tutorial"));
		Orden("pulsar OnEmpezar Tutorial");
		Esperar(() => Activo("GUIMinijuegoMedios/btnPlay"));
		Orden("pulsar OnPlay");

		int puntos = 0, corazones = 0;
		Esperar(() =>
		{
			foreach (BehaviourBocadillo b in Object.FindObjectsOfType<BehaviourBocadillo>())
			{
				// A bubble with positive valor adds its points; any other bubble counts as a
				// heart.
				if (b.valor > 0) puntos += b.valor; else corazones++;
				b.gameObject.SendMessage("OnClick");
			}
			return corazones >= 3;
		}, 60f);
		// N0 adds group separators, as the label does.
		Assert.Equal(puntos.ToString("N0"), TextoEn("GUIMinijuegoMedios/lbPuntos"));
		Assert.Equal("vida-off", Example.Consola.Buscar("GUIMinijuegoMedios/spVidas[0]").GetComponent<UISprite>().spriteName);
		Esperar(() => (bool)TrabajoServidor["terminado"] && Activo("GUIMinijuegoMedios/Resultados"));
		// 0.2 fame per point, truncated: 47 points give 10 + 9 = 19 fame and 47 / 2 = 23 credits.
		Assert.Equal(10 + puntos / 5, (int)TrabajoServidor["recompensa"]["fama"]);
		Assert.Equal(puntos / 2, (int)TrabajoServidor["recompensa"]["creditos"]);
		Assert.Equal(puntos.ToString("N0"), TextoEn("Resultados/EstadisticasTotales/lbValor"));
		Orden("pulsar OnVolver Resultados");
		Esperar(() => Estado == "GUICiudad");
	}

	// Descanso: el tramo corto gasta 1 de energía y hace de noche con la cuenta atrás; acelerar pagando 1 escudo lo
	// acaba ya y da su punto de habilidad
	[Fact]
	public void DescansoAceleradoPagando()
	{
		EnMinijuego("descanso", "GUIMinijuegoDescanso");
		Assert.Equal("1", TextoEn("bloqueCorto/lbCoste"));
		Orden("pulsar OnEmpezarCorto");
		Esperar(() => Activo("GUIMinijuegoDescanso/btnAcelerar") && (int)Recursos["energiaactual"] == 7);
		Assert.Equal(1, (int)TrabajoServidor["indicedescanso"]);
		EngineHost.Run(1f);
		// Any last digit is accepted so frame timing doesn't break the match.
		Assert.Matches(@"^009:5\d$", TextoEn("GUIMinijuegoDescanso/lbRestante"));
		Assert.Equal("1", TextoEn("GUIMinijuegoDescanso/lbAcelerar"));

		Orden("pulsar OnAcelerar");
		Esperar(() => Example.Consola.Buscar("MensajeBasico/pMain") != null);
		Orden("pulsar OnAceptar MensajeBasico");
		Esperar(() => Estado == "GUICiudad");
		Assert.True((bool)TrabajoServidor["terminado"]);
		// Speeding up spent exactly one escudo; without paying, the count stays at 25.
		Assert.Equal(24, (int)Recursos["escudos"]);
		Assert.Equal(1, (int)TrabajoServidor["recompensa"]["phabilidad"]);
	}

	// Regla del descanso: sin pagar, el servidor no lo da por acabado hasta que pasa su tiempo
	[Fact]
	public void DescansoSinTerminarNoPuntua()
	{
		EnMinijuego("descanso", "GUIMinijuegoDescanso");
		Orden("pulsar OnEmpezarCorto");
		Esperar(() => Activo("GUIMinijuegoDescanso/btnAcelerar"));
		Orden("pulsar OnAcabar");
		EngineHost.Run(1f);
		Assert.False((bool)TrabajoServidor["terminado"]);
		Assert.Equal(25, (int)Recursos["escudos"]);
	}

	// Equipo (falta y penalti): cada ronda se chuta con los botones; con la barra de precisión en el centro es gol (el
	// acierto al cien) y lejos se va fuera; los puntos van cifrados al servidor, que paga 20 créditos más uno por punto
	[Theory]
	[InlineData(0, "Faltas")]
	[InlineData(1, "Penaltis")]
	public void EquipoMarcaSegunCuandoSePulsa(int tipo, string titulo)
	{
		JToken info = CarreraServidor["infotrabajos"].First(t => (string)t["tipo"] == "equipo");
		// Replace changes every "[1]" in the text, and aciertobase 100 makes a centred shot always
		// score.
		info["datosextra"] = ((string)info["datosextra"]).Replace("[1]", "[" + tipo + "]").Replace("\"aciertobase\": 60", "\"aciertobase\": 100");
		EnMinijuego("equipo", "GUIMinijuegoEquipo");
		Esperar(() => Activo("GUIMinijuegoEquipo/PanelTutorial"), 30f);
		Assert.Equal(titulo, TextoEn("PanelTutorial/lbTitulo"));
		Orden("pulsar OnEmpezar PanelTutorial");
		UIContenedorBotonesReto botones = Buscar<UIContenedorBotonesReto>();
		// The free kick reads its own precision bar.
		System.Func<float> precision = () => tipo == 0 ? botones.GetValorPrecisionFalta() : botones.GetPrecision();
		// Rondas: en el centro, lejos, en el centro (la falta, antes, con la barra de fuerza casi llena)
		foreach (bool centro in new[] { true, false, true })
		{
			Esperar(() => Activo("FlechaIzquierda"), 30f);
			if (tipo == 0)
			{
				// The free kick takes two presses: the first fixes the power above 80, the second
				// the precision.
				Esperar(() => botones.GetValorFuerzaFalta() > 80f);
				Orden("pulsar BotonDerechoPulsado UIBotones");
			}
			// Above 80 is centred and scores; below 20 goes wide.
			Esperar(() => centro ? precision() > 80f : precision() < 20f);
			Orden("pulsar BotonDerechoPulsado UIBotones");
			Esperar(() => !Activo("FlechaIzquierda"));
		}
		Esperar(() => Activo("GUIMinijuegoEquipo/PanelPost"), 30f);
		Assert.Equal(new[] { "marcador-verde", "marcador-rojo", "marcador-verde" }, Buscar<UIMarcadorMinijuegoEquipo>().Marcadores.Select(m => m.spriteName));
		Esperar(() => (bool)TrabajoServidor["terminado"]);
		// 20 base credits plus 20 for the 20 points.
		Assert.Equal(40, (int)TrabajoServidor["recompensa"]["creditos"]);
		Assert.Equal("20", TextoEn("PanelPost/EstadisticasTotales/lbValor"));
		Assert.Equal(titulo, TextoEn("PanelPost/lbTitulo"));
		Orden("pulsar OnVolver PanelPost");
		Esperar(() => Estado == "GUICiudad", 30f);
	}

	// Equipo (córner): la flecha se desvía sola hasta un lado; mantener pulsado un botón u otro (OnPress) la lleva de
	// vuelta, y con ella cerca del centro al acabar el tiempo el córner es gol
	[Fact]
	public void EquipoCornerManteniendoPulsado()
	{
		// Picks the fourth entry by position, so that entry must be the "equipo" job for the
		// replace to take effect.
		JObject info = (JObject)CarreraServidor["infotrabajos"][3];
		info["datosextra"] = ((string)info["datosextra"]).Replace("\"tipos_activos\": [1]", "\"tipos_activos\": [2]");
		EnMinijuego("equipo", "GUIMinijuegoEquipo");
		Esperar(() => Activo("GUIMinijuegoEquipo/PanelTutorial"), 30f);
		Assert.Equal("Córners", TextoEn("PanelTutorial/lbTitulo"));
		Orden("pulsar OnEmpezar PanelTutorial");
		Random.seed = 7;
		Esperar(() => Activo("FlechaIzquierda"), 30f);
		for (int i = 0; i < 12; i++)
		{
			// Alternates holding option 1 and option 2 for half a second each, twelve times in
			// all.
			Orden("pulsar OnPress BotonOpcion" + (i % 2 + 1) + " true");
			Orden("esperar 0.5");
			Orden("pulsar OnPress BotonOpcion" + (i % 2 + 1) + " false");
		}
		Esperar(() => TextoEn("UIMinijuego/Puntos") == "12 puntos", 30f);
		Assert.Equal("¡Gol de córner!", TextoEn("UIExito/LabelExito"));
		Assert.Equal("marcador-verde", Example.Consola.Buscar("UIMinijuego/Marcadores[0]").GetComponent<UISprite>().spriteName);
	}
}
