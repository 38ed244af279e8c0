/*
 * Starts the game as one chain of coroutines run in a fixed order: Start launches Arrancar, which
 * asks the master server for the game server URL and the version state, then requests the initial
 * configuration and stores its config, ticket and player data. After that it waits for every
 * configured asset bundle to finish, starts the ad, push, connectivity and music services and
 * loads EscenaSiguiente. A master or configuration failure, or a non-OK server status, saves a
 * status code and loads "FatalError". An obsolete version stops instead on a message and the
 * download link.
 */
using System.Collections;
using PRINOTRA;
using UnityEngine;

/// <summary>
/// Arranque del juego (escena "Preloader"): master server -> URL del servidor de juego -> configuración
/// inicial (config, cuenta, ticket, datos iniciales del jugador) -> asset bundles -> servicios -> escena "Login".
/// Cualquier error lleva a la escena "FatalError".
/// </summary>
public class Preloader : MonoBehaviour
{
    /// <summary>Texto de estado de la carga (opcional).</summary>
    public UILabel lbEstado;

    /// <summary>Escena a la que se pasa al terminar.</summary>
    public string EscenaSiguiente = "Login";

    /// <summary>
    /// Set only by RecibirStatus while it is installed as ComunRed's status callback;
    /// _statusRecibido tells "no status arrived" apart from this STATUS_OK default.
    /// </summary>
    ComunRed.ServerStatusCode _statusServidor = ComunRed.ServerStatusCode.STATUS_OK;
    bool _statusRecibido;

    void Start()
    {
        StartCoroutine(Arrancar());
    }

    IEnumerator Arrancar()
    {
        // Removing before adding leaves the handler registered once on this static event, even if
        // Arrancar runs again in a later load of the scene.
        Application.logMessageReceived -= PRINOTRADebug.LogCallback;
        Application.logMessageReceived += PRINOTRADebug.LogCallback;

        // La URL del master server sale de los ajustes; sin ajuste, ComunRed usa la suya
        if (!string.IsNullOrEmpty(BALF_Settings.Instance.MasterURL))
        {
            ComunRed.MasterURL = BALF_Settings.Instance.MasterURL;
        }
        // Cleared so that, if the master server sends no URL_RAIZ, BaseURL stays null instead of
        // keeping an earlier value.
        ComunRed.BaseURL = null;
        UtilidadesRedRegistro.TicketActual = null;

        // 1. Master server: URL del servidor de juego y estado de la versión
        MostrarEstado("Conectando...");
        string errorMaster = null;
        UtilidadesRedConfig.MasterServerResponse master = null;
        bool masterRecibido = false;
        yield return StartCoroutine(UtilidadesRedConfig.GetMasterServer((error, respuesta) =>
        {
            masterRecibido = true;
            errorMaster = error;
            master = respuesta;
        }));

        // masterRecibido is false when the coroutine ends without ever calling back, which is
        // treated like a connection error.
        if (!masterRecibido || !string.IsNullOrEmpty(errorMaster) || master == null)
        {
            PRINOTRADebug.LogError("Preloader: error del master server: " + errorMaster);
            IrAError(ComunRed.ServerStatusCode.DISCONNECTED);
            yield break;
        }

        if (master.version_obsoleta)
        {
            // Versión obsoleta: hay que actualizar desde URL_DOWNLOAD
            string texto = "NEW VERSION AVAILABLE";
            if (master.localizacion != null && master.localizacion.diccionario != null && master.localizacion.diccionario.ContainsKey("aviso_version_obsoleta"))
            {
                texto = master.localizacion.diccionario["aviso_version_obsoleta"];
            }
            MostrarEstado(texto);
            if (!string.IsNullOrEmpty(master.URL_DOWNLOAD))
            {
                Application.OpenURL(master.URL_DOWNLOAD);
            }
            // Ends here without going to "FatalError", so the screen keeps showing the update
            // message.
            yield break;
        }

        if (!string.IsNullOrEmpty(master.URL_RAIZ))
        {
            ComunRed.BaseURL = master.URL_RAIZ;
        }

        // 2. Configuración inicial: config, localización, cuenta, ticket y datos iniciales del jugador
        MostrarEstado("Cargando configuración...");
        // The previous callback is saved and put back right after GetConfig, so RecibirStatus only
        // records statuses from this request.
        ComunRed.StatusCallback anterior = ComunRed.ServerStatusCallback;
        ComunRed.ServerStatusCallback = RecibirStatus;
        ErrorRedBase errorConfig = null;
        UtilidadesRedConfig.ConfigInicialCompleta config = null;
        bool configRecibida = false;
        yield return StartCoroutine(UtilidadesRedConfig.GetConfig((error, respuesta) =>
        {
            configRecibida = true;
            errorConfig = error;
            config = respuesta;
        }));
        ComunRed.ServerStatusCallback = anterior;

        // A non-OK server status takes priority over the configuration checks and is passed to the
        // error scene unchanged.
        if (_statusRecibido && _statusServidor != ComunRed.ServerStatusCode.STATUS_OK)
        {
            IrAError(_statusServidor);
            yield break;
        }
        // An error whose codigo is 0 counts as success, as long as the response and its status
        // arrived.
        if (!configRecibida || config == null || config.status == null || (errorConfig != null && errorConfig.codigo != 0))
        {
            PRINOTRADebug.LogError("Preloader: no se ha podido obtener la configuración" + (errorConfig != null ? " (" + errorConfig.codigo + ")" : string.Empty));
            IrAError(ComunRed.ServerStatusCode.DISCONNECTED);
            yield break;
        }

        Config.ConfigActual = config.status;
        UtilidadesRedRegistro.TicketActual = config.ticket;
        DatosJugador.SetDatosIniciales(config.datosiniciales);

        // 3. Asset bundles de la configuración
        yield return StartCoroutine(CargarBundles());

        // 4. Servicios
        AdManager.Ready = true;
        MonoSingleton<AdManager>.Instance.Poke();
        if (AdManager.ChartBoostId != string.Empty)
        {
            ChartBoostWrapper.Init(AdManager.ChartBoostId, AdManager.ChartBoostSecret, false);
        }
        PushMsgManager.Init();
        MonoSingleton<ConnectivityManager>.Instance.Start();
        MusicManager musica = MonoSingleton<MusicManager>.Instance;

        // 5. Login
        MostrarEstado(string.Empty);
        Application.LoadLevel(EscenaSiguiente);
    }

    IEnumerator CargarBundles()
    {
        if (Config.Configuracion == null || Config.Configuracion.bundles == null)
        {
            yield break;
        }

        // Goes up once per requested bundle and down once in each callback, whether or not it
        // succeeded, so a failed bundle only logs a warning. With 3 bundles and one failing, it
        // still reaches 0 and loading continues.
        int pendientes = 0;
        foreach (Config.BundleInfo bundle in Config.Configuracion.bundles)
        {
            if (bundle == null || bundle.fichero == null)
            {
                continue;
            }
            // Gives each callback its own copy of the bundle name for its warning.
            string nombre = bundle.nombre;
            pendientes++;
            AssetBundleManager.Instance.LoadAssetBundle(bundle.nombre, bundle.fichero.fichero, Config.CDN, bundle.fichero.version, true,
                (estado, ab) =>
                {
                    pendientes--;
                    if (estado != AssetBundleManager.RequestStatus.DONE)
                    {
                        PRINOTRADebug.LogWarning("Preloader: no se ha podido cargar el bundle " + nombre + " (" + estado + ")");
                    }
                });
        }

        // Polled once per frame; CurrentProgres runs 0 to 1, so 0.456 shows as "Cargando... 46%".
        while (pendientes > 0)
        {
            MostrarEstado("Cargando... " + Mathf.RoundToInt(AssetBundleManager.Instance.CurrentProgres * 100f) + "%");
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Only the status is kept; open and error are ignored.
    /// </summary>
    void RecibirStatus(int open, ComunRed.ServerStatusCode status, ErrorRedBase error)
    {
        _statusRecibido = true;
        _statusServidor = status;
    }

    void IrAError(ComunRed.ServerStatusCode status)
    {
        // Stored in PlayerPrefs so the code outlives the scene change to "FatalError".
        PlayerPrefs.SetInt("BeALegend.StatusCode", (int)status);
        Application.LoadLevel("FatalError");
    }

    void MostrarEstado(string texto)
    {
        if (lbEstado != null)
        {
            lbEstado.text = texto;
        }
    }
}
