/*
 * Window that offers a rewarded video ad. BeginState prefetches a ChartBoost video and plays the
 * window's opening tweens. OnVerTrailer shows a Unity Ads rewarded ad. When the ad finishes,
 * analytics events are sent and the reward is claimed with the current Unix time; the reply shows
 * a reward message or an error. Closing plays the tweens in reverse and then returns to
 * GUIPrincipal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;


public class GUIVerTrailer : GUIEstadoBase
{
    public UITweener AnimacionVentana;
    public void OnCerrar()
    {
        // Stopping before starting keeps repeated close calls from running two closing coroutines.
        // It must be started by name so that the stop by name can match it.
        StopCoroutine("Cerrar");
        StartCoroutine("Cerrar");
    }

    public override void BeginState()
    {
        base.BeginState();

        ChartBoostWrapper.FetchVideo("None");
        UtilidadesNGUI.PlayAllTweensNoRec(AnimacionVentana.gameObject, true, true);
    }

    public override void EndState()
    {
        base.EndState();
    }

    public IEnumerator Cerrar()
    {
        // Waits for the number of seconds returned by PlayAllTweens for the reverse animation
        // before switching state.
        yield return new WaitForSeconds(UtilidadesNGUI.PlayAllTweens(AnimacionVentana.gameObject, false, true));

        StateManager.Instance.currentState = "GUIPrincipal";
    }

    public void OnVerTrailer()
    {
        ShowOptions videoAdShowOptions = new ShowOptions();
        videoAdShowOptions.resultCallback = OnFinalizarVideoAd;
        PRINOTRAUnityAds.instance.ShowVideoRewardedAd(videoAdShowOptions);
    }

    private void OnFinalizarVideoAd(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Failed:
                GA.API.Design.NewEvent("Video:Fallido:Escudos");
                PRINOTRADebug.LogWarning("OnFinalizarVideoAd: Ad failed !");
                break;
            case ShowResult.Finished:
                {
                    GA.API.Design.NewEvent("Video:Mostrado:Escudos");
                    GA.API.Design.NewEvent("Video:Terminado:Escudos");                    
                    pnFullScreen.ShowLoading(true);

                    // Seconds since 1970-01-01 UTC, truncated: 90.7 s becomes 90.
                    TimeSpan timeSpan = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0);
                    long timestamp = (long)(timeSpan.TotalSeconds);
                    _videoTimestamp = timestamp;

                    StartCoroutine(UtilidadesRedCupones.SetRecompensaVideo(item_key,
                                                                           timestamp,
                                                                           OnSetRecompensa));
                }
                break;
            // A skipped ad only records analytics; no reward is claimed.
            case ShowResult.Skipped:
                GA.API.Design.NewEvent("Video:Mostrado:Escudos");
                GA.API.Design.NewEvent("Video:Saltado:Escudos");
                break;
        }
    }
    /// <summary>
    /// The accept value is ignored, and the window closes either way.
    /// </summary>
    private void OnAceptarForm(bool acept)
    {
        OnCerrar();
    }

    private void OnSetRecompensa(ErrorRedBase error, RecompensaMision recompensa)
    {
        pnFullScreen.ShowLoading(false);
        if (error.isOK)
        {
            // On success another video is prefetched for the next view.
            ChartBoostWrapper.FetchVideo("None");
            GA.API.Design.NewEvent("Video:RecompensaOK:Escudos");
            // muestra el mensaje
            ErrorRedBase mensaje = Config.Localizacion.GetMensaje("regalo_video_exito");
            if (mensaje != null)
            {
                // Accepting the reward message closes the window through OnAceptarForm. Without a
                // localized message the window closes at once.
                ColaMensajes.EncolarMensajeObtencionesRecompensasGenerico(
                    recompensa,
                    mensaje.titulo,
                    mensaje.mensaje,
                    OnAceptarForm, mensaje.imagen, false);
            }
            else //si no ha tenido mensaje, salimos sin mas
            {
                OnCerrar();
            }
            if (recompensa != null)
            {

                // One analytics event is sent for each reward kind with a positive amount.
                if (recompensa.escudos > 0)
                {
                    GA.API.Design.NewEvent("EscudosGanados:VideoRecompensa", recompensa.escudos);
                }
                if (recompensa.creditos > 0)
                {
                    GA.API.Design.NewEvent("DineroGanado:VideoRecompensa", recompensa.creditos);
                }
                if (recompensa.tickets > 0)
                {
                    GA.API.Design.NewEvent("TicketsGanados:VideoRecompensa", recompensa.tickets);
                }
            }
            else
            {
                PRINOTRADebug.LogWarning("OnSetRecompensa: Recompensa == null !");
            }
            // Broadcast to the StateManager object and its children. DontRequireReceiver avoids an
            // error when no one handles it.
            StateManager.Instance.gameObject.BroadcastMessage("DesactivarTelevision", null, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            GA.API.Design.NewEvent("Video:RecompensaFalla:Escudos");
            // Accepting the error confirmation also closes the window.
            ColaMensajes.EncolarMensajeBasicoServerConfirmacion(error, OnAceptarForm);
        }
    }

    private string item_key = "default";

    /// <summary>
    /// Time of the last reward claim, set when a video finishes.
    /// </summary>
    long _videoTimestamp;

}
