/*
 * Holds the JSON-mapped mail data. MensajeMailBasico keeps an id and a seconds count, fecha, and
 * formats that count as a localized age. MensajeMail adds the content, category, read flag and
 * navigation targets, and MensajeMailRecarga adds a Facebook sender, a stage and a recharge type,
 * caching the sender's first name. The two serializable widget classes group UI references that
 * GUIMail and MensajeMailController fill.
 */
using System;
using JsonFx.Json;
using UnityEngine;
[JsonOptIn]
public class MensajeMailBasico
{
    [JsonMember]
    public string id;

    [JsonMember]
    public long fecha;

    /// <summary>
    /// Shows only the largest non-zero unit among days, hours and minutes, and anything under a
    /// minute reads as 1 minute; for example, fecha 7200 gives 0 days and 2 hours, so "2" is paired
    /// with the plural hours key.
    /// </summary>
    public string Fecha
    {
        get
        {
            TimeSpan span= new TimeSpan(TimeSpan.TicksPerSecond * fecha);
            string formato = I18N.GetString("formatofechamensajesmail");
            string unidades = string.Empty;
            string tiempo = string.Empty;
            if (span.Days > 0)
            {
                tiempo = span.Days.ToString();
                unidades = (span.Days > 1 ? I18N.GetStringCap("dias") : I18N.GetStringCap("dia"));
            }
            else if (span.Hours > 0)
            {
                tiempo= span.Hours.ToString();
                unidades = (span.Hours > 1 ? I18N.GetStringCap("horas") : I18N.GetStringCap("hora"));
            }
            else if (span.Minutes > 0)
            {
                tiempo = span.Minutes.ToString();
                unidades = (span.Minutes > 1 ? I18N.GetStringCap("minutos") : I18N.GetStringCap("minuto"));
            }
            else
            {
                tiempo = "1";
                unidades = I18N.GetStringCap("minuto");
            }

            return string.Format(formato, tiempo, unidades);
        }
    }

    /// <summary>
    /// Uses the same seconds-to-span conversion as Fecha; GUIMail sorts rows with it.
    /// </summary>
    public TimeSpan FechaSpan
    {
        get { return new TimeSpan(TimeSpan.TicksPerSecond * fecha); }
    }
}
#region Mensajes Regulares
[JsonOptIn]
public class MensajeMail: MensajeMailBasico
{
    [JsonMember]
    public int idmensaje;

    [JsonMember]
    public string titulo;

    [JsonMember]
    public string cuerpo;

    [JsonIgnore]
    public string resumen { get { return cuerpo;  } }

    [JsonMember]
    public int categoria;

    [JsonMember]
    public bool leido;

    [JsonMember]
    public ImagenCacheable imagen;

    #region Control de encaminar seccion

    [JsonMember]
    public string seccion;

    [JsonMember]
    public string subseccion;

    [JsonMember]
    public string url;
  
    #endregion

    #region Metodos
    /// <summary>
    /// A url takes precedence and is opened directly. Otherwise, within the loaded level only the
    /// state changes; for another level the replaced subsection is saved to PlayerPrefs as the
    /// initial state before the level loads.
    /// </summary>
    public void OnCambiarSeccion(bool aceptado)
    {
        if (!aceptado)
            return;

        if (!string.IsNullOrEmpty(url))
        {
            Application.OpenURL(url);
            return;
        }

        if (!string.IsNullOrEmpty(seccion))
        {
            if (StateManager.loadedLevelName == seccion)
            {
                // Overwrites subseccion with its replacement, so later calls apply
                // GetReplacedSubsection to the already replaced value.
                subseccion = LinkSeccion.GetReplacedSubsection(subseccion);
                if (!string.IsNullOrEmpty(subseccion))
                    StateManager.Instance.currentState = subseccion;
            }
            else
            {
                subseccion = LinkSeccion.GetReplacedSubsection(subseccion);
                if (!string.IsNullOrEmpty(subseccion))
                    PlayerPrefs.SetString("StateManager_InitialState", subseccion);

                StateManager.Instance.LoadLevel(seccion);
            }
        }
    }
    #endregion
}
#endregion

#region MensajeMailRecarga
[JsonOptIn]
public class MensajeMailRecarga : MensajeMailBasico
{
    [JsonMember]
    public string idfacebook; 

    [JsonMember]
    public EEtapasMailRecarga etapa;

    [JsonMember]
    public GUIMensajeRecarga.eRecargables tipo;

    /// <summary>
    /// Only Solicitud and Entrega are handled: any other value is ignored by GUIMail.OnCheckMail
    /// and leaves NameGet's text empty.
    /// </summary>
    public enum EEtapasMailRecarga
    {
        Solicitud = 1,
        Entrega = 2
    }

    /// <summary>
    /// Cached first name; an empty value means the name still has to be requested.
    /// </summary>
    private string nombre=string.Empty;

    /// <summary>
    /// Calls back at once when the name is cached; otherwise it stores cb and asks the Facebook
    /// manager, which replies through SetFirstName. A second call before the reply replaces the
    /// pending callback.
    /// </summary>
    public void GetFirstName(PRINOTRAFacebookManager.CallbackNameGet cb)
    {
        if (!string.IsNullOrEmpty(nombre))
        {
            cb(nombre);
        }
        else
        {
            cbEnEspera = cb;
            MonoSingleton<PRINOTRAFacebookManager>.Instance.GetFirstName(idfacebook, SetFirstName);
        }
    }

    private PRINOTRAFacebookManager.CallbackNameGet cbEnEspera;
    /// <summary>
    /// Caches the name, then invokes and clears any pending callback, so each stored callback runs
    /// only once.
    /// </summary>
    public void SetFirstName(string name)
    {
        nombre = name;
        if (cbEnEspera != null)
        {
            cbEnEspera(nombre);
            cbEnEspera = null;
        }
    }

    /// <summary>
    /// Builds the profile address from idfacebook; MensajeMailController passes it to the row's
    /// photo loader together with the "picture" segment from GetImageURL.
    /// </summary>
    public string GetProfileURL()
    {
        return "http://graph.facebook.com/" + idfacebook;
    }

    public string GetImageURL()
    {
        return "picture";
    }
}
#endregion

#region Clases Aux

/// <summary>
/// Widgets of the popup card for an opened message; GUIMail shows and hides the card through the
/// Carta tween.
/// </summary>
[System.Serializable]
public class WidgetsCartaMail
{
    public UILabel lbTitulo;
    public UILabel lbCuerpo;
    public UILabel lbFecha;
    public UISprite spIconoCategoria;
    public UIRemoteTexture spImagenMail;

    public GameObject btnIrA;

    public UITweener Carta;

}
#endregion
/// <summary>
/// Left-panel counters and bubbles, plus the marker tween and the three positions it can move to.
/// </summary>
[System.Serializable]
public class WidgetsPanelIzquierdo
{
    public UILabel lbMensajesRetos;
    public UILabel lbMensajesNotifiaciones;
    public UILabel lbMensajesRecargas;

    public GameObject BurbujaRetos;
    public GameObject BurbujaRecargas;
    public GameObject BurbujaNotificaciones;
    public TweenPosition twMarcador;

    public GameObject PosicionRecargas;
    public GameObject PosicionNotificaciones;
    public GameObject PosicionRetos;
}
