/*
 * Runs the support-request form: it fills the category list from the enum names, checks the email,
 * then posts a form to a Zendesk mobile endpoint. The ticket description holds the player's
 * message plus diagnostic data. That data covers device, client version, language, server URL,
 * account ids, and the last error, stack trace, request and response stored in PlayerPrefs. Those
 * four keys are deleted once read. The coroutine polls the request each second and decodes the
 * JSON reply, either confirming and returning to options or showing an error.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using PRINOTRA;
using JsonFx.Json;

public class GUISoporte : GUIEstadoBase 
{
    /// <summary>
    /// Each name builds a settings_soporte_ localisation key in this order, and the first one
    /// becomes the default selection.
    /// </summary>
    public enum ECategoriasSoporte { Ingame, Cuenta, Pagos, Otros }
    /// <summary>
    /// Only error is checked; a non-empty value means the ticket was rejected.
    /// </summary>
    public class RespuestaZendesk { public string error; public string message; }
	
	public UIPopupList plCategoria;
	public UIInput inEmail;
	public UIInput inAsunto;
	public UIInput inDescripcion;
	
	public override void BeginState()
    {
        base.BeginState();
		
		ConfigurarComponentes();
	}
	
	/// <summary>
	/// Resets the form on every entry: localised uppercase category labels, the first one selected,
	/// and all fields blank.
	/// </summary>
	private void ConfigurarComponentes()
	{
		this.plCategoria.items.Clear();
        string[] values = Enum.GetNames(typeof(ECategoriasSoporte));
        foreach (string s in values)
        {
            this.plCategoria.items.Add(I18N.GetString("settings_soporte_" + s).ToUpper());
        }
        this.plCategoria.selection = this.plCategoria.items[0];
        this.inEmail.text = string.Empty;
        this.inAsunto.text = string.Empty;
        this.inDescripcion.text = string.Empty;
    }
	
	public void OnVolver()
	{
		StateManager.Instance.currentState = "GUIOpciones";
	}
	
    /// <summary>
    /// Same case-insensitive address pattern as the account screen's email check.
    /// </summary>
    public bool CheckEmail(string mail)
    {
        return System.Text.RegularExpressions.Regex.IsMatch(mail, @"^(?(\"")(\""[^\""]+?\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
    }

	/// <summary>
	/// The email is not trimmed here before the check. The selected category's localised label, not
	/// the enum name, is what goes into the ticket.
	/// </summary>
	public void OnAceptar()
	{
		Debug.Log("GUISoporte: OnAceptar ");
        if (!CheckEmail(this.inEmail.text))
            ColaMensajes.EncolarMensajeBasico(I18N.GetString("email_invalido_titulo"), I18N.GetString("email_invalido"));
        else
        {
            Debug.Log("GUISoporte: OnAceptar -> StartCoroutine");
            StartCoroutine(EnviarSoporte(inEmail.text, plCategoria.selection, inAsunto.text, inDescripcion.text));
        }
		
	}

    /// <summary>
    /// Returns "android" in every case; this becomes the ticket's set_tags value.
    /// </summary>
    private static string GetPlatform()
    {
        return "android";
    }

    private IEnumerator EnviarSoporte(string contacto, string incidencia, string asunto, string mensaje)
    {
        WWWForm wwwData = new WWWForm();
        
        string set_tags = GetPlatform();

        string zendesk_url = BALF_Settings.Instance.GetSoporteURL("http://helpdesk.example/requests/mobile_api/create/");

        wwwData.AddField("set_tags", WWW.EscapeURL(set_tags));

        // Placeholders {2} and {5} both receive the version string, and the stack trace starts on
        // its own line.
        string desc_format =
            "{0}\n\n" +
            " TIPO DE INCIDENCIA: {1}\n" +
            " NOMBRE DEL JUEGO: BeALegend-{2}\n" +
            " DEVICE UID: {3}\n" +
            " DEVICE TYPE: {4}\n" +
            " VERSION CLIENTE: {5}\n" +
            " IDIOMA: {6}\n" +
            " URL MASTER: {7}\n" +
            " IDUSUARIO: {8}\n" +
            "  NOMBREUSUARIO: {9}\n" +
            "  LAST_ERROR: {10}\n" +
            " LAST_UNITY_STACKTRACE: \n{11}\n" +
            " LAST_REQUEST: {12}\n" +
            " LAST_RESPONSE: {13}\n"
            ;
        string descripcion = string.Format(desc_format,
            mensaje,                    // {0} del usuario
            incidencia,                 // {1} del usuario
            BALF_Settings.Instance.GetVersionString(true),             // {2} del juego
            PlatformInfo.DeviceUUID,    // {3} del dispositivo
            SystemInfo.deviceName + " " + SystemInfo.deviceModel + " " + SystemInfo.operatingSystem, // {4} del dispositivo
            BALF_Settings.Instance.GetVersionString(true),                     // {5}    del cliente
            Config.ConfigActual.localizacion.idioma,    // {6}    del cliente
            ComunRed.ServerURL,                         // {7}    del cliente
            Config.ConfigActual.cuenta.idusuario,       // {8}    del cliente
            Config.ConfigActual.cuenta.nombreusuario,   // {9}    del cliente
            PlayerPrefs.GetString("SupportError", ""),  // {10}    del cliente (ultimo error)
            PlayerPrefs.GetString("SupportStack", ""),   // {11}   de la ultima excepcion
            PlayerPrefs.GetString("SupportRequest",""), // {12}   de la ultima peticion
            PlayerPrefs.GetString("SupportResponse","") // {13}   de la ultima respuesta
        );

        // The diagnostics are removed as soon as they are copied into the description, before the
        // request is sent.
        PlayerPrefs.DeleteKey("SupportError");
        PlayerPrefs.DeleteKey("SupportStack");
        PlayerPrefs.DeleteKey("SupportRequest");
        PlayerPrefs.DeleteKey("SupportResponse");

        wwwData.AddField("description", descripcion);
        wwwData.AddField("email", contacto);
        wwwData.AddField("subject", asunto);
        wwwData.AddField("via_id", 17);
        wwwData.AddField("commit", string.Empty);
        
        // Copies the form's own headers, such as its content type, and adds the Zendesk mobile API
        // marker.
        Hashtable headers = new Hashtable(wwwData.headers);
        headers.Add("X-Zendesk-Mobile-API", "1.0");
        
        WWW request = new WWW(zendesk_url, wwwData.data, headers);
        
        pnFullScreen.ShowLoading(true);

        // Polls once a second and stops early as soon as an error is reported.
        while (!request.isDone && string.IsNullOrEmpty(request.error))
            yield return new WaitForSeconds(1);

        pnFullScreen.ShowLoading(false);
        // Any non-empty reply is parsed as JSON; both a parse failure and a filled error field
        // show the generic send error.
        if (!string.IsNullOrEmpty(request.text))
        {
            try
            {
                RespuestaZendesk respuesta = JsonReader.Deserialize<RespuestaZendesk>(request.text);
                if (!string.IsNullOrEmpty(respuesta.error))
                    ColaMensajes.EncolarMensajeBasico(I18N.GetString("error_envio_soporte"));   // "Error enviando el soporte
                else
                {
                    ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("opciones_soporteenviado"));
                    OnVolver();
                }
            }
            catch (Exception ex)
            {
                ColaMensajes.EncolarMensajeBasico(I18N.GetString("error_envio_soporte"));   // "Error enviando el soporte
                PRINOTRADebug.LogWarning("Soporte: Error deseralizando respuesta " + ex.Message);
            }
        }
        else
        {
            PRINOTRADebug.LogWarning("Soporte: Error enviando el soporte " + request.error);
            ColaMensajes.EncolarMensajeBasico(request.error);
        }
    }

    /// <summary>
    /// On success returns to options; the error's message is queued in both cases.
    /// </summary>
    public void SoporteResuelto(ErrorRedBase error, string dummy)
	{
		if(error.isOK)
		{
			// OK
			OnVolver();
		}
		
		ColaMensajes.EncolarMensajeBasico(error.mensaje);
	}
}
