/*
 * Offers three ways to earn free shields as pages of a menu: a promo account link, a rewarded
 * video and an IronSource offerwall. A shared Aceptar button acts on whichever page is current.
 * ConfigurarWidgets fills the labels, sets each option's Activo from account state and ad
 * availability, attaches the IronSource handlers once and starts polling for a ready video.
 * OnAceptar hands off to OnPRINOTRA, OnVerVideo or OnTapjoy according to _paginaActual. A finished
 * video, whether reported by the Unity Ads result callback or the IronSource rewarded event,
 * reaches OnFinalizarVideoAd. That method asks the server for the reward and passes the reply to
 * OnSetRecompensa, which reports it and closes the panel.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections;
using GA;
using System;

public class GUIEscudosGratis : GUIPanelesFront
{
    #region Completado
    public GameObject BotonAceptar;
    public ElementoTiendaGratis BotonPRINOTRA;
    public ElementoTiendaGratis BotonVerVideo;
    public ElementoTiendaGratis BotonTapjoy;
    public UIPanelPageController menu;

    #endregion

    /// <summary>
    /// Blocks repeated taps on the promo option; it is set in OnPRINOTRA and cleared each time the
    /// panel is configured.
    /// </summary>
    bool _onPrinotra;

    /// <summary>
    /// Page index the Aceptar button acts on: 0 is promo, 1 is video and 2 is offerwall, as matched
    /// in both OnCambiar and OnAceptar.
    /// </summary>
    int _paginaActual;

    /// <summary>
    /// True while the IronSource handlers are attached, so ConfigurarWidgets adds them only once
    /// and OnCerrar removes them only once.
    /// </summary>
    bool _IronSourceConfigured;

    long _videoTimestamp;

    string item_key = "default";


    protected override void ConfigurarWidgets(MensajeGUI mensaje)
    {
        base.ConfigurarWidgets(mensaje);

        string strEscudosGratis = I18N.GetString("escudos_gratis_cantidad");
        // Shield count formatted as argument {0} into both promo labels.
        int prinotraEscudGratis = 70;

        // string.Format throws FormatException if the localized text holds a placeholder beyond
        // {0}; the label then falls back to the generic free-shields text in upper case.
        try
        {
            BotonPRINOTRA.LabelEscudos.text = string.Format(strEscudosGratis, prinotraEscudGratis);
        }
        catch (Exception ex)
        {
            PRINOTRADebug.LogWarning("GUIEscudosGratis: Error parseando cantidades " + ex.Message);
            BotonPRINOTRA.LabelEscudos.text = I18N.GetString("tienda_escudos_gratis").ToUpper();
        }

        // The promo option is offered only to anonymous accounts.
        BotonPRINOTRA.Activo = Config.Cuenta.isAnonimo;

        string strEscudosDesc = I18N.GetString("escudos_gratis_prinotra_desc");

        try
        {
            BotonPRINOTRA.LabelDescripcion.text = string.Format(strEscudosDesc, prinotraEscudGratis);
        }
        catch (Exception ex)
        {
            PRINOTRADebug.LogWarning("GUIEscudosGratis: Error parseando cantidades " + ex.Message);
            BotonPRINOTRA.LabelDescripcion.text = strEscudosDesc;
        }

        // The offerwall and video buttons start enabled only if IronSource reports content ready
        // right now; CheckVideoAvailable keeps the video button current afterwards.
        BotonTapjoy.Activo = IronSource.Agent.isOfferwallAvailable();
        BotonTapjoy.LabelEscudos.text = I18N.GetString("tienda_escudos_gratis").ToUpper();

        BotonVerVideo.Activo = IronSource.Agent.isRewardedVideoAvailable();
        BotonVerVideo.LabelEscudos.text = I18N.GetString("tienda_escudos_gratis").ToUpper();

        _onPrinotra = false;

        // Without this guard, a repeated opening would attach the same handlers twice, and each
        // callback would then run twice per event.
        if (!_IronSourceConfigured)
        {
            ///SUSCRIPCION A LOS EVENTOS DE IronSource
            _IronSourceConfigured = true;
            IronSourceEvents.onOfferwallOpenedEvent += OpenedOfferwall;
            IronSourceEvents.onOfferwallShowFailedEvent += FailedOfferwall;
            IronSourceEvents.onOfferwallClosedEvent += ClosedOfferwall;
            IronSourceEvents.onRewardedVideoAdRewardedEvent += IronSourceVideoRewardedCallback;
            IronSourceEvents.onRewardedVideoAdClosedEvent += IronSourceVideoClosedCallback;
        }

        StartCoroutine(CheckVideoAvailable());

        // Starts on the promo page; OnCambiar then shows Aceptar only if the promo option is
        // active.
        _paginaActual = 0;
        OnCambiar(0);
        menu.Reset();
    }

    /// <summary>
    /// Polls once per second while the coroutine runs, so the video button turns on when an ad
    /// becomes ready and off when none is.
    /// </summary>
    IEnumerator CheckVideoAvailable()
    {
        while (true)
        {
            if (IronSource.Agent.isRewardedVideoAvailable())
            {
                BotonVerVideo.Activo = true;
            }
            else
            {
                BotonVerVideo.Activo = false;
            }
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Se ejecuta cuando se cierra la ventana
    /// </summary>
    public override void OnCerrar()
    {
        // Detaches the handlers before the base close, so offerwall or video events arriving later
        // do not reach a closed panel; clearing the flag lets the next opening attach them again.
        if (_IronSourceConfigured)
        {
            _IronSourceConfigured = false;
            /// DESUSCRIPCION A LOS EVENTOS DE IronSource
            IronSourceEvents.onOfferwallOpenedEvent -= OpenedOfferwall;
            IronSourceEvents.onOfferwallShowFailedEvent -= FailedOfferwall;
            IronSourceEvents.onOfferwallClosedEvent -= ClosedOfferwall;
            IronSourceEvents.onRewardedVideoAdRewardedEvent -= IronSourceVideoRewardedCallback;
            IronSourceEvents.onRewardedVideoAdClosedEvent -= IronSourceVideoClosedCallback;
        }

        base.OnCerrar();
    }

    private void OnVerVideo()
    {
        // Disabling the button and hiding Aceptar before the ad shows stops a second tap from
        // requesting another video while one is playing.
        if (BotonVerVideo.Activo)
        {
            BotonVerVideo.Activo = false;
            NGUITools.SetActive(BotonAceptar, false);

            // Seconds since the Unix epoch in UTC, truncated by the cast; for example, 1000.9
            // elapsed seconds become 1000.
            System.TimeSpan diff = System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0);
            long currentTimestamp = (long)diff.TotalSeconds;
            _videoTimestamp = currentTimestamp;

            ShowOptions options = new ShowOptions { resultCallback = OnFinalizarVideoAd };
            PRINOTRAUnityAds.instance.ShowVideoRewardedAd(options);
        }
    }

    private void OnPRINOTRA()
    {
        // Jumps to the account options section, then closes this panel.
        if (!_onPrinotra)
        {
            _onPrinotra = true;
            Tip.GotoSeccion("Opciones", "GUIMiCuenta", "OnPromo");
            OnCerrar();
        }
    }

    private void OnTapjoy()
    {
        if (BotonTapjoy.Activo)
        {
            IronSource.Agent.showOfferwall();
        }
    }

    /// <summary>
    /// Shows Aceptar only when the chosen page's option is active; for example, page 1 with no
    /// video ready hides it. An index outside 0 to 2 leaves act true, so Aceptar is shown.
    /// </summary>
    private void OnCambiar(int pagina)
    {
        bool act = true;
        _paginaActual = pagina;
        switch (_paginaActual)
        {
            case 0: act = BotonPRINOTRA.Activo; break;
            case 1: act = BotonVerVideo.Activo; break;
            case 2: act = BotonTapjoy.Activo; break;
        }

        NGUITools.SetActive(BotonAceptar, act);
    }

    private void OnAceptar()
    {
        // Each case checks Activo again, because availability may have changed since the page was
        // chosen.
        switch (_paginaActual)
        {
            case 0: if (BotonPRINOTRA.Activo) OnPRINOTRA(); break;
            case 1: if (BotonVerVideo.Activo) OnVerVideo(); break;
            case 2: if (BotonTapjoy.Activo) OnTapjoy(); break;
        }
    }

    /// <summary>
    /// Only Finished claims a reward; Failed and Skipped only log analytics events.
    /// </summary>
    private void OnFinalizarVideoAd(ShowResult result)
    {
        switch (result)
        {
            //Video_Fallido_Escudos
            case ShowResult.Failed:
                GA.API.Design.NewEvent("Video:Fallido:Escudos");
                PRINOTRADebug.LogWarning("OnFinalizarVideoAd: Ad failed !");
                break;
            //Video_Terminado_Escudos
            case ShowResult.Finished:
                GA.API.Design.NewEvent("Video:Mostrado:Escudos");
                GA.API.Design.NewEvent("Video:Terminado:Escudos");

                // The loading overlay stays up until OnSetRecompensa receives the server reply.
                Padre.ShowLoading(true);
                System.TimeSpan diff = System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0);
                long currentTimestamp = (long)diff.TotalSeconds;
                // The claim sends item_key and the current epoch-second timestamp, computed the
                // same way as in OnVerVideo.
                StartCoroutine(UtilidadesRedCupones.SetRecompensaVideo(item_key, currentTimestamp, OnSetRecompensa));
                break;
            //Video_Saltado_Escudos
            case ShowResult.Skipped:
                GA.API.Design.NewEvent("Video:Mostrado:Escudos");
                GA.API.Design.NewEvent("Video:Saltado:Escudos");
                break;
        }
    }

    private void OnSetRecompensa(ErrorRedBase error, RecompensaMision recompensa)
    {
        // Hides the loading overlay shown in OnFinalizarVideoAd, whatever the outcome.
        Padre.ShowLoading(false);
        if (error.isOK)
        {
            ChartBoostWrapper.FetchVideo("None");
            GA.API.Design.NewEvent("Video:RecompensaOK:Escudos");

            // The success popup is queued only if localization holds a regalo_video_exito message;
            // the panel closes either way.
            ErrorRedBase msj = Config.Localizacion.GetMensaje("regalo_video_exito");

            if (msj != null)
            {
                ColaMensajes.EncolarMensajeObtencionesRecompensasGenerico(
                    recompensa,
                    msj.titulo,
                    msj.mensaje,
                    OnAceptarForm, msj.imagen
                    );
                OnCerrar();
            }
            else
            {
                OnCerrar();
            }
            // Logs one analytics event per reward type with a positive amount, carrying that
            // amount as its value.
            if (recompensa != null)
            {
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
            // Sent to every component under the state manager; DontRequireReceiver avoids an error
            // when no object handles DesactivarTelevision.
            StateManager.Instance.gameObject.BroadcastMessage("DesactivarTelevision", SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            // On a server error, the error is shown through the message queue and the panel
            // closes.
            GA.API.Design.NewEvent("Video:RecompensaFalla:Escudos");
            ColaMensajes.EncolarMensajeBasicoServer(error);
            OnCerrar();
        }
    }

    void OnAceptarForm(bool acc)
    {
    }

    #region IRON_SOURSE
    /// <summary>
    /// IronSource video events are mapped onto Unity Ads results so both ad paths share
    /// OnFinalizarVideoAd: a reward counts as Finished and a close counts as Skipped.
    /// </summary>
    private void IronSourceVideoRewardedCallback(IronSourcePlacement placement)
    {
        OnFinalizarVideoAd(ShowResult.Finished);
    }

    private void IronSourceVideoClosedCallback()
    {
        OnFinalizarVideoAd(ShowResult.Skipped);
    }

    private void OpenedOfferwall()
    {

    }

    /// <summary>
    /// A failed offerwall closes the panel, which also detaches these handlers.
    /// </summary>
    private void FailedOfferwall(IronSourceError desc)
    {
        PRINOTRADebug.LogWarning("GUIEscudosGratis: Offerwall failed " + desc.ToString());
        OnCerrar();
    }

    /// <summary>
    /// Closing the offerwall closes this panel too.
    /// </summary>
    private void ClosedOfferwall()
    {
        OnCerrar();
    }
    #endregion IRON_SOURSE
}
