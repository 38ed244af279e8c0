/*
 * Account-link screen: OnUser and OnPass store the typed credentials, OnLogin validates them and
 * sends them through UtilidadesRedRegistro.EnlazarCuentaPRINOTRA, and RecibirLogin handles the
 * reply. The _entrando flag marks a request in flight and blocks re-sending and leaving the screen
 * until the reply arrives.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class GUIEnlazarPRINOTRAAccount : GUIEstadoBase
{
	bool	_entrando;
	
	string _user;
	string _pass;
	
	public override void BeginState()
	{
		base.BeginState();
		
		pnFullScreen.MostrarFondo("fondocrearavatar");
	}
	
	private void RecibirLogin(ErrorRedBase error, Config.DatosCuenta.Credencial nuevaCredencial)
	{
		// The server message is queued for both outcomes; on success the new credential is saved
		// before returning to GUIMiCuenta.
		ColaMensajes.EncolarMensajeBasicoServer(error);
		
		if(error.isOK)
		{
			Config.Cuenta.ActualizarCredencial(nuevaCredencial);
			
			StateManager.Instance.currentState = "GUIMiCuenta";
		}
		// Cleared on any reply so that another attempt is allowed.
		_entrando = false;
	}
	
	public bool CheckEmail(string mail)
	{
		// A correct email should be in a format like "k@k.z"
    	return Regex.IsMatch(mail, @"^(?(\"")(\""[^\""]+?\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$", RegexOptions.IgnoreCase);
	}
	
	private void OnLogin()
	{
		// A bad email shows an error. A good email with no password, or one entered while a
		// request is pending, does nothing.
		if(!string.IsNullOrEmpty(_user) && CheckEmail(_user))
		{
			if(!_entrando && !string.IsNullOrEmpty(_pass))
			{
				_entrando = true;
				
				StartCoroutine( UtilidadesRedRegistro.EnlazarCuentaPRINOTRA(_user, _pass, string.Empty, RecibirLogin) );
			}
		}
		else
		{
			ColaMensajes.EncolarMensajeBasico(I18N.GetString("email_invalido_titulo"), I18N.GetString("email_invalido"));
			return;
		}
	}
	
	private void OnCrearCuenta()
	{
		if(!_entrando)
		{
			if(Config.ConfigActual != null)
			{
				// Base account URL plus the create path with the configured identifier filled in;
				// this runs only when ConfigActual is set, otherwise a warning is logged.
				string crear = Config.Configuracion.URL_FTBACCOUNT + string.Format(Config.Configuracion.URL_FTBACCOUNT_CREATE, Config.Configuracion.identificador);
				
				Debug.Log("OnCrearCuenta. La URL es "+crear);
				
				Application.OpenURL(crear);
			}
			else
			{
				Debug.LogWarning("OnCreaCuenta: No hay config actual");
			}
		}
	}
	
	private void OnSalir()
	{
		if(!_entrando)
		{
			StateManager.Instance.currentState = "GUIMiCuenta";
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
		if(!_entrando)
		{
			if(Config.ConfigActual != null)
			{
				// Opens the recovery page with the identifier as a query value, then moves to
				// GUILoginSelect.
				string recuperar = Config.Configuracion.URL_FTBACCOUNT + Config.Configuracion.URL_FTBACCOUNT_FORGOT + "?identidficador="+Config.Configuracion.identificador;
				
				Application.OpenURL(recuperar);
				StateManager.Instance.currentState = "GUILoginSelect";
			}
			else
			{
				Debug.LogWarning("OnLostPass: No hay config actual");
			}
		}
	}
}
