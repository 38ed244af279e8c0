// Base de las pruebas: el servidor sustituto en este proceso (puerto libre de 127.0.0.1), el motor sustituto
// limpio, y el arranque del juego como lo hace el ejemplo (tabla de escenas, Preloader, fotogramas).
using System;
using System.Linq;
using Example;
using Servidor;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets its own server and a freshly reset engine and game statics. Tests run one at a
/// time because these statics are process-wide, and parallel tests would overwrite each other's.
/// </summary>
public abstract class PruebaJuego : IDisposable
{
	protected readonly ServidorJuego Servidor;
	protected readonly Consola Consola = new Consola();

	protected PruebaJuego()
	{
		// The engine is reset before the game statics below are cleared, and again in Dispose.
		EngineHost.Reset();
		// Lo que UIFatalError.Reboot limpia del juego antes de volver a empezar
		Config.ClearDatosCuenta();
		DatosJugador.ClearDatosJugador();
		Config.ConfigActual = null;
		UtilidadesRedRegistro.TicketActual = null;
		ComunRed.BaseURL = null;
		ComunRed.ServerStatusCallback = null;
		ColaMensajes.Vaciar();
		// Cada prueba empieza como un proceso nuevo: los estáticos del juego que sólo se ponen al arrancar el proceso
		const System.Reflection.BindingFlags Estatico = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static;
		StorePacksViewController.packComprado = false;
		typeof(PRINOTRATwitterManager).GetField("_isInitialized", Estatico).SetValue(null, false);
		typeof(ColaMensajes).GetField("cantMensCompraEscudos", Estatico).SetValue(null, 0);
		// los MonoSingleton se vuelven a crear (uno creado al desmontar la prueba anterior seguiría vivo)
		foreach (System.Type t in typeof(MonoSingleton<>).Assembly.GetTypes())
		{
			// Only types deriving directly from MonoSingleton<> match. m_Instance is read from the
			// closed base type because each closed generic type holds its own static.
			if (t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(MonoSingleton<>))
				t.BaseType.GetField("m_Instance", Estatico).SetValue(null, null);
		}
		// y los eventos estáticos de los SDK sustitutos no llaman a los gestores de la prueba anterior
		foreach (System.Type t in new[] { typeof(FacebookManager), typeof(TwitterManager), typeof(IronSourceEvents) })
		{
			foreach (System.Reflection.FieldInfo f in t.GetFields(Estatico))
			{
				// Only delegate-typed statics, such as event backing fields, are cleared. Other
				// SDK state is left as it is.
				if (typeof(System.Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
			}
		}

		Servidor = new ServidorJuego();
		// Arrancar passes this server's UrlMaster, so the game talks only to this instance.
		Servidor.Iniciar(0);
		Escenas.Registrar();
	}

	/// <summary>Arranca el juego desde el Preloader hasta la primera pantalla.</summary>
	protected void Arrancar()
	{
		Assert.True(Arranque.Iniciar(Servidor.UrlMaster), "el juego no llegó a ninguna pantalla");
	}

	protected string Escena { get { return Application.loadedLevelName; } }
	protected string Estado { get { return StateManager.Instance != null ? StateManager.Instance.currentState : null; } }

	/// <summary>Ejecuta una orden del ejemplo (ver, pulsar, escribir, esperar) y devuelve lo que muestra.</summary>
	protected string Orden(string linea) { return Consola.Ejecutar(linea); }

	/// <summary>Deja pasar fotogramas hasta que se cumpla la condición (o falla la prueba).</summary>
	protected void Esperar(Func<bool> condicion, float maxSegundos = 20f)
	{
		// RunUntil returns false when maxSegundos of frames pass without the condition holding.
		if (!EngineHost.RunUntil(condicion, maxSegundos))
		{
			// La pantalla tal como quedó, para ver por qué no se cumplió
			Assert.Fail("no se cumplió la condición esperada; pantalla:\n" + Orden("ver"));
		}
	}

	/// <summary>El componente T activo en la escena cuyo objeto se llama así (o el primero, sin nombre).</summary>
	protected static T Buscar<T>(string nombre = null) where T : Component
	{
		// FindObjectsOfType returns active objects only. With no name, the result is whichever
		// match Unity lists first, so use it only when a single instance exists.
		return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => nombre == null || c.gameObject.name == nombre);
	}

	/// <summary>El texto del UILabel activo con ese nombre de objeto ("" si no está).</summary>
	protected static string Texto(string objeto)
	{
		UILabel l = Buscar<UILabel>(objeto);
		return l != null ? l.text : "";
	}

	/// <summary>El texto del UILabel que es el objeto de esa ruta (nombre o a/b/c; "" si no está activo).</summary>
	protected static string TextoEn(string ruta)
	{
		GameObject go = Consola.Buscar(ruta);
		return go != null ? go.GetComponent<UILabel>().text : "";
	}

	/// <summary>El texto del primer UILabel llamado label bajo el objeto de esa ruta ("" si no está).</summary>
	protected static string TextoEn(string ruta, string label)
	{
		GameObject go = Consola.Buscar(ruta);
		UILabel l = go == null ? null : go.GetComponentsInChildren<UILabel>().FirstOrDefault(u => u.gameObject.name == label);
		return l != null ? l.text : "";
	}

	public virtual void Dispose()
	{
		Servidor.Detener();
		EngineHost.Reset();
	}
}
