// Pruebas del registro: un dispositivo nuevo crea su jugador (Login -> CreadorPersonaje -> Home), la entrada con cuenta
// PRINOTRA y con Facebook, enlazar la cuenta PRINOTRA, los datos del jugador, el fichaje en la liga de otro país y la oferta
// de un equipo (escena Oferta).
using UnityEngine;
using Xunit;

public class RegistroTests : PruebaJuego
{
	/// <summary>Arranca como un dispositivo que el servidor no conoce: sin cuenta, a la pantalla de elegir entrada.</summary>
	void ArrancarDispositivoNuevo()
	{
		// With cuentaParaTodos off, the server has no account for this device, so the boot stops
		// at choosing an entry.
		Servidor.Estado["cuentaParaTodos"] = false;
		Arrancar();
		Assert.Equal("GUILoginSelect", Estado);
	}

	// Un dispositivo nuevo crea su jugador: aspecto y nombre, liga, equipo, contrato; el servidor lo da de alta y Home lo enseña
	[Fact]
	public void UnDispositivoNuevoCreaSuJugadorYLlegaAHome()
	{
		ArrancarDispositivoNuevo();
		// Cargado el estadio, la cámara recorre su camino por encima
		Assert.NotEqual(Vector3.zero, Buscar<PathAnimation>().transform.position);
		Orden("pulsar OnCrearPersonaje");
		Esperar(() => Escena == "CreadorPersonaje" && Estado == "GUICreadorPersonajes");
		Orden("escribir LabelNombreJugadorInput Pepe Veloz");
		// Siguiente is only active once a name has been typed.
		Assert.True(Buscar<GUICreadorPersonajes>().BtnSiguiente.activeSelf);
		Orden("pulsar OnAceptar");
		Esperar(() => Estado == "GUISeleccionarLiga");
		Assert.Contains("LIGA ESPAÑOLA", Orden("ver"));

		Orden("pulsar OnClick Element_0001");
		Orden("pulsar OnAceptar");
		// The team label fills in after the state change, so the wait also needs it to be
		// non-empty.
		Esperar(() => Estado == "GUIEquipoInicial" && Texto("LabelEquipoDivision") != "");
		Assert.Equal("Atlético Ribera Segunda División", Texto("LabelEquipoDivision"));
		Orden("pulsar OnClick SelectorEquipo1");
		Orden("pulsar OnAceptar");
		Esperar(() => Estado == "GUIFirmaContrato");
		// The typed name comes back upper-cased, e.g. "Pepe Veloz" as "PEPE VELOZ".
		Assert.Equal("PEPE VELOZ", Texto("LabelNombreJugador"));
		Assert.Equal("500", Texto("LabelDineroInicial"));
		Assert.Equal("PEPE VELOZ FIRMA POR ATLÉTICO RIBERA", Texto("LabelContratoJugador"));

		Orden("pulsar OnAceptar");
		Esperar(() => Escena == "Home" && Estado == "GUIPrincipal");
		Orden("esperar 1");
		Assert.Equal("PEPE VELOZ", Texto("lbNombre"));
		Assert.Equal("1500", Texto("lbDinero"));
		Assert.Equal("PEPE VELOZ", (string)Servidor.Estado["cuenta"]["nombreusuario"]);
		Assert.Equal(12, (int)Servidor.Estado["cuenta"]["equipoactual"]["idequipo"]);
		// Exactly one device was registered for the new player.
		Assert.Single(Servidor.Estado["dispositivos"]);
	}

	// Fichado al crear el jugador por un equipo de la liga inglesa: su pantalla de ligas es la de esa liga y división
	[Fact]
	public void FichadoEnLaLigaInglesaJuegaEnElla()
	{
		ArrancarDispositivoNuevo();
		Orden("pulsar OnCrearPersonaje");
		Esperar(() => Escena == "CreadorPersonaje" && Estado == "GUICreadorPersonajes");
		Orden("escribir LabelNombreJugadorInput Tom Swift");
		Orden("pulsar OnAceptar");
		Esperar(() => Estado == "GUISeleccionarLiga");
		Orden("pulsar OnClick Element_0002");
		Orden("pulsar OnAceptar");
		Esperar(() => Estado == "GUIEquipoInicial" && Texto("LabelEquipoDivision") == "Millbrook Rovers Championship");
		Orden("pulsar OnClick SelectorEquipo1");
		Orden("pulsar OnAceptar");
		Esperar(() => Estado == "GUIFirmaContrato");
		Orden("pulsar OnAceptar");
		Esperar(() => Escena == "Home" && Estado == "GUIPrincipal");
		Orden("pulsar OnClick btnRetos");
		Esperar(() => Escena == "Retos" && Estado == "GUIRetos");
		Orden("pulsar GoLigas");
		Esperar(() => Estado == "GUILigas" && Texto("lbDescripcion") != "");
		Assert.Equal("Liga Támesis", Texto("lbNombreLiga"));
		Assert.Equal("Segunda división de la liga inglesa.", Texto("lbDescripcion"));
		// The server's first league stays Liga Ribera, while the screen shows the English league:
		// the league view follows the signed team, not ligas[0].
		Assert.Equal("Liga Ribera", (string)Servidor.Estado["ligas"][0]["titulo"]);

		// y juega su jornada: el rival se prepara con la equipación oficial de su nuevo equipo
		Orden("esperar 1");
		Orden("pulsar OnNextPage Paginas");
		Esperar(() => Texto("lbBotonJugar") == "COMENZAR JORNADA");
		Orden("pulsar OnJugar");
		// Starting the round can take longer than the default wait, hence the 60 second limit. The
		// second OnJugar only works once the label reads JUGAR JORNADA.
		Esperar(() => Texto("lbBotonJugar") == "JUGAR JORNADA", 60f);
		Orden("pulsar OnJugar");
		Esperar(() => Estado == "GUISeleccionarRival" && Retos.DetallesRival != null);
	}

	// Entrar con la cuenta PRINOTRA desde un dispositivo nuevo: el dispositivo pasa a ser de la cuenta y se llega a Home
	[Fact]
	public void EntrarConLaCuentaPrinotraLlevaAHome()
	{
		ArrancarDispositivoNuevo();
		Orden("pulsar OnPRINOTRALogin");
		Assert.Equal("GUILoginPRINOTRA", Estado);
		Orden("escribir tbUsuario demo@example.com");
		Orden("escribir tbPassword demo123");
		Orden("pulsar OnLogin");
		Esperar(() => Escena == "Home" && Estado == "GUIPrincipal");
		Orden("esperar 1");
		Assert.Equal((string)Servidor.Estado["cuenta"]["nombreusuario"], Texto("lbNombre"));
		Assert.Single(Servidor.Estado["dispositivos"]);
	}

	// Campos vacíos y contraseña mala se contestan con su mensaje y no se entra; crear cuenta y olvidé la contraseña abren sus URLs
	[Fact]
	public void LoginPrinotraConCamposVaciosOContrasenaMalaMuestraSuError()
	{
		ArrancarDispositivoNuevo();
		Orden("pulsar OnPRINOTRALogin");
		// Pressed with both fields empty, which must produce the empty-user message.
		Orden("pulsar OnLogin");
		Orden("esperar 0.5");
		Assert.Contains("Escribe tu usuario.", Orden("ver"));
		Orden("pulsar OnAceptar MensajeBasico");
		Orden("esperar 0.5");

		Orden("escribir tbUsuario demo@example.com");
		Orden("escribir tbPassword mala");
		Orden("pulsar OnLogin");
		Orden("esperar 1");
		Assert.Equal("GUILoginPRINOTRA", Estado);
		Assert.Contains("Usuario o contraseña incorrectos.", Orden("ver"));
		// A failed login must not register the device.
		Assert.Empty(Servidor.Estado["dispositivos"]);

		var urls = new System.Collections.Generic.List<string>();
		// "Application.OpenURL: " is 21 characters long, so Substring(21) leaves only the URL that
		// was opened.
		Application.LogCallback oir = (texto, pila, tipo) => { if (texto.StartsWith("Application.OpenURL: ")) urls.Add(texto.Substring(21)); };
		Application.logMessageReceived += oir;
		try
		{
			Orden("pulsar OnCrearCuenta");
			Orden("pulsar OnLostPass");
		}
		finally
		{
			// The handler is removed in finally so it stops collecting log lines even when a press
			// throws, and later tests start without it.
			Application.logMessageReceived -= oir;
		}
		// The URLs are expected in press order: create account first, then lost password.
		Assert.Equal(new[] { "http://127.0.0.1/cuenta/crear?juego=balf", "http://127.0.0.1/cuenta/olvido" }, urls);
	}

	// Facebook: el SDK sustituto no inicia sesión y el juego vuelve a elegir entrada sin tocar el servidor
	[Fact]
	public void EntrarConFacebookRechazadoVuelveAElegirEntrada()
	{
		ArrancarDispositivoNuevo();
		Orden("pulsar OnFacebookLogin");
		Orden("esperar 1");
		Assert.Equal("Login", Escena);
		Assert.Equal("GUILoginSelect", Estado);
		Assert.Empty(Servidor.Estado["dispositivos"]);
	}

	// Atrás en el creador sin cuenta: se olvidan los datos y se vuelve al Login a elegir entrada
	[Fact]
	public void AtrasEnElCreadorVuelveAlLogin()
	{
		ArrancarDispositivoNuevo();
		Orden("pulsar OnCrearPersonaje");
		Esperar(() => Escena == "CreadorPersonaje" && Estado == "GUICreadorPersonajes");
		Orden("pulsar OnAtras");
		Esperar(() => Escena == "Login" && Estado == "GUILoginSelect");
		// Going back discards the account data that the creator had started.
		Assert.Null(Config.Cuenta);
	}

	// Enlazar la cuenta PRINOTRA desde Mi cuenta: correo no válido se rechaza en el cliente, el bueno guarda la credencial
	[Fact]
	public void EnlazarLaCuentaPrinotraGuardaLaCredencial()
	{
		Arrancar();
		Orden("pulsar OnClick btnOpciones");
		Esperar(() => Escena == "Opciones" && Estado == "GUIOpciones");
		Orden("pulsar OnMiCuenta");
		Orden("pulsar OnAgregarPRINOTRA");
		Assert.Equal("GUIEnlazarPRINOTRAAccount", Estado);
		// "demo" has no domain part, so the client rejects it before any request.
		Orden("escribir tbUsuario demo");
		Orden("escribir tbPassword demo123");
		Orden("pulsar OnLogin");
		Orden("esperar 0.5");
		Assert.Contains("Ese email no es válido.", Orden("ver"));
		Orden("pulsar OnAceptar MensajeBasico");

		Orden("escribir tbUsuario demo@example.com");
		// Only the user is retyped. The password typed earlier is still in its field.
		Orden("pulsar OnLogin");
		Esperar(() => Estado == "GUIMiCuenta");
		var cred = Config.Cuenta.GetCredencial(Config.DatosCuenta.CredencialesConocidas.ftbaccount);
		Assert.Equal("demo@example.com", cred.id);
		Assert.Equal("demo@example.com", (string)Servidor.Estado["cuenta"]["credenciales"][0]["id"]);
	}

	// Periódico del fichaje y datos del jugador (la escena los tiene; nada del juego entra en el periódico): atrás lleva a
	// los datos, con nombre, posición y dorsal se acepta y se sigue a elegir liga
	[Fact]
	public void DatosDelJugadorPidenNombrePosicionYDorsal()
	{
		ArrancarDispositivoNuevo();
		Orden("pulsar OnCrearPersonaje");
		Esperar(() => Escena == "CreadorPersonaje" && Estado == "GUICreadorPersonajes");
		// The state is set directly rather than reached by pressing through the creator.
		StateManager.Instance.currentState = "GUIPeriodicoFichaje";
		Orden("esperar 1");
		Assert.NotNull(Buscar<GUIPeriodicoFichaje>().TexturaRetrato.mainTexture);
		Orden("pulsar OnAtras");
		Assert.Equal("GUIDatosPersonaje", Estado);

		Orden("pulsar OnAceptar");
		Orden("esperar 0.5");
		Assert.Equal("GUIDatosPersonaje", Estado);
		Orden("pulsar OnAceptar MensajeBasico");
		Orden("escribir LabelNombreJugadorInput Luis");
		// The name is upper-cased as soon as it is typed.
		Assert.Equal("LUIS", Buscar<GUIDatosPersonaje>().NombreJugador);
		Orden("pulsar AbrirSelectorPosicion");
		Orden("esperar 0.5");
		Orden("pulsar OnClick chkDelantero");
		Orden("esperar 0.5");
		Orden("pulsar OnClick tbOpciones/9");
		Assert.Equal("DELANTERO (9)", Texto("LabelPosicionJugadorInput"));
		Orden("pulsar OnAceptar");
		// No wait is needed: the state changes during the accept press itself.
		Assert.Equal("GUISeleccionarLiga", Estado);
	}

	// Oferta de la liga: con una oferta pendiente, GUILigas abre la escena Oferta; aceptarla cambia de equipo y sigue la presentación
	[Fact]
	public void AceptarLaOfertaDeLaLigaCambiaDeEquipoYLoPresenta()
	{
		// La liga ya empezada en el servidor, con la oferta de un equipo pendiente
		Servidor.Procesar(new System.Collections.Generic.Dictionary<string, string> { { "seccion", "ligas" }, { "task", "getLiga" } });
		// A copy, so changing the pending offer never touches the entry in ofertasiniciales.
		var oferta = (Newtonsoft.Json.Linq.JObject)Servidor.Estado["ofertasiniciales"][2].DeepClone();
		Servidor.Estado["liga"]["ofertaspendientes"] = new Newtonsoft.Json.Linq.JArray(oferta);
		Arrancar();
		int creditos = (int)Servidor.Estado["recursos"]["creditos"];
		Orden("pulsar OnClick btnRetos");
		Esperar(() => Escena == "Retos" && Estado == "GUIRetos");
		Orden("pulsar GoLigas");
		Esperar(() => Escena == "Oferta" && Estado == "GUIEquipoInicial" && Texto("LabelNombre") != "");
		Assert.Equal("Millbrook Rovers", Texto("LabelNombre"));
		Assert.Equal("+600", Texto("LabelDinero"));

		Orden("pulsar OnAceptar");
		Esperar(() => Estado == "GUIPresentacionEquipo");
		Assert.Equal("MILLBROOK ROVERS", Texto("lbNombreEquipo"));
		Assert.Equal(44, (int)Servidor.Estado["cuenta"]["equipoactual"]["idequipo"]);
		Assert.Equal(creditos + 600, (int)Servidor.Estado["recursos"]["creditos"]);
		// Accepting clears the pending offers on the server, e.g. credits 1000 become 1600 and
		// ofertaspendientes becomes null.
		Assert.Null(Servidor.Estado["liga"]["ofertaspendientes"]);
	}
}
