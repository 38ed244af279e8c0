// Pruebas de la red del juego: la cola de peticiones (WebRequestManager) y el núcleo de peticiones al servidor
// (ComunRed.GetDatos + GetJSONCallback) contra el servidor sustituto en 127.0.0.1.
using System.Collections;
using UnityEngine;
using Xunit;

public class RedTests : PruebaJuego
{
	/// <summary>
	/// An empty component whose only use is to host coroutines for static methods. A new GameObject
	/// is made for each call.
	/// </summary>
	class Lanzador : MonoBehaviour { }

	static Lanzador NuevoLanzador()
	{
		return new GameObject("Lanzador").AddComponent<Lanzador>();
	}

	// La cola envía el formulario a la URL y devuelve DONE con la respuesta, o ERROR si la petición falla (y GetDatos, su error)
	[Fact]
	public void ColaDePeticionesDevuelveLaRespuestaOElError()
	{
		WWWForm form = new WWWForm();
		form.AddField("seccion", "configuracion");
		form.AddField("task", "getContenido");
		form.AddField("deviceuid", "prueba-cola");
		form.AddField("version", "1.21.0.0");
		form.AddField("franquicia", "balf");
		form.AddField("tlast", 0);

		WebRequestManager.WebRequestStatus estado = WebRequestManager.WebRequestStatus.UNDEFINED;
		string texto = null;
		MonoSingleton<WebRequestManager>.Instance.Request(Servidor.UrlJuego, form, (s, t, e) => { estado = s; texto = t; });
		Esperar(() => estado != WebRequestManager.WebRequestStatus.UNDEFINED);
		Assert.Equal(WebRequestManager.WebRequestStatus.DONE, estado);
		Assert.Contains("\"respuesta\"", texto);

		estado = WebRequestManager.WebRequestStatus.UNDEFINED;
		string error = null;
		// The request goes to port 1 on loopback so that it fails and the ERROR path runs.
		MonoSingleton<WebRequestManager>.Instance.Request("http://127.0.0.1:1/index.php", form, (s, t, e) => { estado = s; error = e; });
		Esperar(() => estado != WebRequestManager.WebRequestStatus.UNDEFINED);
		Assert.Equal(WebRequestManager.WebRequestStatus.ERROR, estado);
		Assert.False(string.IsNullOrEmpty(error));

		// ComunRed.GetDatos también llama a su callback con el error
		ErrorRedBase errorRed = null;
		NuevoLanzador().StartCoroutine(ComunRed.GetDatos(form, "http://127.0.0.1:1/index.php", (e, d) => { errorRed = e; }));
		Esperar(() => errorRed != null);
		Assert.False(errorRed.isOK);
	}

	// Una petición llega al servidor, su respuesta se convierte en el tipo pedido y los recursos del sobre se aplican
	[Fact]
	public void GetDatosConvierteLaRespuestaYAplicaLosRecursos()
	{
		Arrancar();
		// Changed after the boot, so the 77 can only arrive through this GetRecursos call.
		Servidor.Estado["recursos"]["escudos"] = 77;

		ErrorRedBase error = null;
		Jugador_Recursos recursos = null;
		bool hecho = false;
		NuevoLanzador().StartCoroutine(UtilidadesRedJugador.GetRecursos((e, r) => { error = e; recursos = r; hecho = true; }));
		Esperar(() => hecho);

		Assert.Equal(0, error.codigo);
		Assert.Equal(77, recursos.escudos);
		// The reply is applied to the shared player data too, not only handed to the callback.
		Assert.Equal(77, DatosJugador.Jugador.recursos.escudos);
	}

	// Un código de estado distinto de cero llega a ServerStatusCallback; un error de juego llega al callback con su código
	[Fact]
	public void EstadoYErrorDelServidorLleganAlJuego()
	{
		Arrancar();
		ComunRed.ServerStatusCode recibido = ComunRed.ServerStatusCode.STATUS_OK;
		// Only non-OK statuses are recorded, so OK replies to other requests cannot overwrite the
		// one being waited for.
		ComunRed.ServerStatusCallback = (open, status, err) => { if (status != ComunRed.ServerStatusCode.STATUS_OK) recibido = status; };

		ErrorRedBase error = null;
		bool hecho = false;
		// An unknown task gives a game error with a non-zero code rather than a network failure.
		NuevoLanzador().StartCoroutine(ComunRed.GetDatos("seccion", "inexistente", (e, d) => { error = e; hecho = true; }));
		Esperar(() => hecho);
		Assert.NotEqual(0, error.codigo);

		Servidor.StatusForzado = (int)ComunRed.ServerStatusCode.SESSION_CLOSED;
		NuevoLanzador().StartCoroutine(UtilidadesRedJugador.GetRecursos((e, r) => { }));
		Esperar(() => recibido != ComunRed.ServerStatusCode.STATUS_OK);
		Assert.Equal(ComunRed.ServerStatusCode.SESSION_CLOSED, recibido);
	}
}
