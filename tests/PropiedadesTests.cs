// Pruebas de la escena Propiedades: las propiedades del jugador por tipo y su casa en 3D, comprar la siguiente de un tipo
// (propiedadesgame/setComprar) y poner una ya comprada (setSkin), entrando por el botón Propiedades de la barra de menú.
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class PropiedadesTests : PruebaJuego
{
	/// <summary>Arranca y entra en Propiedades con el botón de la barra de menú, hasta ver las celdas y la casa.</summary>
	void EntrarEnPropiedades()
	{
		Arrancar();
		Orden("pulsar OnClick btnPropiedades");
		// The 3D house loads after the state change, so the wait also needs it present.
		Esperar(() => Escena == "Propiedades" && Estado == "GUIPropiedades" && Casa() != null);
		EngineHost.Run(0.5f);
	}

	static GameObject Casa() { return GameObject.FindGameObjectWithTag("Loft"); }

	void Pulsar(string mensaje, string objeto = null)
	{
		// Orden answers "ok" only when the press landed, so a missing button fails here rather
		// than in a later wait.
		Assert.Equal("ok", Orden("pulsar " + mensaje + (objeto != null ? " " + objeto : "")));
		EngineHost.Run(1f);
	}

	/// <summary>Toca la celda de la propiedad y, si pide confirmación, acepta; espera a que la pantalla se rehaga.</summary>
	void Tocar(int idPropiedad, bool aceptar = false)
	{
		Pulsar("OnClick", "Propiedad" + idPropiedad);
		if (aceptar) Pulsar("OnAceptar", "MensajeBasico");
		Esperar(() => !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones);
		EngineHost.Run(1f);
	}

	static string Fondo(int idPropiedad)
	{
		// GameObject.Find only sees active objects, so the cell must belong to the type tab on
		// screen.
		return GameObject.Find("Propiedad" + idPropiedad).GetComponent<PropiedadGUI>().widgets.spFondo.spriteName;
	}

	static string Mensaje { get { return Buscar<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text; } }

	JObject Props { get { return (JObject)Servidor.Estado["propiedades"]; } }

	// Se ven las propiedades de cada tipo (la puesta, la siguiente a comprar; el patio) con sus totales, y la casa puesta
	// cargada con su vehículo
	[Fact]
	public void MuestraLasPropiedadesPorTipoYLaCasaPuesta()
	{
		EntrarEnPropiedades();
		Assert.Equal("CASA", Texto("lbTipo"));
		Assert.Equal("celda-compra-propia", Fondo(1));
		Assert.Equal("celda-compra", Fondo(2));
		Assert.Equal("Casa1", Casa().name);
		Assert.Equal("vehiculo1", Casa().GetComponentInChildren<MeshSelector>().GetComponent<MeshFilter>().sharedMesh.name);

		Pulsar("OnVehiculos");
		Assert.Equal("VEHÍCULO", Texto("lbTipo"));
		Assert.Equal("Bicicleta", GameObject.Find("Propiedad10").GetComponent<PropiedadGUI>().widgets.lbNombre.text);
		Assert.Equal("+1", GameObject.Find("Propiedad11").GetComponent<PropiedadGUI>().widgets.lbMoral.text);
		// The vehicle tab rebuilds the cells, so house cells no longer exist.
		Assert.Null(GameObject.Find("Propiedad1"));

		Pulsar("OnPatios");
		Assert.Equal("PATIO", Texto("lbTipo"));
		Assert.Equal("Patio con barbacoa", GameObject.Find("Propiedad30").GetComponent<PropiedadGUI>().widgets.lbNombre.text);
		Assert.Equal("celda-compra", Fondo(30));
	}

	// Comprar la siguiente de su tipo: confirma con su precio, el servidor cobra y la pone, y la pantalla la muestra
	// como puesta con su moral extra sumada al equipo
	[Fact]
	public void ComprarLaSiguientePropiedadLaCobraYLaPone()
	{
		EntrarEnPropiedades();
		int creditos = (int)Servidor.Estado["recursos"]["creditos"];
		int moral = DatosJugador.Jugador.equipo.moralextra;
		Pulsar("OnJardines");
		Pulsar("OnClick", "Propiedad20");
		Assert.Equal("¿Comprar Jardín con césped por 800 créditos?", Mensaje);
		Pulsar("OnAceptar", "MensajeBasico");
		Esperar(() => Fondo(20) == "celda-compra-propia");

		// The 800 in the confirmation is what gets charged, e.g. 5000 becomes 4200.
		Assert.Equal(creditos - 800, (int)Servidor.Estado["recursos"]["creditos"]);
		Assert.Equal(20, (int)Props["actuales"]["idjardin"]);
		Assert.Contains(20, Props["compradas"].Select(t => (int)t));
		Assert.Equal(moral + 1, DatosJugador.Jugador.equipo.moralextra);
		Assert.Equal("+1", Texto("lbMoral"));
		// Once 20 is bought, 21 becomes the next one to buy.
		Assert.Equal("celda-compra", Fondo(21));
	}

	// Poner una casa ya comprada (setSkin): se ve esa casa, y la comprada sigue siendo la actual
	[Fact]
	public void PonerUnaCasaPasadaCambiaLaCasaQueSeVe()
	{
		// House 2 is not affordable with the default credits (see the no-credits test), so enough
		// is given to buy it.
		Servidor.Estado["recursos"]["creditos"] = 6000;
		EntrarEnPropiedades();
		Tocar(2, aceptar: true);
		Esperar(() => Casa() != null && Casa().name == "Casa2");
		Assert.Equal(2, (int)Props["skins"]["idcasa"]);

		Tocar(1);
		Esperar(() => Casa() != null && Casa().name == "Casa1");
		Assert.Equal(1, (int)Props["skins"]["idcasa"]);
		// setSkin only changes which house is shown (skins). The bought house stays the current
		// one and keeps its +2 moral.
		Assert.Equal(2, (int)Props["actuales"]["idcasa"]);
		Assert.Equal("celda-compra-propia", Fondo(1));
		Assert.True(GameObject.Find("Propiedad2").GetComponent<PropiedadGUI>().widgets.SelloComprado.activeSelf);
		Assert.Equal("+2", Texto("lbMoral"));
	}

	// Una propiedad que no es la siguiente está bloqueada (aviso, sin llamar al servidor); sin créditos el servidor
	// no la vende y el juego ofrece conseguir más
	[Fact]
	public void NoSeCompraUnaBloqueadaNiSinCreditos()
	{
		EntrarEnPropiedades();
		int creditos = (int)Servidor.Estado["recursos"]["creditos"];
		Pulsar("OnJardines");
		Assert.True(GameObject.Find("Propiedad21").GetComponent<PropiedadGUI>().widgets.spCandado.activeSelf);
		// No acceptance here: a locked cell only shows a notice and sends no request.
		Tocar(21);
		Assert.Equal("Antes tienes que comprar las anteriores.", Mensaje);
		Pulsar("OnAceptar", "MensajeBasico");

		Pulsar("OnCasas");
		Tocar(2, aceptar: true);
		Esperar(() => Mensaje == "No tienes créditos suficientes. ¿Quieres conseguir más?");
		// A refused purchase changes neither credits, the current house nor the cell.
		Assert.Equal(creditos, (int)Servidor.Estado["recursos"]["creditos"]);
		Assert.Equal(1, (int)Props["actuales"]["idcasa"]);
		Assert.Equal("celda-compra", Fondo(2));
	}
}
