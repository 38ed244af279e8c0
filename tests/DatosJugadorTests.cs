// Pruebas de los datos del jugador (DatosJugador y Jugador) y de las barras de recursos y de menú que hay en cada
// pantalla: la carga inicial y los Actualizar*, la regeneración de energía y tickets, el bloqueo de secciones por nivel
// y los códigos de error del servidor que llevan a comprar escudos o dinero.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Servidor;
using UnityEngine;
using Xunit;

public class DatosJugadorTests : PruebaJuego
{
	/// <summary>
	/// This is the server's live state: writing to it changes what the next answers contain.
	/// </summary>
	JObject RecursosServidor { get { return (JObject)Servidor.Estado["recursos"]; } }

	/// <summary>True si el objeto con ese nombre está activo en la escena.</summary>
	static bool Activo(string nombre)
	{
		return Buscar<Transform>(nombre) != null;
	}

	/// <summary>True si el panel de mensajes de ese tipo (y nombre) se está mostrando.</summary>
	static bool Mostrando<T>(string nombre = null) where T : GUIPanelesFront
	{
		T panel = Buscar<T>(nombre);
		return panel != null && panel.pMain.gameObject.activeInHierarchy;
	}

	/// <summary>El texto del mensaje básico (popup "MensajeBasico") que se está mostrando, o null.</summary>
	static string MensajeBasico()
	{
		GUIMensajeBasico panel = Buscar<GUIMensajeBasico>("MensajeBasico");
		return panel != null && panel.pMain.gameObject.activeInHierarchy ? panel.widgetsMensajes.lbMensaje.text : null;
	}

	/// <summary>Deja que los datos pedidos al servidor lleguen.</summary>
	void EsperarPeticiones()
	{
		Esperar(() => !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones);
	}

	// ---------------------------------------------------------------- trabajos

	// Al entrar llegan los datos iniciales del jugador (equipo, físico, habilidades, inventario...) y los recursos,
	// y los Actualizar* traen lo que haya cambiado en el servidor
	[Fact]
	public void LosDatosSeCarganAlEntrarYSeActualizan()
	{
		Arrancar();
		Jugador j = DatosJugador.Jugador;
		Assert.NotNull(j.equipo);
		Assert.NotNull(j.fisico);
		Assert.NotNull(j.inventario);
		Assert.Equal((int)Servidor.Estado["habilidades"]["ataque"], j.habilidades.ataque);
		Assert.Equal((int)RecursosServidor["creditos"], j.recursos.creditos);

		RecursosServidor["creditos"] = 4321;
		Servidor.Estado["habilidades"]["ataque"] = 30;
		DatosJugador.ActualizarRecursos();
		DatosJugador.ActualizarHabilidades();
		EsperarPeticiones();
		// Both sides are formatted with the current culture, so the comparison holds whatever the
		// group separator is (4321 gives "4,321" in en-US).
		Esperar(() => Texto("ValorDinero") == string.Format("{0:#,0}", 4321));
		Assert.Equal(30, DatosJugador.Jugador.habilidades.ataque);
	}

	// La energía y los tickets suben solos con el tiempo, uno por intervalo, y la barra lo muestra
	[Fact]
	public void LaEnergiaYLosTicketsSeRecarganConElTiempo()
	{
		// El siguiente punto de cada uno, dentro de 20 segundos
		long ahora = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		// With 300 s per energy point, setting the clock 280 s back leaves 20 s to the next point.
		// Tickets use 900 s, so 880 s back gives the same 20 s.
		Servidor.Estado["relojes"]["energia"] = ahora - 300 + 20;
		Servidor.Estado["relojes"]["tickets"] = ahora - 900 + 20;
		Arrancar();
		Assert.Equal("8/10", Texto("ValorEnergia"));
		Assert.Equal("3/5", Texto("ValorTiquets"));

		// 30 s covers the 20 s left plus frame and request time.
		Esperar(() => Texto("ValorEnergia") == "9/10" && Texto("ValorTiquets") == "4/5", 30f);
		Assert.Equal(9, DatosJugador.Jugador.recursos.energiaactual);
	}

	// Las barras muestran dinero, escudos, energía, tickets y nivel, y cada botón del menú carga su escena
	[Fact]
	public void LasBarrasMuestranLosRecursosYElMenuCargaSuEscena()
	{
		Arrancar();
		Assert.Equal(string.Format("{0:#,0}", (int)RecursosServidor["creditos"]), Texto("ValorDinero"));
		Assert.Equal(((int)RecursosServidor["escudos"]).ToString("N0"), Texto("ValorEscudos"));
		Assert.Equal("8/10", Texto("ValorEnergia"));
		Assert.Equal("3/5", Texto("ValorTiquets"));
		Assert.Equal("NIVEL 2", Texto("ValorFama"));

		Orden("pulsar OnClick btnTienda");
		Esperar(() => Escena == "Tienda" && Estado == "GUITienda");
		Esperar(() => Texto("ValorEscudos") == ((int)RecursosServidor["escudos"]).ToString("N0"));
		Orden("pulsar OnClick btnHome");
		Esperar(() => Escena == "Home" && Estado == "GUIPrincipal");
	}

	// Una sección se abre al llegar al nivel que pide la configuración: Propiedades no sale en el menú hasta entonces
	[Fact]
	public void UnaSeccionSeAbreAlLlegarAlNivel()
	{
		Servidor.Estado["config"]["bloqueosecciones"]["propiedades"] = 3;
		// Marking the daily bonus as already taken keeps its popup from covering the menu.
		Servidor.Estado["dailybonus"]["ultimo"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		Arrancar();
		Orden("esperar 2");
		Assert.False(Activo("btnPropiedades"));
		Assert.True(Activo("btnRetos"));

		// 260 fame reaches level 3 with the server's level table, as the wait below confirms.
		RecursosServidor["fama"] = 260;
		DatosJugador.ActualizarRecursos();
		Esperar(() => DatosJugador.Jugador.recursos.nivel == 3);
		// The menu is checked only after another scene loads, so the new section shows once the
		// bar is rebuilt there.
		Orden("pulsar OnClick btnTienda");
		Esperar(() => Escena == "Tienda" && Estado == "GUITienda");
		Orden("esperar 2");
		Assert.True(Activo("btnPropiedades"));
	}

	// Sin escudos en el servidor, recargar la energía desde la barra responde código 5 y lleva a comprar escudos
	[Fact]
	public void SinEscudosParaRecargarLlevaAComprarEscudos()
	{
		Arrancar();
		// This is set after start, so the bar still shows the earlier balance and only the
		// server's answer changes.
		RecursosServidor["escudos"] = 0;
		Orden("pulsar OnClick btnEnergia");
		Esperar(() => Mostrando<GUIMensajeRecarga>());
		Orden("pulsar OnAceptarEscudos MensajeRecarga");

		Esperar(() => MensajeBasico() == (string)Servidor.Estado["localizacion"]["mensajes"]["sin_escudos"]["mensaje"]);
		Orden("pulsar OnAceptar MensajeBasico");
		Esperar(() => Mostrando<GUICompraEscudos>("CompraEscudos"));
		// The failed recharge spent nothing: energy on the server is still 8.
		Assert.Equal(8, (int)RecursosServidor["energiaactual"]);
		Assert.Equal("Home", Escena);
	}

	// ---------------------------------------------------------------- reglas de DatosJugador

	// Los recursos que trae cualquier respuesta pasan al jugador (con sus puntos de habilidad), y una subida de nivel
	// aún no vista se conserva aunque la siguiente respuesta ya no la traiga
	[Fact]
	public void LosRecursosDeUnaRespuestaSeAsignanYConservanLaSubidaDeNivel()
	{
		Arrancar();
		RecursosServidor["escudos"] = 40;
		RecursosServidor["phabilidad"] = 7;
		Servidor.Estado["pendiente"]["levelup"] = true;
		Servidor.Estado["pendiente"]["coinsearned"] = 5;
		// Any request that returns resources would do; the inventory update is used here.
		DatosJugador.ActualizarInventario();
		EsperarPeticiones();
		Assert.Equal(40, DatosJugador.Jugador.recursos.escudos);
		Assert.Equal(7, DatosJugador.Jugador.habilidades.phabilidad);

		// The second answer carries no level up and 0 coins, yet both values from the first answer
		// remain.
		Servidor.Estado["pendiente"]["levelup"] = false;
		Servidor.Estado["pendiente"]["coinsearned"] = 0;
		DatosJugador.ActualizarInventario();
		EsperarPeticiones();
		Jugador_Recursos r = DatosJugador.Jugador.recursos;
		Assert.Equal(5, r.coinsearned);
		// Reading LevelUpFlag consumes it: it is true the first time and false after.
		Assert.True(r.LevelUpFlag);
		Assert.False(r.LevelUpFlag);
	}

	// ResetRecargas(tiempo pasado) suma un punto por intervalo vencido más el que tocaba, sin pasar del máximo, y
	// guarda lo que sobra del intervalo para el siguiente
	[Fact]
	public void ResetRecargasSumaLosIntervalosPasadosSinPasarDelMaximo()
	{
		Arrancar();
		Config.ConfigActual.config.intervaloenergia = 300;
		Config.ConfigActual.config.intervalotickets = 900;
		Jugador_Recursos r = DatosJugador.Jugador.recursos;
		r.energiaactual = 8;
		r.energia = 10;
		r.segundosnextenergia = 100;
		r.ticketsactual = 1;
		r.ticketsmaxima = 5;
		r.segundosnextticket = 10;

		// Energy: 750 s covers the 100 s left (+1) and two more 300 s intervals (+2). 8+3 is
		// capped to 10, and the 50 s remainder leaves 300−50 = 250. Tickets: the 10 s left gives
		// +1, and the remaining 740 s is under 900, so the result is 2 tickets and 900−740 = 160.
		DatosJugador.ObtenerDatosJugador().ResetRecargas(750);
		Assert.Equal(10, r.energiaactual);
		Assert.Equal(250, r.segundosnextenergia);
		Assert.Equal(2, r.ticketsactual);
		Assert.Equal(160, r.segundosnextticket);
	}

	// La categoría de un objeto (idcategoria) es su ranura: la tienda filtra por ella y al equiparlo va a esa ranura,
	// en el jugador y en el servidor
	[Fact]
	public void LaCategoriaDeUnObjetoEsSuRanura()
	{
		Servidor.Estado["objetos"].First(o => (int)o["id"] == 4003)["duracionactual"] = 100;
		Arrancar();
		DatosJugador.ActualizarDatosTiendaObjetos(EInventarioSlot.Balon, 0);
		DatosJugador.ActualizarEquipo();
		DatosJugador.ActualizarEquipamiento();
		EsperarPeticiones();
		var balones = DatosJugador.GetStoreCatalogForCategory(EInventarioSlot.Balon).Values;
		Assert.NotEmpty(balones);
		Assert.All(balones, o => Assert.Equal(EInventarioSlot.Balon, o.GetCategoria()));

		Item botas = DatosJugador.Jugador.equipamiento.objetos.First(o => o.id == 4003);
		DatosJugador.EquiparObjeto(botas);
		EsperarPeticiones();
		Assert.Same(botas, DatosJugador.Jugador.equipo.GetItemSlot(EInventarioSlot.Botas));
		// Equipping the boots fills only the Botas slot; the shirt 4001 stays where it was.
		Assert.Equal(4001, DatosJugador.Jugador.equipo.GetItemSlot(EInventarioSlot.Camiseta).id);
		Assert.True((bool)Servidor.Estado["objetos"].First(o => (int)o["id"] == 4003)["equipado"]);
	}

	// Un error del servidor en una petición de datos vuelve a la escena anterior y muestra su mensaje
	[Fact]
	public void UnErrorDelServidorVuelveALaEscenaAnteriorConSuMensaje()
	{
		Arrancar();
		DatosJugador.ActualizarEquipamiento();
		EsperarPeticiones();
		Item objeto = DatosJugador.Jugador.equipamiento.objetos[0];
		Orden("pulsar OnClick btnTienda");
		Esperar(() => Escena == "Tienda" && Estado == "GUITienda");

		((JArray)Servidor.Estado["objetos"]).First(o => (int)o["id"] == objeto.id).Remove();
		DatosJugador.EquiparObjeto(objeto);
		Esperar(() => Escena == "Home" && Estado == "GUIPrincipal" && MensajeBasico() == "No tienes ese objeto");
	}

	// Sin escudos (código 4) o sin dinero (5) al comprar un objeto, y sin escudos para recargar tickets (10): el mensaje
	// del servidor pregunta y, al aceptar, se abre la compra; en el servidor no se ha gastado nada
	[Theory]
	[InlineData(Reglas.SinEscudos)]
	[InlineData(Reglas.SinDinero)]
	[InlineData(10)]
	public void LosCodigosSinEscudosOSinDineroLlevanALaCompra(int codigo)
	{
		Arrancar();
		DatosJugador.ActualizarDatosTiendaObjetos(EInventarioSlot.Camiseta, 0);
		EsperarPeticiones();
		var catalogo = DatosJugador.GetStoreCatalogForCategory(EInventarioSlot.Camiseta).Values;
		RecursosServidor["escudos"] = 0;
		RecursosServidor["creditos"] = 0;
		JObject mensajes = (JObject)Servidor.Estado["localizacion"]["mensajes"];

		// Object 103 is the one that asks for shields and 102 the one that asks for money, with
		// both balances now 0.
		if (codigo == Reglas.SinEscudos)
			DatosJugador.ComprarObjetoTienda(catalogo.First(o => o.idobjeto == 103));
		else if (codigo == Reglas.SinDinero)
			DatosJugador.ComprarObjetoTienda(catalogo.First(o => o.idobjeto == 102));
		else
			DatosJugador.RecargarTickets();
		// Code 10 shares the no-shields message and opens the shield purchase.
		string esperado = (string)mensajes[codigo == Reglas.SinDinero ? "sin_dinero" : "sin_escudos"]["mensaje"];
		Esperar(() => MensajeBasico() == esperado);
		Orden("pulsar OnAceptar MensajeBasico");
		Esperar(() => Mostrando<GUICompraEscudos>(codigo == Reglas.SinDinero ? "CompraDinero" : "CompraEscudos"));

		// Nothing was spent: tickets stay at 3 and neither object was added.
		Assert.Equal(3, (int)RecursosServidor["ticketsactual"]);
		Assert.DoesNotContain((JArray)Servidor.Estado["objetos"], o => (int)o["idobjeto"] == 102 || (int)o["idobjeto"] == 103);
	}
}
