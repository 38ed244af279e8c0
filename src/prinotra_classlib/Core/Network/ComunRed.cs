using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using PRINOTRA;


/// <summary>
/// Static helpers that POST to the server, read the common response envelope, apply its side
/// effects and pass the inner respuesta to the caller.
/// </summary>
public class ComunRed : MonoBehaviour
{
    public delegate void CallbackDatosRed(ErrorRedBase error, string datos);
    public delegate void CallbackGen<T>(ErrorRedBase error, T respuesta);
    public delegate void CallbackImagenRed(Texture2D imagen);
    public delegate void StatusCallback(int open, ServerStatusCode status, ErrorRedBase error);

    public enum ServerStatusCode
    {
        STATUS_OK = 0,
        CLOSED_GAME = -1,
        USER_NOT_EXISTS = -2,
        DEVICE_UID_MISMATCH = -3,
        USER_IS_CHEATER = -4,
        SESSION_CLOSED = -5,
        USER_BLOCKED = -6,
        NO_SECTION = -7,
        NEEDS_LOGIN = -8,
        OBSOLETE_VERSION = -9,
        /// <summary>
        /// Client-side code. Failed requests also report it as ErrorRedBase.codigo -424242.
        /// </summary>
        DISCONNECTED = -424242,
    }

    public class RespuestaEscalarStandar
    {
        public int error;
    }

    public static readonly float TimeoutPeticiones = 60f;

    public static StatusCallback ServerStatusCallback;
    public static bool flgMisionesCompletadas;
    public static Tip consejo;
    public static OfertaEspecial ofertaespecial;
    public static Dictionary<string, string> ParametrosExtra;
    public static string BaseURL;
    private static string _masterURL;
    public static long LastRequestTime;

    private static string urlPage
    {
        get { return "/index.php"; }
    }

    /// <summary>
    /// Once a response sets BaseURL, every later request goes to it instead of the default.
    /// </summary>
    public static string ServerURL
    {
        get
        {
            if (!string.IsNullOrEmpty(BaseURL))
                return BaseURL;

            return "http://balf.example/balf/1.21/" + urlPage;
        }
    }

    /// <summary>
    /// A set value gets urlPage appended. When it is unset, the default is returned as is.
    /// </summary>
    public static string MasterURL
    {
        get
        {
            if (string.IsNullOrEmpty(_masterURL))
                return "http://192.168.1.22/devstudio/balf/dev/master/";

            return _masterURL + urlPage;
        }
        set { _masterURL = value; }
    }

    /// <summary>
    /// Each call moves LastRequestTime to now, so it must run once per request. The first call
    /// returns 0; last 1000 and now 1045 returns 45, in PlatformInfo.UnixTime units.
    /// </summary>
    public static long GetTimeSinceLastRequest()
    {
        long diferencia = 0;
        long ahora = PlatformInfo.UnixTime;

        if (LastRequestTime != 0)
            diferencia = ahora - LastRequestTime;

        LastRequestTime = ahora;
        return diferencia;
    }

    public static WWWForm GenerarPeticionBase()
    {
        WWWForm funcionForm = new WWWForm();

        // The ticket is sent only when there is one.
        if (UtilidadesRedRegistro.TicketActual != null)
            funcionForm.AddField("ticket", UtilidadesRedRegistro.TicketActual);

        funcionForm.AddField("deviceuid", PlatformInfo.DeviceUUID);
        funcionForm.AddField("version", BALF_Settings.Instance.GetVersionString(true));
        funcionForm.AddField("franquicia", BALF_Settings.Instance.Franquicia);
        funcionForm.AddField("tlast", (int)GetTimeSinceLastRequest());

        // Extra parameters go with the next request only; they are cleared once added.
        if (ParametrosExtra != null)
        {
            foreach (KeyValuePair<string, string> parametro in ParametrosExtra)
                funcionForm.AddField(parametro.Key, parametro.Value);

            ParametrosExtra = null;
        }

        return funcionForm;
    }

    public static IEnumerator GetDatos(string seccion, CallbackDatosRed cb)
    {
        WWWForm funcionForm = GenerarPeticionBase();

        // An empty section or task is left out of the form.
        if (seccion != string.Empty)
            funcionForm.AddField("seccion", seccion);

        return GetDatos(funcionForm, cb);
    }

    public static IEnumerator GetDatos(string seccion, string task, CallbackDatosRed cb)
    {
        WWWForm funcionForm = GenerarPeticionBase();

        if (seccion != string.Empty)
            funcionForm.AddField("seccion", seccion);

        if (task != string.Empty)
            funcionForm.AddField("task", task);

        return GetDatos(funcionForm, cb);
    }

    public static IEnumerator GetDatos(WWWForm parametros, CallbackDatosRed cb)
    {
        return GetDatos(parametros, ServerURL, cb);
    }

    public static IEnumerator GetDatos(WWWForm parametros, string url, CallbackDatosRed cb)
    {
        bool requestDone = false;
        WebRequestManager.WebRequestStatus status = WebRequestManager.WebRequestStatus.UNDEFINED;
        string text = string.Empty;
        string error = string.Empty;

        // The callback only fills these locals. The loop below polls them each frame and has no
        // timeout of its own.
        MonoSingleton<WebRequestManager>.Instance.Request(url, parametros, new WebRequestManager.WebRequestCallback(
            (WebRequestManager.WebRequestStatus requestStatus, string requestText, string requestError) =>
            {
                requestDone = true;
                text = requestText;
                error = requestError;
                status = requestStatus;
            }));

        while (!requestDone)
            yield return new WaitForEndOfFrame();

        // Any status other than DONE reaches the callback as code -424242 with empty data, and
        // nothing is parsed.
        if (status != WebRequestManager.WebRequestStatus.DONE)
        {
            PRINOTRADebug.LogError("ComunRed: Error: " + error);

            if (cb != null)
                cb(new ErrorRedBase() { codigo = -424242 }, string.Empty);
            yield break;
        }

        try
        {
            if (!string.IsNullOrEmpty(text))
            {
                RespuestaBase respuesta = JsonFx.Json.JsonReader.Deserialize<RespuestaBase>(text);

                // The status callback gets every parsed response, including those with a non-zero
                // status.
                if (ServerStatusCallback != null)
                    ServerStatusCallback(respuesta.open, (ServerStatusCode)respuesta.status, respuesta.error);

                // Side effects and cb run only for status 0. Any other status never calls cb.
                if (respuesta.status == 0)
                {
                    if (!string.IsNullOrEmpty(respuesta.CDN) && Config.ConfigActual != null && Config.ConfigActual.config != null)
                        Config.ConfigActual.config.config_cdn_ruta = respuesta.CDN;

                    if (!string.IsNullOrEmpty(respuesta.URL))
                    {
                        if (Config.ConfigActual != null && Config.ConfigActual.config != null)
                            Config.ConfigActual.config.URL_RAIZ = respuesta.URL;

                        BaseURL = respuesta.URL;
                    }

                    flgMisionesCompletadas = respuesta.cambiomision;

                    if (respuesta.nuevaconfiguracion != null)
                        Config.OverrideConfig(respuesta.nuevaconfiguracion);

                    if (respuesta.fixligas != 0)
                        PlayerPrefs.SetInt("BALF:FixLigas", 1);

                    if (respuesta.listapublicidad != null)
                    {
                        foreach (PublicidadBase publicidad in respuesta.listapublicidad)
                            MonoSingleton<AdManager>.Instance.QueueAd(publicidad.codigo, publicidad.categoria, publicidad.proveedor, publicidad.inmediato, publicidad.timestamp, publicidad.delay);
                    }

                    if (respuesta.consejo != null)
                        consejo = respuesta.consejo;

                    if (respuesta.ofertaespecial != null)
                    {
                        ofertaespecial = respuesta.ofertaespecial;

                        if (DatosJugador.Jugador != null && DatosJugador.Jugador.recursos != null)
                        {
                            DatosJugador.Jugador.recursos.ofertaespecial = respuesta.ofertaespecial.tiempo;

                            int tipoOferta = 0;
                            // Escudos maps to 1, Cash to 2, anything else to 0.
                            switch (respuesta.ofertaespecial.tipoespecial.Value)
                            {
                                case EErroresEspeciales.Mensaje_Escudos:
                                    tipoOferta = 1;
                                    break;
                                case EErroresEspeciales.Mensaje_Cash:
                                    tipoOferta = 2;
                                    break;
                            }

                            DatosJugador.Jugador.recursos.tipoofertatienda = tipoOferta;
                            DatosJugador.Jugador.recursos.SaveNewItems();
                        }
                    }

                    DatosJugador.Jugador.sinpublicidad = respuesta.sinpublicidad;

                    // Requests the server reports as slower than 1.5 are logged as an event named
                    // with section and task.
                    if (respuesta.requesttime > 1.5f)
                        GA.API.Design.NewEvent("SlowRequest:" + respuesta.requestsection + ":" + respuesta.requesttask, respuesta.requesttime);

                    // cb runs before recursos and banners are applied, so it still sees the
                    // previous values.
                    if (cb != null)
                        cb(respuesta.error, respuesta.respuesta);

                    if (respuesta.recursos != null && DatosJugador.Jugador != null && DatosJugador.Jugador.recursos != null)
                        DatosJugador.ObtenerDatosJugador().AsignarRecursos(respuesta.recursos);

                    if (respuesta.banners != null)
                        Config.Banners = respuesta.banners;
                }
            }
            else
            {
                PRINOTRADebug.LogError("GetJSONCallback data is null or empty");
            }
        }
        catch (Exception ex)
        {
            PRINOTRADebug.LogError("Error serializando JSON: " + ex.Message + "\n\n texto: " + text, ex.StackTrace);

            if (cb != null)
                cb(new ErrorRedBase() { codigo = -424242 }, string.Empty);
        }
    }

    public static IEnumerator GetImagen(string url, CallbackImagenRed cb)
    {
        // With no network this only happens when ServerStatusCallback is set. It reports
        // DISCONNECTED and ends without calling cb.
        if (Application.internetReachability == NetworkReachability.NotReachable && ServerStatusCallback != null)
        {
            ServerStatusCallback(0, ServerStatusCode.DISCONNECTED, new ErrorRedBase() { codigo = -424242 });
            yield break;
        }

        WWW www = new WWW(url);
        yield return www;

        // On a request or texture error cb receives null.
        if (string.IsNullOrEmpty(www.error))
        {
            try
            {
                Texture2D imagen = www.texture;
                if (cb != null)
                    cb(imagen);
            }
            catch (Exception ex)
            {
                PRINOTRADebug.LogWarning("Error obteniendo imagen: " + ex.Message);
                if (cb != null)
                    cb(null);
            }
            finally
            {
                www.Dispose();
            }
        }
        else
        {
            PRINOTRADebug.LogWarning("Error en la petición web de imagen [" + www.url + "]: " + www.error);
            if (cb != null)
                cb(null);
            www.Dispose();
        }
    }

    public static IEnumerator GetImagen(CallbackImagenRed cb)
    {
        return GetImagen(ServerURL, cb);
    }

    /// <summary>
    /// Null data or the literal "null" gives default(T). A deserialization error is logged and the
    /// callback is not called.
    /// </summary>
    public static CallbackDatosRed GetJSONCallback<T>(CallbackGen<T> callback)
    {
        return (ErrorRedBase error, string datos) =>
        {
            try
            {
                if (datos != null && datos.CompareTo("null") != 0)
                {
                    T resultado = JsonFx.Json.JsonReader.Deserialize<T>(datos);
                    if (callback != null)
                        callback(error, resultado);
                }
                else if (callback != null)
                {
                    callback(error, default(T));
                }
            }
            catch (Exception ex)
            {
                PRINOTRADebug.LogError("CallbackDatosRed: " + ex.Message, ex.StackTrace);
            }
        };
    }

    /// <summary>
    /// Lowercase hex of the MD5 of the UTF-8 bytes. 16 bytes already give 32 characters, so PadLeft
    /// leaves it unchanged.
    /// </summary>
    public static string Md5Sum(string strToEncrypt)
    {
        UTF8Encoding encoding = new UTF8Encoding();
        byte[] bytes = encoding.GetBytes(strToEncrypt);

        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        string hashString = BitConverter.ToString(hashBytes).Replace("-", string.Empty).ToLower();
        return hashString.PadLeft(32, '0');
    }
}

/// <summary>
/// Common envelope of every server response. Its respuesta string is what the callbacks receive.
/// </summary>
public class RespuestaBase
{
    public int status;							// Status de ejecución de la petición
    public int open;							// Status del servidor (0 si está cerrado por mantenimiento)
    public ErrorRedBase error;					// Error de la petición

    public string respuesta;					// Texto adicional en caso de necesitarse

    public int user;							// ID del usuario con el que se ha realizado la operación (para idempotencia)

    public bool cambiomision;					// Flag que indica si hay cambios en alguna misión
    public int fixligas;						// Flag para mostrar aviso sobre temporada FIXLIGAS

    public string CDN;							// URL a la raiz de descargas para este connector
    public string URL;							// URL a la raiz de ruta para este connector

    public Tip consejo;							// Consejo a mostrar al usuario (en caso de que haya librería)
    public OfertaEspecial ofertaespecial;		// Oferta especial para el usuario

    public PublicidadBase[] listapublicidad;	// Lista de cosas de publicidad a lanzar en el cliente

    public Config.ConfigData nuevaconfiguracion; // Configuración que se pisará en el cliente si no es null

    public Jugador_Recursos recursos;			// Recursos que han cambiado durante una petición

    public Dictionary<string, bool> banners;	// Lista de banners a mostrar en la tienda

    public bool sinpublicidad;					// Flag que me indica si el usuario tiene que ver publicidad o no
    public float requesttime;					// Duración de la petición en el servidor, para estudios de rendimiento
    public string requesttask;                  // El nombre de la task que se ha ejecutado
    public string requestsection;               // El nombre de la section que se ha ejecutado
}

public class ErrorRedBase
{
    public int codigo;                      // Código de error
    public string mensaje;                  // Texto de error
    public string titulo;                   // Solo en caso de errores especiales
    public ImagenCacheable imagen;
    public EErroresEspeciales? tipoespecial;

    /// <summary>
    /// Only codigo 0 counts as OK.
    /// </summary>
    public bool isOK
    { // isOK si no hay error
        get { return codigo == 0; }
    }

    /// <summary>
    /// Shallow copy: imagen and tipoespecial are shared with the original.
    /// </summary>
    public ErrorRedBase Clonar()
    {
        return (ErrorRedBase)this.MemberwiseClone();
    }

    public static ErrorRedBase CrearOK()
    {
        return new ErrorRedBase() {codigo = 0};
    }
}

public class PublicidadBase
{
    public string codigo;		// ID de la publicidad del proveedor ( AdMob o Inmobi por ahora )
    public string categoria;		// Tipo de publicidad a pedir
    public string proveedor;		// Si no llega nada, no se pide en el cliente
    public bool inmediato;		// Independientemente de si hay algo cargado o cacheado, lanzar siempre que esté disponible
    public int timestamp;		// Tiempo en s a pedir
    public int delay;			// Tiempo (s) desde que se consume un anuncio hasta que se vuelven a pedir. Puede ser 0, para lanzar la petición al terminar el anterior
    public int probabilidad;	// De 0 a 100, probabilidades de que el usuario vea ese anuncio en caso de ser elegible entre varios
    public int tiempo;		// Tiempo en segundos que tiene que estar la app instalada para incluir éste en el pool de anunios elegibles
    public int veces;		// Número de veces que tiene que haberse mostrado éste anuncio en el servidor, para incluir en el pool de anuncios elegibles
}
