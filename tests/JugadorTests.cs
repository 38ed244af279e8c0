// Pruebas de las pantallas del jugador: ficha (GUIJugador con el avatar), habilidades y su reparto, personalizar
// (nombre y aspecto), bonus del equipo, inventario de materiales y fabricación (escena Crafting) con el objeto
// fabricado que se equipa, entrando desde la home como el jugador.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class JugadorTests : PruebaJuego
{
	JObject Datos { get { return Servidor.Estado; } }

	int Servidor_(string objeto, string campo)
	{
		lock (Servidor.Cerrojo) return (int)Datos[objeto][campo];
	}

	/// <summary>Arranca hasta la home (bonus diario ya recogido hoy).</summary>
	void EntrarEnHome()
	{
		Datos["dailybonus"]["ultimo"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		Arrancar();
		Assert.Equal("Home", Escena);
	}

	/// <summary>Home -> ficha del jugador, contestando "no" al aviso del vestuario de la primera vez.</summary>
	void EntrarEnFicha()
	{
		EntrarEnHome();
		Pulsar("OnJugador");
		Assert.Equal("GUIJugador", Estado);
		// The first visit shows the locker notice; cancelling keeps the player on the sheet.
		Assert.Equal("VESTUARIO", TituloMensaje);
		Pulsar("OnCancelar", "MensajeBasico");
	}

	void Pulsar(string mensaje, string objeto = null)
	{
		Assert.Equal("ok", Orden("pulsar " + mensaje + (objeto != null ? " " + objeto : "")));
		EngineHost.Run(1f);
	}

	static string TituloMensaje { get { return Buscar<GUIMensajeBasico>().widgetsMensajes.lbTitulo.text; } }
	static string TextoMensaje { get { return Buscar<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text; } }
	/// <summary>El objeto activo de esa ruta ("a/b": b en cualquier nivel bajo a), o null.</summary>
	static Transform Ruta(string ruta)
	{
		string[] partes = ruta.Split('/');
		Transform t = Buscar<Transform>(partes[0]);
		// Stops at the first missing part and returns null.
		for (int i = 1; i < partes.Length && t != null; i++)
			t = t.GetComponentsInChildren<Transform>().FirstOrDefault(x => x != t && x.name == partes[i]);
		return t;
	}

	static bool Visible(string ruta) { return Ruta(ruta) != null; }

	/// <summary>Texto de la etiqueta nombre bajo el objeto de la ruta.</summary>
	static string TextoEn(string ruta, string nombre)
	{
		Transform l = Ruta(ruta + "/" + nombre);
		// A missing label gives "", so assertions compare text instead of failing on null.
		return l != null ? l.GetComponent<UILabel>().text : "";
	}

	// ---------------------------------------------------------------- ficha, bonus del equipo

	// La ficha muestra el nombre, las habilidades con la ropa y el bonus del equipo, y el avatar montado; cerrar vuelve a la home
	[Fact]
	public void FichaDelJugadorMuestraNombreHabilidadesYAvatar()
	{
		EntrarEnFicha();

		Assert.Equal("DANI ORTEGA", TextoEn("GUIJugador", "lbNombre"));
		// 14 ataque + 1 de la camiseta + 2 del equipo; 6 + 1; 12; 11 + 1 + 1
		Assert.Equal("17", TextoEn("resumenHabilidades", "lbAtaque"));
		Assert.Equal("7", TextoEn("resumenHabilidades", "lbDefensa"));
		Assert.Equal("13", TextoEn("resumenHabilidades", "lbVelocidad"));
		// 17 + 7 + 12 + 13 = 49, the sum of the four shown skills.
		Assert.Equal("49", TextoEn("resumenHabilidades", "lblSuma"));
		Character avatar = Buscar<Character>("Jugador");
		// El avatar lleva puesto el balón equipado (su textura del servidor en la pieza balon-1)
		Esperar(() => avatar.IsReadyAndTexturesLoaded && avatar.GetConfigString().Contains("textura-balon-1_500.png"));
		Assert.True(avatar.MyCharacter.transform.Find("balon-1").GetComponent<Renderer>().enabled);

		Pulsar("OnCerrar");
		Assert.Equal("GUIPrincipal", Estado);
	}

	// Aceptar el aviso del vestuario de la primera vez lleva al vestuario de la tienda
	[Fact]
	public void AvisoDelVestuarioLlevaALaTienda()
	{
		EntrarEnHome();
		Pulsar("OnJugador");
		Pulsar("OnAceptar", "MensajeBasico");
		Esperar(() => Escena == "Tienda" && Estado != null);
		Assert.Equal("GUILocker", Estado);
	}

	// El panel del bonus del equipo enseña el equipo actual y lo que suma a cada habilidad
	[Fact]
	public void BonusDelEquipoSeVeEnLaFicha()
	{
		EntrarEnFicha();
		Assert.Equal("Atlético Ribera", TextoEn("PanelMejorasEquipo", "lbEquipoActual"));
		Assert.Equal("+2", TextoEn("PanelMejorasEquipo", "lbAtaque"));
		Assert.Equal("+1", TextoEn("PanelMejorasEquipo", "lbDefensa"));
		Assert.Equal("+0", TextoEn("PanelMejorasEquipo", "lbTecnica"));
		Assert.Equal("+1", TextoEn("PanelMejorasEquipo", "lbVelocidad"));
	}

	// ---------------------------------------------------------------- habilidades

	// Repartir puntos y aceptar los guarda en el servidor y suben en el resumen
	[Fact]
	public void RepartirPuntosDeHabilidad()
	{
		EntrarEnFicha();
		// Two attack presses and one defence press spend the 3 free points: 14 + 2 = 16.
		Pulsar("AumentarAtaque", "PanelHabilidades");
		Pulsar("AumentarAtaque", "PanelHabilidades");
		Pulsar("AumentarDefensa", "PanelHabilidades");
		Assert.Equal("16", TextoEn("PanelHabilidades", "lbAtaque"));
		Assert.Equal("0", TextoEn("PanelHabilidades", "lbPuntos"));

		Pulsar("Aceptar", "PanelHabilidades");
		// The summary adds the shirt and the team: 16 + 1 + 2 = 19.
		Esperar(() => TextoEn("PanelHabilidades/resumenHabilidades", "lbAtaque") == "19");
		Assert.Equal(16, Servidor_("habilidades", "ataque"));
		Assert.Equal(7, Servidor_("habilidades", "defensa"));
		Assert.Equal(0, Servidor_("recursos", "phabilidad"));
	}

	// Los puntos no bajan de cero ni se quita lo que ya estaba repartido; auto-asignar reparte todos los que quedan
	[Fact]
	public void PuntosNoBajanDeCeroNiDeLoRepartido()
	{
		EntrarEnFicha();
		// The saved 14 cannot be reduced: the value stays 14 and the 3 free points stay.
		Pulsar("ReducirAtaque", "PanelHabilidades");
		Assert.Equal("14", TextoEn("PanelHabilidades", "lbAtaque"));
		Assert.Equal("+3", TextoEn("PanelHabilidades", "lbPuntos"));

		// Five presses but only 3 points: 11 + 3 = 14 and the points stop at 0.
		for (int i = 0; i < 5; i++)
			Pulsar("AumentarVelocidad", "PanelHabilidades");
		Assert.Equal("14", TextoEn("PanelHabilidades", "lbVelocidad"));
		Assert.Equal("0", TextoEn("PanelHabilidades", "lbPuntos"));

		Pulsar("Cancelar", "PanelHabilidades");
		Pulsar("OnAsignar", "PanelHabilidades");
		Assert.Equal("0", TextoEn("PanelHabilidades", "lbPuntos"));
		int ataque = int.Parse(TextoEn("PanelHabilidades", "lbAtaque")), defensa = int.Parse(TextoEn("PanelHabilidades", "lbDefensa"));
		int tecnica = int.Parse(TextoEn("PanelHabilidades", "lbTecnica")), velocidad = int.Parse(TextoEn("PanelHabilidades", "lbVelocidad"));
		// Auto-assign spends every free point: base 14 + 6 + 12 + 11 plus the 3 free.
		Assert.Equal(14 + 6 + 12 + 11 + 3, ataque + defensa + tecnica + velocidad);
	}

	// Si el servidor ya no tiene esos puntos (gastados en otro dispositivo), los rechaza: nada cambia y el panel vuelve a lo que había
	[Fact]
	public void ElServidorNoRepartePuntosQueNoQuedan()
	{
		EntrarEnFicha();
		// The server's points are zeroed behind the client, so the next request is refused.
		lock (Servidor.Cerrojo) Datos["recursos"]["phabilidad"] = 0;
		Pulsar("AumentarAtaque", "PanelHabilidades");
		Pulsar("Aceptar", "PanelHabilidades");
		// Waits until the client has no requests in flight and the panel has gone back to 14.
		Esperar(() => !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones && TextoEn("PanelHabilidades", "lbAtaque") == "14");
		Assert.Equal(14, DatosJugador.Jugador.habilidades.ataque);
		Assert.Equal(14, Servidor_("habilidades", "ataque"));
		Assert.Equal(0, Servidor_("recursos", "phabilidad"));
	}

	// Volver a repartir por escudos: ninguna habilidad baja de 10, sin cambios se avisa, y al confirmar se cobra y se guarda
	[Fact]
	public void RedistribuirPuntosPorEscudos()
	{
		EntrarEnFicha();
		Pulsar("MostrarPaginaReasignar", "PanelPersonalizar");
		Pulsar("OnRedistPuntos", "PaginaRedist");
		Assert.Equal("No has cambiado el reparto de puntos.", TextoMensaje);
		Pulsar("OnAceptar", "MensajeBasico");

		// From 14, the fourth press reaches 10 and the fifth is ignored because no skill goes
		// below 10.
		for (int i = 0; i < 5; i++)
			Pulsar("ReducirAtaque", "PaginaRedist");
		Assert.Equal("10", TextoEn("WidgetAtaque", "Valor"));
		Pulsar("AumentarTecnica", "PaginaRedist");
		// 4 points freed from attack plus 3 free, minus 1 for technique, leaves 6.
		Assert.Equal("6", TextoEn("PaginaRedist", "PuntosRestantes"));

		Pulsar("OnRedistPuntos", "PaginaRedist");
		Assert.Equal("HABILIDADES", TituloMensaje);
		Pulsar("OnAceptar", "MensajeBasico");
		Esperar(() => TextoMensaje == "Tus puntos se han repartido de nuevo.");
		Assert.Equal(10, Servidor_("habilidades", "ataque"));
		Assert.Equal(6, Servidor_("habilidades", "defensa"));
		Assert.Equal(13, Servidor_("habilidades", "tecnica"));
		Assert.Equal(6, Servidor_("recursos", "phabilidad"));
		// The redistribution costs 8 shields.
		Assert.Equal(25 - 8, Servidor_("recursos", "escudos"));
	}

	// ---------------------------------------------------------------- personalizar

	// Cambiar el nombre cobra sus escudos y cambia el de la ficha; el mismo nombre se rechaza y sin escudos se ofrece comprarlos
	[Fact]
	public void CambiarNombre()
	{
		EntrarEnFicha();
		Pulsar("MostrarPaginaNombre", "PanelPersonalizar");
		Assert.Equal("ok", Orden("escribir InputNombre el crack"));
		Pulsar("OnCambiarNombre", "PanelPersonalizar");
		Assert.Equal("¿Cambiar tu nombre por escudos?", TextoMensaje);
		Pulsar("OnAceptar", "MensajeBasico");
		Esperar(() => TextoMensaje == "Tu nombre ha cambiado.");
		Assert.Equal("EL CRACK", TextoEn("GUIJugador", "lbNombre"));
		lock (Servidor.Cerrojo) Assert.Equal("EL CRACK", (string)Datos["cuenta"]["nombreusuario"]);
		// The rename costs 10 shields.
		Assert.Equal(25 - 10, Servidor_("recursos", "escudos"));
		Pulsar("OnAceptar", "MensajeBasico");

		Pulsar("OnCambiarNombre", "PanelPersonalizar");
		Assert.Equal("Ese ya es tu nombre.", TextoMensaje);
		Pulsar("OnAceptar", "MensajeBasico");

	}

	// Sin escudos para el cambio de nombre se ofrece comprarlos (la tienda de escudos) y el nombre no cambia
	[Fact]
	public void CambiarNombreSinEscudosOfreceComprarlos()
	{
		// 5 shields, fewer than the 10 a rename costs.
		Datos["recursos"]["escudos"] = 5;
		EntrarEnFicha();
		Pulsar("MostrarPaginaNombre", "PanelPersonalizar");
		Assert.Equal("ok", Orden("escribir InputNombre el otro"));
		Pulsar("OnCambiarNombre", "PanelPersonalizar");
		Assert.Equal("FALTAN ESCUDOS", TituloMensaje);
		Pulsar("OnAceptar", "MensajeBasico");
		Esperar(() => Buscar<GUICompraEscudos>().pMain.gameObject.activeSelf);
		lock (Servidor.Cerrojo) Assert.Equal("DANI ORTEGA", (string)Datos["cuenta"]["nombreusuario"]);
	}

	// Cambiar el aspecto (otro pelo) cobra sus escudos y guarda el físico; sin cambios se avisa
	[Fact]
	public void CambiarAspecto()
	{
		EntrarEnFicha();
		Pulsar("MostrarPaginaPersonaje", "PanelPersonalizar");
		Pulsar("OnCambiarAspecto", "PaginaPersonaje");
		Assert.Equal("No has cambiado nada de tu aspecto.", TextoMensaje);
		Pulsar("OnAceptar", "MensajeBasico");

		Pulsar("OnNextPage", "PanelPelo");
		Pulsar("OnCambiarAspecto", "PaginaPersonaje");
		Pulsar("OnAceptar", "MensajeBasico");
		Esperar(() => TextoMensaje == "Tu aspecto ha cambiado.");
		Assert.Equal(2, Servidor_("fisico", "pelo"));
		Assert.Equal(25 - 5, Servidor_("recursos", "escudos"));
		Assert.Equal(1, Buscar<Character>("Jugador").GetSkinOptions().hair);
	}

	// ---------------------------------------------------------------- inventario y fabricación

	/// <summary>Home (nivel 3, con la fabricación desbloqueada) -> inventario.</summary>
	void EntrarEnInventario()
	{
		// 300 fame gives level 3, where crafting is unlocked.
		Datos["recursos"]["fama"] = 300;
		EntrarEnHome();
		Pulsar("OnInventario");
		Assert.Equal("GUIInventario", Estado);
	}

	// El inventario lista los materiales con su cantidad, y su botón lleva a la fabricación; cerrar vuelve a la home
	[Fact]
	public void InventarioDeMateriales()
	{
		EntrarEnInventario();
		Assert.Equal("x4", TextoEn("Hilo de algodón", "lbCantidad"));
		Assert.Equal("x1", TextoEn("Cuero", "lbCantidad"));
		Assert.False(Visible("BloqueNinguno"));
		Assert.True(Visible("btnIrACrafting"));

		Pulsar("OnCerrar");
		Assert.Equal("GUIPrincipal", Estado);
		Pulsar("OnInventario");
		Pulsar("OnIrACrafting");
		Esperar(() => Escena == "Crafting" && Estado == "GUICrafting");
	}

	// Sin materiales se ve el bloque "ninguno"; por debajo del nivel de la fabricación no hay botón para ella
	[Fact]
	public void InventarioVacioYFabricacionBloqueada()
	{
		((JArray)Datos["inventario"]["items"]).Clear();
		EntrarEnHome();
		Pulsar("OnInventario");
		Assert.True(Visible("BloqueNinguno"));
		Assert.False(Visible("btnIrACrafting"));
	}

	/// <summary>Inventario -> escena Crafting con las recetas cargadas.</summary>
	void EntrarEnCrafting()
	{
		EntrarEnInventario();
		Pulsar("OnIrACrafting");
		Esperar(() => Escena == "Crafting" && Visible("Receta_1"));
	}

	// Fabricar gasta materiales y créditos y pone el reloj; acabar ya con escudos da el objeto, y aceptarlo lo equipa
	[Fact]
	public void FabricarAcelerarYEquipar()
	{
		EntrarEnCrafting();
		Assert.Equal("Medias artesanas", TextoEn("Receta_1", "lbNombre"));
		// Each line is "have/needed": 4 threads of 3 and 1 leather of 1.
		Assert.Equal("Hilo de algodón 4/3\nCuero 1/1", TextoEn("Receta_1", "lbMateriales"));
		Assert.Equal("100", TextoEn("Receta_1", "lbCoste"));

		int creditos = Servidor_("recursos", "creditos");
		Pulsar("OnFabricar", "Receta_1");
		Esperar(() => Visible("Receta_1/btnAcelerar"));
		Assert.StartsWith("00:0", TextoEn("Receta_1", "lbTiempo"));
		Assert.Equal(creditos - 100, Servidor_("recursos", "creditos"));
		// 4 threads minus the 3 used leaves 1.
		lock (Servidor.Cerrojo) Assert.Equal(1, (int)Datos["inventario"]["items"][0]["cantidad"]);

		Pulsar("OnAcelerar", "Receta_1");
		Assert.Equal("¿Terminar ya la fabricación por 1 escudos?", TextoMensaje);
		Pulsar("OnAceptar", "MensajeBasico");
		Esperar(() => Buscar<GUIMensajeObtencion>() != null && Buscar<GUIMensajeObtencion>().pMain.gameObject.activeSelf);
		// 25 - 1 shield to finish at once leaves 24.
		Assert.Equal(24, Servidor_("recursos", "escudos"));
		Assert.True(Visible("Receta_1/btnFabricar"));

		Pulsar("OnAceptar", "MensajeObtencion");
		Esperar(() => DatosJugador.Jugador.equipo.medias != null && DatosJugador.Jugador.equipo.medias.nombre == "Medias artesanas");
		lock (Servidor.Cerrojo)
			Assert.Contains(Datos["objetos"], o => (string)o["nombre"] == "Medias artesanas" && (bool)o["equipado"]);
	}

	// Con materiales de menos se ofrece comprarlos con escudos y fabricar; lo terminado se recoge al volver
	[Fact]
	public void ComprarMaterialesYRecogerLoFabricado()
	{
		// 1 thread of the 3 needed, so the missing materials must be bought.
		Datos["inventario"]["items"][0]["cantidad"] = 1;
		EntrarEnCrafting();
		// 100 credits plus 1 shield for the missing materials.
		Assert.Equal("100 + 1", TextoEn("Receta_1", "lbCoste"));
		Pulsar("OnFabricar", "Receta_1");
		Assert.Equal("Te faltan materiales. ¿Comprarlos por 1 escudos y fabricar?", TextoMensaje);
		Pulsar("OnAceptar", "MensajeBasico");
		Esperar(() => Visible("Receta_1/btnAcelerar"));
		Assert.Equal(24, Servidor_("recursos", "escudos"));

		// Terminado en el servidor: al volver a la fabricación se puede recoger
		lock (Servidor.Cerrojo) Datos["crafting"]["recetas"][0]["finfabricacion"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 1;
		Pulsar("OnIrAInventario");
		Esperar(() => Escena == "Home" && Estado == "GUIInventario");
		Pulsar("OnIrACrafting");
		Esperar(() => Escena == "Crafting" && Visible("Receta_1/btnRecoger"));
		Pulsar("OnRecoger", "Receta_1");
		Esperar(() => Buscar<GUIMensajeObtencion>() != null && Buscar<GUIMensajeObtencion>().pMain.gameObject.activeSelf);
		lock (Servidor.Cerrojo)
		{
			// Collecting clears the end time.
			Assert.Null(Datos["crafting"]["recetas"][0]["finfabricacion"]);
			Assert.Contains(Datos["objetos"], o => (string)o["nombre"] == "Medias artesanas");
		}
	}

	// Una receta sin comprar sale con su precio en escudos; comprarla (confirmando) la cobra y ya se puede fabricar
	[Fact]
	public void ComprarRecetaYFabricarla()
	{
		EntrarEnCrafting();
		Assert.Equal("5", TextoEn("Receta_2", "lbCoste"));
		Assert.False(Visible("Receta_2/btnFabricar"));
		Pulsar("OnComprar", "Receta_2");
		Assert.Equal("¿Quieres comprar Botas de cuero?", TextoMensaje);
		Pulsar("OnAceptar", "MensajeBasico");
		Esperar(() => Visible("Receta_2/btnFabricar") && !Visible("Receta_2/btnComprar"));
		// 25 - 5 for the recipe leaves 20.
		Assert.Equal(20, Servidor_("recursos", "escudos"));

		Pulsar("OnFabricar", "Receta_2");
		Pulsar("OnAceptar", "MensajeBasico");
		Esperar(() => Visible("Receta_2/btnAcelerar"));
		lock (Servidor.Cerrojo) Assert.NotNull(Datos["crafting"]["recetas"][1]["finfabricacion"]);
	}

	// Sin escudos para acabar ya, se ofrece comprarlos y no se toca la fabricación
	[Fact]
	public void AcelerarSinEscudosOfreceComprarlos()
	{
		// With 0 shields neither speeding up nor buying can be paid.
		Datos["recursos"]["escudos"] = 0;
		EntrarEnCrafting();
		Pulsar("OnFabricar", "Receta_1");
		Esperar(() => Visible("Receta_1/btnAcelerar"));
		Pulsar("OnAcelerar", "Receta_1");
		Assert.Equal("FALTAN ESCUDOS", TituloMensaje);
		lock (Servidor.Cerrojo) Assert.NotNull(Datos["crafting"]["recetas"][0]["finfabricacion"]);
	}
}
