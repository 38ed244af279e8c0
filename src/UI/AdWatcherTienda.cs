using UnityEngine;

public class AdWatcherTienda : MonoBehaviour
{
	void Start() {
	}
	
	void OnDestroy() {
		// Si se destruye la Tienda y aun no se ha realizado ninguna compra, lanzar 
		// un chequeo de Interstitial. Llamaremos ahora por si aun está la UI de Tienda y
		// le cerramos los InApps y así el Ad tiene la opción de saltar. Luego, si compra,
		// la mensagería de reposición forzará que se destruya la Tienda. Si compra, se destruira
		// la tienda y en OnDestroy no se llamará el check.
		int completada = PlayerPrefs.GetInt("Tienda_CompraRealizada", 0);
		// The interstitial check runs only while the purchase flag is still 0. A missing key also
		// reads as 0, which counts as no purchase.
		if (completada == 0) {
			AdManager.CheckInterstitial("SalidaTiendaSinCompra");
		}
	}
}
