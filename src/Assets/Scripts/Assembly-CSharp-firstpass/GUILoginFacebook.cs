/*
 * Runs the Facebook sign-in state. FacebookLogin drives the manager's StartLogin enumerator. If
 * the status ends as LOGGED_IN, it sends the auth token and user id to
 * UtilidadesRedRegistro.GetLoginFacebook, with GetLoginFacebook as the callback. Otherwise, or
 * when Facebook is not supported, it returns to GUILoginSelect. On success the callback copies the
 * account, localization, config and initial data into Config and DatosJugador. It then installs
 * GUILogin.ServerStCallback and loads CreadorPersonaje for a new account or Home otherwise.
 */
using System.Collections;
using UnityEngine;

public class GUILoginFacebook : GUIEstadoBase
{
	/// <summary>
	/// Set true by FacebookDidNotLogin and FacebookSessionInvalidated, and false by
	/// FacebookSessionDidExtendToken.
	/// </summary>
	private bool FacebookLogout;

	private bool FacebookLoginDone;

	public override void BeginState()
	{
		base.BeginState();
		pnFullScreen.MostrarFondo();
		StartCoroutine(FacebookLogin());
	}

	private void GetLoginFacebook(ErrorRedBase error, UtilidadesRedConfig.ConfigInicialCompleta conf)
	{
		// A nonzero codigo means the server rejected the login. The screen goes back to the
		// selection state and the server's message is queued.
		if (error.codigo != 0)
		{
			StateManager.Instance.currentState = "GUILoginSelect";
			ColaMensajes.EncolarMensajeBasicoServer(error);
			return;
		}
		Debug.Log("Got Facebook login !");
		// A missing account only logs an error; the state is left as it is rather than going back
		// to selection.
		if (conf.status.cuenta == null)
		{
			PRINOTRADebug.LogError("Could not get account from login");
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
	}

	public IEnumerator FacebookLogin()
	{
		yield return new WaitForEndOfFrame();
		if (PRINOTRAFacebookManager.Supported)
		{
			PRINOTRAFacebookManager fb = MonoSingleton<PRINOTRAFacebookManager>.Instance;
			IEnumerator fb_login = fb.StartLogin(false, false);
			if (fb_login != null)
			{
				// The nested enumerator is stepped by hand so that each value it produces is
				// yielded to Unity. Its Current is yielded once before the first MoveNext.
				yield return fb_login.Current;
				while (fb_login.MoveNext())
				{
					yield return fb_login.Current;
				}
			}
			// This check runs once the enumerator is finished, or at once if StartLogin returned
			// null.
			if (fb.Status != PRINOTRAFacebookManager.AuthStatus.LOGGED_IN)
			{
				StateManager.Instance.currentState = "GUILoginSelect";
			}
			else
			{
				StartCoroutine(UtilidadesRedRegistro.GetLoginFacebook(fb.AuthToken, fb.UserId, GetLoginFacebook));
			}
		}
		else
		{
			StateManager.Instance.currentState = "GUILoginSelect";
		}
	}

	public void FacebookDidLogin()
	{
		Debug.Log("Facebook did login ...");
		FacebookLoginDone = true;
	}

	public void FacebookDidNotLogin()
	{
		Debug.Log("Facebook did not login ...");
		FacebookLogout = true;
	}

	public void FacebookSessionInvalidated()
	{
		FacebookLogout = true;
	}

	public void FacebookSessionDidExtendToken()
	{
		FacebookLogout = false;
	}
}
