// Pruebas de la escena Home: correo (lista, filtros, abrir, ir a, borrar), recargas de amigos, misiones, noticias y
// banners, bonus diario, regalos, ofertas, aviso del correo, estudio de fotos y vídeo con recompensa, entrando desde
// la home como el jugador.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class HomeTests : PruebaJuego
{
	/// <summary>
	/// Collects every Unity log message of this test; a link opened and an ad that is not ready are
	/// checked only through these lines.
	/// </summary>
	readonly List<string> _log = new List<string>();

	public HomeTests()
	{
		// Application.logMessageReceived is static, so the handler keeps this instance and its
		// list alive until Dispose removes it.
		Application.logMessageReceived += Anotar;
	}

	void Anotar(string texto, string pila, LogType tipo) { _log.Add(texto); }

	public override void Dispose()
	{
		// Without this, every earlier test instance would keep collecting messages from the tests
		// that run after it.
		Application.logMessageReceived -= Anotar;
		base.Dispose();
	}

	JObject Datos { get { return Servidor.Estado; } }

	/// <summary>Arranca hasta la home (con el bonus diario ya recogido hoy, salvo que se pida).</summary>
	void EntrarEnHome(bool conBonus = false)
	{
		// Marking the bonus as taken today keeps the home from opening the daily-bonus calendar on
		// top; only BonusDiarioDaElPremioDeHoy passes conBonus.
		if (!conBonus)
			Datos["dailybonus"]["ultimo"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		Arrancar();
		Assert.Equal("Home", Escena);
	}

	/// <summary>Pulsa un botón (del estado actual o del objeto nombrado) y deja pasar un poco de tiempo.</summary>
	void Pulsar(string mensaje, string objeto = null)
	{
		// Asserting the "ok" reply makes a press that did not land fail here, rather than at a
		// later assertion that is harder to read.
		Assert.Equal("ok", Orden("pulsar " + mensaje + (objeto != null ? " " + objeto : "")));
		// One simulated second lets the screen change and the server reply finish before the next
		// check.
		EngineHost.Run(1f);
	}

	/// <summary>Los nombres de las filas activas bajo ese objeto, en su orden.</summary>
	static List<string> Filas(string padre)
	{
		Transform t = Buscar<Transform>(padre);
		// A missing parent gives an empty list, so Assert.Empty also covers a list that is not
		// shown. Inactive rows are skipped and the hierarchy order is the order the tests compare.
		return t == null ? new List<string>() : t.Cast<Transform>().Where(h => h.gameObject.activeSelf).Select(h => h.name).ToList();
	}

	static bool Activo(string nombre)
	{
		// True whenever Buscar finds the object; the tests read false as the object being hidden.
		return Buscar<Transform>(nombre) != null;
	}

	static string TituloMensaje { get { return Buscar<GUIMensajeBasico>().widgetsMensajes.lbTitulo.text; } }

	JArray Mails { get { return (JArray)Datos["mensajes"]; } }

	// Correo: se abre desde la home, "Todos" lista del más nuevo al más viejo, abrir marca leído (también en el
	// servidor), borrar uno pide confirmación y lo quita, borrar todos deja el "no hay mensajes", y se vuelve a la home
	[Fact]
	public void CorreoListaAbreBorraYVuelveAHome()
	{
		EntrarEnHome();
		Pulsar("OnMail");
		Assert.Equal("GUIMail", Estado);

		Pulsar("OnFiltrarTodos");
		// Listed newest first.
		Assert.Equal(new[] { "m3", "m2", "m1" }, Filas("gListadoMails"));

		Pulsar("OnClick", "m2");
		Assert.Equal("Reto de Marcos", Texto("lbTitulo"));
		// Reads the server's state, so this checks that the read flag reached the server and not
		// only the client.
		Assert.True((bool)Mails.First(m => (string)m["id"] == "m2")["leido"]);

		Pulsar("OnIntentoBorrarMensaje");
		Assert.Equal("¿BORRAR ESTE MENSAJE?", TituloMensaje);
		Pulsar("OnAceptar", "MensajeBasico");
		Assert.DoesNotContain(Mails, m => (string)m["id"] == "m2");
		Assert.Equal(new[] { "m3", "m1" }, Filas("gListadoMails"));

		Pulsar("OnIntentoBorrarTodos");
		Pulsar("OnAceptar", "MensajeBasico");
		Assert.Empty(Mails);
		Assert.Empty(Filas("gListadoMails"));
		Assert.True(Activo("lbSinMensajes"));

		Pulsar("OnCerrar");
		Assert.Equal("GUIPrincipal", Estado);
	}

	// Recargas de amigos: la pestaña sale primero si hay; marcar una fila y "marcar todas", aceptar: la solicitud se
	// atiende y la entrega suma su ticket, con el aviso del servidor; la lista queda vacía en el cliente y en el servidor
	[Fact]
	public void RecargasDeAmigosSeMarcanYSeAceptan()
	{
		EntrarEnHome();
		int tickets = (int)Datos["recursos"]["ticketsactual"];
		Pulsar("OnMail");
		// With recharge requests pending, the mail screen opens on that tab, so r2 and r1 are
		// listed without pressing a filter.
		Assert.Equal(new[] { "r2", "r1" }, Filas("gListadoMails"));

		Pulsar("OnClick", "r1");
		Assert.True(Buscar<MensajeMailController>("r1").cbAceptarSolicitud.isChecked);
		// Ticking "marcar todas" must tick every row, as r2 shows.
		Buscar<UICheckbox>("cbMarcarTodos").isChecked = true;
		Assert.True(Buscar<MensajeMailController>("r2").cbAceptarSolicitud.isChecked);

		Pulsar("OnAceptarRecargas");
		Assert.Equal("Recargas enviadas a tus amigos: 1. Recogidas de ellos: 1.", Buscar<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
		Assert.Empty((JArray)Datos["mensajesrecarga"]);
		// Of the two requests, one is sent and one collected; only the collected one adds a
		// ticket, hence tickets + 1.
		Assert.Equal(tickets + 1, (int)Datos["recursos"]["ticketsactual"]);
		Assert.Empty(Filas("gListadoMails"));
		Assert.True(Activo("lbSinMensajes"));
	}

	// Misiones: la lista muestra cada misión; tocar una saca su ficha y aceptar lleva a su sección (el correo). Leer un
	// correo acaba la misión y al volver a la home se entrega su recompensa
	[Fact]
	public void MisionLlevaASuSeccionYAlAcabarDaSuRecompensa()
	{
		EntrarEnHome();
		int creditos = (int)Datos["recursos"]["creditos"];
		Pulsar("OnMisiones");
		Assert.Equal(new[] { "1", "2", "3" }, Filas("tbListado"));
		Assert.Equal("Abre un mensaje sin leer.", Buscar<MisionListada>("1").widgets.lbTexto.text);

		Pulsar("OnClick", "1");
		Assert.Equal("LEE TU CORREO", Buscar<GUIMensajeObtencion>().widgets.lbTitulo.text.ToUpper());
		Pulsar("OnAceptar", "MensajeObtencion");
		Assert.Equal("GUIMail", Estado);

		Pulsar("OnFiltrarTodos");
		Pulsar("OnClick", "m3");
		Pulsar("OnCerrar");
		// The mission is delivered on the server after returning home; the extra second lets the
		// client show the reward window.
		Esperar(() => (string)Datos["misiones"][0]["estado"] == "entregada");
		EngineHost.Run(1f);
		Assert.Equal(creditos + 100, (int)Datos["recursos"]["creditos"]);
		// Checks the server and the client copy of the credits.
		Assert.Equal(creditos + 100, DatosJugador.Jugador.recursos.creditos);
		Assert.Contains("Lee tu correo", Buscar<GUIMensajeObtencion>().widgets.lbTitulo.text);
	}

	// Noticias: desde Opciones, el periódico lista noticias y banners; una noticia lleva a su sección y subsección
	// (GUITiendaObjetos -> GUILocker, con su "redireccion_extra"), un banner abre su enlace
	[Fact]
	public void NoticiasLlevanASuSeccionYLosBannersASuEnlace()
	{
		EntrarEnHome();
		// Sent without Pulsar because loading the Opciones scene can take longer than one second;
		// the test waits for both scene and state.
		Orden("pulsar OnClick btnOpciones");
		Esperar(() => Escena == "Opciones" && Estado == "GUIOpciones");
		Pulsar("OnNews");
		Assert.Equal("GUINews", Estado);
		Assert.Equal(new[] { "Noticia01", "Noticia02", "Banner03" }, Filas("tbNoticias"));
		Assert.Equal("Botas nuevas", Buscar<WidgetsNoticia>("Noticia02").lbTitulo.text);

		Pulsar("OnClick", "Banner03");
		// The opened link is checked through the log line it leaves.
		Assert.Contains("Application.OpenURL: http://localhost/balf/promo", _log);

		Pulsar("OnClick", "Noticia02");
		Esperar(() => Escena == "Tienda" && Estado == "GUILocker");
		// The subsection travels through the PlayerPrefs key "redireccion_extra".
		Assert.Equal("botas", PlayerPrefs.GetString("redireccion_extra"));
	}

	// Bonus diario: con el de hoy pendiente la home abre el calendario; el premio de hoy ya está dado en el servidor,
	// "Recoger" lo destapa y el día queda sellado; cerrar vuelve a la home, con el aviso del correo puesto
	[Fact]
	public void BonusDiarioDaElPremioDeHoy()
	{
		// Credits are read before startup because the server pays today's bonus while the game
		// starts; reading afterwards would miss the +100.
		int creditos = (int)Datos["recursos"]["creditos"];
		EntrarEnHome(conBonus: true);
		Assert.Equal("GUIDailyBonus", Estado);
		// The prize is already paid before "Recoger" is pressed.
		Assert.Equal(creditos + 100, (int)Datos["recursos"]["creditos"]);
		Assert.Equal("100 créditos", Buscar<GUIDailyBonus>().widgetsPremioHoy.lbNombre.text);
		Assert.Equal("Cofre de la semana", Buscar<GUIDailyBonus>().widgetsPremios[4].lbNombre.text);

		Pulsar("OnRecoger");
		Assert.Equal("100 créditos", Buscar<GUIDailyBonus>().widgetsPremios[0].lbNombre.text);
		Pulsar("OnCerrar");
		Assert.Equal("GUIPrincipal", Estado);
		Assert.Equal((creditos + 100).ToString(), Texto("lbDinero"));
		Assert.Equal("4", Texto("lbBurbuja"));
	}

	// Regalo en casa: cada regalo pendiente es un paquete con su HUD; tocarlo lo abre, el servidor lo da (créditos) y
	// el paquete desaparece
	[Fact]
	public void RegaloDeLaHomeSeAbreYSeRecoge()
	{
		EntrarEnHome();
		int creditos = (int)Datos["recursos"]["creditos"];
		Assert.True(Activo("Regalo801"));
		Assert.True(Activo("Regalo802"));

		// Both gift HUDs are named "PrefabHud(Clone)", so the one for gift 801 is found by its id
		// and not by its name.
		HudRegaloHome hud = Object.FindObjectsOfType<HudRegaloHome>().First(h => h.regalo.id == 801);
		hud.gameObject.SendMessage("OnClick");
		EngineHost.Run(2f);
		Assert.DoesNotContain((JArray)Datos["regalos"], r => (int)r["id"] == 801);
		Assert.Equal(creditos + 150, (int)Datos["recursos"]["creditos"]);
		Assert.Equal("REGALO", Buscar<GUIMensajeObtencion>().widgets.lbTitulo.text.ToUpper());
		Assert.False(Activo("Regalo801"));
		Assert.Equal("1", Texto("lbRegalos"));

		// El segundo (material): su ventana enseña sólo lo suyo, sin los créditos del anterior
		Orden("pulsar OnAceptar MensajeObtencion");
		// With 801 gone only one HUD is left, so the shared clone name finds the right one.
		Pulsar("OnClick", "PrefabHud(Clone)");
		Esperar(() => TextoEn("widgetsRecompensas", "lbNombre") == "Hilo de algodón");
		Assert.Equal("+2", TextoEn("widgetsRecompensas", "lbTexto"));
		// A hidden lbCreditos shows the window was refilled for the material and not left with the
		// 150 credits of the first gift.
		Assert.False(Activo("lbCreditos"));
	}

	// Home: la oferta especial cuenta atrás y abre la tienda de escudos, la oferta de packs lista los packs, el
	// aviso del correo muestra los mensajes sin leer y el banner lleva a su sección
	[Fact]
	public void OfertasAvisoDelCorreoYBannerDeLaHome()
	{
		Datos["recursos"]["tipoofertatienda"] = 1;
		// The offer ends 3600 s from now; after the 3 s run below the countdown reads "00:59:"
		// followed by the seconds.
		Datos["recursos"]["ofertaespecial"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600;
		EntrarEnHome();
		EngineHost.Run(3f);
		Assert.StartsWith("00:59:", Buscar<EfectosOfertaEspecial>().LabelTiempo.text);
		Assert.Equal("4", Texto("lbBurbuja"));
		Assert.Equal(new[] { "Pack_001" }, Filas("PackItemGrid"));

		Pulsar("OnClick", "OfertaEspecial");
		Assert.True(Activo("CompraEscudos"));

		Assert.Equal("Botas a mitad de precio en la tienda.", Buscar<GUIBannerPromo>().widgetsBanner.lbMensaje.text);
		Pulsar("OnClick", "BannerPromo");
		Esperar(() => Escena == "Tienda" && Estado == "GUILocker");
	}

	// Pack de la home: comprarlo (confirmando) cobra sus escudos y enseña la pantalla de pack comprado, cuyo efecto entra
	// al cargar las imágenes de sus objetos; cerrarla quita la oferta de la home
	[Fact]
	public void PackDeLaHomeSeCompra()
	{
		EntrarEnHome();
		EngineHost.Run(2f);
		Pulsar("OnBuyButtonClicked", "Pack_001");
		Pulsar("OnAceptar", "MensajeBasico");
		// The result panel's loop animation is the sign that the item images have loaded.
		Esperar(() => Activo("PanelPackBought") && Buscar<EfectoPackObtenido>().animador.IsPlaying("bucle"));
		Assert.Equal(10, (int)Datos["recursos"]["escudos"]);
		Assert.Equal("10", Texto("ValorEscudos"));
		Pulsar("OnPackResultClose", "OfertaPacks");
		Assert.Empty(Filas("PackItemGrid"));
		Assert.False(Activo("PanelPackBought"));
	}

	// Estudio de fotos: hacer una foto la guarda en el álbum, abrirla y borrarla (con confirmación) la quita; compartir
	// en Facebook no sale porque el sustituto no abre sesión
	[Fact]
	public void EstudioDeFotosHaceAbreYBorraFotos()
	{
		EntrarEnHome();
		Pulsar("OnPhotos");
		Assert.Equal("GUIPhotos", Estado);
		Pulsar("OnTomaFoto");
		EngineHost.Run(2f);
		// The photo list is stored as a JSON array under "BALF:PhotoList"; Assert.Single requires
		// exactly one photo.
		string[] lista = JsonFx.Json.JsonReader.Deserialize<string[]>(PlayerPrefs.GetString("BALF:PhotoList"));
		Assert.True(System.IO.File.Exists(ImageManager.Instance.GetPath(Assert.Single(lista), 0)));

		Pulsar("OnAbrirAlbum");
		MultiPageElement foto = Object.FindObjectsOfType<MultiPageElement>().Single();
		foto.gameObject.SendMessage("OnClick");
		EngineHost.Run(0.5f);
		Assert.True(Activo("pnDetalleFotos"));

		Pulsar("OnFacebookPhoto");
		Assert.Equal("No se pudo publicar en Facebook.", Buscar<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
		Pulsar("OnAceptar", "MensajeBasico");

		Pulsar("OnBorrarFoto");
		Pulsar("OnAceptar", "MensajeBasico");
		Assert.Empty(JsonFx.Json.JsonReader.Deserialize<string[]>(PlayerPrefs.GetString("BALF:PhotoList")));
		Assert.Empty(Object.FindObjectsOfType<MultiPageElement>());
		Pulsar("OnCerrar");
		// The file is checked after closing the studio, while the list and album are checked right
		// after the deletion.
		Assert.False(System.IO.File.Exists(ImageManager.Instance.GetPath(lista[0], 0)));
		Assert.Equal("GUIPrincipal", Estado);
	}

	// Con la lista de fotos guardada estropeada, el estudio sigue haciendo fotos
	[Fact]
	public void EstudioDeFotosConLaListaGuardadaEstropeada()
	{
		// An unreadable saved list must not stop the studio: after one photo the list holds
		// exactly that one entry.
		PlayerPrefs.SetString("BALF:PhotoList", "{no es json");
		EntrarEnHome();
		Pulsar("OnPhotos");
		Pulsar("OnTomaFoto");
		EngineHost.Run(2f);
		Assert.Single(JsonFx.Json.JsonReader.Deserialize<string[]>(PlayerPrefs.GetString("BALF:PhotoList")));
	}

	// Vídeo con recompensa: el sustituto de anuncios no da vídeo, así que no hay recompensa ni llamada al servidor
	[Fact]
	public void VideoSinAnuncioNoDaRecompensa()
	{
		EntrarEnHome();
		int escudos = (int)Datos["recursos"]["escudos"];
		Pulsar("OnVerTrailer");
		Assert.Equal("GUIVerTrailer", Estado);
		// The second press is the play button inside GUIVerTrailer.
		Pulsar("OnVerTrailer");
		Assert.Equal(escudos, (int)Datos["recursos"]["escudos"]);
		// This log line is the evidence that no ad was shown.
		Assert.Contains(_log, l => l.Contains("anuncio no listo"));
		Assert.Equal("GUIVerTrailer", Estado);
		Pulsar("OnCerrar");
		EngineHost.Run(1f);
		Assert.Equal("GUIPrincipal", Estado);
	}

	// Cuentas por categoría: sin recargas se abre la pestaña de retos sin leer; las burbujas cuentan los retos, las
	// notificaciones sin leer y las recargas; cada filtro lista solo su categoría; la home suma sin leer y recargas
	[Fact]
	public void CuentasYFiltrosPorCategoria()
	{
		// With no recharges the mail screen opens on the challenges tab.
		Datos["mensajesrecarga"] = new JArray();
		EntrarEnHome();
		// With recharges empty, the home count is only the 2 unread mails.
		Assert.Equal("2", Texto("lbMensajes"));
		Pulsar("OnMail");
		Assert.Equal(new[] { "m2" }, Filas("gListadoMails"));
		Assert.Equal("1", Texto("lbMensajesRetos"));
		Assert.Equal("1", Texto("lbMensajesNotifiaciones"));
		// A count of zero shows as an empty label, not "0".
		Assert.Equal("", Texto("lbMensajesRecargas"));
		Assert.False(Activo("BurbujaRecargas"));

		Pulsar("OnFiltrarNotificaciones");
		Assert.Equal(new[] { "m3", "m1" }, Filas("gListadoMails"));
		Pulsar("OnClick", "m3");
		Pulsar("OnCerrarMail");
		Assert.Equal("", Texto("lbMensajesNotifiaciones"));
		Assert.False(Activo("BurbujaNotificaciones"));
	}

	// Fecha: el servidor manda hace cuánto llegó cada correo; la lista va del más nuevo al más viejo y lo muestra
	// en minutos, horas o días
	[Fact]
	public void CorreosOrdenadosPorFechaConSuAntiguedad()
	{
		long ahora = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		// Ages of 5 hours for m1, 3 days for m2 and 120 s for m3 give the order m3, m1, m2; 120 s
		// shows as "Hace 2 Minutos".
		Datos["mensajes"][0]["fecha"] = ahora - 5 * 3600;
		Datos["mensajes"][1]["fecha"] = ahora - 3 * 86400;
		Datos["mensajes"][2]["fecha"] = ahora - 120;
		EntrarEnHome();
		Pulsar("OnMail");
		Pulsar("OnFiltrarTodos");
		Assert.Equal(new[] { "m3", "m1", "m2" }, Filas("gListadoMails"));
		Assert.Equal(new[] { "Hace 2 Minutos", "Hace 5 Horas", "Hace 3 Días" },
			Filas("gListadoMails").Select(f => Buscar<MensajeMailController>(f).lbFecha.text));
	}

	// Buzón vacío: se ve el "no hay mensajes" y no hay botones de borrar ni de aceptar recargas
	[Fact]
	public void BuzonVacioMuestraSinMensajes()
	{
		Datos["mensajes"] = new JArray();
		Datos["mensajesrecarga"] = new JArray();
		EntrarEnHome();
		Pulsar("OnMail");
		Assert.True(Activo("lbSinMensajes"));
		Assert.False(Activo("btnsRecarga"));
		Pulsar("OnFiltrarTodos");
		Assert.True(Activo("lbSinMensajes"));
		Assert.False(Activo("btnBorrarTodo"));
	}

	// Ir a: un correo con sección muestra "Ir a" y lleva a su escena; uno sin sección ni enlace no lo muestra
	[Fact]
	public void IrALlevaALaSeccionDelCorreo()
	{
		EntrarEnHome();
		Pulsar("OnMail");
		Pulsar("OnFiltrarTodos");
		Pulsar("OnClick", "m1");
		Assert.False(Activo("btnIrA"));
		Pulsar("OnCerrarMail");
		Pulsar("OnClick", "m3");
		Assert.True(Activo("btnIrA"));
		Pulsar("OnIrA");
		Esperar(() => Escena == "Tienda" && StateManager.Instance != null);
	}

	// Borrar un correo que el servidor ya no tiene: sale su error y el correo sigue en la lista
	[Fact]
	public void BorrarUnCorreoQueYaNoExisteMuestraElError()
	{
		EntrarEnHome();
		Pulsar("OnMail");
		Pulsar("OnFiltrarTodos");
		Pulsar("OnClick", "m1");
		// Removed under the server's lock because the server reads the same state while it handles
		// requests. The client opened m1 before this, so it still has it.
		lock (Servidor.Cerrojo) Mails.First(m => (string)m["id"] == "m1").Remove();
		Pulsar("OnIntentoBorrarMensaje");
		Pulsar("OnAceptar", "MensajeBasico");
		Assert.Equal("No existe el mensaje m1", Buscar<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
		// After the server error the client's copy still holds m1.
		Assert.Contains("m1", DatosJugador.Jugador.mensajesMail.mensajes.Select(m => m.id));
	}
}
