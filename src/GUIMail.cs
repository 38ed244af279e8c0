/*
 * Shows the player's mailbox, either as regular messages (all of them or one category) or as
 * recharge requests and deliveries, rebuilding a grid of prefab items each time the view changes.
 * BeginState picks the first view: the recharge list when recharge messages exist, otherwise a
 * mail category chosen by unread counts, and the recharge list again when there is no mail at all.
 * Each row's MensajeMailController calls back into OnAbrirMail or OnCheckMail. The opened message
 * is kept in mensajeEnProceso for deletion and navigation, and checked recharge ids build up until
 * OnAceptarRecargas sends them. Server calls run as coroutines behind a full-screen loading
 * indicator, and their callbacks update the player's local mail data and redraw the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUIMail : GUIEstadoBase
{
    public UITweener AnimacionVentana;
    public GameObject PrefabMail;
    public UIGrid gListadoMails;
    public UIPanel pListadoMails;
    public WidgetsCartaMail cartaEmergente;
    public WidgetsPanelIzquierdo panelIzquierdo;
    public GameObject btnAtras;
    public GameObject btnBorrarTodo;
    public GameObject btnBorrarMensaje;
    public GameObject lbSinMensajes;
    
    public GameObject btnsRecarga;

    /// <summary>
    /// Null means no category filter: ConfigurarComponentesListaMail then lists every message, the
    /// left-panel marker moves to the recharge position, and OnBorrarTodos passes null on to the
    /// server call.
    /// </summary>
    private CategoriasMensajesMail? CategoriaActual;
    /// <summary>
    /// The regular message last opened with OnAbrirMail; OnBorrarMensaje and OnIrA act on it, and
    /// it is set to null after a successful delete.
    /// </summary>
    private MensajeMail mensajeEnProceso;

    /// <summary>
    /// Ids of checked recharge messages in the Solicitud stage; OnCheckMail keeps the list free of
    /// duplicates.
    /// </summary>
    private List<string> idsSolicitudes;
    /// <summary>
    /// Ids of checked recharge messages in the Entrega stage; both lists are recreated in
    /// BeginState and cleared after a successful acceptance.
    /// </summary>
    private List<string> idsRecogidas;
    
    public override void BeginState ()
    {
        base.BeginState();

        // Resets the filter and the checked ids on every entry, so nothing carries over from an
        // earlier visit to this screen.
        CategoriaActual = null;
        idsRecogidas = new List<string>();
        idsSolicitudes = new List<string>();

        NGUITools.SetActive(cartaEmergente.Carta.gameObject, false);
        NGUITools.SetActive(btnAtras, false);
        NGUITools.SetActive(btnBorrarTodo, true);
        NGUITools.SetActive(btnBorrarMensaje, false);

        // Recharge messages take priority over regular mail, whatever the unread counts are.
        if (DatosJugador.Jugador.mensajesMail.GetCuentaMensajesRecarga() > 0)
        {
            ConfigurarComponentesListaRecargas();
        }
        else if (DatosJugador.Jugador.mensajesMail.GetCuentaMensajes() > 0)
        {
            // Unread challenges win over unread notifications, then any challenges, then
            // notifications; for example, with 0 unread Retos and 2 unread notifications, the
            // Notificacion category opens.
            if (DatosJugador.Jugador.mensajesMail.GetCuentaMensajesSinLeer(CategoriasMensajesMail.Retos) > 0)
            {
                CategoriaActual = CategoriasMensajesMail.Retos;
                ConfigurarComponentesListaMail();
            }
            else if(DatosJugador.Jugador.mensajesMail.GetCuentaMensajesSinLeer(CategoriasMensajesMail.Notificacion) > 0)
            {
                CategoriaActual = CategoriasMensajesMail.Notificacion;
                ConfigurarComponentesListaMail();
            }
            else if(DatosJugador.Jugador.mensajesMail.GetCuentaMensajes(CategoriasMensajesMail.Retos) > 0)
            {
                CategoriaActual = CategoriasMensajesMail.Retos;
                ConfigurarComponentesListaMail();
            }
            else
            {
                CategoriaActual = CategoriasMensajesMail.Notificacion;
                ConfigurarComponentesListaMail();
            }
        }
        else
        {
            ConfigurarComponentesListaRecargas();
        }


    }
     
    /// <summary>
    /// Destroys the current rows, creates one row per message in listaFiltrada, then refreshes the
    /// three counters and the marker; recargas chooses which Asignar overload receives each
    /// message.
    /// </summary>
    public void ConfigurarComponentes(List<MensajeMailBasico> listaFiltrada, bool recargas)
    {
        // The child rows are collected first and destroyed afterwards, so the transform being
        // enumerated is not changed mid-loop; DestroyImmediate removes them before the new rows
        // are added.
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in gListadoMails.gameObject.transform)
        {
            children.Add(child.gameObject);
        }
        children.ForEach(child => DestroyImmediate(child.gameObject));
        gListadoMails.repositionNow = true;

        // Sorts the caller's list in place, smallest FechaSpan first; both callers pass a fresh
        // copy, so the player's stored lists keep their order.
        listaFiltrada.Sort((a,b)=> a.FechaSpan.CompareTo(b.FechaSpan));

        foreach (MensajeMailBasico msg in listaFiltrada)
        {
            GameObject item = NGUITools.AddChild(gListadoMails.gameObject, PrefabMail);
            item.name = msg.id.ToString();

            MensajeMailController mail = item.GetComponent<MensajeMailController>();
            // The as cast gives null when the message is not of the expected subtype, so recargas
            // must match what the list holds.
            if (recargas)
                mail.Asignar(msg as MensajeMailRecarga);
            else
                mail.Asignar(msg as MensajeMail);

            mail.Controlador = this;
        }

        gListadoMails.repositionNow = true;

        // Hides every state-dependent control; the calling list method then turns back on the ones
        // that apply.
        NGUITools.SetActive(this.lbSinMensajes, false);
        NGUITools.SetActive(btnBorrarTodo, false);
        NGUITools.SetActive(btnBorrarMensaje, false);
        NGUITools.SetActive(btnAtras, false);

        // Notification badges count only unread messages, while challenge and recharge badges
        // count all messages; a count of zero blanks the label and hides the bubble.
        int cuentaNotificaciones = DatosJugador.Jugador.mensajesMail.GetCuentaMensajesSinLeer(CategoriasMensajesMail.Notificacion);
        panelIzquierdo.lbMensajesNotifiaciones.text = cuentaNotificaciones > 0 ? cuentaNotificaciones.ToString() : string.Empty;
        NGUITools.SetActive(panelIzquierdo.BurbujaNotificaciones, cuentaNotificaciones > 0);

        int cuentaRetos = DatosJugador.Jugador.mensajesMail.GetCuentaMensajes(CategoriasMensajesMail.Retos);
        panelIzquierdo.lbMensajesRetos.text = cuentaRetos > 0 ? cuentaRetos.ToString() : string.Empty;
        NGUITools.SetActive(panelIzquierdo.BurbujaRetos, cuentaRetos > 0);

        int cuentaRecargas = DatosJugador.Jugador.mensajesMail.GetCuentaMensajesRecarga();
        panelIzquierdo.lbMensajesRecargas.text = cuentaRecargas > 0 ? cuentaRecargas.ToString() : string.Empty;
        NGUITools.SetActive(panelIzquierdo.BurbujaRecargas, cuentaRecargas > 0);
        
        // The marker tweens from where it is now to the recharge slot when recargas is true or no
        // category is set, and otherwise to the Notificacion or Retos slot; Reset and PlayForward
        // restart the tween each time.
        panelIzquierdo.twMarcador.from = panelIzquierdo.twMarcador.transform.localPosition;
        panelIzquierdo.twMarcador.to = recargas ?
            panelIzquierdo.PosicionRecargas.transform.localPosition :
            (CategoriaActual != null ? CategoriaActual.Value == CategoriasMensajesMail.Notificacion ?
            this.panelIzquierdo.PosicionNotificaciones.transform.localPosition :
            this.panelIzquierdo.PosicionRetos.transform.localPosition :
                this.panelIzquierdo.PosicionRecargas.transform.localPosition);
        panelIzquierdo.twMarcador.Reset();
        panelIzquierdo.twMarcador.PlayForward();
    }

    public void ConfigurarComponentesListaMail()
    {
        List<MensajeMailBasico> listaFiltrada = new List<MensajeMailBasico>();

        // Copies the category's messages, or all of them when no filter is set, into a list of the
        // base type so that ConfigurarComponentes can sort them without reordering the stored
        // list.
        var x = (CategoriaActual != null) ? DatosJugador.Jugador.mensajesMail.GetMensajesCategoria(CategoriaActual.Value) : DatosJugador.Jugador.mensajesMail.mensajes;
        x.ForEach(obj => {
            listaFiltrada.Add(obj);
        });

        ConfigurarComponentes(listaFiltrada, false);
        // Shown after ConfigurarComponentes has hidden everything: the empty label when there are
        // no rows, otherwise the delete-all button.
        NGUITools.SetActive(lbSinMensajes, listaFiltrada.Count == 0);
        NGUITools.SetActive(btnBorrarTodo, !(listaFiltrada.Count == 0));
        NGUITools.SetActive(btnsRecarga, false);
    }

    public void ConfigurarComponentesListaRecargas()
    {
        List<MensajeMailBasico> listaFiltrada = new List<MensajeMailBasico>();
        
        DatosJugador.Jugador.mensajesMail.mensajesrecarga.ForEach(obj => {
            listaFiltrada.Add(obj);
        });

        ConfigurarComponentes(listaFiltrada,true);
        NGUITools.SetActive(lbSinMensajes, listaFiltrada.Count == 0);
        NGUITools.SetActive(btnBorrarTodo, false);
        // Recharge action buttons appear only when at least one recharge message is listed;
        // delete-all is never offered here.
        NGUITools.SetActive(btnsRecarga, !(listaFiltrada.Count == 0));
    }


    #region Eventos GUI Basicos
    public void OnFiltrarTodos()
    {
        CategoriaActual = null;
        ConfigurarComponentesListaMail();
    }
    public void OnFiltrarRetos()
    {
        CategoriaActual = CategoriasMensajesMail.Retos;
        ConfigurarComponentesListaMail();
    }

    public void OnFiltrarNotificaciones()
    {
        CategoriaActual = CategoriasMensajesMail.Notificacion;
        ConfigurarComponentesListaMail();
    }

    public void OnFiltrarRecargas()
    {
        // Clears the filter so that a later regular-mail rebuild lists every message.
        CategoriaActual = null;
        ConfigurarComponentesListaRecargas();
    }


    public void OnCerrar()
    {
        // Returns to the main state and toggles the window tween, then detaches its event
        // receiver.
        StateManager.Instance.currentState = "GUIPrincipal";
        AnimacionVentana.Toggle();
        AnimacionVentana.eventReceiver = null;
    }

    #endregion


    #region Eventos Mensaje Carta

    /// <summary>
    /// Opens the popup card for a regular message, swaps delete-all for delete-one, and fills the
    /// card from the row.
    /// </summary>
    public void OnAbrirMail(MensajeMailController mensaje)
    {
        NGUITools.SetActive(cartaEmergente.Carta.gameObject, true);
        NGUITools.SetActive(btnAtras, true);
        cartaEmergente.Carta.PlayForward();
        NGUITools.SetActive(btnBorrarTodo, false);
        NGUITools.SetActive(btnBorrarMensaje, true);
        
        mensaje.Asignar(cartaEmergente);

        // Only regular messages reach this method, because recharge rows route their clicks to
        // OnCheckMail.
        mensajeEnProceso = mensaje.msg as MensajeMail;

        // The read flag is set locally before the server call, and OnLeidoAceptado does nothing
        // with the response.
        if (!mensajeEnProceso.leido)
        {
            mensajeEnProceso.leido = true;
            StartCoroutine(UtilidadesRedMail.SetMailLeido(mensajeEnProceso,OnLeidoAceptado));
        }
    }

    /// <summary>
    /// Adds or removes the message id in the list for its stage; the Contains checks mean that
    /// repeated checks or unchecks leave each list unchanged.
    /// </summary>
    public void OnCheckMail(MensajeMailController mensaje, bool check)
    {
        MensajeMailRecarga recarga = mensaje.msg as MensajeMailRecarga;
        if (recarga.etapa == MensajeMailRecarga.EEtapasMailRecarga.Solicitud)
        {
            if (check &&!idsSolicitudes.Contains(recarga.id))
                idsSolicitudes.Add(recarga.id);
            if (!check && idsSolicitudes.Contains(recarga.id))
                idsSolicitudes.Remove(recarga.id); 
        }
        else if (recarga.etapa == MensajeMailRecarga.EEtapasMailRecarga.Entrega)
        {
            if (check && !idsRecogidas.Contains(recarga.id))
                idsRecogidas.Add(recarga.id);
            if (!check && idsRecogidas.Contains(recarga.id))
                idsRecogidas.Remove(recarga.id);
        }        
    }

    public void OnLeidoAceptado(ErrorRedBase error,string dummy)
    {

    }
    #endregion


    
    #region Eventos
    /// <summary>
    /// Reverses the card tween and rebuilds the regular list, so a message that was just read now
    /// shows its read state.
    /// </summary>
    public void OnCerrarMail()
    {
        cartaEmergente.Carta.PlayReverse();
        NGUITools.SetActive(btnAtras, false);
        NGUITools.SetActive(btnBorrarTodo, true);
        NGUITools.SetActive(btnBorrarMensaje, false);
        ConfigurarComponentesListaMail();
    }
    public void OnIntentoBorrarMensaje()
    {
        // Shows a confirmation dialog; OnBorrarMensaje receives the user's answer.
        ColaMensajes.EncolarMensajeConfirmacion(I18N.GetString("confirmacionborradomensajemail"), string.Empty, OnBorrarMensaje);
    }

    public void OnBorrarMensaje(bool aceptado)
    {
        if (aceptado)
        {
            // The loading overlay stays up until OnMensajeBorrado runs.
            StartCoroutine(UtilidadesRedMail.BorrarMensaje(mensajeEnProceso,OnMensajeBorrado));
            pnFullScreen.ShowLoading(true);
        }
    }

    /// <summary>
    /// On failure, the server error is queued and the card stays open; on success, the message is
    /// removed locally and the card closes. The overlay is hidden in both cases.
    /// </summary>
    public void OnMensajeBorrado(ErrorRedBase error,string dummy)
    {
        if (!error.isOK)
        {
            ColaMensajes.EncolarMensajeBasicoServer(error);
        }
        else
        {
            DatosJugador.Jugador.mensajesMail.mensajes.Remove(mensajeEnProceso);
            mensajeEnProceso = null;
            OnCerrarMail();
        }

        pnFullScreen.ShowLoading(false);
    }

    public void OnIntentoBorrarTodos()
    {
        ColaMensajes.EncolarMensajeConfirmacion(I18N.GetString("confirmacionborradotodomensajemail"), string.Empty, OnBorrarTodos);
    }

    public void OnBorrarTodos(bool aceptado)
    {
        if (aceptado)
        {
            // Sends CategoriaActual as it stands, which is null when no filter is active.
            StartCoroutine(UtilidadesRedMail.BorrarTodos(CategoriaActual, OnTodosBorrados));
            pnFullScreen.ShowLoading(true);
        }
    }

    public void OnTodosBorrados(ErrorRedBase error,string dummy)
    {
        if (!error.isOK)
        {
            ColaMensajes.EncolarMensajeBasicoServer(error);
        }
        else
        {
            // Drops the local messages for the same category, then clears the filter and redraws
            // all remaining mail.
            DatosJugador.Jugador.mensajesMail.Remove(CategoriaActual);
            OnFiltrarTodos();
        }
        pnFullScreen.ShowLoading(false);
    }

    public void OnIrA()
    {
        // Passes true so OnCambiarSeccion treats the action as accepted and navigates.
        mensajeEnProceso.OnCambiarSeccion(true);       
    }

    public void OnAceptarRecargas()
    {
        // Nothing is sent when no recharge row is checked.
        if (idsRecogidas.Count > 0 ||idsSolicitudes.Count > 0)
        {
            pnFullScreen.ShowLoading(true);
            StartCoroutine(UtilidadesRedMail.AceptarSolicitudesRecarga(idsSolicitudes,idsRecogidas,OnAceptadasSolicitudes));
        }

        
    }

    public void OnAceptadasSolicitudes(ErrorRedBase error, string dummy)
    {
        // The server message is queued whether the request succeeded or failed.
        ColaMensajes.EncolarMensajeBasicoServer(error);
        if (error.isOK)
        {
            // Analytics events are logged before RemoveRecargas runs, because the ids must still
            // be found in mensajesrecarga to read each message's tipo; ids that are not found are
            // skipped.
            foreach (string solicitud in idsSolicitudes)
            {
                MensajeMailRecarga recarga = DatosJugador.Jugador.mensajesMail.mensajesrecarga.Find(x => x.id == solicitud);
                if (recarga != null)
                {
                    GA.API.Design.NewEvent("RecargaFacebook:Aceptar:" + recarga.tipo);
                }
            }
            foreach (string recogida in idsRecogidas)
            {
                MensajeMailRecarga recarga = DatosJugador.Jugador.mensajesMail.mensajesrecarga.Find(x => x.id == recogida);
                if (recarga != null)
                {
                    GA.API.Design.NewEvent("RecargaFacebook:Recoger:" + recarga.tipo);
                }
            }

            // Drops the accepted messages locally, empties both id lists, and redraws the recharge
            // view.
            DatosJugador.Jugador.mensajesMail.RemoveRecargas(idsSolicitudes, idsRecogidas);
            idsSolicitudes.Clear();
            idsRecogidas.Clear();
            ConfigurarComponentesListaRecargas();
        }
        pnFullScreen.ShowLoading(false);
    }

    #endregion
    /// <summary>
    /// Calls OnClick only on rows whose checkbox differs from aceptado, so each change goes through
    /// OnCheckMail and the id lists stay in step; for example, with 3 rows of which 1 is checked,
    /// aceptado true produces 2 clicks.
    /// </summary>
    public void OnMarcarTodos(bool aceptado)
    {
        MensajeMailController[] mensajes = this.gListadoMails.GetComponentsInChildren<MensajeMailController>();
        foreach(MensajeMailController mensaje in mensajes)
        {
            if (mensaje.cbAceptarSolicitud.isChecked != aceptado)
                mensaje.OnClick();
        }
    }
}
