// Pruebas del World Cup: la entrada desde la barra de menú (GUIWorldCup), el partido de la selección con la clasificación
// de países y el cambio de selección (GUIWorldCupMatch), la jugada firmada que suma puntos (GUIWorldCupPlayEvent), mi
// selección por páginas (GUIMySelection), los premios del partido acabado, el chat de cada selección; y las reglas: el nivel
// mínimo para jugar y la ronda que se enseña según el estado del mundial.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class MundialTests : PruebaJuego
{
	/// <summary>
	/// The cast throws if "mundial" in the server state is not a JSON object. Every mundial test
	/// reads and writes through this property, so a missing object fails at the first access.
	/// </summary>
	JObject MundialServidor { get { return (JObject)Servidor.Estado["mundial"]; } }
	static long Ahora { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

	/// <summary>Prepara el mundial del servidor (selección del jugador, segundos desde el inicio de la temporada) y entra
	/// desde la home con el botón WorldCup de la barra de menú hasta el partido.</summary>
	void EntrarEnPartido(int seleccion = 0, long transcurrido = 10, bool nivelAlto = false)
	{
		Servidor.Estado["dailybonus"]["ultimo"] = Ahora;
		MundialServidor["teamid"] = seleccion;
		// The season start is kept in Unix seconds, so elapsed time is counted back from now. With
		// the default state, 10 gives round 1 "1/3", 3600 + 10 gives round 2, and 3 * 3600 + 10 is
		// past all three rounds.
		MundialServidor["inicio"] = Ahora - transcurrido;
		if (nivelAlto)
		{
			// Niveles de 100 en 100 de fama hasta el 13: el jugador llega al nivel 12
			Servidor.Estado["reglas"]["famaniveles"] = new JArray(Enumerable.Range(0, 13).Select(i => i * 100));
			// Fame 1150 lies between the 1100 and 1200 thresholds of the table 0, 100, …, 1200.
			// Level 12 is the minimum that ConNivelBajoNoSePuedeJugar expects in its message.
			Servidor.Estado["recursos"]["fama"] = 1150;
		}
		Arrancar();
		Esperar(() => Estado == "GUIPrincipal");
		Pulsar("OnClick", "btnWorldCup");
		Esperar(() => Escena == "WorldCup" && Estado == "GUIWorldCup");
		Pulsar("GoWorldCupMatch");
		// CurrentStatus is null until the first mundial state arrives, and every test reads its
		// status right after this.
		Esperar(() => Estado == "GUIWorldCupMatch" && WorldCup.Instance.CurrentStatus != null);
		EngineHost.Run(1f);
	}

	void Pulsar(string mensaje, string objeto = null)
	{
		// Orden answers "ok" only when the message reaches a live object. Asserting here makes a
		// wrong button name fail at once, not as a later timeout.
		Assert.Equal("ok", Orden("pulsar " + mensaje + (objeto != null ? " " + objeto : "")));
		EngineHost.Run(0.5f);
	}

	static WorldCupMatchViewController Partido { get { return Buscar<WorldCupMatchViewController>(); } }

	[Fact]
	public void SinSeleccionSeUneAUnPaisDesdeLaClasificacionYVeSuPartido()
	{
		EntrarEnPartido();
		// Sin selección: la espera, y los cuatro países en la clasificación con el cambio gratis
		Assert.Equal(WorldCup.StatusType.Disabled, WorldCup.Instance.CurrentStatus.status);
		Assert.False(Partido.MatchView.activeSelf);
		// The default server state has four countries, and each gets one ranking row.
		Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<WorldCupRankingCountryRow>().Length);

		// Unirse a Brasil: la fila abre su botón, el segundo toque pide confirmación
		Pulsar("OnJoinButtonPressed", "WorldCup_TeamRanking_002");
		Pulsar("OnJoinButtonPressed", "WorldCup_TeamRanking_002");
		Esperar(() => Buscar<GUIMensajeBasico>("MensajeBasico") != null && Buscar<GUIMensajeBasico>("MensajeBasico").pMain.gameObject.activeInHierarchy);
		Pulsar("OnAceptar", "MensajeBasico");
		// In this state the row named WorldCup_TeamRanking_002 is the team with id 3.
		Esperar(() => WorldCup.Instance.CurrentStatus.teamid == 3);

		Assert.Equal(3, (int)MundialServidor["teamid"]);
		// The starting 25 shields are untouched, because joining without a selection costs
		// nothing.
		Assert.Equal(25, (int)Servidor.Estado["recursos"]["escudos"]);
		Esperar(() => Partido.MatchView.activeSelf);
		string[] equipos = { Partido.LocalTeamView.lblName.text, Partido.VisitorTeamView.lblName.text };
		Assert.Contains("BRASIL", equipos);
		Assert.True(Partido.btnContinue.activeSelf);
		// Los jugadores del campo se mueven hacia el objetivo común (andan o corren)
		Esperar(() => Partido.RandomPlayersRoot.Locals.Concat(Partido.RandomPlayersRoot.Visitors).Any(j =>
			j.GetComponent<Animation>().IsPlaying("ultralow_walk_loop") || j.GetComponent<Animation>().IsPlaying("ultralow_run_loop")), 5f);
	}

	[Theory]
	[InlineData(25, true)]
	[InlineData(2, false)]
	public void CambiarDeSeleccionCuestaEscudosYSinEllosLlevaALaTienda(int escudos, bool cambia)
	{
		Servidor.Estado["recursos"]["escudos"] = escudos;
		EntrarEnPartido(seleccion: 1);
		Pulsar("OnJoinButtonPressed", "WorldCup_TeamRanking_002");
		Pulsar("OnJoinButtonPressed", "WorldCup_TeamRanking_002");
		Esperar(() => Example.Consola.Buscar("MensajeBasico/pMain") != null);
		Pulsar("OnAceptar", "MensajeBasico");
		EngineHost.Run(2f);

		// A change costs 5 shields. From 25 it goes to 3 and leaves 20. With 2 the server refuses,
		// and the player stays on team 1 with the shields unchanged.
		Assert.Equal(cambia ? 3 : 1, (int)MundialServidor["teamid"]);
		Assert.Equal(cambia ? escudos - 5 : escudos, (int)Servidor.Estado["recursos"]["escudos"]);
		if (!cambia)
		{
			// Antes de la tienda de escudos, el aviso de que faltan
			Esperar(() => Example.Consola.Buscar("MensajeBasico/pMain") != null);
			Assert.Equal(I18N.GetString("mensaje_escudos_insuf_titulo").ToUpper(), Example.Consola.Buscar("MensajeBasico/pMain/widgetsMensajes/lbTitulo").GetComponent<UILabel>().text);
			Pulsar("OnAceptar", "MensajeBasico");
			Esperar(() => Example.Consola.Buscar("CompraEscudos/pMain") != null);
		}
	}

	// También con jugadas sin nombre de escena: se juega una escena al azar
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void LaJugadaGanadaSeEnviaFirmadaYSumaPuntosALaSeleccion(bool sinEscena)
	{
		if (sinEscena)
		{
			// Every play in the config loses its scene name, so the client must pick a scene
			// itself.
			foreach (JObject j in (JArray)Servidor.Estado["config"]["jugadas"])
				j.Remove("escena");
		}
		EntrarEnPartido(seleccion: 1, nivelAlto: true);
		Assert.Equal(WorldCup.StatusType.InGame, WorldCup.Instance.CurrentStatus.status);
		Pulsar("OnMatchPlay");
		Esperar(() => Estado == "GUIWorldCupPlayEvent");

		// Primera opción en cuanto se desbloquean los botones: ataque 14 contra defensa 12
		GUIWorldCupPlayEvent jugada = Buscar<GUIWorldCupPlayEvent>();
		// The option buttons start locked, so the first option is pressed on every poll until the
		// points overview appears. 40 s covers the play animation.
		Esperar(() => { Orden("pulsar SeleccionarOpcion1"); return jugada.ViewController.PointsOverviewContainer.Container.activeInHierarchy; }, 40f);

		JObject acciones = (JObject)MundialServidor["acciones"];
		// Exactly one play is recorded on the server, counted once.
		Assert.Equal(1, (int)acciones.Properties().Single().Value);
		// The win adds 10 points under team "1", which is the same 10 that lblQualityWins shows.
		Assert.Equal(10, (int)MundialServidor["puntos"]["1"]["1"]);
		Assert.StartsWith("1 ", jugada.ViewController.PointsOverviewContainer.lblTotalWins.text);
		Assert.Equal("10", jugada.ViewController.PointsOverviewContainer.lblQualityWins.text);

		Pulsar("OnExit");
		Esperar(() => Estado == "GUIWorldCupMatch");
	}

	[Fact]
	public void SiElPartidoAcabaDuranteLaJugadaElServidorLaRechazaYSeVuelveAlPartido()
	{
		EntrarEnPartido(seleccion: 1, nivelAlto: true);
		Pulsar("OnMatchPlay");
		Esperar(() => Estado == "GUIWorldCupPlayEvent");
		// Mientras se elige la jugada el partido pasa a su descanso (acabado)
		MundialServidor["inicio"] = Ahora - (3600 - 300);
		Esperar(() => { Orden("pulsar SeleccionarOpcion1"); return Estado == "GUIWorldCupMatch"; }, 40f);

		// The rejected play adds no points, and the server keeps the play in progress.
		Assert.Null(MundialServidor["puntos"]["1"]);
		Assert.NotNull(MundialServidor["accionencurso"]);
		Esperar(() => Example.Consola.Buscar("MensajeBasico/pMain") != null);
	}

	// El servidor no deja empezar la jugada (ya no quedan jugadas en el partido): tras su aviso se quita la carga y se
	// sigue en el partido
	[Fact]
	public void SiElServidorNoDejaJugarSeQuitaLaCarga()
	{
		// With no plays left for the match, the server refuses to start one.
		MundialServidor["accionespartido"] = 0;
		EntrarEnPartido(seleccion: 1, nivelAlto: true);
		Pulsar("OnMatchPlay");
		Esperar(() => Example.Consola.Buscar("MensajeBasico/pMain") != null);
		Pulsar("OnAceptar", "MensajeBasico");

		Assert.Equal("GUIWorldCupMatch", Estado);
		// The loading panel must be gone. Otherwise it would cover the match screen after the
		// notice.
		Assert.Null(Example.Consola.Buscar("PanelesFullscreen/pnLoading"));
	}

	[Fact]
	public void MiSeleccionSeVePorPaginas()
	{
		// One member per page makes the page count equal to the member count.
		MundialServidor["porpagina"] = 1;
		EntrarEnPartido(seleccion: 1);
		Pulsar("OnClose");
		Esperar(() => Estado == "GUIWorldCup");
		Pulsar("GoMySelection");
		Esperar(() => Estado == "GUIMySelection");

		WorldCupSelectionViewController vista = Buscar<WorldCupSelectionViewController>();
		// Pages are one more than the visible members of team 0. For example, 3 visible members
		// read "1/4".
		int total = ((JArray)MundialServidor["equipos"][0]["miembrosvisibles"]).Count + 1;
		string paginas = "/" + total;
		Assert.Equal("1" + paginas, vista.lblPage.text);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<WorldCupSelectionPlayerRow>());

		// La página siguiente se pide al servidor
		Pulsar("OnNextPage", "SelectionViewController");
		Esperar(() => vista.lblPage.text == "2" + paginas);
		// Member 1 only exists locally once page 2 has been fetched from the server.
		Assert.NotNull(WorldCup.Instance.CurrentTeamStatus.GetMember(1));
	}

	[Fact]
	public void ElPartidoAcabadoDaSuPremio()
	{
		// Siete premios (más que anclas hay en el mensaje): créditos, fama, escudos, puntos de habilidad y tres objetos
		JArray objetos = new JArray(Servidor.Estado["objetos"].Take(3).Select(o => o.DeepClone()));
		// The same prize is set for every outcome, so the test holds whatever score the match ends
		// with.
		foreach (string caso in new[] { "victoria", "empate", "derrota" })
			MundialServidor["premios"]["partido"][caso] = new JObject { ["creditos"] = 50, ["fama"] = 5, ["escudos"] = 1, ["phabilidad"] = 1, ["objetos"] = objetos };
		// En el descanso de la primera ronda: el partido ha acabado
		EntrarEnPartido(seleccion: 1, transcurrido: 3600 - 300);
		Assert.Equal(WorldCup.StatusType.WaitingNextRound, WorldCup.Instance.CurrentStatus.status);
		Assert.NotNull(WorldCup.Instance.CurrentStatus.yourmatchreward);
		Esperar(() => Partido.btnGetRewards.activeSelf);
		// Los premios de la temporada por puestos
		Assert.Equal(new[] { "1º", "2º", "3º - 4º" }, UnityEngine.Object.FindObjectsOfType<WorldCupPrizeCategoryRow>().Select(f => f.Label.text).OrderBy(t => t));
		int creditos = (int)Servidor.Estado["recursos"]["creditos"];

		Pulsar("OnGetRewards");
		// A claimed match prize is stored in "cobrados" with the "partido:" prefix.
		Esperar(() => MundialServidor["cobrados"].Any(c => ((string)c).StartsWith("partido:")));
		Assert.True((int)Servidor.Estado["recursos"]["creditos"] > creditos);
		// El mensaje de los premios se puede cerrar
		Esperar(() => Example.Consola.Buscar("MensajeRecompensas/pMain/btnAceptar") != null);
		Pulsar("OnAceptarRecompensa", "MensajeRecompensas");
		Esperar(() => Example.Consola.Buscar("MensajeRecompensas/pMain") == null);
	}

	[Fact]
	public void ElChatMandaYEnseñaLosMensajes()
	{
		EntrarEnPartido(seleccion: 1);
		WorldCupChatViewController chat = Buscar<WorldCupChatViewController>();
		Assert.Equal("ok", Orden("escribir inputMensaje ¡Vamos España!"));
		Pulsar("OnEnviar", "Chat");
		// The message table starts empty, so one child means the sent message came back.
		Esperar(() => chat.tablaMensajes.transform.childCount == 1);
		Assert.Equal("¡Vamos España!", (string)MundialServidor["chat"]["1"][0]["texto"]);
		Assert.Contains("¡Vamos España!", chat.tablaMensajes.GetComponentInChildren<UILabel>().text);
	}

	// Cada selección tiene su chat: al cambiar de selección se vacía y enseña los mensajes de la nueva
	[Fact]
	public void AlCambiarDeSeleccionElChatEsElDeLaNueva()
	{
		EntrarEnPartido(seleccion: 1);
		WorldCupChatViewController chat = Buscar<WorldCupChatViewController>();
		Pulsar("OnJoinButtonPressed", "WorldCup_TeamRanking_002");
		Pulsar("OnJoinButtonPressed", "WorldCup_TeamRanking_002");
		Esperar(() => Example.Consola.Buscar("MensajeBasico/pMain") != null);
		Pulsar("OnAceptar", "MensajeBasico");
		Esperar(() => chat.tablaMensajes.transform.childCount == 1);
		// The server chat of team 3 holds exactly this message, and team 1's message must not
		// remain.
		Assert.Equal("[b]Caio Lima:[/b] Vamos Brasil!", chat.tablaMensajes.GetComponentInChildren<UILabel>().text);
	}

	// También sin tickets para la jugada: el nivel manda antes que la recarga de tickets
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ConNivelBajoNoSePuedeJugar(bool sinTickets)
	{
		if (sinTickets)
		{
			// Zero tickets with the refill clock set to now means no ticket has refilled. A play
			// then needs 2, so the ticket check would fail too.
			Servidor.Estado["recursos"]["ticketsactual"] = 0;
			Servidor.Estado["relojes"]["tickets"] = Ahora;
			MundialServidor["ticketsaccion"] = 2;
		}
		EntrarEnPartido(seleccion: 1);
		// This is a precondition: the default fame must leave the player below level 12.
		Assert.True(DatosJugador.Jugador.recursos.nivel < 12);
		Pulsar("OnMatchPlay");
		Esperar(() => Buscar<GUIMensajeBasico>("MensajeBasico") != null && Buscar<GUIMensajeBasico>("MensajeBasico").pMain.gameObject.activeInHierarchy);
		Assert.Contains("12", Example.Consola.Buscar("MensajeBasico/pMain/widgetsMensajes/lbMensaje").GetComponent<UILabel>().text);
		Assert.Equal("GUIWorldCupMatch", Estado);
		// No play is recorded, so the level check stopped the play before anything reached the
		// server.
		Assert.Null(MundialServidor["acciones"]);
	}

	[Fact]
	public void LaCabeceraEnseñaLaRevelacionYElBalonDeOro()
	{
		// Segunda ronda: en la primera Brasil (fuerza 7) ganó a Inglaterra y pasó del 3º al 2º; el jugador sumó 20 puntos
		MundialServidor["puntosjugador"] = new JObject { ["10101"] = 20 };
		// 3600 + 10 s puts the game 10 s into round 2, after round 1 has been scored.
		EntrarEnPartido(seleccion: 1, transcurrido: 3600 + 10);
		WorldCupRankingViewController ranking = Buscar<WorldCupRankingViewController>();
		Assert.True(ranking.RevelationTeam.Container.activeSelf);
		Assert.Equal("BRASIL", ranking.RevelationTeam.Name.text);
		// The quantity is the number of places gained: 3rd to 2nd is 1.
		Assert.Equal("1", ranking.RevelationTeam.Quantity.text);
		Assert.Equal(((string)Servidor.Estado["cuenta"]["nombreusuario"]).ToUpper(), ranking.GoldenBall.Name.text);
		Assert.Equal("20", ranking.GoldenBall.Quantity.text);
		Assert.Equal("ESPAÑA", ranking.FirstTeam.Name.text);
	}

	[Fact]
	public void AlAcabarElTiempoDelPartidoSeVeSuResultado()
	{
		// Rondas de 60 s con 10 de descanso: quedan 3 s de partido
		MundialServidor["matchduration"] = 60;
		MundialServidor["descanso"] = 10;
		// The round ends at 60 and the match at 60 - 10 = 50, so 47 s in leaves 3 s of match.
		EntrarEnPartido(seleccion: 1, transcurrido: 47);
		Assert.Equal(WorldCup.StatusType.InGame, WorldCup.Instance.CurrentStatus.status);
		Assert.False(Partido.FinishedMatchView.Container.activeSelf);

		// En el servidor el partido ya ha acabado: al acabar su reloj la pantalla pide el estado y enseña el resultado
		MundialServidor["inicio"] = Ahora - 55;
		Esperar(() => Partido.FinishedMatchView.Container.activeSelf, 10f);
		Assert.Equal(WorldCup.StatusType.WaitingNextRound, WorldCup.Instance.CurrentStatus.status);
		// España (fuerza 6) contra Japón (fuerza 4): 180 y 120 puntos, 18 a 12
		Assert.Equal("18-12", Partido.MatchTimeView.lblResult.text);
		Assert.True(Partido.btnGetRewards.activeSelf);
		Assert.False(Partido.btnContinue.activeSelf);
	}

	[Theory]
	[InlineData(10, "1/3", true)]
	[InlineData(3600 + 10, "2/3", true)]
	[InlineData(3 * 3600 + 10, "3/3", false)]
	public void LaRondaQueSeEnseñaSigueAlEstado(long transcurrido, string ronda, bool enJuego)
	{
		EntrarEnPartido(seleccion: 1, transcurrido: transcurrido);
		// After the last round the status is WaitingNextSeason, and the round label stays at
		// "3/3".
		Assert.Equal(enJuego ? WorldCup.StatusType.InGame : WorldCup.StatusType.WaitingNextSeason, WorldCup.Instance.CurrentStatus.status);
		Assert.EndsWith(ronda, Partido.lblCurrentRound.text);
		Assert.EndsWith(ronda, Buscar<WorldCupInfoViewController>().lblRound.text);
		Assert.Equal(enJuego, Partido.MatchView.activeSelf);
		// Two round info rows are shown in every state tested here.
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<WorldCupRoundInfoRow>().Length);
	}
}
