// Pruebas de la liga y la copa: la pantalla de ligas (GUILigas: temporada y clasificación, jornada con sus partidos, jugar
// la jornada hasta el partido, cambiar de página), la copa jugada hasta su premio, el partido de liga perdido que se recupera
// cifrado al volver (PlayerPrefs "PartidoLigaActual"), el fin de temporada (tabla de premios, recoger, ascenso, ofertas ->
// escena Oferta, compartir rechazado), abandonar la liga; y las reglas de la clasificación y el avance de jornada.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Servidor;
using UnityEngine;
using Xunit;

public class LigasTests : PruebaJuego
{
	/// <summary>
	/// These getters re-read the server state on every use, so they always see what the last
	/// request left there.
	/// </summary>
	JObject LigaServidor { get { return (JObject)Servidor.Estado["liga"]; } }
	JArray Calendario { get { return (JArray)LigaServidor["calendario"]; } }
	JToken Recursos { get { return Servidor.Estado["recursos"]; } }
	/// <summary>
	/// First throws if no team carries "mio": true, so every test that uses IdMio needs a league
	/// the server has already prepared.
	/// </summary>
	int IdMio { get { return (int)LigaServidor["equipos"].First(e => (bool?)e["mio"] == true)["id"]; } }

	/// <summary>Arranca hasta la home, entra en Retos con la barra y en ligas con su botón.</summary>
	void EnRetos()
	{
		// Stamps the daily bonus as collected at the current Unix time before booting, then waits
		// for GUIPrincipal directly.
		Servidor.Estado["dailybonus"]["ultimo"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		Arrancar();
		Esperar(() => Estado == "GUIPrincipal");
		Orden("pulsar OnClick btnRetos");
		Esperar(() => Escena == "Retos" && Estado == "GUIRetos");
	}

	void EntrarEnLigas()
	{
		Orden("pulsar GoLigas");
		// The state alone isn't enough, because the asserts read these labels; wait until both are
		// filled, then give the screen half a second more.
		Esperar(() => Estado == "GUILigas" && Texto("lbNombreLiga") != "" && Texto("lbTemporada") != "");
		EngineHost.Run(0.5f);
	}

	/// <summary>Los partidos de la jornada en pantalla: local, visitante, goles de cada uno y estado.</summary>
	static List<string[]> Filas()
	{
		// Columns by index: 0 home name, 1 away name, 2 and 3 their goals, 4 match state. Callers
		// compare the last three with Skip(2).
		return Example.Consola.Buscar("Pagina2Jornada").GetComponentsInChildren<WidgetsPartidoLiga>()
			.Select(w => new[] { w.EquipoIzquierdo.lbNombre.text, w.EquipoDerecho.lbNombre.text, w.EquipoIzquierdo.lbResultado.text,
				w.EquipoDerecho.lbResultado.text, w.lbEstadoPartido.text }).ToList();
	}

	string Nombre(int id)
	{
		// The player's own name comes from the client account, not from the server's team list.
		return id == IdMio ? Config.Cuenta.equipoactual.datosbaseequipo.nombreequipo
			: (string)LigaServidor["equipos"].First(e => (int?)e["id"] == id)["datosbaseequipo"]["nombreequipo"];
	}


	static bool Visible(string panel)
	{
		// A panel counts as shown only when its pMain child exists, not just its root.
		return Example.Consola.Buscar(panel + "/pMain") != null;
	}

	/// <summary>La temporada que el servidor prepara al pedir la liga por primera vez.</summary>
	void LigaPreparada()
	{
		Servidor.Procesar(new Dictionary<string, string> { { "seccion", "ligas" }, { "task", "getLiga" } });
	}

	/// <summary>En la página de partidos (jornada o ronda de copa), juega los demás partidos hasta el botón del propio.</summary>
	void ComenzarJornada()
	{
		Orden("pulsar OnNextPage Paginas");
		Esperar(() => Texto("lbBotonJugar") == "COMENZAR JORNADA");
		Orden("pulsar OnJugar");
		Esperar(() => Texto("lbBotonJugar") == "JUGAR JORNADA", 60f);
	}

	/// <summary>Del botón jugar al rival del partido propio (GUISeleccionarRival) y a la escena del partido, que lo descarga.</summary>
	void AlPartido()
	{
		Orden("pulsar OnJugar");
		Esperar(() => Estado == "GUISeleccionarRival" && Retos.DetallesRival != null);
		Orden("pulsar GoPlayChallenge");
		Esperar(() => Escena == "JugarReto" && Retos.PartidoJugado != null, 30f);
	}

	/// <summary>El partido propio, jugado pulsando hasta el final, y de vuelta a ligas.</summary>
	void JugarMiPartido()
	{
		AlPartido();
		// Presses option 1 every 0.3 simulated seconds for at most 400 seconds. If FinalReto never
		// comes, the wait below fails instead of looping forever.
		for (float t = 0f; Escena != "FinalReto" && t < 400f; t += 0.3f)
		{
			Orden("pulsar SeleccionarOpcion1");
			EngineHost.Run(0.3f);
		}
		Esperar(() => Estado == "GUIFinalReto");
		Orden("pulsar GoContinuar");
		Esperar(() => Example.Consola.Buscar("MensajeRecompensas/pMain/btnAceptar") != null);
		Orden("pulsar OnAceptarRecompensa MensajeRecompensas");
		Esperar(() => Escena == "Retos" && Estado == "GUILigas" && Texto("lbTemporada") != "", 30f);
	}

	// La pantalla de ligas: temporada y puesto, la jornada con sus partidos sin jugar; al comenzar la jornada se juegan en
	// pantalla los demás partidos (con el resultado que ya trae el servidor) y la clasificación se recalcula; jugar lleva al
	// rival de la jornada y de ahí a la escena del partido, que lo descarga (ligas/getPartido, un ticket)
	[Fact]
	public void JornadaDeLigaHastaElPartido()
	{
		EnRetos();
		int tickets = (int)Recursos["ticketsactual"];
		EntrarEnLigas();
		Assert.Equal("Liga Ribera", Texto("lbNombreLiga"));
		Assert.Equal("TEMPORADA 1", Texto("lbTemporada"));
		Assert.Equal("1", Texto("lbPosicion"));
		Assert.Equal("0", Texto("lbPuntos"));

		Orden("pulsar OnNextPage Paginas");
		Esperar(() => Texto("lbBotonJugar") == "COMENZAR JORNADA");
		Assert.Equal("JORNADA 1", Texto("lbJornada"));
		Assert.Equal(3, Filas().Count);
		Assert.All(Filas(), f => Assert.Equal(new[] { "-", "-", "SIN COMENZAR" }, f.Skip(2)));

		Orden("pulsar OnJugar");
		Esperar(() => Texto("lbBotonJugar") == "JUGAR JORNADA", 60f);
		// Los demás partidos acaban con el resultado del servidor; el propio sigue sin jugar
		foreach (JObject c in Calendario[0])
		{
			// Single fails if a fixture is missing from the screen or shown twice.
			string[] fila = Filas().Single(f => f[0] == Nombre((int)c["id1"]) && f[1] == Nombre((int)c["id2"]));
			bool mio = (int)c["id1"] == IdMio || (int)c["id2"] == IdMio;
			// Server goals are compared as text with the labels. The player's own match must still
			// be untouched.
			Assert.Equal(mio ? new[] { "-", "-", "SIN COMENZAR" } : new[] { (string)c["r1"], (string)c["r2"], "FINAL" }, fila.Skip(2));
		}
		// La clasificación del cliente suma esos partidos
		Liga liga = DatosJugador.Jugador.liga;
		foreach (JObject c in Calendario[0].Where(c => (int)c["id1"] != IdMio && (int)c["id2"] != IdMio))
		{
			int r1 = (int)c["r1"], r2 = (int)c["r2"];
			// 3 points for a win, 1 for a draw, 0 for a loss; with r1 = 2 and r2 = 1, id1 gets 3
			// and id2 gets 0. This matches p exactly only because everyone starts round 1 on 0.
			Assert.Equal(r1 > r2 ? 3 : r1 == r2 ? 1 : 0, liga.divisionActual.equipos.Single(e => e.id == (int)c["id1"]).p);
			Assert.Equal(r2 > r1 ? 3 : r1 == r2 ? 1 : 0, liga.divisionActual.equipos.Single(e => e.id == (int)c["id2"]).p);
		}
		// posicion is the 1-based index in the sorted team list.
		Assert.Equal(liga.divisionActual.equipos.IndexOf(liga.GetMio()) + 1, liga.GetMio().posicion);
		Assert.Equal(liga.GetMio().posicion.ToString(), Texto("lbPosicion"));

		Orden("pulsar OnJugar");
		Esperar(() => Estado == "GUISeleccionarRival" && Retos.DetallesRival != null);
		Assert.Equal(1, Retos.IdLiga);
		Assert.Equal(liga.GetRivalActual().datosbaseequipo.nombreequipo, Retos.RivalSeleccionado.datosbaseequipo.nombreequipo);

		Orden("pulsar GoPlayChallenge");
		Esperar(() => Escena == "JugarReto" && Retos.PartidoJugado != null, 30f);
		Assert.Equal("liga", (string)Servidor.Estado["partidosencurso"].Single()["tipo"]);
		// Downloading the match costs exactly one ticket.
		Assert.Equal(tickets - 1, (int)Recursos["ticketsactual"]);
	}

	// La copa (rondas tras las jornadas 2 y 3): en su página se juegan los otros cruces de la semifinal y luego el propio; tras
	// la jornada 3 de liga llega la final, con el jugador o sin él (se completa sola); acabada, se recoge el premio de su puesto
	[Fact]
	public void CopaJugadaHastaRecogerSuPremio()
	{
		LigaPreparada();
		// Forces cup rounds after rounds 2 and 3, with the season on round 2 and the cup's turn
		// next.
		LigaServidor["copa"]["jornadascopa"] = new JArray(2, 3);
		LigaServidor["jornadaactual"] = 2;
		LigaServidor["tocacopa"] = true;
		EnRetos();
		EntrarEnLigas();
		Assert.Equal("Copa de la Liga Ribera", Texto("lbNombreLiga"));
		ComenzarJornada();
		// The semifinal page shows two ties.
		Assert.Equal(2, Example.Consola.Buscar("Pagina2Copa").GetComponentsInChildren<WidgetsPartidoLiga>().Length);
		JugarMiPartido();
		Assert.Equal("Liga Ribera", Texto("lbNombreLiga"));
		ComenzarJornada();
		Assert.Equal("JORNADA 3", Texto("lbJornada"));
		JugarMiPartido();

		// La final: la propia se juega; sin el jugador, se ven los demás y se completa
		Orden("pulsar OnNextPage Paginas");
		Esperar(() => Texto("lbNombreLiga") == "Copa de la Liga Ribera" && Texto("lbBotonJugar") != "");
		// "JUGAR JORNADA" means the player reached the final and has an own match to play. Any
		// other label means the final runs without them.
		if (Texto("lbBotonJugar") == "JUGAR JORNADA")
		{
			JugarMiPartido();
			Orden("pulsar OnNextPage Paginas");
		}
		else
			Orden("pulsar OnJugar");
		Esperar(() => Texto("lbBotonJugar") == "RECOGER RECOMPENSAS", 60f);
		JObject final = (JObject)LigaServidor["copa"]["rondas"][1][0];
		// Place 1 if the player won the final, 2 if they lost it, otherwise 3. The place picks the
		// prize: 800, 400 or 100 credits.
		int creditos = (int)Recursos["creditos"], puesto = (int)final["pasa"] == IdMio ? 1 : (int)final["id1"] == IdMio || (int)final["id2"] == IdMio ? 2 : 3;
		Orden("pulsar OnJugar");
		Esperar(() => Example.Consola.Buscar("pnRecogerRecompensas") != null);
		Orden("pulsar OnRecoger");
		Esperar(() => Visible("MensajeRecompensas"));
		Assert.Equal(creditos + new[] { 800, 400, 100 }[puesto - 1], (int)Recursos["creditos"]);
		Assert.True((bool)LigaServidor["premiocoparecogido"]);
	}

	// Un partido de liga cuyo envío no llega (servidor caído) queda cifrado en PlayerPrefs, guardado por el propio partido; al
	// volver a ligas se descifra y se reenvía (getLiga con el resultado): el servidor lo resuelve, avanza la jornada y la
	// pantalla enseña la liga al día
	[Fact]
	public void PartidoDeLigaPerdidoSeRecuperaAlVolver()
	{
		EnRetos();
		EntrarEnLigas();
		ComenzarJornada();
		AlPartido();
		int creditos = (int)Recursos["creditos"];

		// El partido acaba con el servidor caído; vuelto el servidor, se vuelve a Retos en la pantalla de ligas
		Servidor.Detener();
		// Waits for the match to end with the server down and store itself in PlayerPrefs. 400
		// seconds covers a full match.
		Esperar(() => PlayerPrefs.HasKey("PartidoLigaActual"), 400f);
		EngineHost.Run(1f);
		Servidor.Iniciar(Servidor.Puerto);
		// Keep the match history before reloading, because the expected score and credits are
		// built from it.
		Retos.DataSetPartido h = Retos.HistorialPartido;
		// Makes Retos open straight into GUILigas.
		PlayerPrefs.SetString("StateManager_InitialState", "GUILigas");
		StateManager.Instance.LoadLevel("Retos");
		// jornadaactual reaching 1 shows the resent result was accepted and the season moved on.
		Esperar(() => Escena == "Retos" && Estado == "GUILigas" && DatosJugador.Jugador.liga.jornadaactual == 1, 30f);
		EngineHost.Run(0.5f);

		Assert.False(PlayerPrefs.HasKey("PartidoLigaActual"));
		Assert.Empty(Servidor.Estado["partidosencurso"]);
		Assert.Equal(1, (int)LigaServidor["jornadaactual"]);
		JObject mio = Calendario[0].OfType<JObject>().Single(c => (int)c["id1"] == IdMio || (int)c["id2"] == IdMio);
		// The score is written from the home side. If the player is away with 2 scored and 1
		// conceded, it reads "1 - 2".
		string marcador = (int)mio["id1"] == IdMio ? h.golesfavor + " - " + h.golescontra : h.golescontra + " - " + h.golesfavor;
		Assert.Equal(marcador, mio["r1"] + " - " + mio["r2"]);
		JToken reglas = Servidor.Estado["reglas"]["partido"];
		string caso = h.golesfavor > h.golescontra ? "victoria" : h.golesfavor == h.golescontra ? "empate" : "derrota";
		// League matches pay 1.5 times the base credits, truncated after multiplying: a base of 25
		// gives 37. Then creditosgol is added for each goal scored.
		Assert.Equal(creditos + (int)((int)reglas["creditos" + caso] * 1.5f) + h.golesfavor * (int)reglas["creditosgol"], (int)Recursos["creditos"]);
		// El último partido en la página de la temporada y la jornada siguiente sin empezar
		Assert.Equal(marcador, Example.Consola.Buscar("Pagina1Temporada/ultimoPartido").GetComponent<WidgetsPartidoLiga>().EquipoIzquierdo.lbResultado.text);
		Orden("pulsar OnNextPage Paginas");
		Esperar(() => Texto("lbJornada") == "JORNADA 2" && Texto("lbBotonJugar") == "COMENZAR JORNADA");
	}

	// Fin de temporada como campeón (el último partido jugado): premios de la liga, el tuit se rechaza, recoger da el premio
	// y asciende de división; con las ofertas pendientes, volver a ligas lleva a la escena Oferta, que las enseña
	[Fact]
	public void FinDeTemporadaRecogerAscenderYOfertas()
	{
		// La temporada va por la última jornada: el jugador ganó todos sus partidos 3-0 y los demás acabaron 0-0
		LigaPreparada();
		// Every round before the last is marked played: the player wins 3-0 and every other match
		// ends 0-0. The last index becomes the current round.
		int ultima = Calendario.Count - 1;
		for (int j = 0; j < ultima; j++)
			foreach (JObject c in Calendario[j])
			{
				c["r1"] = (int)c["id1"] == IdMio ? 3 : 0;
				c["r2"] = (int)c["id2"] == IdMio ? 3 : 0;
				c["jugado"] = true;
			}
		LigaServidor["jornadaactual"] = ultima;
		EnRetos();
		EntrarEnLigas();
		ComenzarJornada();
		JugarMiPartido();
		Assert.Equal("1", Texto("lbPosicion"));
		Assert.Equal(2, DatosJugador.Jugador.liga.ofertaspendientes.Count);
		Assert.All(DatosJugador.Jugador.liga.ofertaspendientes, o => Assert.Equal("Primera División", o.nombredivision));

		// Tabla de premios: una fila por rango de posiciones
		Orden("pulsar OnPremios Pagina1Temporada");
		Esperar(() => Texto("lbTitulo") == "PREMIOS DE LA LIGA");
		WidetsPremioLiga[] filas = Example.Consola.Buscar("pnPremios").GetComponentsInChildren<WidetsPremioLiga>();
		// One row per position range, four in all. The first row shows promotion and the last
		// shows relegation.
		Assert.Equal(new[] { "1º", "2º - 3º", "4º - 5º", "6º" }, filas.Select(f => f.lbPosiciones.text));
		Assert.True(filas[0].goAscenso.activeSelf);
		Assert.True(filas[3].goDescenso.activeSelf);
		Orden("pulsar OnCerrar pnPremios");
		Esperar(() => Example.Consola.Buscar("pnPremios") == null);

		// Compartir en Twitter y en Facebook: los sustitutos rechazan el inicio de sesión
		Orden("pulsar OnTwitter");
		Esperar(() => Visible("MensajeBasico"));
		Assert.Equal("TWITTER", TextoEn("MensajeBasico/pMain", "lbTitulo"));
		Orden("pulsar OnAceptar MensajeBasico");
		Esperar(() => !Visible("MensajeBasico"));
		Orden("pulsar OnFacebook");
		Esperar(() => Visible("MensajeBasico"));
		Assert.Equal("FACEBOOK", TextoEn("MensajeBasico/pMain", "lbTitulo"));
		Orden("pulsar OnAceptar MensajeBasico");
		Esperar(() => !Visible("MensajeBasico"));

		// Recoger: el panel con el puesto y el premio, y el premio animado
		Orden("pulsar OnNextPage Paginas");
		Esperar(() => Texto("lbBotonJugar") == "RECOGER RECOMPENSAS");
		int escudos = (int)Recursos["escudos"], creditos = (int)Recursos["creditos"], fama = (int)Recursos["fama"];
		Orden("pulsar OnJugar");
		Esperar(() => Example.Consola.Buscar("pnRecogerRecompensas") != null);
		Assert.Equal("FIN DE LIGA", Texto("lbTitulo"));
		Assert.Equal("+5", Texto("lbEscudos"));
		// The prize is shown with a thousands separator.
		Assert.Equal("+1,000", Texto("lbDinero"));
		Orden("pulsar OnRecoger");
		Esperar(() => Visible("MensajeRecompensas"));
		// 5 escudos del premio, más los de cada nivel que suba con la fama del premio (100)
		int antes, despues, a, b;
		// Escudos per level gained: going from level 3 to level 4 with the 100 fame adds one
		// escudosnivel on top of the 5.
		Reglas.Nivel(Servidor.Estado, fama, out antes, out a, out b);
		Reglas.Nivel(Servidor.Estado, fama + 100, out despues, out a, out b);
		Assert.Equal(escudos + 5 + (despues - antes) * (int)Servidor.Estado["reglas"]["escudosnivel"], (int)Recursos["escudos"]);
		Assert.Equal(creditos + 1000, (int)Recursos["creditos"]);
		// Promotion moves to division 1, starts season 2 and resets the round to 0.
		Assert.Equal(1, (int)LigaServidor["iddivision"]);
		Assert.Equal("Primera División", (string)LigaServidor["nombredivision"]);
		Assert.Equal(2, (int)LigaServidor["temporada"]);
		Assert.Equal(0, (int)LigaServidor["jornadaactual"]);

		// Las ofertas siguen pendientes: al volver a entrar se va a elegirlas
		Orden("pulsar OnVolver");
		Esperar(() => Estado == "GUIRetos");
		Orden("pulsar GoLigas");
		Esperar(() => Escena == "Oferta", 30f);
		Esperar(() => Estado == "GUIEquipoInicial" && Texto("LabelEquipoDivision").EndsWith("Primera División"));
		// Collecting the prize doesn't consume the offers; both stay pending on the server.
		Assert.Equal(2, LigaServidor["ofertaspendientes"].Count());
	}

	// Abandonar la liga (tras confirmarlo) empieza otra temporada en el servidor y la pantalla la enseña
	[Fact]
	public void AbandonarLaLiga()
	{
		EnRetos();
		EntrarEnLigas();
		Orden("pulsar OnAbandonar Pagina1Temporada");
		Esperar(() => Visible("MensajeBasico"));
		Orden("pulsar OnAceptar MensajeBasico");
		Esperar(() => Texto("lbTemporada") == "TEMPORADA 2");
		Assert.Equal(2, (int)LigaServidor["temporada"]);
		Assert.Equal(2, DatosJugador.Jugador.liga.temporada);
	}

	/// <summary>Una liga de dos jornadas con los equipos dados (puntos, goles a favor, en contra); el 2 es el del jugador.</summary>
	static Liga LigaDePrueba(params int[][] puntosGaGc)
	{
		// idmiequipo = 2, so the second array passed in is always the player's team.
		Liga liga = new Liga { idliga = 1, idmidivision = 1, idmiequipo = 2, totaljornadas = 2, divisiones = new List<Liga.Division>() };
		Liga.Division d = new Liga.Division { iddivision = 1, equipos = new List<EquipoLiga>(), premios = new List<PremioLiga>() };
		for (int i = 0; i < puntosGaGc.Length; i++)
			d.equipos.Add(new EquipoLiga { id = i + 1, p = puntosGaGc[i][0], ga = puntosGaGc[i][1], gc = puntosGaGc[i][2], datosbaseequipo = new DatosBaseEquipo() });
		liga.divisiones.Add(d);
		// Round 1 is 2 vs 1 (player at home) and 3 vs 4. Round 2 is 1 vs 4 and 3 vs 2 (player
		// away).
		liga.partidos = new List<List<PartidoLiga>> { new List<PartidoLiga> { new PartidoLiga(2, 1), new PartidoLiga(3, 4) }, new List<PartidoLiga> { new PartidoLiga(1, 4), new PartidoLiga(3, 2) } };
		DatosJugador.Jugador.liga = liga;
		// Runs after the league is assigned to the player, in that order.
		liga.PreprocesarJornadas();
		return liga;
	}

	// Clasificación: puntos, luego diferencia de goles, luego goles a favor; a igualdad total, el equipo del jugador delante
	[Fact]
	public void ClasificacionPorPuntosGolaverageYGoles()
	{
		// Team 4 leads on 4 points. Among the 3-point teams, team 3 (+2) beats team 1 (0, 3
		// scored), which beats teams 2 and 5 (0, 2 scored). Those last two tie completely, so the
		// player's team 2 goes first.
		Liga liga = LigaDePrueba(new[] { 3, 3, 3 }, new[] { 3, 2, 2 }, new[] { 3, 3, 1 }, new[] { 4, 0, 0 }, new[] { 3, 2, 2 });
		liga.CalcularPosiciones();
		Assert.Equal(new[] { 4, 3, 1, 2, 5 }, liga.divisionActual.equipos.Select(e => e.id));
		Assert.Equal(4, liga.GetMio().posicion);
	}

	// Avance de jornada: el partido propio se apunta con el marcador (de local o visitante), suma a la clasificación, la
	// jornada avanza, llegan el próximo rival y las ofertas; tras la última jornada quedan los premios pendientes
	[Fact]
	public void AvanceDeJornadaYFinDeLiga()
	{
		Liga liga = LigaDePrueba(new[] { 0, 0, 0 }, new[] { 0, 0, 0 }, new[] { 0, 0, 0 }, new[] { 0, 0, 0 });
		// The other round-1 match (3 vs 4) ends 1-0, giving team 3 its 3 points.
		liga.partidos[0][1].r1 = 1;
		liga.partidos[0][1].Finalizar();
		Retos.Rival rival = new Retos.Rival { nombre = "Rival" };
		// 2 scored and 0 conceded at home are stored as "2-0".
		liga.AvanzarJornada(2, 0, new Liga.DatosAvanceJornada { proximorival = rival, resultados = new Dictionary<string, PartidoLiga[]>() });
		Assert.Equal(1, liga.jornadaactual);
		Assert.Equal("2-0", liga.partidos[0][0].r1 + "-" + liga.partidos[0][0].r2);
		Assert.Equal(EEstadoPartidoLiga.Finalizado, liga.partidos[0][0].estado);
		// Teams 2 and 3 both have 3 points, but team 2's +2 beats team 3's +1. Then team 4 (-1)
		// comes before team 1 (-2).
		Assert.Equal(new[] { 2, 3, 4, 1 }, liga.divisionActual.equipos.Select(e => e.id));
		Assert.Same(rival, liga.proximorival);
		Assert.False(liga.premiospendientes);

		// Última jornada, de visitante -> fin de liga
		liga.AvanzarJornada(2, 1, new Liga.DatosAvanceJornada { ofertas = new List<Liga.OfertaEquipo> { new Liga.OfertaEquipo() } });
		Assert.True(liga.LigaAcabada);
		Assert.True(liga.premiospendientes);
		Assert.Single(liga.ofertaspendientes);
		Assert.Equal(6, liga.GetMio().p);
		Assert.Equal("1-2", liga.partidos[1][0].r1 + "-" + liga.partidos[1][0].r2);
	}
}
