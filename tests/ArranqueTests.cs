// Pruebas del arranque: Preloader -> Login -> Home, el cambio de escena por LoadScene y los códigos de estado del servidor.
using UnityEngine;
using Xunit;

public class ArranqueTests : PruebaJuego
{
	// El juego arranca y llega a Home con los datos del jugador inventado en pantalla
	[Fact]
	public void ArrancaYLlegaAHomeConElJugador()
	{
		// Marks the daily bonus as collected just now, so no bonus is pending on the way to Home.
		Servidor.Estado["dailybonus"]["ultimo"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		Arrancar();
		Assert.Equal("Home", Escena);
		string pantalla = Orden("ver");
		Assert.Contains((string)Servidor.Estado["cuenta"]["nombreusuario"], pantalla);
		// The home screen shows 25 shields at start; the shield-skip tests in CarreraTests count
		// down from this value.
		Assert.Contains("25", Texto("ValorEscudos"));
	}

	// Cambiar de escena pasa por LoadScene y la escena anterior queda en LoadScene_Prev para volver
	[Fact]
	public void CambiaDeEscenaPorLoadSceneYVuelve()
	{
		Arrancar();
		StateManager.Instance.LoadLevel("Opciones");
		Esperar(() => Escena == "Opciones" && StateManager.Instance != null);
		// LoadScene_Prev holds the scene that was left, so loading it again returns there.
		Assert.Equal("Home", PlayerPrefs.GetString("LoadScene_Prev"));

		StateManager.Instance.LoadLevel(PlayerPrefs.GetString("LoadScene_Prev"));
		Esperar(() => Escena == "Home" && Estado == "GUIPrincipal");
	}

	// Con una versión más antigua que la mínima del master, el Preloader se queda con el aviso de la nueva versión: esa
	// es la primera pantalla
	[Fact]
	public void VersionObsoletaSeQuedaConElAviso()
	{
		// A minimum version above the build's own makes the Preloader stop at its notice.
		Servidor.Estado["master"]["versionminima"] = "9.0";
		Arrancar();
		Assert.Equal("Preloader", Escena);
		Assert.Equal("NEW VERSION AVAILABLE", Texto("lbEstado"));
	}

	// Una versión obsoleta lleva al Preloader y una sesión cerrada a FatalError, como dice GUILogin.ServerStCallback
	[Fact]
	public void UnCodigoDeEstadoLlevaDondeDiceGUILogin()
	{
		Arrancar();
		// Only forces the status code; the request sent by ActualizarRecursos is what makes the
		// client react to it.
		Servidor.StatusForzado = (int)ComunRed.ServerStatusCode.SESSION_CLOSED;
		DatosJugador.ActualizarRecursos();
		Esperar(() => Escena == "FatalError");
		Assert.Equal(-8, PlayerPrefs.GetInt("BeALegend.StatusCode"));
	}

	// Un usuario bloqueado (el "status" de los datos del servidor) vuelve al Preloader, que con ese código lleva a FatalError
	[Fact]
	public void UnUsuarioBloqueadoVuelveAlPreloaderYAcabaEnFatalError()
	{
		Servidor.Estado["dailybonus"]["ultimo"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		Arrancar();
		// Set after Arrancar so the start-up passes, and only the next request (the one from
		// OnFans) sees the blocked status.
		Servidor.Estado["status"] = (int)ComunRed.ServerStatusCode.USER_BLOCKED;
		Orden("pulsar OnFans");
		Esperar(() => Escena == "FatalError" && Texto("lbMensaje").StartsWith("Se ha perdido la conexión"));
	}
}
