/*
 * Username-and-password login screen. OnUser and OnPass store the typed text. OnLogin checks that
 * both are non-empty, swaps the form for the spinner, and starts UtilidadesRedRegistro.GetLogin
 * with RecibirLogin as the callback. RecibirLogin brings the form back and either shows the error
 * or fills Config and DatosJugador, installs GUILogin.ServerStCallback and loads the next scene.
 * OnCrearCuenta and OnLostPass open web pages built from the configured URLs.
 */
using UnityEngine;

public class GUILoginPRINOTRA : GUIEstadoBase
{
	public GameObject ContenedorLogin;

	public GameObject Spinner;

	/// <summary>
	/// True from the moment a login request starts until RecibirLogin ends it. While it is set,
	/// OnLogin, OnCrearCuenta, OnSalir and OnLostPass all do nothing.
	/// </summary>
	private bool _entrando;

	private string _user;

	private string _pass;

	public override void BeginState()
	{
		base.BeginState();
		pnFullScreen.MostrarFondo("fondocrearavatar");
		NGUITools.SetActive(ContenedorLogin, true);
		NGUITools.SetActive(Spinner, false);
	}

	private void RecibirLogin(ErrorRedBase error, UtilidadesRedConfig.ConfigInicialCompleta conf)
	{
		// The form is restored before the outcome is checked, so every result, error included,
		// leaves the user able to try again.
		NGUITools.SetActive(ContenedorLogin, true);
		NGUITools.SetActive(Spinner, false);
		if (error.codigo != 0)
		{
			// The server's text is shown under a fixed "ERROR" title.
			ColaMensajes.EncolarMensajeBasico("ERROR", error.mensaje);
		}
		else
		{
			if (conf.status.cuenta == null)
			{
				Debug.Log("¡He logado pero no me han dado cuenta!");
				// Cleared here because this return skips the reset at the end of the method.
				_entrando = false;
				return;
			}
			Config.ConfigActual.cuenta = conf.status.cuenta;
			Config.ActualizarVersionTesting();
			if (conf.status.localizacion != null)
			{
				Config.ConfigActual.localizacion = conf.status.localizacion;
			}
			if (conf.status.config != null)
			{
				Config.OverrideConfig(conf.status.config);
			}
			if (conf.datosiniciales != null)
			{
				DatosJugador.SetDatosIniciales(conf.datosiniciales);
			}
			ComunRed.ServerStatusCallback = GUILogin.ServerStCallback;
			if (Config.Cuenta.alta)
			{
				StateManager.Instance.LoadLevel("CreadorPersonaje");
			}
			else
			{
				StateManager.Instance.LoadLevel("Home");
			}
			// Runs after the scene load is requested. The localized reminder is queued only when
			// the ftbaccount credential exists and its validado flag is true.
			Config.DatosCuenta.Credencial credencial = Config.Cuenta.GetCredencial(Config.DatosCuenta.CredencialesConocidas.ftbaccount);
			if (credencial != null && credencial.validado)
			{
				ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("prinotra_recordatorio_validacion"));
			}
		}
		_entrando = false;
	}

	private void OnLogin()
	{
		if (!_entrando)
		{
			if (string.IsNullOrEmpty(_user))
			{
				// The username is checked first, so when both fields are empty only the username
				// message appears.
				ColaMensajes.EncolarMensajeBasico(I18N.GetString("login_usuario_vacio_titulo").ToUpper(), I18N.GetString("login_usuario_vacio"));
			}
			else if (string.IsNullOrEmpty(_pass))
			{
				ColaMensajes.EncolarMensajeBasico(I18N.GetString("login_pass_vacio_titulo").ToUpper(), I18N.GetString("login_pass_vacio"));
			}
			else
			{
				_entrando = true;
				NGUITools.SetActive(ContenedorLogin, false);
				NGUITools.SetActive(Spinner, true);
				// The third argument is passed as an empty string.
				StartCoroutine(UtilidadesRedRegistro.GetLogin(_user, _pass, string.Empty, RecibirLogin));
			}
		}
	}

	private void OnCrearCuenta()
	{
		if (!_entrando)
		{
			if (Config.ConfigActual != null)
			{
				// The result is the base URL plus the create path with identificador put into its
				// format slot. For example, a template "/c/{0}" with identificador "7" adds
				// "/c/7".
				string text = Config.Configuracion.URL_FTBACCOUNT + string.Format(Config.Configuracion.URL_FTBACCOUNT_CREATE, Config.Configuracion.identificador);
				Debug.Log("OnCrearCuenta. La URL es " + text);
				Application.OpenURL(text);
			}
			else
			{
				Debug.LogWarning("OnCreaCuenta: No hay config actual");
			}
		}
	}

	private void OnSalir()
	{
		if (!_entrando)
		{
			// Goes back to the method chooser; this is ignored while a request is running.
			StateManager.Instance.currentState = "GUILoginSelect";
		}
	}

	private void OnUser(string texto)
	{
		Debug.Log("Recibido usuario");
		_user = texto;
	}

	private void OnPass(string texto)
	{
		Debug.Log("Recibido pass");
		_pass = texto;
	}

	private void OnLostPass()
	{
		if (!_entrando)
		{
			if (Config.ConfigActual != null)
			{
				// The forgot-password path is added as it is, with nothing formatted into it.
				string url = Config.Configuracion.URL_FTBACCOUNT + Config.Configuracion.URL_FTBACCOUNT_FORGOT;
				Application.OpenURL(url);
			}
			else
			{
				Debug.LogWarning("OnLostPass: No hay config actual");
			}
		}
	}
}
