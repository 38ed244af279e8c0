// Pruebas de la tienda (escena Tienda): el menú, la tienda de packs, la de objetos, el vestuario, la mejora
// de objetos con escudos, los escudos gratis y la compra con dinero real (sin pago: la plataforma de pagos dice que no),
// entrando desde la home por la barra de menú como el jugador.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class TiendaTests : PruebaJuego
{
	JObject Datos { get { return Servidor.Estado; } }

	/// <summary>
	/// Read under the server's lock, because the server changes the same JObject while the game
	/// runs.
	/// </summary>
	int Escudos { get { lock (Servidor.Cerrojo) return (int)Datos["recursos"]["escudos"]; } }

	int Creditos { get { lock (Servidor.Cerrojo) return (int)Datos["recursos"]["creditos"]; } }

	/// <summary>El objeto del jugador con ese idobjeto en el servidor (null si no lo tiene).</summary>
	JObject Objeto(int idobjeto)
	{
		// Returns null when the player does not own the item. An entry without idobjeto would make
		// the cast throw.
		lock (Servidor.Cerrojo)
			return Datos["objetos"].OfType<JObject>().FirstOrDefault(o => (int)o["idobjeto"] == idobjeto);
	}

	/// <summary>Arranca, entra en la tienda con el botón de la barra de menú y, si se pide, pasa a otro estado con ese botón.</summary>
	void EntrarEnTienda(string boton = null, string estado = null)
	{
		Datos["dailybonus"]["ultimo"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		Arrancar();
		Pulsar("OnClick", "btnTienda");
		Esperar(() => Escena == "Tienda" && Estado == "GUITienda");
		if (boton != null)
		{
			Pulsar(boton);
			Esperar(() => Estado == estado);
			EngineHost.Run(1f);
		}
	}

	/// <summary>Pulsa un botón (del estado actual o del objeto nombrado) y deja pasar un poco de tiempo.</summary>
	void Pulsar(string mensaje, string objeto = null)
	{
		// Orden answers "ok" only when the press was delivered, so a misspelled button or object
		// fails here instead of timing out later.
		Assert.Equal("ok", Orden("pulsar " + mensaje + (objeto != null ? " " + objeto : "")));
		EngineHost.Run(1f);
	}

	/// <summary>Acepta (o cancela) el mensaje básico que se está mostrando.</summary>
	void Responder(bool aceptar)
	{
		Esperar(() => Activo("MensajeBasico"));
		Pulsar(aceptar ? "OnAceptar" : "OnCancelar", "MensajeBasico");
	}

	/// <summary>¿Está activo el objeto con ese nombre o ruta?</summary>
	static bool Activo(string ruta)
	{
		GameObject go = Example.Consola.Buscar(ruta);
		return go != null && go.activeInHierarchy;
	}

	/// <summary>Espera a que se vea el mensaje básico con el título de ese mensaje del servidor.</summary>
	void EsperarMensaje(string clave)
	{
		string titulo = Config.Localizacion.GetMensaje(clave).titulo.ToUpper();
		// Dialog titles are shown in upper case, so the expected title is upper-cased too.
		Esperar(() => Activo("MensajeBasico/pMain") && TituloMensaje == titulo);
	}

	static string TituloMensaje { get { return Buscar<GUIMensajeBasico>().widgetsMensajes.lbTitulo.text; } }

	/// <summary>Los nombres de las filas activas bajo ese objeto, en su orden.</summary>
	static List<string> Filas(string padre)
	{
		Transform t = Buscar<Transform>(padre);
		// Deactivated rows are left out. The order is sibling order, which the tests compare
		// exactly.
		return t == null ? new List<string>() : t.Cast<Transform>().Where(h => h.gameObject.activeSelf).Select(h => h.name).ToList();
	}

	// Menú de la tienda: sus botones de compra abren la tienda de dinero (catálogo de créditos, con el dinero que se
	// tiene) y la de escudos; el selector genérico (nada del juego lo abre) lleva a cualquiera de las dos
	[Fact]
	public void MenuTiendaAbreLasTiendasDeDineroYEscudos()
	{
		EntrarEnTienda();
		Pulsar("OnComprarDinero");
		Esperar(() => Activo("CompraDinero/pMain/tbElementos/0000005000"));
		// "#,0" groups thousands and drops decimals. For example, 12345 becomes "12,345", with a
		// separator that depends on the culture.
		Assert.Equal(string.Format("{0:#,0}", DatosJugador.Jugador.recursos.creditos), Buscar<GUICompraEscudos>("CompraDinero").lbValorActual.text);
		Assert.False(Activo("CompraEscudos/pMain"));

		Pulsar("OnCerrar", "CompraDinero");
		// Closing the store first offers a video, which is declined here.
		EsperarMensaje("mensaje_ver_video");
		Responder(false);
		Esperar(() => !Activo("CompraDinero/pMain"));

		// No game path opens the generic selector, so it is queued directly.
		ColaMensajes.EncolarMensajeTienda();
		Esperar(() => Activo("CompraGenerica/pMain"));
		Pulsar("OnComprarEscudos", "CompraGenerica");
		Esperar(() => Activo("CompraEscudos/pMain/tbElementos/0000000010"));
	}

	// ------------------------------------------------------------------ packs

	// Tienda de packs: la lista viene del servidor; tocar un pack lo prueba; comprarlo (confirmando) cobra los escudos,
	// da los objetos puestos y el pack sale de la lista con el efecto de pack obtenido
	[Fact]
	public void PacksStoreCompraUnPackConEscudos()
	{
		EntrarEnTienda("OnPacks", "GUIPacksStore");
		Assert.Equal(new[] { "Pack_001" }, Filas("PackItemGrid"));
		Assert.Equal("PACK DELANTERO", Texto("NameLabel"));
		Assert.Equal("15", Texto("CostLabel"));

		// Tocar el pack lo prueba en el jugador (el spinner sale mientras cargan sus texturas)
		Pulsar("OnClick", "Pack_001");
		Esperar(() => !Activo("CharacterSpinner") && Activo("CharacterContainer"));
		Pulsar("OnBuyButtonClicked", "Pack_001");
		Responder(true);
		// The pack costs 15 of the starting 25 shields, and 25 - 15 = 10. The list empties because
		// the bought pack leaves it.
		Esperar(() => Escudos == 10 && Filas("PackItemGrid").Count == 0);
		Assert.True((bool)Objeto(402)["equipado"]);
		Assert.True((bool)Objeto(601)["equipado"]);
		Esperar(() => Activo("PrefabPackBought(Clone)"));
		Esperar(() => Texto("ValorEscudos") == "10");
	}

	// Sin escudos suficientes, comprar un pack abre el aviso y, aceptado, la tienda de escudos; no se cobra nada
	[Fact]
	public void SinEscudosSuficientesSeOfreceComprarEscudos()
	{
		// 5 shields is below the pack's cost of 15.
		Datos["recursos"]["escudos"] = 5;
		EntrarEnTienda("OnPacks", "GUIPacksStore");
		Pulsar("OnBuyButtonClicked", "Pack_001");
		Esperar(() => Activo("MensajeBasico/pMain"));
		Assert.Equal(I18N.GetString("mensaje_escudos_insuf_titulo").ToUpper(), TituloMensaje);
		Responder(true);
		Esperar(() => Activo("CompraEscudos/pMain"));
		Assert.Equal("5", Texto("lbValorActual"));
		Assert.Equal(5, Escudos);
		Assert.Null(Objeto(402));
	}

	// Tienda de objetos (OnItems): las camisetas de la tienda; comprar una con dinero la deja puesta
	[Fact]
	public void TiendaObjetosCompraConDinero()
	{
		EntrarEnTienda("OnItems", "GUITiendaObjetos");
		Assert.Equal(new[] { "103", "102" }, Filas("ListadoItems"));
		int creditos = Creditos;
		Pulsar("OnComprar", "102");
		Responder(true);
		Esperar(() => Objeto(102) != null);
		// Shirt 102 costs 300 credits.
		Assert.Equal(creditos - 300, Creditos);
		Assert.True((bool)Objeto(102)["equipado"]);
	}

	// Tienda de objetos: cada pestaña pide su categoría; las medias y los balones se listan y el balón se compra y se pone
	[Fact]
	public void TiendaObjetosPestanasMediasYBalones()
	{
		EntrarEnTienda("OnItems", "GUITiendaObjetos");
		Pulsar("OnMedias");
		Esperar(() => Filas("ListadoItems").SequenceEqual(new[] { "301" }));
		Assert.Equal("MEDIAS RIBERA", Texto("lbNombreObjetoActual"));
		Pulsar("OnBalones");
		Esperar(() => Filas("ListadoItems").SequenceEqual(new[] { "501" }));
		Assert.Equal("BALÓN DE ENTRENAMIENTO", TextoEn("501", "lbNombre"));
		Pulsar("OnComprar", "501");
		Responder(true);
		Esperar(() => Objeto(501) != null);
		Assert.True((bool)Objeto(501)["equipado"]);
	}

	// Vestuario (OnObjetos): lo que tiene y lo de la tienda por pestañas; probar un balón no lo compra; comprar la
	// camiseta de escudos la cobra y la pone; al salir se ofrece comprar lo probado (compra en bloque)
	[Fact]
	public void VestuarioPruebaYCompra()
	{
		EntrarEnTienda("OnObjetos", "GUILocker");
		LockerViewController vista = Buscar<LockerViewController>();
		Assert.Equal(3, vista.PageController.GetComponentsInChildren<LockerItem>().Length);

		Pulsar("OnActivateBalls");
		Esperar(() => vista.StoreTotalItems == 1 && vista.EquipmentDataSource.Count == 1);
		EngineHost.Run(1f);
		// Cell names are not fixed, so the ball is picked by its price of 200.
		LockerItem balon = vista.PageController.GetComponentsInChildren<LockerItem>().First(c => c.BuyView.Price.text == "200");
		Pulsar("OnClick", balon.name);
		Assert.Null(Objeto(501));

		Pulsar("OnActivateShirts");
		LockerItem camiseta = vista.PageController.GetComponentsInChildren<LockerItem>().First(c => c.BuyView.Price.text == "12");
		Pulsar("BuyButtonClicked", camiseta.name);
		Responder(true);
		Esperar(() => Objeto(103) != null);
		// The shirt costs 12, and 25 - 12 = 13.
		Assert.Equal(13, Escudos);
		Assert.True((bool)Objeto(103)["equipado"]);

		// Al cerrar: primero el vídeo (no se quiere) y luego la compra de lo probado sin comprar, todo junto
		Esperar(() => Activo("MensajeObtencionEspecial/pMain"));
		Pulsar("OnAceptar", "MensajeObtencionEspecial");
		Esperar(() => Activo("MensajeHabilidades/pMain"));
		Pulsar("OnAceptar", "MensajeHabilidades");
		// Read after the dialogs and before closing, because the bulk purchase of the ball tried
		// on should take exactly 200.
		int creditos = Creditos;
		Pulsar("OnCerrar");
		EsperarMensaje("mensaje_ver_video");
		Responder(false);
		EsperarMensaje("tienda_confirmacioncompra_cash");
		Responder(true);
		Esperar(() => Objeto(501) != null && Estado == "GUITienda");
		Assert.Equal(creditos - 200, Creditos);
		Assert.True((bool)Objeto(501)["equipado"]);
	}

	// Compra en bloque de lo probado sin créditos en el servidor: sale su error y el juego deja de esperar la compra
	[Fact]
	public void VestuarioCompraEnBloqueSinCreditos()
	{
		EntrarEnTienda("OnObjetos", "GUILocker");
		LockerViewController vista = Buscar<LockerViewController>();
		Pulsar("OnActivateBalls");
		Esperar(() => vista.StoreTotalItems == 1 && vista.EquipmentDataSource.Count == 1);
		EngineHost.Run(1f);
		Pulsar("OnClick", vista.PageController.GetComponentsInChildren<LockerItem>().First(c => c.BuyView.Price.text == "200").name);
		// Zeroed after trying the ball on and before closing, so the server refuses the bulk
		// purchase.
		lock (Servidor.Cerrojo) Datos["recursos"]["creditos"] = 0;

		Pulsar("OnCerrar");
		EsperarMensaje("mensaje_ver_video");
		Responder(false);
		EsperarMensaje("tienda_confirmacioncompra_cash");
		Responder(true);
		Esperar(() => Activo("MensajeBasico/pMain") && TituloMensaje == "SIN CRÉDITOS");
		// Shows the client stopped waiting on the failed request instead of staying blocked.
		Assert.False(DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones);
		Assert.Null(Objeto(501));
	}

	// Mejora de la camiseta puesta: se añade un atributo, se sube con el deslizador (coste en escudos) y se mejora
	[Fact]
	public void MejoraDeObjetoConEscudos()
	{
		EntrarEnTienda("OnMejorarObjetos", "GUIMejoraObjetos");
		Pulsar("MejorarItemsCamiseta");
		Assert.Equal("CAMISETA RIBERA LOCAL", Texto("lbNombreObjetoActual"));
		Pulsar("OnAgregarIncremento1");
		Pulsar("OnClick", "cbDefensa");
		Pulsar("OnAceptarAtributo");
		// A slider at 0.3 gives +3 and costs 6 shields, so 25 - 6 = 19 below.
		Assert.Equal("ok", Orden("deslizar wSlider1 0.3"));
		Assert.Equal("+3", TextoEn("wSlider1/lbSldValorIncremento"));
		Assert.Equal("6", Texto("lbCoste"));

		Pulsar("OnMejorar");
		Responder(true);
		Esperar(() => Escudos == 19);
		Assert.Equal(3, (int)Objeto(101)["incremento"]["defensa"]);
		Esperar(() => Activo("MensajeObtencionEspecial/pMain"));
	}

	// Mejora de las medias puestas (sin mover el deslizador): se ven las medias y se elige el atributo que subir
	[Fact]
	public void MejoraDeLasMedias()
	{
		EntrarEnTienda("OnMejorarObjetos", "GUIMejoraObjetos");
		Pulsar("MejorarItemsMedias");
		Assert.Equal("MEDIAS RIBERA", Texto("lbNombreObjetoActual"));
		Pulsar("OnAgregarIncremento1");
		Pulsar("OnClick", "cbDefensa");
		Pulsar("OnAceptarAtributo");
		Assert.Equal("icono-habilidad-defensa", Buscar<GUIMejoraObjetos>().wSlider1.spSldIncremento.spriteName);
	}

	// Escudos con dinero real: la plataforma de pagos no cobra, así que se cancela la transacción, se avisa del error
	// y no se da nada
	[Fact]
	public void CompraSinPagoNoDaNada()
	{
		EntrarEnTienda("OnComprarEscudos", "GUITienda");
		Esperar(() => Activo("CompraEscudos/pMain/tbElementos/0000000010"));
		Pulsar("OnComprar", "0000000010");
		Esperar(() => Activo("MensajeBasico/pMain") && TituloMensaje == I18N.GetString("error_compra_titulo").ToUpper());
		// The starting 25 shields are unchanged.
		Assert.Equal(25, Escudos);
		lock (Servidor.Cerrojo)
			Assert.Equal("cancelada", (string)Datos["transacciones"].Last()["estado"]);
	}

	// Con un pago hecho (solo esta prueba lo pone en la plataforma), el servidor valida el recibo firmado y da los escudos
	[Fact]
	public void CompraPagadaLaValidaElServidor()
	{
		EntrarEnTienda("OnComprarEscudos", "GUITienda");
		Esperar(() => Activo("CompraEscudos/pMain/tbElementos/0000000070"));
		// The purchase must be placed before pressing, so the platform reports it as paid. The
		// server then grants the row's 70 shields, and 25 + 70 = 95.
		AndroidBillingHelper.TestSetPurchase("balf.escudos.60", "recibo-prueba-1");
		Pulsar("OnComprar", "0000000070");
		Esperar(() => Escudos == 95);
		Esperar(() => Activo("MensajeBasico/pMain") && TituloMensaje == I18N.GetString("compra_exito_titulo").ToUpper());
		lock (Servidor.Cerrojo)
			Assert.Equal("validada", (string)Datos["transacciones"].Last()["estado"]);
		Esperar(() => Texto("ValorEscudos") == "95");
	}

	// Escudos gratis (la fila gratis de la tienda de escudos): el vídeo y el muro de ofertas no están (el sustituto de
	// anuncios no tiene ninguno); enlazar la cuenta (anónima) lleva a Mi cuenta, en Opciones
	[Fact]
	public void EscudosGratis()
	{
		// With no credentials the account is anonymous, which is what enables the link-account
		// button.
		Datos["cuenta"]["credenciales"] = new JArray();
		EntrarEnTienda("OnComprarEscudos", "GUITienda");
		Esperar(() => Activo("CompraEscudos/pMain/tbElementos/0000000000"));
		Pulsar("OnComprar", "0000000000");
		Esperar(() => Activo("EscudosGratis/pMain"));
		GUIEscudosGratis gratis = Buscar<GUIEscudosGratis>();
		Assert.True(gratis.BotonPRINOTRA.Activo);
		// The second page is the video and the third is the offer wall. Accept only shows on the
		// first page.
		Pulsar("OnNextPage", "menu");
		Assert.False(gratis.BotonVerVideo.Activo);
		Assert.False(gratis.BotonAceptar.activeSelf);
		Pulsar("OnNextPage", "menu");
		Assert.False(gratis.BotonTapjoy.Activo);
		Assert.False(gratis.BotonAceptar.activeSelf);

		Pulsar("OnPrevPage", "menu");
		Pulsar("OnPrevPage", "menu");
		Assert.True(gratis.BotonAceptar.activeSelf);
		Pulsar("OnAceptar", "EscudosGratis");
		Esperar(() => Escena == "Opciones" && Estado == "GUIMiCuenta");
		Assert.Equal(25, Escudos);
	}

	// Anuncios: cerrar la tienda de packs ofrece un vídeo con recompensa; aceptado, el sustituto no tiene ninguno y se
	// vuelve a la tienda sin premio. Salir de la tienda sin haber comprado pide un intersticial, que tampoco se muestra
	[Fact]
	public void AnunciosAlSalirSinCompra()
	{
		// A minimum level of 0 lets ads show at any level. The single fixed entry targets leaving
		// the store without a purchase.
		Datos["config"]["publicidad"]["nivelminimo"] = 0;
		Datos["config"]["listadopublicidadfija"] = JArray.Parse(
			"[{ 'codigo': 'SalidaTiendaSinCompra', 'categoria': 'interstitial', 'proveedor': 'chartboost', 'veces': 1, 'tiempo': 5 }]");
		List<string> log = new List<string>();
		// The same lock guards the writes here and the reads below. The handler is removed in
		// finally so it does not outlive this test.
		Application.LogCallback anotar = (texto, pila, tipo) => { lock (log) log.Add(texto); };
		Application.logMessageReceived += anotar;
		try
		{
			EntrarEnTienda("OnPacks", "GUIPacksStore");
			Pulsar("OnCerrar");
			Assert.Equal(Config.Localizacion.GetMensaje("mensaje_ver_video").titulo.ToUpper(), TituloMensaje);
			Responder(true);
			// The accepted video has no ad to show, so the game returns to the store with no
			// reward.
			Esperar(() => Estado == "GUITienda");
			Assert.Equal(25, Escudos);

			Pulsar("OnClick", "btnHome");
			Esperar(() => Escena == "Home");
			lock (log)
			{
				Assert.Contains(log, l => l.StartsWith("Mostrando publicidad !SalidaTiendaSinCompra"));
				Assert.Contains(log, l => l.StartsWith("PRINOTRAUnityAds: anuncio no listo"));
			}
		}
		finally
		{
			Application.logMessageReceived -= anotar;
		}
	}
}
