// Pruebas de las piezas sueltas que ningún otro trabajo prueba: la caché de imágenes del CDN (ImageManager, en
// memoria y en disco bajo Application.persistentDataPath) tal como la usa una pantalla con UIRemoteTexture, y el
// arranque de desarrollo desde EnvSelector y DeveloperPanel (el entorno elegido llega cifrado al master server).
using System;
using System.IO;
using System.Linq;
using Example;
using Newtonsoft.Json.Linq;
using PRINOTRA;
using UnityEngine;
using Xunit;

public class ImagenesTests : PruebaJuego
{
	/// <summary>
	/// A fresh temp folder per test instance, so the disk cache always starts empty.
	/// </summary>
	readonly string _datos = Path.Combine(Path.GetTempPath(), "balf_imagenes_" + Guid.NewGuid().ToString("N"));

	public ImagenesTests()
	{
		// Disco propio: la caché de imágenes empieza vacía en cada prueba
		EngineHost.DataPath = _datos;
		// El reinicio de la prueba anterior destruye las texturas remotas, cuyo OnDestroy vuelve a crear el gestor de
		// imágenes fuera del motor (sin su bucle de peticiones): se cierra como lo cierra el juego
		ImageManager.ClearGameObject();
	}

	public override void Dispose()
	{
		base.Dispose();
		ImageManager.ClearGameObject(); // el que el reinicio vuelve a crear apunta a este disco, que se borra
		// Tests here switch the network environment; it is reset so later tests start in
		// "release".
		BALF_Settings.Instance.NetEnviron = "release";
		EngineHost.DataPath = null;
		// A file still held open must not fail the test on cleanup.
		try { Directory.Delete(_datos, true); } catch (IOException) { }
	}

	int PeticionesCdn(string ruta)
	{
		lock (Servidor.Cerrojo)
			return (int?)Servidor.Estado["cdn"]?[ruta] ?? 0;
	}

	// El bonus diario pinta sus premios con UIRemoteTexture: la imagen se pide al CDN y se guarda en disco; la misma
	// imagen pedida por otra textura de la pantalla sale de la memoria; en la sesión siguiente (LoadSceneStandalone suelta
	// las texturas) el banner de la home sale del disco: el CDN vio cada imagen una sola vez
	[Fact]
	public void ImagenDelCdnSePideUnaVezYLuegoSaleDeLaCache()
	{
		Arrancar();
		Assert.Equal("GUIDailyBonus", Estado);
		EngineHost.Run(1f);
		// No pending requests means every download finished before the CDN counts are read.
		Assert.Equal(0, ImageManager.Instance.PendingRequests);
		UIRemoteTexture premio = UnityEngine.Object.FindObjectsOfType<UIRemoteTexture>()
			.Single(r => r.Texture.mainTexture != null && r.Texture.mainTexture.name == "bonus-1.png");
		Assert.Contains("[textura bonus-1.png]", Orden("ver"));
		Assert.Equal(1, PeticionesCdn("bonus-1.png"));
		string fichero = ImageManager.Instance.GetPath("bonus-1.png", 1);
		Assert.StartsWith(_datos, fichero);
		Assert.True(File.Exists(fichero));

		// Otra textura de la pantalla pide la misma imagen: la misma textura en memoria, sin ir al CDN
		UIRemoteTexture otra = UnityEngine.Object.FindObjectsOfType<UIRemoteTexture>()
			.First(r => r.Texture.mainTexture != null && r.Texture.mainTexture.name == "bonus-7.png");
		// Version 1 matches the cached entry; Assert.Same requires the very same texture instance.
		otra.LoadTexture(Config.CDN, new ImagenCacheable { ruta = "bonus-1.png", version = 1 });
		Assert.Same(premio.Texture.mainTexture, otra.Texture.mainTexture);
		Assert.Equal(1, PeticionesCdn("bonus-1.png"));

		// Sesión nueva desde el Preloader: la home vuelve a mostrar el banner, sacado del disco
		Assert.Equal(1, PeticionesCdn("banners-home.png"));
		Assert.True(Arranque.Iniciar(Servidor.UrlMaster));
		Assert.Equal("GUIPrincipal", Estado);
		Assert.Contains("[textura banners-home.png]", Orden("ver"));
		Assert.Equal(1, PeticionesCdn("banners-home.png"));
	}

	// Arranque de desarrollo: EnvSelector, pulsar QA; el Preloader pide el master con el entorno "qa" y llega a la home
	[Fact]
	public void EnvSelectorArrancaEnElEntornoElegido()
	{
		Assert.True(Arranque.Iniciar(Servidor.UrlMaster, "EnvSelector"));
		Assert.Equal("EnvSelector", Escena);
		Orden("pulsar OnQA EnvSelector");
		Esperar(Arranque.PrimeraPantalla, 60f);
		Assert.Equal("Home", Escena);
		JObject master = (JObject)Servidor.Estado["peticion_master"];
		// The environment and connector arrive encrypted with CryptoManager.GlobalKey; decrypting
		// shows what EnvSelector chose.
		Assert.Equal("qa", CryptoManager.Decrypt((string)master["entorno"], CryptoManager.GlobalKey));
		Assert.Equal("android", CryptoManager.Decrypt((string)master["conector"], CryptoManager.GlobalKey));
	}

	// Arranque de desarrollo: DeveloperPanel (IMGUI) enseña la versión, el entorno y la URL del master, que se puede
	// corregir; con DEV y JUGAR! el Preloader pide el master en ese entorno y llega a la home
	[Fact]
	public void DeveloperPanelArrancaConLaUrlEscrita()
	{
		// This master URL is not the test server's; the test overwrites it through field 6 before
		// playing.
		Assert.True(Arranque.Iniciar("http://127.0.0.1:1/master", "DeveloperPanel"));
		string panel = Orden("ver");
		Assert.Contains("\"BALF " + BALF_Settings.Instance.GetVersionString(false) + "\"", panel);
		Assert.Contains("\"Entorno :", panel);
		Assert.Contains("[campo 6 \"http://127.0.0.1:1/master\"]", panel);
		Orden("escribir 6 " + Servidor.UrlMaster);
		Orden("pulsar DEV");
		Assert.Contains("\"Entorno :DEV\"", Orden("ver"));
		Orden("pulsar JUGAR!");
		Esperar(Arranque.PrimeraPantalla, 60f);
		Assert.Equal("Home", Escena);
		Assert.Equal("dev", CryptoManager.Decrypt((string)Servidor.Estado["peticion_master"]["entorno"], CryptoManager.GlobalKey));
	}
}
