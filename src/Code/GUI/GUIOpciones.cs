/*
 * Holds the options menu and the set of help-link URLs it opens. Entering the state shows the fans
 * button only when the fans section is permitted, always shows news and sets the background.
 * Unless ad-free paying players are exempt, it then asks AdManager for an interstitial. Most
 * buttons switch StateManager to a named sub-screen. The legal, privacy, rules and help buttons
 * first need their URL in DatosAyuda, then ask for confirmation, and on acceptance open the URL
 * with the landing language formatted into it.
 */
using UnityEngine;
using System.Collections.Generic;

using PRINOTRA;

/// <summary>
/// The avisolegal, ayuda, politica and bases URLs are string.Format templates, so a {0} in them
/// becomes Config.Localizacion.idiomalanding.
/// </summary>
public class DatosAyuda
{
	public string avisolegalurl;
	public string ayudaurl;
	public string politicaurl;
	public string basesurl;
    public string ftbhome;
}

public class GUIOpciones : GUIEstadoBase
{
	public GameObject btnFans;
	public GameObject btnNews;
	
	/// <summary>
	/// Nullable so the permission is queried on the first BeginState only and reused on later
	/// entries and in OnVolver.
	/// </summary>
	private bool? _fansActivos = null;

    public List<ReferenciasFormato> refFormatos;
	
    public override void BeginState()
    {
        base.BeginState();
        
        if(_fansActivos == null)
            _fansActivos = BloqueoSubsecciones.CheckPermitido(BloqueoSubsecciones.SeccionesBloqueables.fans);
        NGUITools.SetActive(btnFans.gameObject, _fansActivos == true);
        NGUITools.SetActive(btnNews.gameObject, true);
		
        pnFullScreen.MostrarFondo("fondocrearavatar");
		
		// Players who paid to remove ads skip the interstitial only while the server config
		// enables that exemption.
		if(Config.ConfigActual.config.publicidadpagadores && DatosJugador.Jugador.sinpublicidad)
			return;
		
		// Hardcoded, no me gusta nada, pero implica de alguna manera que estoy decidiendo el formato en el código
		// del juego y no en funcion de lo que me ha mandado el server, no hay otra manera de poder mostrar un interstitial
		// SIEMPRE al acceder a opciones
        try
        {
            // Any exception from the ad call is swallowed so the menu still opens; the current
            // Unix time is passed truncated to int.
            MonoSingleton<AdManager>.Instance.FetchAndShow("mas", "interstitial", "chartboost", (int)PlatformInfo.UnixTime, 0);
        }
        catch { }
    }
	
	public void OnCerrar()
	{
		StateManager.Instance.LoadLevel("Home");
	}

	/// <summary>
	/// Restores button visibility from the cached permission without querying it again.
	/// </summary>
	public void OnVolver()
	{
		NGUITools.SetActive(btnFans.gameObject, _fansActivos == true);
        Debug.Log("Al volver los fans estarán " + BloqueoSubsecciones.SeccionesBloqueables.fans);
        NGUITools.SetActive(btnNews.gameObject, true);
	}
	
	public void OnMiCuenta()
	{
		StateManager.Instance.currentState = "GUIMiCuenta";
	}
	
	public void OnSoporte()
	{
		StateManager.Instance.currentState = "GUISoporte";
	}
	
	public void OnFans()
	{
		StateManager.Instance.currentState = "GUIFans";
	}

	public void OnNews()
	{
		StateManager.Instance.currentState = "GUINews";
	}

	public void OnAbout()
	{
		StateManager.Instance.currentState = "GUIAbout";
	}

    public void OnCodigosPromocionales()
    {
        StateManager.Instance.currentState = "GUICodigosPromocionales";
    }
	
	public void OnAvisoLegal()
	{
		if(!string.IsNullOrEmpty(Config.Configuracion.enlacesayuda.avisolegalurl))
		{
            ColaMensajes.EncolarMensajeBasicoServerConfirmacion(Config.Localizacion.GetMensaje("confirmacion_iraaviso"),
                                                                OnRealmenteAvisoLegal);

        }
	}
	
	public void OnPolitica()
	{
		if(!string.IsNullOrEmpty(Config.Configuracion.enlacesayuda.politicaurl))
		{
			ColaMensajes.EncolarMensajeBasicoServerConfirmacion(Config.Localizacion.GetMensaje("confirmacion_irapolitica"),
				OnRealmentePolitica);
        }
	}
	
	public void OnBasePemios()
	{
		if(!string.IsNullOrEmpty(Config.Configuracion.enlacesayuda.basesurl))
		{
			ColaMensajes.EncolarMensajeBasicoServerConfirmacion(Config.Localizacion.GetMensaje("confirmacion_irabases"),
				OnRealmenteBases);
		}
	}
	
	public void OnAyuda()
	{
		if(!string.IsNullOrEmpty(Config.Configuracion.enlacesayuda.ayudaurl))
		{
			ColaMensajes.EncolarMensajeBasicoServerConfirmacion(Config.Localizacion.GetMensaje("confirmacion_iraayuda"),
				OnRealmenteAyuda);
		}
	}

    /// <summary>
    /// Opens the URL only on acceptance. Example: a template ending in /{0}/help with idiomalanding
    /// "es" opens a URL ending in /es/help.
    /// </summary>
    public void OnRealmenteAyuda(bool aceptado)
    {
        if (aceptado)
        {
            string ayudaurl = string.Format(Config.Configuracion.enlacesayuda.ayudaurl, Config.Localizacion.idiomalanding);
            Application.OpenURL(ayudaurl);
        }
    }

    public void OnRealmenteBases(bool aceptado)
    {
        if (aceptado)
        {
            string basesurl = string.Format(Config.Configuracion.enlacesayuda.basesurl, Config.Localizacion.idiomalanding);
            Application.OpenURL(basesurl);
        }
    }

    public void OnRealmentePolitica(bool aceptado)
    {
        if (aceptado)
        {
            string politicaurl = string.Format(Config.Configuracion.enlacesayuda.politicaurl, Config.Localizacion.idiomalanding);
            Application.OpenURL(politicaurl);
        }
    }

    public void OnRealmenteAvisoLegal(bool aceptado)
    {
        if (aceptado)
        {
            string avisolegalurl = string.Format(Config.Configuracion.enlacesayuda.avisolegalurl, Config.Localizacion.idiomalanding);
            Application.OpenURL(avisolegalurl);
        }
    }
}
