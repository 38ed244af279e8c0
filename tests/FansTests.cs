// Pruebas de la pantalla de fans (GUIFans, entrando con el botón de fans de la home): la lista ordenada por favoritos y
// nombre, marcar favorito (fans/setMarcarFavorito), borrar (setBorrarFan), retar a un fan hasta empezar el partido,
// agregar un fan por su código (setAgregarAmigo, con el premio por número de fans) y compartir el código; y la visita
// a la casa de un fan dejándole un regalo (HomeVisita: getVisita, GUIRegalar, setEnviarRegalo) con su límite diario.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class FansTests : PruebaJuego
{
	/// <summary>Arranca hasta la home (sin bonus diario pendiente) y entra en los fans con su botón, hasta ver la lista.</summary>
	void EnFans()
	{
		// The daily bonus is marked as taken, so no popup covers the home button.
		Servidor.Estado["dailybonus"]["ultimo"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		Arrancar();
		Esperar(() => Estado == "GUIPrincipal");
		Orden("pulsar OnFans");
		// Rows are filled after the data arrives, so the wait lasts until the page shows as many
		// fans as the server holds.
		Esperar(() => Estado == "GUIFans" && Nombres().Count == FansServidor.Count);
	}

	JArray FansServidor { get { return (JArray)Servidor.Estado["fans"]["fans"]; } }

	/// <summary>Los nombres de las filas de fans, en el orden de la lista paginada.</summary>
	static List<string> Nombres()
	{
		GUIFans gf = Buscar<GUIFans>();
		if (gf == null) return new List<string>();
		// Empty slots of the paginated control are null and are skipped.
		return gf.MisFans.mpControlPaginado.Elements.Where(e => e != null)
			.Select(e => e.GetComponentInChildren<WidgetFan>()).Where(w => w != null).Select(w => w.nombre.text).ToList();
	}

	/// <summary>Pulsa un botón (OnFavorito, OnRetar, OnBorrar, OnVisitar) de la fila de ese fan.</summary>
	static void PulsarEnFila(string nombre, string mensaje)
	{
		// This matches the displayed name, which is upper case. First throws when no row shows it.
		WidgetFan w = Object.FindObjectsOfType<WidgetFan>().First(x => x.nombre.text == nombre);
		w.gameObject.SendMessage(mensaje);
	}

	static bool Visible(string panel)
	{
		// A panel counts as shown only while its pMain child is active, since Consola.Buscar finds
		// active objects only.
		return Example.Consola.Buscar(panel + "/pMain") != null;
	}

	static string TextoEn(string panel, string label)
	{
		GameObject pMain = Example.Consola.Buscar(panel + "/pMain");
		return pMain == null ? "" : pMain.GetComponentsInChildren<UILabel>().Where(l => l.gameObject.name == label).Select(l => l.text).FirstOrDefault() ?? "";
	}

	// La lista: favoritos primero y luego por nombre; marcar uno lo guarda en el servidor, enciende su estrella y reordena
	[Fact]
	public void ListaOrdenadaYFavorito()
	{
		EnFans();
		// LUCÍA starts as a favourite, so she leads even though ANDRÉS sorts first by name.
		Assert.Equal(new[] { "LUCÍA ROMERO", "ANDRÉS GIL" }, Nombres());
		Assert.Equal("2", Texto("lbTotalFans"));

		PulsarEnFila("ANDRÉS GIL", "OnFavorito");
		Esperar(() => (int)FansServidor.First(f => (int)f["idusuario"] == 2003)["fav"] == 1);
		// Both are favourites now, so name order applies and ANDRÉS comes first.
		Assert.Equal(new[] { "ANDRÉS GIL", "LUCÍA ROMERO" }, Nombres());
		Assert.All(Object.FindObjectsOfType<WidgetFan>(), w => Assert.Equal("star_on", w.estrella.spriteName));

		PulsarEnFila("LUCÍA ROMERO", "OnFavorito");
		Esperar(() => (int)FansServidor.First(f => (int)f["idusuario"] == 2001)["fav"] == 0);
		// With only ANDRÉS as favourite, and then with neither, ANDRÉS stays first both times.
		Assert.Equal(new[] { "ANDRÉS GIL", "LUCÍA ROMERO" }, Nombres());
		PulsarEnFila("ANDRÉS GIL", "OnFavorito");
		Esperar(() => (int)FansServidor.First(f => (int)f["idusuario"] == 2003)["fav"] == 0);
		Assert.Equal(new[] { "ANDRÉS GIL", "LUCÍA ROMERO" }, Nombres());
	}

	// Borrar pide confirmación; aceptada, el fan sale del servidor y de la lista
	[Fact]
	public void BorrarUnFan()
	{
		EnFans();
		PulsarEnFila("ANDRÉS GIL", "OnBorrar");
		Esperar(() => Visible("MensajeBasico"));
		Orden("pulsar OnAceptar MensajeBasico");
		Esperar(() => Nombres().Count == 1);
		Assert.Equal(new[] { "LUCÍA ROMERO" }, Nombres());
		Assert.Equal(new[] { 2001 }, FansServidor.Select(f => (int)f["idusuario"]));
		Assert.Equal("1", Texto("lbTotalFans"));
	}

	// Retar a un fan: su rival (Fan.GenerarRival) abre los retos en la selección de rival y se juega contra él
	[Fact]
	public void RetarAUnFanHastaElPartido()
	{
		EnFans();
		PulsarEnFila("LUCÍA ROMERO", "OnRetar");
		// The scene load and the rival request can take longer than the default 20 s wait.
		Esperar(() => Escena == "Retos" && Estado == "GUISeleccionarRival" && Retos.DetallesRival != null, 30f);
		Assert.Equal(2001, Retos.RivalSeleccionado.idusuario);
		Assert.Equal("Lucía Romero", Retos.RivalSeleccionado.nombre);
		EngineHost.Run(0.5f);
		// Jugar: el partido contra el fan se descarga (retos/getPartido) en la alineación
		Orden("pulsar GoPlayChallenge");
		Esperar(() => Escena == "JugarReto" && Retos.PartidoJugado != null, 30f);
		Assert.Equal(2001, (int)Servidor.Estado["partidosencurso"][0]["idrival"]);
	}

	// Un fan de nivel mucho menor pide confirmación antes del reto: cancelada, se sigue en los fans
	[Fact]
	public void RetarAUnFanDeNivelBajoPideConfirmacion()
	{
		EnFans();
		// Unlike LUCÍA, ANDRÉS is far enough below in level to trigger the confirmation.
		PulsarEnFila("ANDRÉS GIL", "OnRetar");
		Esperar(() => Visible("MensajeBasico"));
		Assert.Equal("RETO", TextoEn("MensajeBasico", "lbTitulo"));
		Orden("pulsar OnCancelar MensajeBasico");
		EngineHost.Run(1f);
		Assert.Equal("Home", Escena);
		Assert.Equal("GUIFans", Estado);
	}

	// Conseguir más: se ve el código propio; compartirlo no manda nada (sin cliente de correo); un código erróneo se
	// contesta con el mensaje del servidor; uno bueno agrega el fan y, al llegar a 3 fans, da el premio y su objeto
	[Fact]
	public void AgregarFanPorCodigoYPremioPorFans()
	{
		EnFans();
		Orden("pulsar OnCambiarMasFans");
		Assert.Equal("BALF-7K2Q", Texto("lbTuCodigo"));
		Orden("pulsar OnEnviar MasFans");
		// A missing invitaciones key counts as empty.
		Assert.Empty(Servidor.Estado["invitaciones"] ?? new JArray());

		Buscar<UIInput>("tbAgregable").text = "BALF-0000";
		Orden("pulsar OnAgregar MasFans");
		Esperar(() => Visible("MensajeBasico"));
		Assert.Equal("No hay ningún jugador con ese código.", TextoEn("MensajeBasico", "lbMensaje"));
		Orden("pulsar OnAceptar MensajeBasico");
		Esperar(() => !Visible("MensajeBasico"));
		Assert.Equal(2, FansServidor.Count);

		Buscar<UIInput>("tbAgregable").text = "BALF-3XPL";
		Orden("pulsar OnAgregar MasFans");
		Esperar(() => Visible("MensajeObtencion"));
		// The title is upper-cased so the label's casing does not matter.
		Assert.Equal("PREMIO POR FANS: BALÓN DORADO", TextoEn("MensajeObtencion", "lbTitulo").ToUpper());
		Assert.Equal(3, FansServidor.Count);
		// Reaching 3 fans meets the first prize, so it is marked delivered and its object is
		// added.
		Assert.Equal(1, (int)Servidor.Estado["fans"]["premios"][0]["entregado"]);
		Assert.Contains(Servidor.Estado["objetos"], o => (string)o["nombre"] == "Balón dorado");
		Assert.Equal(3, DatosJugador.Jugador.fans.fans.Count);
	}

	// Agregar un fan avanza la misión de conseguir fans: la lista de misiones de la home enseña su progreso nuevo
	[Fact]
	public void AgregarUnFanAvanzaSuMision()
	{
		((JArray)Servidor.Estado["misiones"]).Add(new JObject { ["id"] = 4, ["titulo"] = "Popular", ["texto"] = "Consigue 2 fans.", ["objetivo"] = "agregarfan", ["cantidad"] = 2, ["estado"] = "activa", ["recompensa"] = new JObject { ["creditos"] = 50 } });
		EnFans();
		Orden("pulsar OnCambiarMasFans");
		Orden("escribir tbAgregable BALF-3XPL");
		Orden("pulsar OnAgregar MasFans");
		Esperar(() => Visible("MensajeObtencion"));
		Orden("pulsar OnAceptar MensajeObtencion");
		Orden("pulsar OnCerrar");
		Orden("pulsar OnMisiones");
		Esperar(() => Buscar<MisionListada>("4") != null);
		Assert.Equal("Consigue 2 fans. (1/2)", Buscar<MisionListada>("4").widgets.lbTexto.text);
	}

	// Premios: una fila por premio con el progreso según los fans que se tienen (2 de 3, 2 de 10)
	[Fact]
	public void PremiosConSuProgreso()
	{
		EnFans();
		Orden("pulsar OnCambiarPremios");
		PremioController[] filas = Object.FindObjectsOfType<PremioController>().Where(p => p.gameObject.activeInHierarchy).ToArray();
		// Ordering by length puts "3" before "10"; plain string order would put "10" first.
		Assert.Equal(new[] { "3", "10" }, filas.Select(p => p.gameObject.name).OrderBy(n => n.Length));
		// 2 fans of 3 is 66.7%, shown rounded as 67%; 2 of 10 is 20%.
		Assert.Equal("67%", filas.First(p => p.gameObject.name == "3").widgets.lbProgreso.text);
		Assert.Equal("20%", filas.First(p => p.gameObject.name == "10").widgets.lbProgreso.text);
	}

	/// <summary>Desde la lista, visita a ese fan: escena HomeVisita hasta ver su casa cargada.</summary>
	void Visitar(string nombre)
	{
		PulsarEnFila(nombre, "OnVisitar");
		// The Loft tag appears only once the visited house is loaded. The extra half second lets
		// the screen settle.
		Esperar(() => Escena == "HomeVisita" && Estado == "GUIPrincipalVisitas" && GameObject.FindGameObjectWithTag("Loft") != null, 30f);
		EngineHost.Run(0.5f);
	}

	// Visita: la casa del fan (su idcasa) y su nombre; regalar abre el selector con los materiales; el elegido se deja
	// con doble toque en la casa y sale del inventario del jugador
	[Fact]
	public void VisitarYDejarUnRegalo()
	{
		EnFans();
		Visitar("LUCÍA ROMERO");
		Assert.Equal("Casa2", GameObject.FindGameObjectWithTag("Loft").name);
		Assert.Contains("LUCÍA ROMERO", Buscar<GUIPrincipalVisitas>().lbTitulo.text);

		Orden("pulsar OnRegalar");
		Esperar(() => Estado == "GUIRegalar" && Object.FindObjectsOfType<WidgetItemRegalable>().Length == 2);
		WidgetItemRegalable cuero = Object.FindObjectsOfType<WidgetItemRegalable>().First(w => w.lbNombre.text == "Cuero");
		Assert.Equal("x1", cuero.lbCantidad.text);
		cuero.gameObject.SendMessage("OnAgregar");
		// The count drops as soon as the item is picked, before anything is sent.
		Assert.Equal("x0", cuero.lbCantidad.text);
		Orden("pulsar OnEnviar");
		Esperar(() => Estado == "GUIPrincipalVisitas");

		// The gift lands where the last touch was, here the centre of the screen.
		UICamera.lastTouchPosition = new Vector2(Screen.width / 2f, Screen.height / 2f);
		Orden("pulsar OnDoubleClick ZonaScroll");
		Esperar(() => Servidor.Estado["regalosenviados"].Any());
		Assert.NotNull(GameObject.Find("Regalo"));
		JObject enviado = (JObject)Servidor.Estado["regalosenviados"][0];
		Assert.Equal(2001, (int)enviado["idusuario"]);
		Assert.Equal("Cuero", (string)enviado["material"]["nombre"]);
		Assert.DoesNotContain(Servidor.Estado["inventario"]["items"], m => (string)m["nombre"] == "Cuero");
		// The server removes the material first, and the client inventory catches up later.
		Esperar(() => DatosJugador.Jugador.inventario.items.All(m => m.nombre != "Cuero"));

		Orden("pulsar OnCerrar");
		Esperar(() => Escena == "Home" && Estado == "GUIFans");
	}

	// Con coma decimal (es-ES), el sitio del regalo que guarda el servidor es el mismo en el que lo deja el juego
	[Fact]
	public void RegaloConComaDecimalQuedaEnSuSitio()
	{
		System.Globalization.CultureInfo cultura = System.Globalization.CultureInfo.CurrentCulture;
		// es-ES writes decimals with a comma, and the gift's x must still reach the server
		// unchanged. The culture is restored in finally so other tests are unaffected.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("es-ES");
		try
		{
			EnFans();
			Visitar("LUCÍA ROMERO");
			Orden("pulsar OnRegalar");
			Esperar(() => Estado == "GUIRegalar" && Object.FindObjectsOfType<WidgetItemRegalable>().Length == 2);
			Object.FindObjectsOfType<WidgetItemRegalable>().First(w => w.lbNombre.text == "Cuero").gameObject.SendMessage("OnAgregar");
			Orden("pulsar OnEnviar");
			Esperar(() => Estado == "GUIPrincipalVisitas");

			Buscar<GUIPrincipalVisitas>().DatosLoft.limiteRegalosDrcha = 5f;   // la escena deja el límite en 0
			// A tap slightly right of centre gives a non-zero x, which a zero fallback could not
			// match.
			UICamera.lastTouchPosition = new Vector2(Screen.width * 0.537f, Screen.height / 2f);
			Orden("pulsar OnDoubleClick ZonaScroll");
			Esperar(() => Servidor.Estado["regalosenviados"].Any());
			float x = GameObject.Find("Regalo").transform.position.x;
			Assert.NotEqual(0f, x);
			// The two values are compared to 4 decimal places.
			Assert.Equal(x, (float)Servidor.Estado["regalosenviados"][0]["x"], 4);
		}
		finally
		{
			System.Globalization.CultureInfo.CurrentCulture = cultura;
		}
	}

	// Visitar a quien ya no es fan (borrado en el servidor): su error y de vuelta a los fans de Opciones, que cierran a Opciones
	[Fact]
	public void VisitarAQuienYaNoEsFanVuelveAOpciones()
	{
		EnFans();
		// She is removed only on the server, so the client list still shows her and the visit
		// request fails.
		FansServidor.First(f => (int)f["idusuario"] == 2001).Remove();
		PulsarEnFila("LUCÍA ROMERO", "OnVisitar");
		Esperar(() => Escena == "Opciones" && Estado == "GUIFans" && Visible("MensajeBasico"), 30f);
		Assert.Equal("Ese jugador no es fan tuyo", TextoEn("MensajeBasico", "lbMensaje"));
		Orden("pulsar OnAceptar MensajeBasico");
		// Back in the list, it reloads from the server and now has one fan.
		Esperar(() => Nombres().Count == 1);
		Orden("pulsar OnCerrar");
		Assert.Equal("GUIOpciones", Estado);
	}

	// Límite diario (config.regalosdiariosfans = 1): dejado un regalo hoy, en casa de otro fan Regalar solo avisa
	[Fact]
	public void LimiteDiarioDeRegalos()
	{
		// dia is whole UTC days since the Unix epoch (integer division by 86400), so this gift
		// counts against today's limit of 1.
		Servidor.Estado["regalosenviados"] = new JArray(new JObject
		{
			["id"] = 9001, ["idusuario"] = 2001, ["x"] = 0, ["dia"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 86400
		});
		EnFans();
		Visitar("ANDRÉS GIL");
		Assert.Equal("Casa1", GameObject.FindGameObjectWithTag("Loft").name);
		Orden("pulsar OnRegalar");
		Esperar(() => Visible("MensajeBasico"));
		Assert.Equal("Hoy ya no puedes dejar más regalos.", TextoEn("MensajeBasico", "lbMensaje"));
		// Regalar only warns here; the gift selector does not open.
		Assert.Equal("GUIPrincipalVisitas", Estado);
	}
}
