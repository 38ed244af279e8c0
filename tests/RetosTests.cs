// Pruebas de los retos: el menú de retos (GUIRetos, tops de Google Play rechazados), elegir rival de la lista o el
// jefe de la carrera (GUISeleccionarRival, GUIMenuRival), los torneos (GUISeleccionarTorneo) y la descarga del
// partido con la alineación y el estadio (GUIAlineacion) hasta la escena JugarReto; y la regla de los tickets.
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class RetosTests : PruebaJuego
{
	/// <summary>Arranca hasta la home (sin bonus diario pendiente) y entra en Retos con el botón de la barra.</summary>
	void EnRetos()
	{
		Servidor.Estado["dailybonus"]["ultimo"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		Arrancar();
		Esperar(() => Estado == "GUIPrincipal");
		Orden("pulsar OnClick btnRetos");
		Esperar(() => Escena == "Retos" && Estado == "GUIRetos");
		EngineHost.Run(1.5f);
	}

	/// <summary>Del menú de retos a la lista de rivales y elegir el de la celda n.</summary>
	void ElegirRival(int n)
	{
		Orden("pulsar GoRetos");
		Esperar(() => Estado == "GUISeleccionarRival");
		Orden("pulsar GoSelectRival");
		Esperar(() => Estado == "GUIMenuRival" && Texto("LabelNombre") != "");
		Orden("pulsar SelectRival" + n);
		Esperar(() => Estado == "GUISeleccionarRival" && Retos.DetallesRival != null);
		EngineHost.Run(0.5f);
	}

	static bool Visible(string panel)
	{
		return Example.Consola.Buscar(panel + "/pMain") != null;
	}


	JToken Recursos { get { return Servidor.Estado["recursos"]; } }

	// El menú de retos carga el estadio de fondo y la textura del de su división; los tops piden el inicio de sesión de
	// Google Play, que se rechaza: aviso
	[Fact]
	public void MenuDeRetosYTopsSinGooglePlay()
	{
		var texturas = new System.Collections.Generic.List<string>();
		Application.LogCallback oir = (texto, pila, tipo) => { if (texto.StartsWith("Texture; ")) texturas.Add(texto.Substring(9)); };
		Application.logMessageReceived += oir;
		try
		{
			EnRetos();
		}
		finally
		{
			Application.logMessageReceived -= oir;
		}
		Assert.Contains("estadio" + Config.Cuenta.equipoactual.niveldivision, texturas);
		Assert.NotNull(Buscar<ControlEstadio>());
		Assert.NotNull(Example.Consola.Buscar("GUIRetos/btnTops"));

		Orden("pulsar GoTopPlayers");
		Esperar(() => Visible("MensajeBasico"));
		Assert.Equal("RANKINGS", TextoEn("MensajeBasico/pMain", "lbTitulo"));
		Assert.Equal(SocialManager.LoginStatus.LOGIN_FAILED, SocialManager.Instance.Status);
	}

	// La lista de rivales sale del servidor (getRivales); el elegido se enseña con su equipo y dificultad (getRival)
	[Fact]
	public void ElegirRivalDeLaLista()
	{
		EnRetos();
		Orden("pulsar GoRetos");
		Esperar(() => Estado == "GUISeleccionarRival");
		Assert.Null(Example.Consola.Buscar("GUISeleccionarRival/BotonJugar"));
		Orden("pulsar GoSelectRival");
		Esperar(() => TextoEn("GUIMenuRival/Rival3", "LabelNombre") == "HUGO FERRER");
		Assert.Equal("MARCOS VIDAL", TextoEn("GUIMenuRival/Rival1", "LabelNombre"));
		Assert.Equal(I18N.GetString("nivel_normal").ToUpper(), TextoEn("GUIMenuRival/Rival2", "LabelNivel"));
		Assert.Null(Example.Consola.Buscar("GUIMenuRival/Rival4"));

		Orden("pulsar SelectRival2");
		Esperar(() => Estado == "GUISeleccionarRival" && Retos.DetallesRival != null);
		EngineHost.Run(0.5f);
		Assert.Equal("IKER SALAS", Texto("LabelOponente"));
		Assert.Equal("Unión Sierra", Texto("LabelEquipoOponente"));
		Assert.Equal(I18N.GetString("nivel_normal"), Texto("LabelNivelOponente"));
		Assert.Equal(14, Retos.DetallesRival.habilidades.ataque);
		Assert.Equal("1", TextoEn("GUISeleccionarRival/BotonJugar", "LabelTickets"));
	}

	// El jefe de la carrera (como lo abre la ciudad): sus detalles vienen de carrera/getBoss y no se elige otro rival
	[Fact]
	public void JefeDeLaCarrera()
	{
		EnRetos();
		Retos.LimpiarDatos();
		Retos.isDeCarrera = true;
		Retos.energiaTrabajo = 2;
		Retos.RivalSeleccionado = new Retos.Rival { idusuario = -1, nombre = "Jefe", datosbaseequipo = new DatosBaseEquipo { nombreequipo = "Jefes" } };
		PlayerPrefs.SetString("StateManager_InitialState", "GUISeleccionarRival");
		StateManager.Instance.LoadLevel("Retos");

		Esperar(() => Escena == "Retos" && Estado == "GUISeleccionarRival" && Retos.DetallesRival != null);
		EngineHost.Run(0.5f);
		Assert.Equal(I18N.GetString("retos_boss").ToUpper(), Texto("LabelTitulo"));
		Assert.Null(Example.Consola.Buscar("GUISeleccionarRival/BotonSeleccionar"));
		Assert.Equal("2", TextoEn("GUISeleccionarRival/BotonJugar", "LabelTickets"));
	}

	// Torneos: la lista con las victorias llevadas; jugar uno pasa por sus rivales; uno acabado se recoge una vez
	[Fact]
	public void TorneosJugarYRecoger()
	{
		EnRetos();
		Orden("pulsar GoTorneos");
		Esperar(() => Estado == "GUISeleccionarTorneo" && TextoEn("GUISeleccionarTorneo/Torneo1", "LabelProgreso") != "");
		Assert.Equal("TORNEO DE OTOÑO", TextoEn("GUISeleccionarTorneo/Torneo1", "LabelNombre"));
		Assert.Equal("0/3", TextoEn("GUISeleccionarTorneo/Torneo1", "LabelProgreso"));
		Assert.Null(Example.Consola.Buscar("GUISeleccionarTorneo/Torneo1/BotonRecoger"));

		Orden("pulsar JugarTorneo1");
		Esperar(() => Estado == "GUIMenuRival" && TextoEn("GUIMenuRival/Rival1", "LabelNombre") != "");
		Assert.StartsWith(I18N.GetString("retos_posicion").ToUpper(), TextoEn("GUIMenuRival/Rival1", "LabelPosicion"));
		Orden("pulsar SelectRival1");
		Esperar(() => Estado == "GUISeleccionarRival" && Retos.DetallesRival != null);
		Assert.Equal(Retos.TipoReto.TORNEO, Retos.TipoRetoActual);
		Assert.Equal(I18N.GetString("retos_torneo").ToUpper(), Texto("LabelTitulo"));
		Orden("pulsar BackButtonPressed");
		Esperar(() => Estado == "GUIMenuRival");
		Orden("pulsar ReturnToPrevious");
		Esperar(() => Estado == "GUISeleccionarTorneo" && TextoEn("GUISeleccionarTorneo/Torneo1", "LabelProgreso") != "");

		// Acabado (3 victorias): se recoge el premio
		Servidor.Estado["torneos"][0]["victorias"] = 3;
		int escudos = (int)Recursos["escudos"];
		Orden("pulsar OnVolver");
		Esperar(() => Estado == "GUIRetos");
		Orden("pulsar GoTorneos");
		Esperar(() => Example.Consola.Buscar("GUISeleccionarTorneo/Torneo1/BotonRecoger") != null);
		Orden("pulsar RecogerTorneo1");
		Esperar(() => Visible("MensajeBasico"));
		Assert.True((bool)Servidor.Estado["torneos"][0]["recogido"]);
		Assert.Equal(escudos + 3, (int)Recursos["escudos"]);
		Esperar(() => Example.Consola.Buscar("GUISeleccionarTorneo/Torneo1") == null);
	}

	// Jugar: se paga el ticket al descargar el partido (getPartido), la alineación viste a los dos jugadores, el estadio
	// se carga y empieza el partido
	[Fact]
	public void AlineacionDescargaElPartido()
	{
		EnRetos();
		ElegirRival(1);
		int tickets = (int)Recursos["ticketsactual"];
		Orden("pulsar GoPlayChallenge");
		Esperar(() => Escena == "JugarReto" && Estado == "JugarReto", 30f);
		Assert.Equal(tickets - 1, (int)Recursos["ticketsactual"]);
		Assert.NotNull(Retos.PartidoJugado);
		Assert.Single(Servidor.Estado["partidosencurso"]);
		Assert.Equal(3001, (int)Servidor.Estado["partidosencurso"][0]["idrival"]);
		Assert.NotNull(Buscar<ControlEstadio>());
	}

	// Sin tickets no se juega: el juego abre la recarga de tickets; y si el servidor lo rechaza (código 7) su error
	// lleva el tipo especial que abre la misma recarga
	[Fact]
	public void SinTicketsLaRecarga()
	{
		EnRetos();
		ElegirRival(1);
		Recursos["ticketsactual"] = 0;
		DatosJugador.Jugador.recursos.ticketsactual = 0;
		Orden("pulsar GoPlayChallenge");
		Esperar(() => Visible("MensajeRecarga"));
		Assert.Equal(I18N.GetString("mensaje_tickets_insuf_titulo").ToUpper(), TextoEn("MensajeRecarga/pMain", "lbTitulo"));
		Assert.Equal("Retos", Escena);
		Orden("pulsar OnCancelar MensajeRecarga");
		Esperar(() => !Visible("MensajeRecarga"));

		ErrorRedBase error = null;
		Buscar<GUISeleccionarRival>().StartCoroutine(UtilidadesRedRetos.GetPartido("3001", "1", (e, p) => error = e));
		Esperar(() => error != null);
		Assert.Equal(7, error.codigo);
		Assert.Equal(EErroresEspeciales.Mensaje_Tickets, error.tipoespecial);
		ColaMensajes.EncolarMensajeBasicoServer(error);
		Esperar(() => Visible("MensajeRecarga"));
		Assert.Empty(Servidor.Estado["partidosencurso"] ?? new JArray());
	}
}
