/*
 * Loading state that runs before a visit to a fan's house. It reads the fan id that was saved in
 * PlayerPrefs and requests that fan's visit data while a full-screen loader is shown. On success
 * it passes the data to GUIPrincipalVisitas, places any existing gift and switches to that state.
 * On failure it queues the server message and loads the options level, with GUIFans stored as the
 * initial state.
 */
using UnityEngine;

public class GUIPreparandoVisita : GUIEstadoBase
{
    public GUIPrincipalVisitas Principal;
    public override void BeginState()
    {
        base.BeginState();
        if (DatosJugador.Jugador.inventario == null)
        {
            DatosJugador.ActualizarInventario();
        }
        // GetInt returns 0 when the key was never set.
        int idfan = PlayerPrefs.GetInt("idusuario_fan_visitar");
        StartCoroutine(UtilidadesRedFans.GetDatosFanVisita(idfan, Init));
        pnFullScreen.ShowLoading(true);
    }

    public void Init(ErrorRedBase err, DatosFanVisita datos)
    {
        if (err.isOK)
        {
            Principal.datosVisita = datos;
            if (datos.regalo != null)
            {
                Principal.SituarRegalo(datos.regalo);
            }
            StateManager.Instance.currentState = "GUIPrincipalVisitas";
        }
        else
        {
            ColaMensajes.EncolarMensajeBasicoServer(err);
            PlayerPrefs.SetString("StateManager_InitialState", "GUIFans");
            StateManager.Instance.LoadLevel("Opciones");
        }
        pnFullScreen.ShowLoading(false);
    }
}
