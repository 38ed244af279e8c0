using System;
using UnityEngine;

/// <summary>
/// Ajustes del juego (franquicia, entorno de red, versión, URL del master server...).
/// Un único asset en Resources ("BALF_Settings"); si no existe se crea con los valores por defecto.
/// La URL del master server sale de un ajuste: la variable de entorno BALF_MASTER_URL o lo que asigne
/// quien arranca el juego (MasterURL); sin ninguno, la de esta máquina (MasterURLLocal), nunca la de la red local del código.
/// </summary>
public class BALF_Settings : ScriptableObject
{
    static BALF_Settings _instance;

    public static BALF_Settings Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load("BALF_Settings", typeof(BALF_Settings)) as BALF_Settings;
                if (_instance == null)
                {
                    _instance = ScriptableObject.CreateInstance<BALF_Settings>();
                }
                if (string.IsNullOrEmpty(_instance.MasterURL))
                {
                    _instance.MasterURL = Environment.GetEnvironmentVariable("BALF_MASTER_URL") ?? MasterURLLocal;
                }
            }
            return _instance;
        }
    }

    /// <summary>Franquicia del juego ("balf" el original).</summary>
    public string Franquicia = "balf";

    /// <summary>Entorno de red: dev, qa, preprod, release.</summary>
    public string NetEnviron = "release";

    /// <summary>Conector (tienda/plataforma) con el que se presenta el cliente al master server.</summary>
    public string Connector = "android";

    /// <summary>URL del master server (sin "/index.php").</summary>
    public string MasterURL = string.Empty;

    /// <summary>Sin ajuste, el master server de esta máquina (el sustituto del servidor en su puerto por defecto).</summary>
    public const string MasterURLLocal = "http://127.0.0.1:5000/master";

    public int VersionMajor = 1;
    public int VersionMinor = 21;
    public int VersionPatchLevel = 0;
    public int BuildNumber = 0;

    /// <summary>Build para Kindle (sin notificaciones locales ni compras de Google).</summary>
    public bool IsKindle = false;

    /// <summary>Identificador de la aplicación de Facebook.</summary>
    public string FacebookID = string.Empty;

    /// <summary>URL del formulario de soporte (Zendesk). Vacía = la de la variable de entorno BALF_SOPORTE_URL o, si
    /// hay MasterURL, "soporte/requests/mobile_api/create/" en ese mismo servidor.</summary>
    public string SoporteURL = string.Empty;

    /// <summary>
    /// URL a la que se envían los tickets de soporte: la del ajuste SoporteURL (ver arriba) o, sin ajuste, porDefecto.
    /// </summary>
    public string GetSoporteURL(string porDefecto)
    {
        if (!string.IsNullOrEmpty(SoporteURL))
        {
            return SoporteURL;
        }
        string entorno = Environment.GetEnvironmentVariable("BALF_SOPORTE_URL");
        if (!string.IsNullOrEmpty(entorno))
        {
            return entorno;
        }
        Uri master;
        if (!string.IsNullOrEmpty(MasterURL) && Uri.TryCreate(MasterURL, UriKind.Absolute, out master))
        {
            return new Uri(master, "/soporte/requests/mobile_api/create/").ToString();
        }
        return porDefecto;
    }

    /// <summary>
    /// Versión en texto: "1.21.0", o con el número de build "1.21.0.0" si completa.
    /// </summary>
    public string GetVersionString(bool completa)
    {
        string version = VersionMajor + "." + VersionMinor + "." + VersionPatchLevel;
        if (completa)
        {
            version += "." + BuildNumber;
        }
        return version;
    }

    /// <summary>
    /// Versión corta: "1.21".
    /// </summary>
    public string GetVersionShort()
    {
        return VersionMajor + "." + VersionMinor;
    }
}
