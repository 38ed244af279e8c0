// Pruebas de los mensajes emergentes: la cola de mensajes (ColaMensajes) que el StateManager saca a los paneles de
// pantalla completa, cada tipo de mensaje con sus botones, la pantalla de carga y las pantallas de error.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class PopupsTests : PruebaJuego
{
	/// <summary>Arranca hasta la home (sin bonus diario pendiente) y deja que se asiente.</summary>
	void EnHome()
	{
		// Marking the daily bonus as collected now means no bonus is pending at home, so the first
		// message shown is the one the test enqueues.
		Servidor.Estado["dailybonus"]["ultimo"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		Arrancar();
		Esperar(() => Estado == "GUIPrincipal");
		// Lets the home screen settle before anything is queued.
		EngineHost.Run(0.5f);
	}

	/// <summary>¿Se ve el mensaje (el pMain de ese panel)?</summary>
	static bool Visible(string panel)
	{
		return Example.Consola.Buscar(panel + "/pMain") != null;
	}

	/// <summary>Texto del UILabel activo con ese nombre dentro del mensaje que se ve ("" si no está).</summary>
	static string TextoEn(string panel, string label)
	{
		GameObject pMain = Example.Consola.Buscar(panel + "/pMain");
		if (pMain == null) return "";
		// Returns the first matching label in child order. "" means either no such label or empty
		// text, and the asserts cannot tell these apart.
		foreach (UILabel l in pMain.GetComponentsInChildren<UILabel>())
		{
			if (l.gameObject.name == label) return l.text;
		}
		return "";
	}

	static bool Activo(string ruta)
	{
		return Example.Consola.Buscar(ruta) != null;
	}

	JToken Recursos { get { return Servidor.Estado["recursos"]; } }

	// Un aviso sale con su texto y se cierra con OK; la confirmación (escudos insuficientes) solo abre la tienda con OK
	[Fact]
	public void MensajeBasicoYConfirmacion()
	{
		EnHome();
		ColaMensajes.EncolarMensajeBasico("Aviso", "Texto del aviso");
		ColaMensajes.EncolarMensajeCompraEscudos();
		Esperar(() => Visible("MensajeBasico"));
		Assert.Equal("AVISO", TextoEn("MensajeBasico", "lbTitulo"));
		Assert.Equal("Texto del aviso", TextoEn("MensajeBasico", "lbMensaje"));
		Assert.False(Activo("MensajeBasico/pMain/widgetsMensajes/btnCancelar"));

		// The second queued message reuses the MensajeBasico panel, so the wait is on the title
		// changing, not on visibility.
		Orden("pulsar OnAceptar MensajeBasico");
		string titulo = I18N.GetString("mensaje_escudos_insuf_titulo").ToUpper();
		Esperar(() => TextoEn("MensajeBasico", "lbTitulo") == titulo);
		Assert.True(Activo("MensajeBasico/pMain/widgetsMensajes/btnCancelar"));
		Orden("pulsar OnCancelar MensajeBasico");
		// Gives the panel time to close before both panels are checked as hidden.
		EngineHost.Run(1f);
		Assert.False(Visible("MensajeBasico"));
		Assert.False(Visible("CompraEscudos"));

		ColaMensajes.EncolarMensajeCompraEscudos();
		Esperar(() => Visible("MensajeBasico"));
		Orden("pulsar OnAceptar MensajeBasico");
		Esperar(() => Visible("CompraEscudos"));
		Assert.False(Visible("MensajeBasico"));
	}

	// La barra de recursos abre la recarga de energía; pagar con escudos recarga en el servidor y avisa
	[Fact]
	public void RecargaDeEnergiaYTicketsConEscudos()
	{
		EnHome();
		// Read before pressing so the expected totals come from server state, e.g. 100 shields and
		// cost 20 leave 80.
		int escudos = (int)Recursos["escudos"];
		int coste = (int)Servidor.Estado["config"]["costerecargaenergia"];
		Orden("pulsar OnClick btnEnergia");
		Esperar(() => Visible("MensajeRecarga"));
		Assert.Equal(I18N.GetString("mensaje_energia_insuf_titulo").ToUpper(), TextoEn("MensajeRecarga", "lbTitulo"));
		Assert.Equal(coste.ToString(), TextoEn("MensajeRecarga", "lbCosteRecarga"));

		Orden("pulsar OnAceptarEscudos MensajeRecarga");
		Esperar(() => Visible("MensajeBasico"));
		Assert.Equal(escudos - coste, (int)Recursos["escudos"]);
		// Recharging fills current energy up to the maximum. The label at 89 then reads max/max,
		// e.g. "10/10".
		Assert.Equal((int)Recursos["energia"], (int)Recursos["energiaactual"]);
		Esperar(() => Texto("ValorEnergia") == Recursos["energia"] + "/" + Recursos["energia"]);
		Orden("pulsar OnAceptar MensajeBasico");

		int costeTickets = (int)Servidor.Estado["config"]["costerecargatickets"];
		Orden("pulsar OnClick btnTickets");
		Esperar(() => Visible("MensajeRecarga"));
		Assert.Equal(I18N.GetString("mensaje_tickets_insuf_titulo").ToUpper(), TextoEn("MensajeRecarga", "lbTitulo"));
		Orden("pulsar OnAceptarEscudos MensajeRecarga");
		Esperar(() => (int)Recursos["ticketsactual"] == (int)Recursos["ticketsmaxima"]);
		// Both recharges are charged, e.g. 100 - 20 - 15 = 65.
		Assert.Equal(escudos - coste - costeTickets, (int)Recursos["escudos"]);
	}

	// El vídeo de la recarga lo rechaza el sustituto de anuncios: la ventana sigue y la energía no sube
	[Fact]
	public void RecargaConVideoRechazado()
	{
		// Set before Arrancar so the game starts with no shields.
		Servidor.Estado["recursos"]["escudos"] = 0;
		EnHome();
		int energia = (int)Recursos["energiaactual"];

		Orden("pulsar OnClick btnEnergia");
		Esperar(() => Visible("MensajeRecarga"));
		Orden("pulsar OnVerVideo MensajeRecarga");
		EngineHost.Run(1f);
		Assert.True(Visible("MensajeRecarga"));
		Assert.Equal(I18N.GetString("continuar").ToUpper(), TextoEn("MensajeRecarga", "LabelVerVideo"));
		Assert.Equal(energia, (int)Recursos["energiaactual"]);
	}

	// "Has obtenido": objeto fabricado con su botón de cancelar, y recompensas genéricas con sus cantidades
	[Fact]
	public void MensajesDeObtencion()
	{
		EnHome();
		bool? respuesta = null;
		ColaMensajes.EncolarMensajeObtenciones(new Item { nombre = "Botas de oro" }, a => respuesta = a);
		ColaMensajes.EncolarMensajeObtencionesRecompensasGenerico(new RecompensaMision { escudos = 5, creditos = 300 }, "Regalo", "Para ti", null, null, false);
		Esperar(() => Visible("MensajeObtencion"));
		Assert.Equal(string.Format(I18N.GetString("fabricadoitemexitotitulo"), "Botas de oro"), TextoEn("MensajeObtencion", "lbTitulo"));
		Assert.True(Activo("MensajeObtencion/pMain/btnCancelar"));
		Orden("pulsar OnCancelar MensajeObtencion");
		// There is no wait before this assert, so cancel must have called the callback with false
		// during the press. A null would also fail.
		Assert.False(respuesta);

		// The second message opens in the same panel, so this waits on its title.
		Esperar(() => TextoEn("MensajeObtencion", "lbTitulo") == "Regalo");
		Assert.Equal("Para ti", TextoEn("MensajeObtencion", "lbMensaje"));
		Assert.Contains("5", TextoEn("MensajeObtencion", "lbEscudos"));
		Assert.Contains("300", TextoEn("MensajeObtencion", "lbCreditos"));
		Assert.False(Activo("MensajeObtencion/pMain/btnCancelar"));
		Orden("pulsar OnAceptar MensajeObtencion");
		EngineHost.Run(1f);
		Assert.False(Visible("MensajeObtencion"));
	}

	// Objeto comprado: sale su título y el efecto del objeto, que espera a la imagen del objeto para enseñar la ventana
	[Fact]
	public void MensajeDeObtencionEspecial()
	{
		EnHome();
		ColaMensajes.EncolarMensajeObtencionesTienda(new Item { nombre = "Balón", imagen = new ImagenCacheable { ruta = "objetos/balon.png", version = 1 } }, a => { });
		Esperar(() => Visible("MensajeObtencionEspecial"));
		Assert.Equal(string.Format(I18N.GetString("compradoitemexitotitulo"), "Balón"), TextoEn("MensajeObtencionEspecial", "lbTitulo"));
		Assert.True(Activo("MensajeObtencionEspecial/pMain/EfectoObjeto(Clone)"));
		Assert.False(Activo("MensajeObtencionEspecial/pMain/ventana"));
	}

	// Recompensas animadas: un efecto por recompensa con su cantidad; el botón sale al acabar y aceptar cierra
	[Fact]
	public void RecompensasAnimadas()
	{
		EnHome();
		bool? respuesta = null;
		ColaMensajes.EncolarMensajeRecompensasAnimadas("¡Premio!", new RecompensaMision { escudos = 10, creditos = 250 }, a => respuesta = a);
		Esperar(() => Visible("MensajeRecompensas"));
		Assert.Equal("¡Premio!", TextoEn("MensajeRecompensas", "LabelRecompensa"));
		// The accept button only appears once the reward animation ends. Only after that are both
		// amounts on screen.
		Esperar(() => Activo("MensajeRecompensas/pMain/btnAceptar"));
		string pantalla = Orden("ver");
		Assert.Contains("\"+250\"", pantalla);
		Assert.Contains("\"+10\"", pantalla);

		Orden("pulsar OnAceptarRecompensa MensajeRecompensas");
		// Accepting calls the callback with true.
		Esperar(() => respuesta == true);
		EngineHost.Run(1f);
		Assert.False(Visible("MensajeRecompensas"));
	}

	// Selector de opciones (dorsal): marca la opción por defecto y devuelve la pulsada; el tutorial se cierra con OK
	[Fact]
	public void SelectorYTutorial()
	{
		EnHome();
		object elegido = null;
		ColaMensajes.EncolarMensajeSelector(new List<object> { 7, 9, 10 }, 9, o => elegido = o);
		ColaMensajes.EncolarMensajeTutorial("Cómo jugar", "Toca para chutar", "tuto_falta");
		Esperar(() => Visible("MensajeSelector"));
		Assert.Equal("10", Example.Consola.Buscar("tbOpciones/10").GetComponentInChildren<UILabel>().text);
		Orden("pulsar OnClick tbOpciones/10");
		// The callback receives the option value itself, a boxed 10, during the press.
		Assert.Equal(10, elegido);

		Esperar(() => Visible("MensajeTutorial"));
		Assert.False(Visible("MensajeSelector"));
		Assert.Equal("CÓMO JUGAR", TextoEn("MensajeTutorial", "lbTitulo"));
		Assert.Equal("Toca para chutar", TextoEn("MensajeTutorial", "lbMensaje"));
		Orden("pulsar OnAceptar MensajeTutorial");
		EngineHost.Run(1f);
		Assert.False(Visible("MensajeTutorial"));
	}

	// Subida de nivel: el jugador celebra, sale "+N escudos" y "nuevo en la tienda"; continuar cierra y la cola sigue
	[Fact]
	public void SubidaDeNivel()
	{
		EnHome();
		ColaMensajes.EncolarMensajeSubidaNvl(30, new Jugador_Recursos.NewObjects { botas = true });
		// Queued behind the level-up message to check that the queue goes on after it closes.
		ColaMensajes.EncolarMensajeBasico("Después", "Siguiente mensaje");
		Esperar(() => Visible("MensajeSubidaNivel"));
		Assert.Equal("+30", TextoEn("MensajeSubidaNivel", "escudosText"));
		Assert.True(Activo("MensajeSubidaNivel/pMain/tiendaText"));
		Esperar(() => Activo("efectosSubida/BotonContinuar"));
		// The level text uses the player's current level, e.g. "NIVEL 5".
		Assert.Equal(I18N.GetString("Nivel").ToUpper() + " " + DatosJugador.Jugador.recursos.nivel, TextoEn("MensajeSubidaNivel", "LabelNivel"));

		Orden("pulsar OnCerrar MensajeSubidaNivel");
		Esperar(() => Visible("MensajeBasico"));
		Assert.False(Activo("efectosSubida"));
	}

	// La pantalla de carga sale mientras el correo borra en el servidor y se quita al llegar la respuesta
	[Fact]
	public void PantallaDeCarga()
	{
		EnHome();
		Orden("pulsar OnMail");
		Esperar(() => Estado == "GUIMail");
		EngineHost.Run(0.5f);
		Orden("pulsar OnIntentoBorrarTodos");
		Esperar(() => Visible("MensajeBasico"));
		Orden("pulsar OnAceptar MensajeBasico");
		// A single frame is stepped so the loading panel is checked before the server reply
		// removes it. A wait loop could miss it entirely.
		EngineHost.Step();
		Assert.True(Activo("PanelesFullscreen/pnLoading"));
		Assert.Equal("", Buscar<PanelLoading>().Label.text);
		Esperar(() => !Activo("PanelesFullscreen/pnLoading"));
	}

	static string TextoError { get { return Buscar<UIFatalError>().lbMensaje.text; } }

	// Servidor en mantenimiento: FatalError lo dice; Reintentar (Reboot) vuelve a arrancar desde el Preloader hasta Home;
	// una sesión abierta en otro dispositivo lleva de nuevo a FatalError con su aviso
	[Fact]
	public void ErrorFatalMantenimientoYOtroDispositivo()
	{
		Servidor.Estado["dailybonus"]["ultimo"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		// With OpenForzado at 0 the server reports itself closed, and the boot ends in FatalError
		// with the maintenance text.
		Servidor.OpenForzado = 0;
		Arrancar();
		Assert.Equal("FatalError", Escena);
		Assert.Equal("SERVER UNDER MAINTENANCE. PLEASE TRY AGAIN LATER", TextoError);
		Assert.Equal("mantenimiento", Buscar<UIFatalError>().spImagen.mainTexture.name);
		Assert.Equal("RETRY", Texto("lbReintentar"));

		Servidor.OpenForzado = 1;
		Orden("pulsar Reboot FatalError");
		Esperar(() => Escena == "Home" && Estado == "GUIPrincipal", 60f);
		Assert.Equal(1, PlayerPrefs.GetInt("Crashed"));

		// Every later reply carries SESSION_CLOSED, and the next resources request reaches it.
		Servidor.StatusForzado = (int)ComunRed.ServerStatusCode.SESSION_CLOSED;
		DatosJugador.ActualizarRecursos();
		Esperar(() => Escena == "FatalError");
		EngineHost.Run(0.2f);
		Assert.Contains("otro dispositivo", TextoError);
		Assert.False(PlayerPrefs.HasKey("BeALegend.StatusCode"));
	}

	// Sin conexión con el master server: FatalError con el aviso de conexión perdida
	[Fact]
	public void ErrorFatalSinConexion()
	{
		// Nothing is expected to listen on port 1 of loopback, so the connection fails. Iniciar
		// still returns true, and the boot ends in FatalError.
		Assert.True(Example.Arranque.Iniciar("http://127.0.0.1:1/master"));
		Assert.Equal("FatalError", Escena);
		Assert.StartsWith("SERVER CONNECTION LOST", TextoError);
	}
}
