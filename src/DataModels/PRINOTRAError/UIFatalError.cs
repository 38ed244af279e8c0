/*
 * A fatal error screen. At Start, when a message label is assigned, it stops the music and turns
 * the stored server status code into a localized message. It falls back to English text when a key
 * is missing and shows the maintenance image for a closed game. It then deletes the stored error
 * keys, and the retry label is set in every case. Reboot clears account and player data, logs out
 * of Facebook when a session is valid, destroys the objects tagged Player and singleton, sets the
 * Crashed flag and loads the Preloader scene.
 */
using UnityEngine;

public class UIFatalError : MonoBehaviour
{
    public UILabel lbReintentar;
	public UILabel lbMensaje;
	public UITexture spImagen;
	public Texture2D imagenDefault;
	public Texture2D imagenMantenimiento;

    private bool _rebooting;

    void Awake()
    {
    }

    void Start()
    {
        if ( lbMensaje != null )
		{
			MonoSingleton<MusicManager>.Instance.StopBackgroundMusic();
			MonoSingleton<MusicManager>.Instance.ForceStop();
			
			// A missing status code reads as 0 and, unless 0 matches a listed code, gets the
			// generic connection message.
			ComunRed.ServerStatusCode err = (ComunRed.ServerStatusCode)PlayerPrefs.GetInt("BeALegend.StatusCode", 0);
			
			switch ( err )
			{
                // Both codes share the other-device message.
                case ComunRed.ServerStatusCode.NEEDS_LOGIN:
                case ComunRed.ServerStatusCode.SESSION_CLOSED:
                    {
                        // Each message uses the localized string only when its key exists, so the
                        // screen still has readable text without it.
                        lbMensaje.text = I18N.ExisteCadena("aviso_otro_usuario") ? I18N.GetString("aviso_otro_usuario") : "A SESSION WAS STARTED WITH YOUR ACCOUNT IN ANOTHER DEVICE. PLEASE LOGOUT AND TRY AGAIN";						
                    } break;
				case ComunRed.ServerStatusCode.CLOSED_GAME:
					{
						lbMensaje.text = I18N.ExisteCadena("aviso_servidor_mantenimiento") ? I18N.GetString("aviso_servidor_mantenimiento") : "SERVER UNDER MAINTENANCE. PLEASE TRY AGAIN LATER";
						// Only the closed-game case swaps in the maintenance image; the other
						// cases keep the image already set on spImagen.
						spImagen.mainTexture = imagenMantenimiento;
					} break;
				default:
					{
						lbMensaje.text = I18N.ExisteCadena("aviso_error_servidor") ? I18N.GetString("aviso_error_servidor") : "SERVER CONNECTION LOST. CHECK YOUR INTERNET CONECTION AND TRY AGAIN.";
					} break;
			}

            // Deleted after reading, so a later visit to this screen does not show the same error
            // again.
            PlayerPrefs.DeleteKey("PRINOTRADebug.FatalError");
            PlayerPrefs.DeleteKey("BeALegend.StatusCode");
		}
		
		lbReintentar.text = I18N.ExisteCadena("aviso_error_reintentar") ? I18N.GetString("aviso_error_reintentar") : "RETRY";
	}

    void Reboot()
    {
        // The flag stops a second call, such as a double press, from running the teardown and the
        // scene load twice.
        if (!_rebooting)
        {
            _rebooting = true;
            Config.ClearDatosCuenta();
			DatosJugador.ClearDatosJugador();
            Config.ConfigActual = null;

            PRINOTRAFacebookManager fb = PRINOTRAFacebookManager.Instance;
            if (PRINOTRAFacebookManager.Supported && fb.IsSessionValid)
            {
                fb.Logout();
            }
            // Objects tagged Player and singleton are destroyed so none of them carry over into
            // the Preloader scene load.
            GameObject[] jugadores = GameObject.FindGameObjectsWithTag("Player");
            foreach (GameObject unJugador in jugadores)
            {
                Destroy(unJugador);
            }
            GameObject[] singletons = GameObject.FindGameObjectsWithTag("singleton");
            foreach (GameObject unSingleton in singletons)
            {
                Destroy(unSingleton);
            }

            // The flag is stored in PlayerPrefs, so it is still set after the scene change.
            PlayerPrefs.SetInt("Crashed", 1);

            StateManager.Instance.LoadLevel("Preloader");
        }
    }
}
