// Pruebas de la escena Opciones: menú de opciones (enlaces, intersticial), mi cuenta (ajustes, idioma, cuentas, cerrar
// sesión), soporte, códigos promocionales y "acerca de", entrando por el botón Opciones de la barra de menú.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class OpcionesTests : PruebaJuego
{
	readonly List<string> _log = new List<string>();

	public OpcionesTests()
	{
		// xUnit builds a new instance per test. Subscribing here gives each test its own log.
		Application.logMessageReceived += Anotar;
	}

	void Anotar(string texto, string pila, LogType tipo) { _log.Add(texto); }

	public override void Dispose()
	{
		// Application.logMessageReceived is static. Without unsubscribing, earlier instances would
		// keep receiving entries.
		Application.logMessageReceived -= Anotar;
		base.Dispose();
	}

	/// <summary>Arranca y entra en Opciones con el botón de la barra de menú, como el jugador.</summary>
	void EntrarEnOpciones()
	{
		Arrancar();
		Orden("pulsar OnClick btnOpciones");
		Esperar(() => Escena == "Opciones" && Estado == "GUIOpciones");
		EngineHost.Run(0.5f);
	}

	/// <summary>Pulsa un botón del estado actual y deja pasar un poco de tiempo (respuestas del servidor).</summary>
	void Pulsar(string mensaje, string objeto = null)
	{
		Assert.Equal("ok", Orden("pulsar " + mensaje + (objeto != null ? " " + objeto : "")));
		EngineHost.Run(1f);
	}

	/// <summary>
	/// This reads the first GUIMensajeBasico found, so only one basic message is expected on
	/// screen.
	/// </summary>
	static string Mensaje { get { return Buscar<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text; } }

	/// <summary>
	/// The name has a trailing underscore because Estado already holds the state name in the base
	/// class.
	/// </summary>
	JObject Estado_ { get { return Servidor.Estado; } }

	// Menú de opciones: el intersticial se pide al entrar (y el sustituto de anuncios lo rechaza); un enlace legal pide
	// confirmación y se abre con el idioma de la web
	[Fact]
	public void OpcionesPideElIntersticialYAbreLosEnlacesConfirmados()
	{
		EntrarEnOpciones();
		Assert.Contains(_log, l => l.Contains("anuncio no listo"));
		Assert.Equal("OPCIONES", TituloDe("GUIOpciones"));

		Pulsar("OnAvisoLegal");
		Assert.Equal("¿Abrir el aviso legal en el navegador?", Mensaje);
		// Nothing may be opened before the player confirms.
		Assert.DoesNotContain(_log, l => l.StartsWith("Application.OpenURL"));
		Pulsar("OnAceptar", "MensajeBasico");
		Assert.Contains("Application.OpenURL: http://127.0.0.1/legal?lang=es", _log);
	}

	// Quien pagó por no ver anuncios (y la config lo respeta) entra en Opciones sin intersticial
	[Fact]
	public void SinPublicidadNoHayIntersticial()
	{
		Estado_["sinpublicidad"] = true;
		// Both flags are needed: a paying player, and a config that honours paying players.
		Estado_["config"]["publicidadpagadores"] = true;
		EntrarEnOpciones();
		Assert.DoesNotContain(_log, l => l.Contains("anuncio no listo"));
	}

	// Mi cuenta: los datos de la cuenta, la casilla de sonido y el cambio de idioma (idiomas/setIdioma), que vuelve a
	// traducir los textos de la pantalla
	[Fact]
	public void MiCuentaMuestraLaCuentaCambiaElSonidoYElIdioma()
	{
		EntrarEnOpciones();
		Pulsar("OnMiCuenta");
		Pulsar("OnMisDatos");
		Assert.Equal("DANI ORTEGA", Texto("lbNombre"));
		Assert.Equal("BALF-7K2Q", Texto("lbCodigo"));
		Assert.Equal("DELANTERO CENTRO", Texto("lbDorsalPosicion"));
		Assert.Equal("ESPAÑOL", Texto("lbIdioma"));

		Pulsar("OnAjustes");
		Pulsar("OnClick", "cbSonido");
		// The default of 1 makes an unwritten key fail this check.
		Assert.Equal(0, PlayerPrefs.GetInt("volumen_sonidos", 1));
		// CheckOFF fully visible shows the checkbox in its off state.
		Assert.Equal(1f, Buscar<UICheckbox>("cbSonido").transform.Find("CheckOFF").GetComponent<UISprite>().alpha);

		Pulsar("OnAbrirSelectorIdiomas");
		Pulsar("OnClick", "English");
		Assert.Equal("en", (string)Estado_["localizacion"]["idioma"]);
		Assert.Equal("ENGLISH", Texto("lbIdioma"));
		Assert.Equal("CENTRE FORWARD", Texto("lbDorsalPosicion"));
		Assert.Equal("My account", TituloDe("GUIMiCuenta"));
	}

	// UII18N: la clave (o el texto de la etiqueta si no hay clave) se busca en el diccionario; TodoMayusculas la pasa a
	// mayúsculas, TalCual la deja; una clave que falta se ve como [*clave*]; al cambiar de idioma se traducen todas
	[Fact]
	public void LosTextosSeTraducenYCapitalizanComoDiceUII18N()
	{
		((JObject)Estado_["localizacion"]["diccionario"]).Remove("codigos_titulo");
		EntrarEnOpciones();
		Assert.Equal("OPCIONES", TituloDe("GUIOpciones"));
		Pulsar("OnCodigosPromocionales");
		Assert.Equal("[*CODIGOS_TITULO*]", TituloDe("GUICodigosPromocionales"));
		Pulsar("OnVolver");
		Pulsar("OnMiCuenta");
		Assert.Equal("Mi cuenta", TituloDe("GUIMiCuenta"));

		Pulsar("OnAbrirSelectorIdiomas");
		Pulsar("OnClick", "English");
		Assert.Equal("OPTIONS", TituloDe("GUIOpciones"));
		Assert.Equal("PROMO CODES", TituloDe("GUICodigosPromocionales"));
		Assert.Equal("My account", TituloDe("GUIMiCuenta"));
	}

	// Cada clave que src/ y la tabla de escenas leen como texto (I18N, UII18N, GetMensaje) tiene texto en español y, tras
	// cambiar de idioma, en inglés
	[Fact]
	public void CadaTextoQueLeeElJuegoEstaEnEspanolYEnIngles()
	{
		// PlayerPrefs.GetString is excluded. The balancing groups o push and pop so that nested
		// parentheses stay inside the argument text.
		Regex llamada = new Regex(@"(?<!PlayerPrefs\.)\b(GetString|GetStringCap|ExisteCadena|GetMensaje|Titulo)\s*\((?<a>(?:[^()]|(?<o>\()|(?<-o>\)))*)\)");
		// This matches only whole literals of letters, digits, underscore and space that are not
		// joined with +. For GetString("a_" + x) no key is taken.
		Regex literal = new Regex(@"(?<!\+\s*)""([A-Za-z0-9_ ]+)""(?!\s*\+)");
		// The project root is one level above this file's folder.
		string raiz = Path.GetDirectoryName(Carpeta());
		var claves = Directory.GetFiles(raiz + "/src", "*.cs", SearchOption.AllDirectories).Concat(Directory.GetFiles(raiz + "/example", "Escenas*.cs"))
			.SelectMany(f => llamada.Matches(File.ReadAllText(f)))
			.SelectMany(m => literal.Matches(m.Groups["a"].Value).Select(l => (mensaje: m.Groups[1].Value == "GetMensaje", clave: l.Groups[1].Value)))
			.Distinct().ToList();
		// The query is re-run after the language change against the new dictionary. GetMensaje
		// keys are checked in the messages, the rest through I18N.
		IEnumerable<string> SinTexto() => claves.Where(c => c.mensaje ? !Config.Localizacion.mensajes.ContainsKey(c.clave) : !I18N.ExisteCadena(c.clave)).Select(c => c.clave);

		EntrarEnOpciones();
		Pulsar("OnMiCuenta");
		// The lower bound makes the test fail if the regexes stop matching, which would otherwise
		// empty the list and pass.
		Assert.True(claves.Count > 250);
		Assert.Empty(SinTexto());
		Pulsar("OnAbrirSelectorIdiomas");
		Pulsar("OnClick", "English");
		Assert.Equal("en", Config.Localizacion.idioma);
		Assert.Empty(SinTexto());
		// Each English message must be exactly the server text for "en".
		Assert.All(claves.Where(c => c.mensaje), c => Assert.Equal((string)Estado_["mensajesidiomas"]["en"][c.clave]["mensaje"], Config.Localizacion.mensajes[c.clave].mensaje));
	}

	/// <summary>
	/// CallerFilePath is filled in at compile time, so the source tree must exist where the tests
	/// run.
	/// </summary>
	static string Carpeta([CallerFilePath] string fichero = "") { return Path.GetDirectoryName(fichero); }

	/// <summary>El título (etiqueta con UII18N) del estado, esté activo o no.</summary>
	static string TituloDe(string estado)
	{
		// The title is read through the state object, so it works for inactive states and checks
		// their translation too.
		return StateManager.Instance.GetStateObject(estado).transform.Find("lbTitulo").GetComponent<UILabel>().text;
	}

	// Cerrar sesión pide confirmación, avisa al servidor (registro/setLogout) y vuelve al Login sin cuenta
	[Fact]
	public void CerrarSesionVuelveAlLoginSinCuenta()
	{
		EntrarEnOpciones();
		// The ticket is read before logout, because logging out clears the session.
		string ticket = UtilidadesRedRegistro.TicketActual;
		Pulsar("OnMiCuenta");
		Pulsar("OnLogout");
		Assert.Equal("¿Seguro que quieres cerrar la sesión?", Mensaje);
		Pulsar("OnAceptar", "MensajeBasico");
		Esperar(() => Escena == "Login" && Estado == "GUILoginSelect");
		EngineHost.Run(0.5f);
		Assert.Null(Config.Cuenta);
		Assert.Equal(1, PlayerPrefs.GetInt("Logout"));
		// setLogout must remove the session ticket on the server.
		Assert.DoesNotContain(ticket, Estado_["sesiones"].Select(t => (string)t));
	}

	// Enlazar cuentas: Facebook no inicia sesión (el sustituto lo rechaza) y sigue sin enlazar; un email mal escrito da
	// el aviso del juego y uno bueno queda como credencial en la cuenta, con el aviso del servidor
	[Fact]
	public void EnlazarCuentasFacebookRechazadoYEmail()
	{
		EntrarEnOpciones();
		Pulsar("OnMiCuenta");
		Pulsar("OnAgregarFacebook");
		Assert.Contains(_log, l => l.StartsWith("Llegado este punto, o ha cancelado"));
		Assert.True(Buscar<GUIMiCuenta>().bloqueLoginFacebook.activeSelf);
		Assert.DoesNotContain(Estado_["cuenta"]["credenciales"], c => (string)c["plataforma"] == "facebook");

		Orden("escribir tbEmailNuevo dani@");
		Pulsar("OnAgregarEmail");
		Assert.Equal("Ese email no es válido.", Mensaje);
		Pulsar("OnAceptar", "MensajeBasico");

		Orden("escribir tbEmailNuevo dani@example.com");
		Pulsar("OnAgregarEmail");
		Esperar(() => Config.Cuenta.GetCredencialData(Config.DatosCuenta.CredencialesConocidas.email) != null);
		Assert.Equal("Tu email ya está enlazado a tu jugador.", Mensaje);
		Assert.Contains(Estado_["cuenta"]["credenciales"], c => (string)c["plataforma"] == "email" && (string)c["id"] == "dani@example.com");
	}

	// Soporte: el ticket va al formulario del servidor (el ajuste lo apunta allí), con los datos del jugador, y se
	// vuelve a Opciones con el aviso; un email mal escrito no envía nada
	[Fact]
	public void SoporteEnviaElTicketAlServidor()
	{
		EntrarEnOpciones();
		Pulsar("OnSoporte");
		Orden("escribir inEmail dani@");
		Pulsar("OnAceptar");
		Assert.Equal("Ese email no es válido.", Mensaje);
		// A missing "ticketssoporte" means no ticket ever reached the server.
		Assert.Null(Estado_["ticketssoporte"]);
		Pulsar("OnAceptar", "MensajeBasico");

		Orden("escribir inEmail dani@example.com");
		Orden("escribir inAsunto No carga la tienda");
		Orden("escribir inDescripcion Se queda en blanco");
		Pulsar("OnAceptar");
		Esperar(() => Estado == "GUIOpciones" && Mensaje == "Hemos recibido tu consulta.");
		JObject t = (JObject)Estado_["ticketssoporte"].Single();
		Assert.Equal("dani@example.com", (string)t["email"]);
		Assert.Equal("No carga la tienda", (string)t["subject"]);
		Assert.Contains("Se queda en blanco", (string)t["description"]);
		Assert.Contains("TIPO DE INCIDENCIA: JUEGO", (string)t["description"]);
		Assert.Contains("IDUSUARIO: 1001", (string)t["description"]);
	}

	// Un código promocional válido da su premio una sola vez (con el aviso del servidor); repetido muestra su mensaje
	[Fact]
	public void UnCodigoPromocionalDaSuPremioUnaVez()
	{
		EntrarEnOpciones();
		int escudos = (int)Estado_["recursos"]["escudos"];
		Pulsar("OnCodigosPromocionales");
		Orden("escribir inCodigo LEYENDA10");
		Esperar(() => Buscar<GUIMensajeObtencion>().widgets.lbTitulo.text == "CÓDIGO CANJEADO");
		Assert.Equal(escudos + 10, (int)Estado_["recursos"]["escudos"]);
		Assert.Equal(escudos + 10, DatosJugador.Jugador.recursos.escudos);
		// The code input is emptied after a redeemed code.
		Assert.Equal("", Buscar<UIInput>("inCodigo").text);
		Pulsar("OnAceptar", "MensajeObtencion");

		Orden("escribir inCodigo LEYENDA10");
		Esperar(() => Mensaje == "Ya has usado ese código.");
		Assert.Equal(escudos + 10, (int)Estado_["recursos"]["escudos"]);
	}

	// Un código vacío no se envía; uno que no existe da el mensaje del servidor
	[Fact]
	public void UnCodigoVacioNoSeEnviaYUnoDesconocidoDaSuMensaje()
	{
		EntrarEnOpciones();
		Pulsar("OnCodigosPromocionales");
		Pulsar("OnAceptar");
		// An empty code sends nothing and opens no message.
		Assert.False(Buscar<GUIMensajeBasico>().pMain.gameObject.activeSelf);

		Orden("escribir inCodigo NOEXISTE");
		Esperar(() => Mensaje == "Ese código no existe.");
	}

	// Acerca de: la versión del juego y la web del juego (con confirmación) en el idioma del jugador
	[Fact]
	public void AcercaDeMuestraLaVersionYAbreLaWeb()
	{
		EntrarEnOpciones();
		Pulsar("OnAbout");
		Assert.Equal(BALF_Settings.Instance.GetVersionString(true), Texto("LabelVersion"));
		Pulsar("OnIrAWeb");
		Pulsar("OnAceptar", "MensajeBasico");
		Assert.Contains("Application.OpenURL: http://127.0.0.1/es/", _log);
		Pulsar("OnVolver");
		Assert.Equal("GUIOpciones", Estado);
	}
}
