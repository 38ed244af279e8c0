/*
 * Signs in through GPlus using an Android Java plugin object. Awake takes that object from the
 * static "instance" field of the activity class. GPlusLogin calls Login, polls IsReady once per
 * frame until it is nonzero, then reads IsConnected. On failure it returns to GUILoginSelect; on
 * success it reads the token and user id and logs the id. GetLoginGPlus does the same
 * server-callback work as the Facebook screen: it fills Config and DatosJugador, installs
 * GUILogin.ServerStCallback, and loads CreadorPersonaje or Home.
 */
using System.Collections;
using UnityEngine;

public class GUILoginGPlus : GUIEstadoBase
{
	/// <summary>
	/// Set only on Android; on other platforms Awake returns early and this stays null.
	/// </summary>
	private AndroidJavaObject _plugin;

	public bool IsAvailable()
	{
		return false;
	}

	public override void Awake()
	{
		base.Awake();
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.elmerel.BeALegendFootball.GPlusActivity");
		_plugin = androidJavaClass.GetStatic<AndroidJavaObject>("instance");
	}

	public override void BeginState()
	{
		base.BeginState();
		pnFullScreen.MostrarFondo();
		StartCoroutine(GPlusLogin());
	}

	public IEnumerator GPlusLogin()
	{
		_plugin.Call("Login");
		// The do-while form lets at least one frame pass after Login before IsReady is first
		// polled.
		do
		{
			yield return new WaitForEndOfFrame();
		}
		while (_plugin.Call<int>("IsReady") == 0);
		// Only an IsConnected result of 1 counts as logged in.
		bool logedIn = _plugin.Call<int>("IsConnected") == 1;
		if (!logedIn)
		{
			Debug.LogWarning("GPlus: fallo el login, ¡abortamos!");
			StateManager.Instance.currentState = "GUILoginSelect";
			yield break;
		}
		string token = _plugin.Call<string>("GetToken");
		string uid = _plugin.Call<string>("GetUserId");
		Debug.Log("Conectado a gplus con userID=" + uid);
	}

	private void GetLoginGPlus(ErrorRedBase error, UtilidadesRedConfig.ConfigInicialCompleta conf)
	{
		if (error.codigo != 0)
		{
			StateManager.Instance.currentState = "GUILoginSelect";
			ColaMensajes.EncolarMensajeBasicoServer(error);
			return;
		}
		Debug.Log("Got Facebook login !");
		// When no account comes back, the method logs and returns without leaving the current
		// state.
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
}
