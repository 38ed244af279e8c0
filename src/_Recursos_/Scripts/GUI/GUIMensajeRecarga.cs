/*
 * Shows a popup that offers to refill tickets, energy or a locked race day, either by paying
 * shields or by watching a rewarded video. ConfigurarWidgets picks the cost, amount, texts, icons
 * and video zone from the recharge type, then starts a polling coroutine that shows the video icon
 * while an ad is ready. Watching goes through OnVerVideo and MostrarVideoCallback, and a finished
 * video asks the server for the reward, whose answer arrives in OnSetRecompensa. Paying,
 * cancelling and the reward path close the panel and notify the message's callbacks, passing
 * whether a video reward succeeded. A separate coroutine logs into Facebook and sends recharge
 * requests to friends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

    public class GUIMensajeRecarga : GUIPanelesFront
{
    /// <summary>
    /// Adds the cost label, the refill amount label and the small resource icon to the base message
    /// widgets.
    /// </summary>
    [System.Serializable]
    public class WidgetsRecarga : WidgetsMensajes
    {
        public UILabel lbCosteRecarga;
        public UILabel lbRecarga;
        public UITexture textureIconoRecarga;

    }

    /// <summary>
    /// The numeric values matter: the Facebook request path casts the type to int and sends it to
    /// the server.
    /// </summary>
    public enum eRecargables
    {
        TICKETS = 1,
        ENERGIA = 2,
        DIA = 3
    }

    //ZONAS DE VIDEO
    public static string EnergyZoneId = null;
    /// <summary>
    /// These are static, so they are shared by every panel instance; ConfigurarWidgets copies the
    /// one matching the recharge type into _idRecarga.
    /// </summary>
    public static string TicketsZoneId;
    public static string DayZoneId;

    [HideInInspector]
    public GUIMensajeRecarga.WidgetsRecarga widgetsMensajes;

    //CONFIGURACION MENSAJE
    [HideInInspector]
    public MensajeGUIRecarga mensajeRecarga;

    public UITweener TweenVentana;

    public GameObject IconoVideo;
    public UILabel LabelVerVideo;

    /// <summary>
    /// CosteRecarga is the shield price of the paid refill; CantidadARecargar is what a video
    /// grants, clamped to the free room below the maximum, and it also overwrites the server's
    /// reward amounts.
    /// </summary>
    int CosteRecarga;
    int CantidadARecargar;

    /// <summary>
    /// Zone names passed to the ChartBoost fetch and ready checks and to the server reward request;
    /// _zonaRecargaVideo holds the one chosen for the current type.
    /// </summary>
    string _zonaRecargaEnergia = "recharge_energy";
    string _zonaRecargaTickets = "recharge_tickets";
    string _zonaRecargaDias    = "recharge_days";
    string _zonaRecargaVideo;
    /// <summary>
    /// Appended to every analytics event name, e.g. "Video:Mostrado:Tickets".
    /// </summary>
    string _sufijoEventos = string.Empty;
    string _idRecarga = string.Empty;

    bool _reproduciendoVideo = false;
    /// <summary>
    /// True only after the server accepted a video reward; it is reported to callbackRecarga when
    /// the panel closes.
    /// </summary>
    bool _videoReproducidoOk = false;
    bool _videoDisponible    = false;
    long _videoTimestamp     = 0;
    bool _IronSourceConfigured = false;

    public class ContactoRequest
    {
        public string id;
        public int? fin;
    }

    /// <summary>
    /// Must run before the panel is used: every other handler relies on mensajeRecarga, the zone
    /// and the amounts set here.
    /// </summary>
    protected override void ConfigurarWidgets(MensajeGUI mensaje)
    {
        base.ConfigurarWidgets(mensaje);

        // The message has to be a MensajeGUIRecarga; otherwise this is null and the switch below
        // throws.
        mensajeRecarga = mensaje as MensajeGUIRecarga;

        string titulo = "titulo recarga";
        string cuerpo = "mensaje recarga";

        // Reset so a type not matched by the switch shows a cost of 0 instead of the previous one.
        CosteRecarga = 0;
        Jugador_Recursos recursos = DatosJugador.Jugador.recursos;

        switch (mensajeRecarga.tipoRecarga)
        {
            case eRecargables.TICKETS:
                

                CosteRecarga = Config.Configuracion.costerecargatickets;

                // When the config has no video refill section the video grants nothing.
                if(Config.ConfigActual.config.videosrecarga != null)
                {
                    CantidadARecargar = Config.ConfigActual.config.videosrecarga.tickets;
                }
                else
                {
                    CantidadARecargar = 0;
                }
                // Clamp example: 8 current, 10 maximum, 5 configured gives 8 + 5 > 10, so the
                // amount becomes 10 - 8 = 2.
                if (recursos.ticketsactual + CantidadARecargar > recursos.ticketsmaxima)
                {
                    CantidadARecargar = recursos.ticketsmaxima - recursos.ticketsactual;
                }


                titulo = I18N.GetString("mensaje_tickets_insuf_titulo").ToUpper();
                cuerpo = I18N.GetString("mensaje_tickets_insuf_cuerpo_video");

                // string.Format throws FormatException if the localized text has a bad
                // placeholder; the unformatted text is then kept.
                try
                {
                    string aux = string.Format(cuerpo, CantidadARecargar);
                    cuerpo = aux;
                }
                catch (Exception ex)
                {
                    PRINOTRADebug.LogWarning("GUIMensajeRecarga: Error de formato " + ex.Message);
                }
                // Runs with true from OnAceptarEscudos when shields suffice and with false from
                // OnCancelar.
                mensajeActual.callback = delegate(bool acept)
                {
                    if (acept)
                    {
                        DatosJugador.RecargarTickets();
                    }
                };

                _zonaRecargaVideo = _zonaRecargaTickets;
                _idRecarga        = TicketsZoneId;
                widgetsMensajes.TexturaIcono.mainTexture =  Resources.Load<Texture2D>("Texturas/Recarga/img_tickets_popup");
                widgetsMensajes.textureIconoRecarga.mainTexture = Resources.Load("Texturas/Recarga/x_tickets") as Texture2D;

                //Datos de los elementos comunes
                _sufijoEventos = "Tickets";
                break;

            case eRecargables.ENERGIA:

                CosteRecarga = Config.Configuracion.costerecargaenergia;

                if(Config.ConfigActual.config.videosrecarga != null)
                {
                    CantidadARecargar = Config.ConfigActual.config.videosrecarga.energia;
                }
                else
                {
                    CantidadARecargar = 0;
                }

                // Here recursos.energia is the energy maximum; the clamp works as for tickets.
                if (recursos.energiaactual + CantidadARecargar > recursos.energia)
                {
                    CantidadARecargar = recursos.energia - recursos.energiaactual;
                }


                titulo = I18N.GetString("mensaje_energia_insuf_titulo").ToUpper();
                cuerpo = I18N.GetString("mensaje_energia_insuf_cuerpo_video");

                try
                {
                    string aux = string.Format(cuerpo,CantidadARecargar);
                    cuerpo = aux;
                }
                catch (Exception ex)
                {
                    PRINOTRADebug.LogWarning("GUIMensajeRecarga: Error de formato " + ex.Message);
                }

                mensajeActual.callback = delegate(bool acept)
                {
                    if (acept)
                    {
                        DatosJugador.RecargarEnergia();
                    }
                };
                _zonaRecargaVideo = _zonaRecargaEnergia;
                _idRecarga = EnergyZoneId;
                widgetsMensajes.TexturaIcono.mainTexture =  Resources.Load<Texture2D>("Texturas/Recarga/img_energia_popup");
                widgetsMensajes.textureIconoRecarga.mainTexture = Resources.Load("Texturas/Recarga/x_energia") as Texture2D;

                //DATOS COMUNES
                _sufijoEventos = "Energia";
                break;

            case eRecargables.DIA:

                // The day unlock grants no amount, so the amount label is hidden below and the
                // body is not formatted; no callback is assigned, so mensajeActual.callback keeps
                // whatever it already held.
                CosteRecarga = Config.Configuracion.costedesbloqueodiacarrera;
                CantidadARecargar = 0;

                titulo = I18N.GetString("mensaje_recarga_dia_titulo").ToUpper();
                cuerpo = I18N.GetString("mensaje_recarga_dia_cuerpo");
                _zonaRecargaVideo = _zonaRecargaDias;
                _idRecarga        = DayZoneId;

                

                widgetsMensajes.TexturaIcono.mainTexture = Resources.Load<Texture2D>("Texturas/Recarga/img_trabajos_popup");
                widgetsMensajes.textureIconoRecarga.mainTexture = Resources.Load("Texturas/Recarga/x_trabajos") as Texture2D;
                _sufijoEventos = "DiaCarrera";
                break;
        }


        // Cleared so a reward from an earlier showing of this panel is not reported again.
        _videoReproducidoOk = false;

        // Prefetches a ChartBoost video for the chosen zone so that VideoReady can later turn
        // true.
        ChartBoostWrapper.FetchVideo(_zonaRecargaVideo);

        widgetsMensajes.lbTitulo.text = titulo.ToUpper();
        widgetsMensajes.lbMensaje.text = cuerpo;

        widgetsMensajes.lbCosteRecarga.text = CosteRecarga.ToString();
        widgetsMensajes.lbRecarga.text = CantidadARecargar.ToString();

        // Hidden when the amount is 0, e.g. for the day unlock or when the resource is already
        // full.
        NGUITools.SetActive(widgetsMensajes.lbRecarga.gameObject, CantidadARecargar != 0);

        // The loop was started by name, so stopping it by name first keeps reconfiguration from
        // running two loops at once.
        StopCoroutine("ActualizarVideoDisponible");
        StartCoroutine("ActualizarVideoDisponible");
    }

    private bool GetVideoDisponible()
    {
        bool available = false;
        // Either provider is enough; the IronSource check takes no zone, only the ChartBoost one
        // is zone-specific.
        available = IronSource.Agent.isRewardedVideoAvailable() || ChartBoostWrapper.VideoReady(_zonaRecargaVideo);
        return available;
    }

    /// <summary>
    /// Polls every 0.1 seconds until stopped by name; MostrarVideoCallback stops it and only
    /// ConfigurarWidgets starts it again.
    /// </summary>
    private IEnumerator ActualizarVideoDisponible()
    {
        while (true)
        {
            _videoDisponible = GetVideoDisponible();
            if (_videoDisponible)
            {
                NGUITools.SetActive(IconoVideo, true);
                LabelVerVideo.text = I18N.GetString("gratis").ToUpper();
            }
            else
            {
                NGUITools.SetActive(IconoVideo, false);
                LabelVerVideo.text = I18N.GetString("continuar").ToUpper();
            }

            yield return new WaitForSeconds(0.1f);

        }
    }
    
    /// <summary>
    /// The panel closes first; with too few shields the buy-shields message is queued and the type
    /// callback is skipped, but callbackRecarga still gets true as its first argument.
    /// </summary>
    public void OnAceptarEscudos()
    {
        OnCerrar();

        if (DatosJugador.Jugador.recursos.escudos < CosteRecarga)
        {
            ColaMensajes.EncolarMensajeCompraEscudos();
        }
        else
        {
            if (mensajeActual.callback != null)
            {
                mensajeActual.callback(true);
            }
        }

        if(mensajeRecarga.callbackRecarga != null)
        {
            mensajeRecarga.callbackRecarga(true,_videoReproducidoOk);
        }
    }

    /// <summary>
    /// Loops until the Facebook login is resolved, then opens the request dialog and sends the
    /// chosen friends to the server with the recharge type.
    /// </summary>
    IEnumerator OnAceptarFBRutina()
    {
        if (PRINOTRAFacebookManager.Supported)
        {
            PRINOTRAFacebookManager fb = PRINOTRAFacebookManager.Instance;

            Config.DatosCuenta.Credencial datosfacebook = Config.Cuenta.GetCredencial(Config.DatosCuenta.CredencialesConocidas.facebook);

            bool resueltofb = false;
            bool forceRelog = false;
            do
            {
                if (fb.IsSessionValid)
                {
                    if (!fb.UserInfoAvailable)
                    {
                        fb.RequestUserInfo();
                    }

                    // Waits frame by frame until the user info either arrives or fails.
                    while (!fb.UserInfoAvailable && !fb.UserInfoFailed)
                    {
                        yield return new WaitForEndOfFrame();
                    }

                    if (!fb.UserInfoAvailable)
                    {
                        OnCancelar();
                        yield break;
                    }

                    Debug.Log("Ya estabamos logados a facebook");
                    // A stored Facebook credential that belongs to another user re-queues the
                    // matching recharge popup and logs out.
                    if (datosfacebook != null && datosfacebook.id != fb.UserId)
                    {
                        ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("alerta_cancelar_relogin_facebook_recargas"));
                        if (mensajeRecarga.tipoRecarga == eRecargables.ENERGIA)
                        {
                            ColaMensajes.EncolarMensajeRecargaEnergia();

                        }
                        else
                        {
                            ColaMensajes.EncolarMensajeRecargaTickets();
                        }
                        fb.Logout();

                        OnCancelar();
                        resueltofb = true;
                        // The login check below runs in the same pass, so a session that is no
                        // longer valid is logged in again with forceRelog set.
                        forceRelog = true;
                    }
                    else
                    {
                        resueltofb = true;
                    }
                }

                if (!fb.IsSessionValid)
                {
                    Debug.Log("Solicitamos login en facebook.");
                    IEnumerator fb_login = fb.StartLogin(false, forceRelog);
                    if (fb_login != null)
                    {
                        // Drives the login enumerator inside this coroutine, yielding each value
                        // it produces until it ends.
                        do
                        {
                            yield return fb_login.Current;
                        } while (fb_login.MoveNext());
                    }

                    if (fb.Status != PRINOTRAFacebookManager.AuthStatus.LOGGED_IN)
                    {
                        OnCancelar();
                        resueltofb = true;
                    }

                }

            } while (!resueltofb);

            fb.ShowRequestDialog(delegate(bool success, string datos)
            {
                if (success)
                {
                    if (!string.IsNullOrEmpty(datos))
                    {
                        StartCoroutine(UtilidadesRedMail.NuevasSolicitudesRecarga(datos, fb.AuthToken, fb.UserId,
                            (int)mensajeRecarga.tipoRecarga, delegate(ErrorRedBase error,Config.DatosCuenta.Credencial nuevaCredencial)
                        {
                            if (!error.isOK)
                            {
                                ColaMensajes.EncolarMensajeBasicoServer(error);

                                // On error code -11 the Facebook session is also dropped, so the
                                // next attempt logs in again.
                                if (error.codigo == -11)
                                {
                                    fb.Logout();
                                }
                            }
                            else
                            {
                                ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("recarga_solicitudmandada"));
                                GA.API.Design.NewEvent("RecargaFacebook:Solicitar:" + mensajeRecarga.tipoRecarga);
                                if (nuevaCredencial != null)
                                    Config.Cuenta.ActualizarCredencial(nuevaCredencial);
                            }
                        }));
                    }
                }
            });
        }
        else
        {
            ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("recarga_facebookinsoportado"));
        }
        // Reached on both branches, so the panel closes right away while the dialog and server
        // replies arrive later.
        OnCancelar();
    }

    /// <summary>
    /// The Facebook button plays a rewarded video instead of starting the Facebook routine.
    /// </summary>
    public void OnAceptarFacebook()
    {
       OnVerVideo();
    }

    /// <summary>
    /// Shared close path for the cancel button, the reward handler and the Facebook routine;
    /// callbackRecarga gets _videoReproducidoOk in both arguments, so after a rewarded video it
    /// sees (true, true).
    /// </summary>
    public void OnCancelar()
    {
        OnCerrar();

        if (mensajeActual.callback != null)
        {
            mensajeActual.callback(false);
        }

        if(mensajeRecarga.callbackRecarga != null)
        {
            mensajeRecarga.callbackRecarga(_videoReproducidoOk, _videoReproducidoOk);
        }
        StopCoroutine("UpdateRestanteEnergia");
        StopCoroutine("UpdateRestanteTickets");
        StopCoroutine("OnAceptarFBRutina");
    }

    public void OnVerVideo()
    {

        long requestTime = ComunRed.LastRequestTime;
        // Seconds since the Unix epoch, truncated; e.g. 90.7 seconds after it gives 90.
        System.TimeSpan diff = System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0);
        long time = (long)diff.TotalSeconds;
        _videoTimestamp = time;

        ShowOptions options = new ShowOptions();

        // Only the result callback is set; the outcome is handled in MostrarVideoCallback.
        options.resultCallback = MostrarVideoCallback;

        PRINOTRAUnityAds.instance.ShowVideoRewardedAd(options);
        

    }

    private void MostrarVideoCallback(ShowResult result)
    {

        // Recomputed at the result, and this value is the one sent to the server with the reward
        // request.
        long requestTime = ComunRed.LastRequestTime;
        System.TimeSpan diff = System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0);
        long time = (long)diff.TotalSeconds;
        _videoTimestamp = time;

        _reproduciendoVideo = false;

        // Fetches the next ChartBoost video so another one can be ready later.
        ChartBoostWrapper.FetchVideo(_zonaRecargaVideo);

        // Polling stops here, so the icon and label keep their last state.
        StopCoroutine("ActualizarVideoDisponible");
        switch (result)
        {
            case ShowResult.Failed:
                GA.API.Design.NewEvent("Video:Fallido:" + _sufijoEventos);
                PRINOTRADebug.LogWarning("OnFinalizarVideoAd: Ad failed !");
                break;
            // Only a finished video asks the server for the reward; failed and skipped videos just
            // log events and leave the panel open.
            case ShowResult.Finished:
                GA.API.Design.NewEvent("Video:Mostrado:" + _sufijoEventos);
                GA.API.Design.NewEvent("Video:Terminado:" + _sufijoEventos);
                // The loading indicator stays on until OnSetRecompensa hides it.
                Padre.ShowLoading(true);
                StartCoroutine(UtilidadesRedCupones.SetRecompensaVideo(_zonaRecargaVideo,time, OnSetRecompensa));
                break;
            case ShowResult.Skipped:
                GA.API.Design.NewEvent("Video:Mostrado:" + _sufijoEventos);
                GA.API.Design.NewEvent("Video:Saltado:" + _sufijoEventos);
                break;
        }
       
    }

    /// <summary>
    /// Receives the server's reply to the video reward request and closes the panel in every
    /// branch.
    /// </summary>
    void OnSetRecompensa(ErrorRedBase error, RecompensaMision recompensa)
    {
        Padre.ShowLoading(false);
        if (error.isOK)
        {
            _videoReproducidoOk = true;
            // Amounts above zero are replaced by the locally clamped amount, e.g. a server reward
            // of 5 tickets with room for 2 is shown and logged as 2.
            if (recompensa != null && recompensa.tickets > 0)
            {
                recompensa.tickets = CantidadARecargar;
            }
            if (recompensa != null && recompensa.energia > 0)
            {
                recompensa.energia = CantidadARecargar;
            }


            GA.API.Design.NewEvent("Video:RecompensaOK:" + _sufijoEventos);
            ErrorRedBase msg = Config.Localizacion.GetMensaje("regalo_video_exito");
            if (msg != null)
            {
                // The generic reward popup is only queued when no callbackRecarga is set.
                if (mensajeRecarga.callbackRecarga == null)
                {
                    ColaMensajes.EncolarMensajeObtencionesRecompensasGenerico(recompensa, msg.titulo, msg.mensaje, null, msg.imagen, false);
                }
                OnCancelar();

            }
            else
            {
                OnCancelar();
            }

            // Analytics are sent after the panel is closed; the day unlock logs a single event
            // without amounts.
            if (recompensa != null)
            {
                if (mensajeRecarga.tipoRecarga == eRecargables.DIA)
                {
                    GA.API.Design.NewEvent("DiasGanados:VideoRecompensa");
                }
                else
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
            } else
            {
                PRINOTRADebug.LogWarning("OnSetRecompensa: Recompensa == null !");
            }
        }
        else
        {
            GA.API.Design.NewEvent("Video:RecompensaFalla:" + _sufijoEventos);
            // Shows the server's error with a confirmation message before closing.
            ColaMensajes.EncolarMensajeBasicoServerConfirmacion(error, null);
            OnCancelar();
        }
    }

    /// <summary>
    /// Sets the easing for the next play: after opening (Forward) the closing uses EaseIn, after
    /// closing the opening uses BounceIn.
    /// </summary>
    void OnAnimacionVentanaTerminada()
    {
        if (TweenVentana.direction == AnimationOrTween.Direction.Forward)
        {
            TweenVentana.method = UITweener.Method.EaseIn;
        }
        else
        {
            TweenVentana.method = UITweener.Method.BounceIn;
        }
    }
}
