// Los envoltorios del propio juego sobre los SDK (Facebook, vídeos con recompensa, compras) contra sus sustitutos:
// nadie inicia sesión, ningún vídeo se muestra y ninguna compra se paga.
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class SdkTests : PruebaJuego
{
	/// <summary>
	/// This exists only to host coroutines outside the game's own objects.
	/// </summary>
	class Lanzador : MonoBehaviour { }

	// El inicio de sesión con Facebook se rechaza limpio: termina sin sesión
	[Fact]
	public void FacebookRechazaElInicioDeSesion()
	{
		Arrancar();
		PRINOTRAFacebookManager fb = PRINOTRAFacebookManager.Instance;
		bool terminado = false;
		Lanzador l = new GameObject("Lanzador").AddComponent<Lanzador>();
		l.StartCoroutine(Terminar(fb.StartLogin(false), () => terminado = true));
		Esperar(() => terminado);
		Assert.False(fb.IsSessionValid);
		Assert.NotEqual(PRINOTRAFacebookManager.AuthStatus.LOGGED_IN, fb.Status);
	}

	/// <summary>
	/// The nested routine runs to its end before fin is called. If the routine throws, fin never
	/// runs and the wait times out.
	/// </summary>
	static System.Collections.IEnumerator Terminar(System.Collections.IEnumerator rutina, System.Action fin)
	{
		yield return rutina;
		fin();
	}

	// Un vídeo con recompensa que no se muestra lleva al camino sin recompensa del juego
	[Fact]
	public void ElVideoNoSeMuestraYNoHayRecompensa()
	{
		Arrancar();
		ShowResult? resultado = null;
		Assert.False(ChartBoostWrapper.VideoReady(""));
		PRINOTRAUnityAds.instance.ShowVideoRewardedAd(new ShowOptions { resultCallback = r => resultado = r });
		// Gives the wrapper a second to report its result through the callback.
		EngineHost.Run(1f);
		Assert.Equal(ShowResult.Failed, resultado);
	}

	// Una compra con dinero real a través de PurchaseManager vuelve sin pagar y no abona nada
	[Fact]
	public void LaCompraVuelveSinPagar()
	{
		Arrancar();
		int escudos = (int)Servidor.Estado["recursos"]["escudos"];
		ErrorRedBase error = null;
		bool hecho = false;
		PurchaseManager.Instance.StartPurchase("1", "balf.escudos.10", false, e => { error = e; hecho = true; });
		Esperar(() => hecho, 60f);
		Assert.NotEqual(0, error.codigo);
		// Waits a little longer so that any late credit would show up in the check below.
		EngineHost.Run(1f);
		Assert.Equal(escudos, (int)Servidor.Estado["recursos"]["escudos"]);
	}
}
