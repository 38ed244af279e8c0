/*
 * Handles the start-up requests. GetMasterServer asks the master URL for the root URLs and the
 * version state, and reads the reply without the usual response envelope. GetConfig then asks the
 * game server for the first full configuration, and CambiarIdioma changes the language. Only
 * GetMasterServer talks to WWW directly, with its own timeout and a string error; the other two go
 * through ComunRed.GetDatos and GetJSONCallback. The nested classes are the shapes the JSON
 * replies are deserialized into.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;
using PRINOTRA;
using JsonFx.Json;

public class UtilidadesRedConfig
{
    public delegate void MasterServerCallback(string error, MasterServerResponse response);

    /// <summary>
    /// Shape of the master server reply, read straight from the response text rather than from a
    /// RespuestaBase wrapper.
    /// </summary>
    public class MasterServerResponse
    {
        public bool version_obsoleta;
        public class Localizacion {
            public Dictionary<string, string> diccionario;
        }

        public string URL_RAIZ;
        public string URL_DOWNLOAD;
        public Localizacion localizacion;
    }

    public class Pais
    {
        public int id;
        public string texto;
    }

    // Mínima info sobre el jugador y su config para el main menu
    public class ConfigInicialSesgada
    {
        public Config.DatosCuenta cuenta;
        public Config.ConfigData config;
        public DatosJugador.DatosIniciales datosiniciales;
    }

    // Todos los datos de jugador y configuración para poder iniciar el main menu, solo llegan la primera vez que se hace la petición de config server.
    public class ConfigInicialCompleta
    {
        public Config.ConfigStatus status;
        public DatosJugador.DatosIniciales datosiniciales;
        public string ticket;
    }

    /// <summary>
    /// Pedir al master server la URL y el estado de la versión
    /// </summary>

    public static IEnumerator GetMasterServer(MasterServerCallback cback)
    {
        WWWForm www_data = ComunRed.GenerarPeticionBase();

        string entorno = BALF_Settings.Instance.NetEnviron;
        string conector = BALF_Settings.Instance.Connector;

        // Environment and connector are encrypted with the global key before sending; the other
        // fields go as plain text.
        entorno = CryptoManager.Encrypt(entorno, CryptoManager.GlobalKey);
        conector = CryptoManager.Encrypt(conector, CryptoManager.GlobalKey);

        www_data.AddField("entorno", entorno);
        www_data.AddField("conector", conector);
        www_data.AddField("version", BALF_Settings.Instance.GetVersionString(true));
        www_data.AddField("franquicia", BALF_Settings.Instance.Franquicia);
        www_data.AddField("idioma", PlatformInfo.SystemLanguage);

        // Posts to MasterURL rather than ServerURL and bypasses WebRequestManager, so
        // ServerStatusCallback and the other reply handling in ComunRed.GetDatos never run for
        // this request.
        WWW peticion_master = new WWW(ComunRed.MasterURL, www_data);

        // Seconds waited so far, summed from Time.deltaTime once per frame. Once the total passes
        // ComunRed.TimeoutPeticiones (60), the request is disposed and the callback gets "Timeout"
        // with a null response. At 30 frames per second that is about 1800 frames.
        float timeout = 0.0f;

        while (!peticion_master.isDone)
        {
            yield return new WaitForEndOfFrame();
            timeout += Time.deltaTime;

            if (timeout > ComunRed.TimeoutPeticiones)
            {
                peticion_master.Dispose();
                if (cback != null)
                    cback("Timeout", null);
                yield break;
            }
        }

        // On success the error argument is an empty string, so callers should test it with
        // string.IsNullOrEmpty. Each failure path passes a non-empty message and a null response.
        if (string.IsNullOrEmpty(peticion_master.error))
        {
            try
            {
                MasterServerResponse master_data = JsonFx.Json.JsonReader.Deserialize<MasterServerResponse>(peticion_master.text);
                if (cback != null)
                    cback(string.Empty, master_data);
            }
            catch (Exception ex)
            {
                if (cback != null)
                    cback("Error deserializing JSON Master: " + ex.Message, null);
            }
        }
        else
        {
            if (cback != null)
                cback(peticion_master.error, null);
        }
     yield return null;
    }

    /// <summary>
    /// Pedir al config server datos del usuario y la configuración (solo se hace la primera vez
    /// </summary>
    public static IEnumerator GetConfig (ComunRed.CallbackGen<ConfigInicialCompleta> callback)
    {
        // Borrar el ticket antes de intentar nada
        UtilidadesRedRegistro.TicketActual = null;

        // GenerarPeticionBase adds the ticket field only when TicketActual is non-null, so
        // clearing it first makes this request go out with no ticket.
        WWWForm funcionForm = ComunRed.GenerarPeticionBase ();

        funcionForm.AddField ("seccion", "configuracion");
        funcionForm.AddField ("task", "getContenido");
        funcionForm.AddField ("idioma", PlatformInfo.SystemLanguage);
        
        string pushToken = PushMsgManager.Token;

        // With no push token, disablepush=1 is sent in place of token; only one of the two fields
        // is ever present.
        if (string.IsNullOrEmpty(pushToken))
        {
            funcionForm.AddField("disablepush", 1);
        }
        else
        {
            funcionForm.AddField("token", pushToken);
        }

        // The device model, OS, device name and screen size in pixels are reported with each
        // config request.
        funcionForm.AddField("devicemodel", SystemInfo.deviceModel);
        funcionForm.AddField("deviceos", SystemInfo.operatingSystem);
        funcionForm.AddField("devicename", SystemInfo.deviceName);
        funcionForm.AddField("screenw", Screen.width);
        funcionForm.AddField("screenh", Screen.height);

        return ComunRed.GetDatos (funcionForm, ComunRed.GetJSONCallback (callback));
    }

    public class DatosCambioIdioma
    {
        public Config.DatosLocalizacion localizacion;
        public DatosJugador.DatosIniciales iniciales;
    }

    public static IEnumerator CambiarIdioma (string idioma, ComunRed.CallbackGen<UtilidadesRedConfig.DatosCambioIdioma> callback)
    {
        WWWForm funcionForm = ComunRed.GenerarPeticionBase ();
        
        // Reuses the common envelope path, so a status 0 reply also runs every side effect in
        // ComunRed.GetDatos before the callback.
        funcionForm.AddField ("seccion", "idiomas");
        funcionForm.AddField ("task", "setIdioma");
        funcionForm.AddField ("lang", idioma);
        
        return ComunRed.GetDatos (funcionForm, ComunRed.GetJSONCallback (callback));
    }

}
