/*
 * Runs the account screen, which has three panels: account data, settings and linked accounts.
 * ActivarBloque shows exactly one of them at a time. When an account is loaded, opening any panel
 * refills its widgets from the global Config.Cuenta through ConfigurarComponentesLocalizables and
 * ShowComun. Logout and the email and Facebook linking run as coroutines that show the full-screen
 * loading indicator, and their callbacks report errors through ColaMensajes. Logout and opening
 * the external account page first ask for confirmation through ColaMensajes with a bool callback,
 * so their real work happens only in OnRealmenteLogout and OnRealmenteMiCuentaPRINOTRA.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using PRINOTRA;

public class GUIMiCuenta : GUIEstadoBase 
{
	public UILabel lbNombre;
	public UILabel lbId; 
	public UILabel lbCodigo;
	public GameObject goCodigo;
    public UILabel lbDorsalPosicion;
	public UILabel lbIdioma;
	public UILabel lbCerrarSesion;
	
	public UICheckbox cbSonido;
	public UICheckbox cbMusica;
	
	public GameObject bloquePromoPRINOTRAAccount;
	public GameObject bloqueCuentaPRINOTRAAccount;
	public UILabel lbPremioEscudosPRINOTRA;
	
	public GameObject bloqueLoginFacebook;
	public GameObject bloqueCuentaFacebook;
	public UILabel lbCuentaFacebookActual;
	public UILabel lbPremioEscudosFB;

    public GameObject bloqueAgregarEmail;
    public GameObject bloqueCuentaEmail;
    public UILabel lbPremioEscudosEmail;
    public GameObject bloqueAvisoNoValidado;
    public GameObject bloqueCambiarEmail;
    public GameObject bloqueMostrarEmail;
    public UILabel lbCuentaEmailActual;
    public UIInput tbEmailNuevo;
    public UIInput tbEmailCambio;

    public GameObject bloqueMisDatos;
    public GameObject bloqueAjustes;
    public GameObject bloqueMisCuentas;
	
	/// <summary>
	/// Set by OnIdiomaChange from the selector result, and its locale is what the language change
	/// request sends.
	/// </summary>
	private Idioma idiomatemp;
	
	public override void BeginState()
	{
		base.BeginState();
		
		// The linked-accounts panel is shown first, and its refresh also fills the data and
		// settings labels, so those panels are filled before they are first opened.
		OnMisCuentas();
        CheckForRedirection();
	}
	
	private void ConfigurarComponentesLocalizables()
	{
		this.lbDorsalPosicion.text = I18N.GetString(Config.Cuenta.codigoposicion).ToUpper();
        // Anonymous accounts get the delete-account text instead of log-out, and OnLogout makes
        // the same choice for its confirmation message.
        this.lbCerrarSesion.text = I18N.GetString(Config.ConfigActual.cuenta.isAnonimo ? "settings_borrarcuenta" : "settings_cerrarsesion").ToUpper();
		
		Idioma idioma = Config.Configuracion.GetIdiomaActual();
		
		if(idioma != null)
			this.lbIdioma.text = idioma.ToString().ToUpper();
		else this.lbIdioma.text = string.Empty;
		
		// A missing key defaults to 1, so sound shows as on until OnToggleEfectos stores 0.
		this.cbSonido.isChecked = PlayerPrefs.GetInt("volumen_sonidos", 1) > 0;
		
		// Where music is unsupported the checkbox is hidden instead of showing a state that cannot
		// be changed.
		if(MonoSingleton<MusicManager>.Instance.IsSupported)
			this.cbMusica.isChecked = MonoSingleton<MusicManager>.Instance.MusicEnabled;
		else NGUITools.SetActive(cbMusica.gameObject, false);
		
		ShowComun();
		
	}
	
	public void ShowComun()
	{
		this.lbNombre.text = Config.Cuenta.nombreusuario;
		this.lbId.text = Config.Cuenta.idusuario;
		this.lbCodigo.text = Config.Cuenta.codigosocio;
		// The member code block is visible only while the fans subsection is unlocked.
		NGUITools.SetActive(this.goCodigo, BloqueoSubsecciones.CheckPermitido(BloqueoSubsecciones.SeccionesBloqueables.fans));
	}
	
	public void OnVolver()
	{
		StateManager.Instance.currentState = "GUIOpciones";
	}
	
	/// <summary>
	/// Exactly one of the three panels stays active, and passing any other object hides all three.
	/// </summary>
	private void ActivarBloque(GameObject bloque)
	{
		NGUITools.SetActive(this.bloqueMisDatos, bloque == this.bloqueMisDatos);
		NGUITools.SetActive(this.bloqueAjustes, bloque == this.bloqueAjustes);
		NGUITools.SetActive(this.bloqueMisCuentas, bloque == this.bloqueMisCuentas);
	}
	
	public void OnMisDatos()
	{
		ActivarBloque(this.bloqueMisDatos);
		
		if(Config.Cuenta != null)
			ConfigurarComponentesLocalizables();
	}
	
	public void OnAjustes()
	{
		ActivarBloque(this.bloqueAjustes);
		
		if(Config.Cuenta != null)
			ConfigurarComponentesLocalizables();
	}
	
	public void OnMisCuentas()
	{
		ActivarBloque(this.bloqueMisCuentas);
		
		if(Config.Cuenta != null)
		{
			// Each credential section shows either the link prompt (no credential) or the
			// linked-account view, and its reward label is filled in both cases.
			Config.DatosCuenta.Credencial dcftb = Config.Cuenta.GetCredencial(Config.DatosCuenta.CredencialesConocidas.ftbaccount);
			NGUITools.SetActive(this.bloquePromoPRINOTRAAccount, dcftb == null);
			NGUITools.SetActive(this.bloqueCuentaPRINOTRAAccount, dcftb != null);
			this.lbPremioEscudosPRINOTRA.text = string.Format(I18N.GetString("settings_escudosmiscuentas"), Config.Configuracion.GetPremioCredencial(Config.DatosCuenta.CredencialesConocidas.ftbaccount).escudos).ToUpper();
			
			Config.DatosCuenta.Credencial dcfb = Config.Cuenta.GetCredencial(Config.DatosCuenta.CredencialesConocidas.facebook);
			NGUITools.SetActive(this.bloqueLoginFacebook, dcfb == null);
			NGUITools.SetActive(this.bloqueCuentaFacebook, dcfb != null);
			if(dcfb != null)
			{
				// The name arrives through a callback, so the label keeps its previous text until
				// that callback runs.
				MonoSingleton<PRINOTRAFacebookManager>.Instance.GetFullName(dcfb.id, delegate(string nombre)
					{
						this.lbCuentaFacebookActual.text = nombre;
					});
			}
			this.lbPremioEscudosFB.text = string.Format(I18N.GetString("settings_escudosmiscuentas"), Config.Configuracion.GetPremioCredencial(Config.DatosCuenta.CredencialesConocidas.facebook).escudos).ToUpper();

            // Email uses GetCredencialData, so a record can exist while CredencialPoseida() is
            // false, and the flags below combine these states.
            Config.DatosCuenta.Credencial dci = Config.Cuenta.GetCredencialData(Config.DatosCuenta.CredencialesConocidas.email);
            // A pending reward keeps the add prompt up even when a record exists. For example, a
            // record with recompensapendiente true, owned and not validated shows the add block,
            // the not-validated notice and the address, and hides the account block and the change
            // field.
            NGUITools.SetActive(this.bloqueAgregarEmail, dci == null || dci.recompensapendiente);
            NGUITools.SetActive(this.bloqueCuentaEmail, dci != null && !dci.recompensapendiente);
            NGUITools.SetActive(this.bloqueAvisoNoValidado, dci != null && dci.CredencialPoseida() && !dci.validado);
            NGUITools.SetActive(this.bloqueCambiarEmail, dci != null && !dci.CredencialPoseida());
            NGUITools.SetActive(this.bloqueMostrarEmail, dci != null && dci.CredencialPoseida());
            this.tbEmailNuevo.defaultText = I18N.GetString("settings_soporte_escribemail").ToUpper();
            // Prefills both inputs and the label with the current address, so OnAgregarEmail reads
            // it unchanged if the user does not edit it.
            if (dci != null && dci.CredencialPoseida())
            {
                this.tbEmailCambio.text = dci.id;
                this.lbCuentaEmailActual.text = dci.id;
                this.tbEmailNuevo.text = dci.id;
            }
            this.lbPremioEscudosEmail.text = string.Format(I18N.GetString("settings_escudosmiscuentas"), Config.Configuracion.GetPremioCredencial(Config.DatosCuenta.CredencialesConocidas.email).escudos).ToUpper();
			ConfigurarComponentesLocalizables();
        }
    }

    /// <summary>
    /// Swaps the read-only address for the editable field, and the next OnMisCuentas refresh sets
    /// both back from the credential state.
    /// </summary>
    public void OnCambiarEmail()
    {
        NGUITools.SetActive(this.bloqueCambiarEmail, true);
        NGUITools.SetActive(this.bloqueMostrarEmail, false);
    }

    public void OnLogout()
	{
        // The actual logout waits for OnRealmenteLogout to receive true from the confirmation
        // dialog.
        ColaMensajes.EncolarMensajeBasicoServerConfirmacion(Config.Localizacion.GetMensaje(Config.ConfigActual.cuenta.isAnonimo ? "settings_borrarcuenta" : "settings_cerrarsesion"),
            OnRealmenteLogout);
    }
	
	public void OnRealmenteLogout(bool aceptar)
	{
		if(!aceptar)
			return;
		
		// The loading indicator stays up until the LogOut callback hides it, which it does on both
		// success and error.
		StartCoroutine(UtilidadesRedRegistro.LogOut(LogOut));
		pnFullScreen.ShowLoading(true);
	}
	
	public void OnBorrarCache()
	{
		// Deletes every PlayerPrefs key, including volumen_sonidos and the Logout flag, then
		// clears Unity's download cache and the image cache.
		PlayerPrefs.DeleteAll();
        Caching.ClearCache();
		ImageManager.Instance.ClearCache(true);
	}

	public void LogOut(ErrorRedBase error, Config.DatosLocalizacion localizacion)
	{
		if(!error.isOK)
			ColaMensajes.EncolarMensajeBasicoServer(error);
		else
		{
			// On success, queued messages and the cached account and player data are cleared,
			// third-party sessions are closed, and the Login scene is loaded with a Logout flag of
			// 1 in PlayerPrefs.
			ColaMensajes.Vaciar();
			Config.ClearDatosCuenta();
			DatosJugador.ClearDatosJugador();
			PRINOTRAFacebookManager facebook = MonoSingleton<PRINOTRAFacebookManager>.Instance;
			if(PRINOTRAFacebookManager.Supported)
				facebook.Logout();
			PRINOTRATwitterManager twitter = MonoSingleton<PRINOTRATwitterManager>.Instance;
			if(twitter.IsLoggedIn)
				twitter.Logout();

			PlayerPrefs.SetInt("Logout", 1);
			StateManager.Instance.LoadLevel("Login");
			UtilidadesRedRegistro.TicketActual = null;
			MonoSingleton<WorldCup>.Instance.ClearData();
			// The returned localisation replaces the current one only when the server sent one.
			if(localizacion != null) Config.ConfigActual.localizacion = localizacion;
		}
		
		pnFullScreen.ShowLoading(false);
	}

	public void OnAbrirSelectorIdiomas()
	{
		List<object> opciones = new List<object>();
		Config.Configuracion.idiomas.ForEach(delegate(Idioma obj) { opciones.Add(obj); });

        ColaMensajes.EncolarMensajeSelector(opciones, Config.Configuracion.GetIdiomaActual(), OnIdiomaChange);
	}
	
	/// <summary>
	/// Applies the result only when it differs from the current language, then relocalises the
	/// whole UI, refreshes this screen's labels and replaces player data with the initial data
	/// returned for that language.
	/// </summary>
	public void OnCambiadoIdioma(ErrorRedBase error, UtilidadesRedConfig.DatosCambioIdioma datos)
	{
		if(!error.isOK)
			ColaMensajes.EncolarMensajeBasicoServer(error);
		else if(datos.localizacion != null && datos.localizacion.idioma != Config.ConfigActual.localizacion.idioma)
		{
			Config.ConfigActual.localizacion = datos.localizacion;
			UII18N.LocalizeAll();
			if(Config.Cuenta != null)
				ConfigurarComponentesLocalizables();
			DatosJugador.ClearDatosJugador();
            
            DatosJugador.SetDatosIniciales(datos.iniciales);
		}
	}
	
	/// <summary>
	/// The cast holds because OnAbrirSelectorIdiomas filled the options only with Idioma objects.
	/// </summary>
	public void OnIdiomaChange(object seleccionado)
    {
		idiomatemp = (Idioma)seleccionado;
		
		StartCoroutine(UtilidadesRedConfig.CambiarIdioma(idiomatemp.locale, OnCambiadoIdioma));
	}
	
	public void OnMiCuentaPRINOTRA()
	{
		// The prompt is offered only when the help link is configured, while the URL opened after
		// acceptance is built from the two account URL parts.
		if(!string.IsNullOrEmpty(Config.Configuracion.enlacesayuda.ayudaurl))
		{
			ColaMensajes.EncolarMensajeBasicoServerConfirmacion(Config.Localizacion.GetMensaje("confirmacion_iraftbmicuenta"),
                                                                OnRealmenteMiCuentaPRINOTRA);
        }
	}

	public void OnRealmenteMiCuentaPRINOTRA(bool aceptado)
	{
		if(aceptado)
		{
			string urlmicuenta = Config.Configuracion.URL_FTBACCOUNT + Config.Configuracion.URL_FTBACCOUNT_MYACCOUNT;
			Application.OpenURL(urlmicuenta);
		}
	}
	
	/// <summary>
	/// Finds a child by name under the checkbox and sets its sprite alpha, which is how the
	/// CheckOFF overlay is shown or hidden.
	/// </summary>
	private void SetSpriteAlpha(GameObject obj, string name, float alpha)
	{
		obj.transform.Find(name).GetComponent<UISprite>().alpha = alpha;
	}
	
	public void OnToggleEfectos(bool check)
	{
		// Checked sets the volume to 1, stores 1 and hides the OFF overlay (alpha 0), and
		// unchecked reverses all three.
		if(check)
		{
			PlayerPrefs.SetInt("volumen_sonidos", 1);
			NGUITools.soundVolume = 1f;
			SetSpriteAlpha(cbSonido.gameObject, "CheckOFF", 0f);
		}
		else
		{
			NGUITools.soundVolume = 0f;
			PlayerPrefs.SetInt("volumen_sonidos", 0);
			SetSpriteAlpha(cbSonido.gameObject, "CheckOFF", 1f);
		}
	}
	
	public void OnToggleMusica(bool check)
	{
		if(check)
		{
			MonoSingleton<MusicManager>.Instance.MusicEnabled = true;
			SetSpriteAlpha(cbMusica.gameObject, "CheckOFF", 0f);
		}
		else
		{
			MonoSingleton<MusicManager>.Instance.MusicEnabled = false;
			SetSpriteAlpha(cbMusica.gameObject, "CheckOFF", 1f);
		}
	}
	
	public void OnAgregarPRINOTRA()
	{
		StateManager.Instance.currentState = "GUIEnlazarPRINOTRAAccount";
	}
	
	public void OnAgregarFacebook()
	{
        Debug.Log("OnAgregarFacebook");
        StartCoroutine(LoginFacebook());
    }

    public bool CheckEmail(string mail)
    {
        // The match is case-insensitive. The part before @ is either a quoted string or characters
        // that start and end with a letter or digit and have no two dots in a row. The domain is
        // either a bracketed four-number address or dotted labels ending in a 2 to 17 character
        // suffix.
        return System.Text.RegularExpressions.Regex.IsMatch(mail, @"^(?(\"")(\""[^\""]+?\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
    }

    public void OnAgregarEmail()
    {
        Config.DatosCuenta.Credencial dcemail = Config.Cuenta.GetCredencialData(Config.DatosCuenta.CredencialesConocidas.email);
        
        string mail = string.Empty;

        // With a linked address and no pending reward the edit field is read, otherwise the add
        // field is, so a user still owed the reward types into the add field.
        if(dcemail != null && !dcemail.recompensapendiente)
            mail = this.tbEmailCambio.text;
        else mail = this.tbEmailNuevo.text;

        mail = mail.Trim();

        // Whitespace is trimmed first, so an input of only spaces becomes empty and is reported as
        // invalid without reaching the pattern.
        if (string.IsNullOrEmpty(mail) || !CheckEmail(mail))
            ColaMensajes.EncolarMensajeBasico(I18N.GetString("email_invalido_titulo"), I18N.GetString("email_invalido"));
        else if(dcemail != null && dcemail.validado && mail.Equals(dcemail.id, System.StringComparison.OrdinalIgnoreCase))
            ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("aviso_settings_mismoemail"));
        else
        {
            pnFullScreen.ShowLoading(true);
            StartCoroutine(UtilidadesRedRegistro.EnlazarEmail(mail, delegate(ErrorRedBase error, Config.DatosCuenta.Credencial nuevaCredencial)
                {
                    pnFullScreen.ShowLoading(false);
                    // The server result message is queued on success as well, and the panel is
                    // refreshed whatever the outcome.
                    ColaMensajes.EncolarMensajeBasicoServer(error);
                    if(error.isOK && nuevaCredencial != null)
                        Config.Cuenta.ActualizarCredencial(nuevaCredencial);
                    OnMisCuentas();
                }));
        }
    }

    private IEnumerator LoginFacebook()
    {
        Debug.Log("LoginFacebook");
        pnFullScreen.ShowLoading(true);

        Config.DatosCuenta.Credencial datosfacebook = Config.Cuenta.GetCredencial(Config.DatosCuenta.CredencialesConocidas.facebook);

        // Linking proceeds only when no Facebook credential exists and Facebook is supported,
        // otherwise the panel is just refreshed.
        if(datosfacebook == null && PRINOTRAFacebookManager.Supported)
        {
            Debug.Log("datosfacebook null");
            var fb = MonoSingleton<PRINOTRAFacebookManager>.Instance;
            if(!fb.IsSessionValid)
            {
                Debug.Log("Sesion invalida");
                // The login enumerator is stepped here by hand, yielding each step, so the login
                // runs across frames inside this coroutine.
                var fb_login = fb.StartLogin(false, true);

                if(fb_login != null)
                {
                    Debug.Log("fb_login no es null");
                    do
                    {
                        yield return fb_login.Current;
                        Debug.Log("DoWhile Login");
                    }
                    while(fb_login.MoveNext());
                }

                // Any status other than logged-in after the login steps counts as a cancel or
                // failure, so the indicator is removed and nothing is sent.
                if(fb.Status != PRINOTRAFacebookManager.AuthStatus.LOGGED_IN)
                {
                    Debug.Log("Llegado este punto, o ha cancelado o le ha salido un error de facebook, abortamos");
                    pnFullScreen.ShowLoading(false);
                    yield break;
                }
            }

            Debug.Log("Obtenemos userinfo");
            if(!fb.UserInfoAvailable)
                fb.RequestUserInfo();

            // Waits frame by frame until user info either arrives or fails, with no time limit.
            while(!fb.UserInfoAvailable && !fb.UserInfoFailed)
                yield return new WaitForEndOfFrame();

            if(!fb.UserInfoAvailable)
            {
                pnFullScreen.ShowLoading(false);
                yield break;
            }

            Debug.Log("Mandamos los datos al servidor");
            StartCoroutine(UtilidadesRedRegistro.EnlazarCuentaFacebook(
                fb.AuthToken,
                fb.UserId,
                delegate(ErrorRedBase error, Config.DatosCuenta.Credencial nuevaCredencial) {
                    pnFullScreen.ShowLoading(false);
                    if(!error.isOK)
                    {
                        ColaMensajes.EncolarMensajeBasicoServer(error);
                        Debug.Log("StartCoroutine enlazar, error");
                        // Only error code -11 also closes the Facebook session, and other errors
                        // leave it open.
                        if(error.codigo == -11)
                            fb.Logout();
                    }
                    else
                    {
                        Debug.Log("Me guardo los nuevos credenciales que haya recibido");
                        if(nuevaCredencial != null)
                            Config.Cuenta.ActualizarCredencial(nuevaCredencial);
                        
                        OnMisCuentas();
                    }
                }));
        }
        else
        {
            Debug.Log("Ya tengo facebook, no deberia haber llegado aqui");
            OnMisCuentas();
            pnFullScreen.ShowLoading(false);
        }
    }

}
