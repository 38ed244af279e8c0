/*
 * Decides where the player goes after the login screen opens. BeginState hides the background and
 * starts DecidirSalto, which waits one frame. If an account is already configured, it installs
 * ServerStCallback and loads CreadorPersonaje for a new account (alta) or Home otherwise; if not,
 * it switches to the GUILoginSelect state. ServerStCallback is the shared server-status handler
 * that every login path installs. It maps a status code to a scene, clears the ticket, images and
 * player data, and loads that scene.
 */
using UnityEngine;

public class GUILogin : GUIEstadoBase
{
	public static void ServerStCallback(int open, ComunRed.ServerStatusCode status, ErrorRedBase error)
	{
		// Status codes not listed leave text empty, so nothing is cleared and no scene is loaded.
		string text = string.Empty;
		switch (status)
		{
		case ComunRed.ServerStatusCode.OBSOLETE_VERSION:
		case ComunRed.ServerStatusCode.USER_BLOCKED:
		case ComunRed.ServerStatusCode.USER_IS_CHEATER:
		case ComunRed.ServerStatusCode.CLOSED_GAME:
		case ComunRed.ServerStatusCode.DISCONNECTED:
			text = "Preloader";
			break;
		case ComunRed.ServerStatusCode.NO_SECTION:
		case ComunRed.ServerStatusCode.DEVICE_UID_MISMATCH:
		case ComunRed.ServerStatusCode.USER_NOT_EXISTS:
			text = "Login";
			break;
		case ComunRed.ServerStatusCode.NEEDS_LOGIN:
		case ComunRed.ServerStatusCode.SESSION_CLOSED:
			PlayerPrefs.SetInt("BeALegend.StatusCode", -8);
			text = "FatalError";
			break;
		}
		if (!string.IsNullOrEmpty(text))
		{
			UtilidadesRedRegistro.TicketActual = null;
			ImageManager.ClearGameObject();
			DatosJugador.ClearDatosJugador();
			Application.LoadLevel(text);
		}
	}

	public override void Awake()
	{
		base.Awake();
		// Clearing the handler means no status code is routed to ServerStCallback until
		// DecidirSalto or a login screen installs it again.
		ComunRed.ServerStatusCallback = null;
	}

	public override void BeginState()
	{
		base.BeginState();
		pnFullScreen.OcultarFondo();
		StartCoroutine(DecidirSalto());
	}

	private System.Collections.IEnumerator DecidirSalto()
	{
		// The choice is made at the end of the frame, so BeginState finishes before any scene load
		// or state change.
		yield return new WaitForEndOfFrame();
		if (Config.Cuenta != null)
		{
			ComunRed.ServerStatusCallback = ServerStCallback;
			if (Config.Cuenta.alta)
			{
				StateManager.Instance.LoadLevelForced("CreadorPersonaje");
			}
			else
			{
				StateManager.Instance.LoadLevelForced("Home");
			}
		}
		else
		{
			Debug.Log("Selecciono login");
			StateManager.Instance.currentState = "GUILoginSelect";
		}
	}
}
