// Pruebas del partido: jugar un reto por sus eventos (opciones, falta, córner, penalti) hasta el resultado cifrado y
// firmado que acepta el servidor, el balón a la olla pagado con escudos (el vídeo lo rechaza el sustituto de anuncios),
// la pantalla del resultado (marcador, goles, estrellas, premios) y lo que sigue.
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class PartidoTests : PruebaJuego
{
	JToken Recursos { get { return Servidor.Estado["recursos"]; } }
	JObject ReglasPartido { get { return (JObject)Servidor.Estado["reglas"]["partido"]; } }

	/// <summary>Arranca, entra en Retos, elige el rival de la celda n y empieza el partido.</summary>
	void EmpezarReto(int n)
	{
		// The last daily bonus is set to now before the client loads the state.
		Servidor.Estado["dailybonus"]["ultimo"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		Arrancar();
		Esperar(() => Estado == "GUIPrincipal");
		Orden("pulsar OnClick btnRetos");
		Esperar(() => Escena == "Retos" && Estado == "GUIRetos");
		Orden("pulsar GoRetos");
		Esperar(() => Estado == "GUISeleccionarRival");
		Orden("pulsar GoSelectRival");
		// An empty LabelNombre means the rival list has not loaded yet.
		Esperar(() => Estado == "GUIMenuRival" && Texto("LabelNombre") != "");
		Orden("pulsar SelectRival" + n);
		Esperar(() => Estado == "GUISeleccionarRival" && Retos.DetallesRival != null);
		Orden("pulsar GoPlayChallenge");
		Esperar(() => Escena == "JugarReto" && Estado == "JugarReto", 30f);
	}

	/// <summary>Deja correr el partido pulsando (o no) el botón izquierdo cada poco hasta la pantalla del resultado.</summary>
	void JugarHastaElFinal(bool pulsar)
	{
		float t = 0f;
		// The 400 s cap bounds a stuck match. The button is only pressed while the play state is
		// active.
		while (Escena == "JugarReto" && t < 400f)
		{
			if (pulsar && Estado == "JugarReto")
				Orden("pulsar SeleccionarOpcion1");
			EngineHost.Run(0.3f);
			t += 0.3f;
		}
		// If the cap ran out, this wait fails instead of the loop passing silently.
		Esperar(() => Escena == "FinalReto" && Estado == "GUIFinalReto");
		EngineHost.Run(0.5f);
	}


	/// <summary>Un partido de cuatro jugadas sin especiales ni balón a la olla contra un rival de esa habilidad.</summary>
	void PartidoDeCuatroJugadas(int habilidadRival)
	{
		ReglasPartido["acciones"] = 4;
		ReglasPartido["especiales"] = new JArray();
		ReglasPartido["probabilidadolla"] = 0;
		// All four rival skills get the same value, so whichever skill a play uses is compared
		// against it.
		foreach (string h in new[] { "ataque", "defensa", "velocidad", "tecnica" })
			Servidor.Estado["rivales"][0]["habilidades"][h] = habilidadRival;
	}

	// Un reto jugado por sus eventos (seis jugadas, falta, córner y penalti) acaba en un resultado que el servidor
	// acepta y da su premio; la pantalla del resultado lo enseña y al seguir se vuelve al menú de retos
	[Fact]
	public void JugarUnRetoHastaElResultado()
	{
		int creditos = (int)Recursos["creditos"];
		EmpezarReto(1);
		Assert.Equal(18, Retos.PartidoJugado.partido.Length); // inicio, 6 jugadas y la falta con su línea de gol, córner, penalti, final
		JugarHastaElFinal(true);

		// El servidor comprobó la firma y quitó el partido en curso; la recompensa sale del marcador
		Retos.DataSetPartido h = Retos.HistorialPartido;
		Assert.NotNull(Retos.ResultadoPartido);
		Assert.Empty(Servidor.Estado["partidosencurso"]);
		// The nine contested events are the six plays plus the free kick, corner and penalty.
		Assert.Equal(9, h.ganadas + h.perdidas);
		string caso = h.golesfavor > h.golescontra ? "victoria" : h.golesfavor == h.golescontra ? "empate" : "derrota";
		// The credits are the base for the outcome plus one amount per goal scored. For example, a
		// 2–1 win gives creditosvictoria + 2 × creditosgol.
		int premio = (int)ReglasPartido["creditos" + caso] + h.golesfavor * (int)ReglasPartido["creditosgol"];
		Assert.Equal(premio, Retos.ResultadoPartido.creditos);
		Assert.Equal(creditos + premio, (int)Recursos["creditos"]);

		// Marcador, resultado, una línea por gol, estrellas
		Assert.Equal(h.golesfavor.ToString(), Texto("LabelResultadoJugador"));
		Assert.Equal(h.golescontra.ToString(), Texto("LabelResultadoOponente"));
		Assert.Equal(I18N.GetString(caso).ToUpper(), Texto("LabelResultadoFinal"));
		Assert.Equal(Retos.HistorialGolesActual.goles.Count, Buscar<UIGrid>("TableroGoles").transform.childCount);
		Assert.NotEqual("", Texto("LabelActuacion"));

		// Tuitear el resultado: el sustituto de Twitter rechaza el inicio de sesión y el juego lo avisa
		Orden("pulsar GoTwitter");
		Esperar(() => Example.Consola.Buscar("MensajeBasico/pMain") != null);
		Assert.NotEqual("", TextoEn("MensajeBasico/pMain", "lbMensaje"));
		Orden("pulsar OnAceptar MensajeBasico");
		Esperar(() => Example.Consola.Buscar("MensajeBasico/pMain") == null);

		// Seguir: los premios animados, luego los extras (un reto no tiene) y de vuelta al menú de retos
		Orden("pulsar GoContinuar");
		Esperar(() => Example.Consola.Buscar("MensajeRecompensas/pMain/btnAceptar") != null);
		Orden("pulsar OnAceptarRecompensa MensajeRecompensas");
		Esperar(() => Escena == "Retos" && Estado == "GUIRetos", 30f);
	}

	// Con la precisión en juego (cualquier puntería vale el factor 50) la jugada cuenta la mitad de la habilidad una sola
	// vez: 40 a la mitad gana las cuatro jugadas a un rival de 18
	[Fact]
	public void LaPrecisionSeAplicaUnaVezYLaJugadaSeGana()
	{
		PartidoDeCuatroJugadas(18);
		ReglasPartido["precision"] = 1;
		Servidor.Estado["config"]["partido"]["precision"] = new JArray(new JObject { ["precision"] = 0, ["factor"] = 50 });
		// 40 at the factor 50 counts 20, which beats 18. Applied twice it would be 10 and lose
		// every play.
		foreach (string h in new[] { "ataque", "defensa", "velocidad", "tecnica" })
			Servidor.Estado["habilidades"][h] = 40;
		EmpezarReto(1);
		JugarHastaElFinal(true);

		Assert.Equal(4, Retos.HistorialPartido.ganadas);
	}

	// Jugadas sin nombre de escena: se juegan con una escena al azar y el partido llega al resultado
	[Fact]
	public void JugadasSinEscenaLleganAlResultado()
	{
		PartidoDeCuatroJugadas(1);
		foreach (JObject j in (JArray)Servidor.Estado["config"]["jugadas"])
			j.Remove("escena");
		EmpezarReto(1);
		JugarHastaElFinal(true);

		Assert.NotNull(Retos.ResultadoPartido);
		Assert.Equal(4, Retos.HistorialPartido.ganadas + Retos.HistorialPartido.perdidas);
	}

	// Una falta que entra (las dos barras paradas casi llenas, gol seguro si se acierta) cuenta en el marcador: el cliente
	// salta la línea de gol que la sigue y el partido llega al resultado
	[Fact]
	public void FaltaMarcadaLlegaAlResultado()
	{
		PartidoDeCuatroJugadas(1);
		ReglasPartido["acciones"] = 0;
		// new JArray(2) is a one-element array holding 2, not an empty array of size two.
		ReglasPartido["especiales"] = new JArray(2);
		ReglasPartido["probabilidadgolespecial"] = 100;
		EmpezarReto(1);
		UIContenedorBotonesReto botones = null;
		// Both bars must be past 80 before each press for a sure goal. 60 s allows for the
		// lead-up.
		Esperar(() => (botones = Buscar<UIContenedorBotonesReto>()) != null && botones.GetValorFuerzaFalta() > 80f, 60f);
		Orden("pulsar SeleccionarOpcion1");
		Esperar(() => botones.GetValorPrecisionFalta() > 80f);
		Orden("pulsar SeleccionarOpcion1");
		JugarHastaElFinal(false);

		Assert.Equal(1, Retos.HistorialPartido.golesfavor);
		Assert.Equal("1", Texto("LabelResultadoJugador"));
		Assert.Single(Retos.HistorialGolesActual.goles);
	}

	// El balón a la olla del final: el vídeo gratis no se ve (anuncios rechazados); pagando los escudos se lanza y,
	// con la probabilidad al cien, es gol: el servidor cobra los escudos con el resultado
	[Fact]
	public void BalonALaOllaPagadoConEscudos()
	{
		ReglasPartido["acciones"] = 1;
		ReglasPartido["especiales"] = new JArray();
		ReglasPartido["probabilidadolla"] = 100;
		int escudos = (int)Recursos["escudos"];
		EmpezarReto(1);

		// Sin pulsar: la única jugada se pierde y el final trae el balón a la olla (empate o perdiendo de uno)
		UIBalonALaOlla olla = null;
		Esperar(() => (olla = Buscar<UIBalonALaOlla>()) != null, 120f);
		// A Balón a la olla costs 2 shields, which is also the amount charged below.
		Esperar(() => olla.LabelCantidad.text == "2");
		Orden("pulsar OnBalonALaOllaVideo");
		EngineHost.Run(0.5f);
		// The refused video leaves the Balón a la olla offer on screen.
		Assert.NotNull(Buscar<UIBalonALaOlla>());
		Orden("pulsar OnBalonALaOlla");
		JugarHastaElFinal(false);

		Assert.Equal(1, Retos.HistorialPartido.golesfavor);
		Assert.Equal(escudos - 2, (int)Recursos["escudos"]);
		Assert.NotNull(Retos.ResultadoPartido);
		Assert.Equal("1", Texto("LabelResultadoJugador"));
	}

	// Con un escudo no llega para el balón a la olla: pulsarlo abre la tienda de escudos del partido y para la cuenta
	// atrás; cerrarla la sigue y, sin lanzarlo, el partido acaba sin cobrar nada
	[Fact]
	public void BalonALaOllaSinEscudosAbreLaTienda()
	{
		ReglasPartido["acciones"] = 1;
		ReglasPartido["especiales"] = new JArray();
		// One shield is below the 2 needed, so the button switches to buying shields.
		Recursos["escudos"] = 1;
		EmpezarReto(1);
		UIBalonALaOlla olla = null;
		Esperar(() => (olla = Buscar<UIBalonALaOlla>()) != null, 120f);
		Esperar(() => olla.LabelBoton.text == "CONSEGUIR ESCUDOS");
		Orden("pulsar OnBalonALaOlla");
		Esperar(() => TextoEn("CompraStandalone/tbElementos/0000000070", "lbGratis") == "+10 GRATIS");
		string segundos = olla.LabelSegundos.text;
		// The label not changing over 2 s shows the countdown is stopped while the shop is open.
		EngineHost.Run(2f);
		Assert.Equal(segundos, olla.LabelSegundos.text);
		Orden("pulsar OnCerrar CompraStandalone");
		JugarHastaElFinal(false);

		Assert.Equal(0, Retos.HistorialPartido.golesfavor);
		// The shot was never fired, so no shields are charged.
		Assert.Equal(1, (int)Recursos["escudos"]);
		Assert.NotNull(Retos.ResultadoPartido);
	}

	// Subida de nivel: la fama del reto ganado sube al nivel 3; el resultado lo celebra (nivel y escudos ganados) y, al
	// seguir hasta el menú de retos, no vuelve a salir
	[Fact]
	public void RetoGanadoCelebraLaSubidaDeNivel()
	{
		// 240 fame plus the fame for the win reaches level 3. The final 30 shields are the
		// starting 25 plus the +5 shown.
		Recursos["fama"] = 240;
		PartidoDeCuatroJugadas(1);
		EmpezarReto(1);
		JugarHastaElFinal(true);
		Esperar(() => TextoEn("MensajeSubidaNivel", "LabelNivel") == "NIVEL 3");
		Assert.Equal("+5", TextoEn("MensajeSubidaNivel", "escudosText"));
		Assert.Equal(30, (int)Recursos["escudos"]);

		Orden("pulsar OnCerrar MensajeSubidaNivel");
		Orden("pulsar GoContinuar");
		Esperar(() => Example.Consola.Buscar("MensajeRecompensas/pMain/btnAceptar") != null);
		Orden("pulsar OnAceptarRecompensa MensajeRecompensas");
		Esperar(() => Escena == "Retos" && Estado == "GUIRetos", 30f);
		EngineHost.Run(1f);
		Assert.Null(Example.Consola.Buscar("MensajeSubidaNivel/pMain"));
	}

	// El jefe de la carrera (como lo abre la ciudad): ganado, el resultado va a carrera/setTrabajoFinal y los extras
	// enseñan la ciudad completada y luego la siguiente desbloqueada; de vuelta al mapa, la jornada ya está jugada
	[Fact]
	public void JefeGanadoDesbloqueaLaCiudad()
	{
		Servidor.Estado["carrera"]["dia"] = 3; // día de partido
		// Goals are certain, so the boss match is won.
		Servidor.Estado["config"]["partido"]["porcentajebasemarcargol"] = 100;
		ReglasPartido["especiales"] = new JArray();
		JObject jefe = (JObject)Servidor.Estado["carrera"]["paises"][0]["ciudades"][0]["jefe"];
		foreach (string h in new[] { "ataque", "defensa", "velocidad", "tecnica" })
			jefe["habilidades"][h] = 1;
		Servidor.Estado["dailybonus"]["ultimo"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		Arrancar();
		Esperar(() => Estado == "GUIPrincipal");
		// La carrera (como al entrar en ella) y el partido de su ciudad (como GUICiudad.OnEmpezarPartido)
		DatosJugador.ActualizarCarreraCompleta();
		Esperar(() => DatosJugador.Jugador.carrera != null && DatosJugador.Jugador.carrera.proximoenfrentamiento != null);
		Carrera carrera = DatosJugador.Jugador.carrera;
		Retos.LimpiarDatos();
		Retos.isDeCarrera = true;
		Retos.energiaTrabajo = carrera.proximoenfrentamiento.costeenergia;
		Retos.RivalSeleccionado = carrera.proximoenfrentamiento.rival;
		// This is the same set-up GUICiudad does: Retos data first, then loading Retos straight
		// into GUISeleccionarRival.
		PlayerPrefs.SetString("StateManager_InitialState", "GUISeleccionarRival");
		StateManager.Instance.LoadLevel("Retos");
		Esperar(() => Escena == "Retos" && Estado == "GUISeleccionarRival" && Retos.DetallesRival != null);
		int energia = (int)Recursos["energiaactual"];
		Orden("pulsar GoPlayChallenge");
		Esperar(() => Escena == "JugarReto" && Estado == "JugarReto", 30f);
		// The boss costs the energy from proximoenfrentamiento, which is 2 in this state, charged
		// when the match starts.
		Assert.Equal(energia - 2, (int)Recursos["energiaactual"]);
		JugarHastaElFinal(true);

		Assert.True(Retos.HistorialPartido.golesfavor > Retos.HistorialPartido.golescontra);
		// Winning the boss moves the career on to city 2.
		Assert.Equal(2, (int)Servidor.Estado["carrera"]["idciudadactual"]);
		Orden("pulsar GoContinuar");
		Esperar(() => Example.Consola.Buscar("MensajeRecompensas/pMain/btnAceptar") != null);
		Orden("pulsar OnAceptarRecompensa MensajeRecompensas");
		Esperar(() => Estado == "GUIExtrasFinalReto");
		EngineHost.Run(0.5f);
		Assert.Equal(I18N.GetString("retos_ciudadcompletada").ToUpper(), Texto("lbSubtitulo"));
		Assert.Equal("Ribera", Texto("lbElementosDesbloqueado"));
		Orden("pulsar OnContinuar");
		EngineHost.Run(0.5f);
		// The second extras screen shows another unlocked item, not the completed city.
		Assert.NotEqual("Ribera", Texto("lbElementosDesbloqueado"));
		Assert.Equal(2, DatosJugador.Jugador.carrera.idciudadactual);
		Orden("pulsar OnContinuar");
		Esperar(() => Escena == "Carrera" && Estado == "GUICarrera" && Texto("lbTituloRestante") != "");
		Assert.Equal("JORNADA TERMINADA", Texto("lbTituloRestante"));
	}
}
