/*
 * Builds the dialog requests that the GUI shows and keeps them in two static first-in, first-out
 * queues until a consumer takes them. MensajeGUIObtencion, MensajeGUISelector and
 * MensajeGUIRecarga extend MensajeGUI with static factories. Each factory sets tipoPanelNecesario,
 * which picks the panel, and fills only the payload fields that panel needs. ColaMensajes wraps
 * these factories in Encolar methods that push to either the general queue or the missions queue.
 * A consumer polls TieneMensajesPendientes or TieneMensajesPendientesMisiones before it dequeues.
 * Results come back only through the callbacks stored on each message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Message for a panel that shows something the player received: an item, materials, a mission, a
/// tip, an offer or a reward. tipoElementoRecibido tells the panel which payload field holds the
/// data, and the other payload fields stay null.
/// </summary>
public class MensajeGUIObtencion: MensajeGUI
{
    public TiposElementosObtenibles tipoElementoRecibido;
	public Item itemRecibido;
    public List<MaterialInventario> materialesRecibidos;
    public RecetaObjeto materialObtenido;
    public PremioFans premioFans;
    public Mision mision;
    /// <summary>
    /// Set to true only by the shop and upgrade factories. Those two also use the
    /// ObtencionesEspecial panel, while the other factories leave this false.
    /// </summary>
    public bool comprado;
    public RecompensaMision recompensa;

    /// <summary>
    /// Same payload as CrearMensajeObtenciones, but it marks the item as bought and sends it to the
    /// ObtencionesEspecial panel.
    /// </summary>
    public static MensajeGUI CrearMensajeObtencionesTienda(Item elemento, MensajeGUI.CallBackMensajeConfirmacion cb)
    {
        MensajeGUIObtencion mensaje = new MensajeGUIObtencion();
        mensaje.tipoPanelNecesario = TiposPanelesMensajes.ObtencionesEspecial;
        mensaje.itemRecibido = elemento;
		mensaje.tipoElementoRecibido = TiposElementosObtenibles.ItemIndividual;
        mensaje.comprado = true;
        mensaje.callback = cb;
        return mensaje;
    }
    /// <summary>
    /// Differs from the shop variant only in tipoElementoRecibido, which is ItemMejorado here, so
    /// the panel can tell an upgrade from a purchase of the same item.
    /// </summary>
    public static MensajeGUI CrearMensajeObtencionesMejora(Item elemento, MensajeGUI.CallBackMensajeConfirmacion cb)
    {
        MensajeGUIObtencion mensaje = new MensajeGUIObtencion();
        mensaje.tipoPanelNecesario = TiposPanelesMensajes.ObtencionesEspecial;
        mensaje.itemRecibido = elemento;
        mensaje.tipoElementoRecibido = TiposElementosObtenibles.ItemMejorado;
        mensaje.comprado = true;
        mensaje.callback = cb;
        return mensaje;
    }

    public static MensajeGUI CrearMensajeObtenciones(Item elemento, MensajeGUI.CallBackMensajeConfirmacion cb)
    {
        MensajeGUIObtencion mensaje = new MensajeGUIObtencion();
        mensaje.tipoPanelNecesario = TiposPanelesMensajes.Obtenciones;
        mensaje.itemRecibido = elemento;
        mensaje.tipoElementoRecibido = TiposElementosObtenibles.ItemIndividual;
        mensaje.callback = cb;
        return mensaje;
    }

    /// <summary>
    /// Sets no callback, so the caller gets no notice when the player closes this panel. The
    /// breakage variant below works the same way.
    /// </summary>
    public static MensajeGUI CrearMensajeObtencionesMaterial(RecetaObjeto elemento)
    {
        MensajeGUIObtencion mensaje = new MensajeGUIObtencion();
        mensaje.tipoPanelNecesario = TiposPanelesMensajes.Obtenciones;
        mensaje.materialObtenido = elemento;
        mensaje.tipoElementoRecibido = TiposElementosObtenibles.MaterialIndividual;
        return mensaje;
    }

    /// <summary>
    /// Stores the item under ItemCashVender and leaves callback unset.
    /// </summary>
    public static MensajeGUI CrearMensajeObtencionesRotura(Item elemento)
    {
        MensajeGUIObtencion mensaje = new MensajeGUIObtencion();
        mensaje.tipoPanelNecesario = TiposPanelesMensajes.Obtenciones;
        mensaje.itemRecibido = elemento;
        mensaje.tipoElementoRecibido = TiposElementosObtenibles.ItemCashVender;
        return mensaje;
    }

    /// <summary>
    /// The callback is read from the prize item itself, so premio must be non-null when this is
    /// called. premioFans and itemRecibido are both set, so the panel has the fan prize and the
    /// item it grants.
    /// </summary>
    public static MensajeGUI CrearMensajeObtencionesFans(PremioFans obtenido, Item premio)
    {
        MensajeGUIObtencion mensaje = new MensajeGUIObtencion();
        mensaje.tipoPanelNecesario = TiposPanelesMensajes.Obtenciones;
        mensaje.premioFans = obtenido;
        mensaje.itemRecibido = premio;
        mensaje.callback = premio.CompradoFabricadoCallback;
        mensaje.tipoElementoRecibido = TiposElementosObtenibles.PremioPorFans;
        return mensaje;
    }

    /// <summary>
    /// One factory covers two cases. recibida true yields MisionRecibida and false yields
    /// MisionCompletada, with the same Mision payload in both.
    /// </summary>
    public static MensajeGUI CrearMensajeObtencionesMisiones(Mision ms, MensajeGUI.CallBackMensajeConfirmacion cb, bool recibida)
    {
        MensajeGUIObtencion mensaje = new MensajeGUIObtencion();
        mensaje.tipoPanelNecesario = TiposPanelesMensajes.Obtenciones;
        mensaje.callback = cb;
        mensaje.mision = ms;
        mensaje.tipoElementoRecibido = recibida ? TiposElementosObtenibles.MisionRecibida : TiposElementosObtenibles.MisionCompletada;
        return mensaje;
    }

    /// <summary>
    /// A new Mision object only carries the tip's title and text, so the mission panel can show the
    /// tip as a received mission. Closing the panel calls the tip's OnCambiarSeccion.
    /// </summary>
    public static MensajeGUI CrearMensajeObtencionesConsejo(Tip tip)
    {
        MensajeGUIObtencion mensaje = new MensajeGUIObtencion();
        mensaje.tipoPanelNecesario = TiposPanelesMensajes.Obtenciones;
        mensaje.mision = new Mision();
        mensaje.mision.titulo = tip.titulo;
        mensaje.mision.texto = tip.mensaje;
        mensaje.callback = tip.OnCambiarSeccion;
        mensaje.tipoElementoRecibido = TiposElementosObtenibles.MisionRecibida;
        return mensaje;
    }

    /// <summary>
    /// Shown the same way as a tip, through a new Mision that carries the offer's title and text
    /// under MisionRecibida.
    /// </summary>
    public static MensajeGUI CrearMensajeOfertaEspecial(OfertaEspecial oferta)
    {
        MensajeGUIObtencion mensaje = new MensajeGUIObtencion();
        mensaje.tipoPanelNecesario = TiposPanelesMensajes.Obtenciones;
        mensaje.mision = new Mision();
        mensaje.mision.titulo = oferta.titulo;
        mensaje.mision.texto = oferta.mensaje;
        mensaje.callback = oferta.OnCambiarSeccion;
        mensaje.tipoElementoRecibido = TiposElementosObtenibles.MisionRecibida;

        // A null tipoespecial is read as the enum's default value. Only Mensaje_Cash and
        // Mensaje_Escudos call GA.API.Design.NewEvent, and each uses its own tag. Every other
        // value skips the call. The call runs when the message is built, not when it is shown.
        switch (oferta.tipoespecial.GetValueOrDefault())
        {
            case EErroresEspeciales.Mensaje_Cash:
                GA.API.Design.NewEvent("OfertaEspecial:CASH");
                break;
            case EErroresEspeciales.Mensaje_Escudos:
                GA.API.Design.NewEvent("OfertaEspecial:ESCUDOS");
                break;
        }

        return mensaje;
    }

    /// <summary>
    /// Title, body and a remote icon come from the caller. The whole material list goes to one
    /// VariosMateriales panel rather than one message per material.
    /// </summary>
    public static MensajeGUI CrearMensajeObtencionesMaterialesGenerico(List<MaterialInventario> elementos, string _titulo, string _mensaje, MensajeGUI.CallBackMensajeConfirmacion cb, ImagenCacheable img)
    {
        MensajeGUIObtencion mensaje = new MensajeGUIObtencion();
        mensaje.tipoPanelNecesario = TiposPanelesMensajes.Obtenciones;
        mensaje.titulo = _titulo;
        mensaje.mensaje = _mensaje;
        mensaje.materialesRecibidos = elementos;
        mensaje.tipoElementoRecibido = TiposElementosObtenibles.VariosMateriales;
        mensaje.callback = cb;
        mensaje.IconoRemoto = img;
        return mensaje;
    }
    /// <summary>
    /// Like the materials variant, but the payload is a RecompensaMision stored under Otros.
    /// </summary>
    public static MensajeGUI CrearMensajeObtencionesRecompensaGenerico(RecompensaMision elementos, string _titulo, string _mensaje, MensajeGUI.CallBackMensajeConfirmacion cb, ImagenCacheable img)
    {
        MensajeGUIObtencion mensaje = new MensajeGUIObtencion();
        mensaje.tipoPanelNecesario = TiposPanelesMensajes.Obtenciones;
        mensaje.titulo = _titulo;
        mensaje.mensaje = _mensaje;
        mensaje.recompensa = elementos;
        mensaje.tipoElementoRecibido = TiposElementosObtenibles.Otros;
        mensaje.callback = cb;
        mensaje.IconoRemoto = img;
        return mensaje;
    }

    /// <summary>
    /// Uses the RecompensaAnimada panel. The body is set to the empty string and the remote icon to
    /// null. titulo may be null, which is what the shorter ColaMensajes overload passes.
    /// </summary>
    public static MensajeGUI CrearMensajeRecompensasAnimadas(string titulo, RecompensaMision elementos, MensajeGUI.CallBackMensajeConfirmacion cb)
    {
        MensajeGUIObtencion mensaje = new MensajeGUIObtencion();
        mensaje.tipoPanelNecesario = TiposPanelesMensajes.RecompensaAnimada;
        mensaje.titulo = titulo;
        mensaje.mensaje = string.Empty;
        mensaje.recompensa = elementos;
        mensaje.tipoElementoRecibido = TiposElementosObtenibles.Otros;
        mensaje.callback = cb;
        mensaje.IconoRemoto = null;
        return mensaje;
    }

}


/// <summary>
/// Message asking the player to pick one of several options. The choice comes back through
/// cbSelector, not through the base confirmation callback.
/// </summary>
public class MensajeGUISelector : MensajeGUI
{
    /// <summary>
    /// Receives the picked entry from opciones as a plain object, so the caller casts it back to
    /// its own type.
    /// </summary>
    public delegate void CallBackMensajeSelector(object seleccionado);

    public List<object> opciones;
    /// <summary>
    /// The option the selector starts on. It is stored as given and not checked against opciones.
    /// </summary>
    public object defecto;
    public CallBackMensajeSelector cbSelector;


    public static MensajeGUI CrearMensajeSelector(List<object> op, object df, CallBackMensajeSelector cb)
    {
        MensajeGUISelector m = new MensajeGUISelector();
        m.opciones = op;
        m.tipoPanelNecesario = TiposPanelesMensajes.Selector;
        m.cbSelector = cb;
        m.defecto = df;
        return m;
    }
}

/// <summary>
/// Message asking the player to refill a resource. Its callback reports both whether the player
/// accepted and whether a video was watched.
/// </summary>
public class MensajeGUIRecarga : MensajeGUI
{
    public delegate void CallbackMensajeRecarga(bool acept, bool videoVisto);

    public GUIMensajeRecarga.eRecargables tipoRecarga;
    public CallbackMensajeRecarga callbackRecarga;

    /// <summary>
    /// This overload leaves callbackRecarga null, so the caller is never told the outcome.
    /// </summary>
    public static MensajeGUI CrearMensajeRecarga(GUIMensajeRecarga.eRecargables _tipoRecarga)
    {
        MensajeGUIRecarga m = new MensajeGUIRecarga();
        m.tipoRecarga = _tipoRecarga;
        m.tipoPanelNecesario = TiposPanelesMensajes.Recarga;
        return m;
    }

    public static MensajeGUI CrearMensajeRecarga(GUIMensajeRecarga.eRecargables _tipoRecarga, CallbackMensajeRecarga cb)
    {
        MensajeGUIRecarga m = new MensajeGUIRecarga();
        m.tipoRecarga = _tipoRecarga;
        m.tipoPanelNecesario = TiposPanelesMensajes.Recarga;
        m.callbackRecarga = cb;
        return m;
    }
}

/// <summary>
/// Static queues that hold GUI messages until a consumer pulls them. They are shared by all
/// callers, and nothing here locks them.
/// </summary>
public class ColaMensajes
{
    /// <summary>
    /// Receives most messages: basic, confirmation, shop, refill, selector, tutorial, level-up and
    /// most received-item messages.
    /// </summary>
    static Queue<MensajeGUI> MensajesPendientes = new Queue<MensajeGUI>();
    /// <summary>
    /// Receives mission, tip, special offer and generic materials messages, plus generic rewards
    /// when colaMisiones is true. Consumers drain it through the Misiones methods.
    /// </summary>
    static Queue<MensajeGUI> MensajesPendientesMisiones = new Queue<MensajeGUI>();

    public static void EncolarMensajeBasico(string titulo, string mensaje)
    {
        MensajesPendientes.Enqueue(MensajeGUI.CrearMensajeBasico(titulo, mensaje));
    }
    public static void EncolarMensajeBasico(string mensaje)
    {
        MensajesPendientes.Enqueue(MensajeGUI.CrearMensajeBasico(mensaje));
    }
    public static void EncolarMensajeBasico(string titulo, string mensaje, ImagenCacheable img)
    {
        MensajesPendientes.Enqueue(MensajeGUI.CrearMensajeBasico(titulo, mensaje, img));
    }

    /// <summary>
    /// Turns a server error into a message. A null error is replaced by the localized
    /// "error_desconocido" entry. The four special types open a refill or purchase flow instead of
    /// showing the error text. For example, Mensaje_Energia enqueues an ENERGIA refill and ignores
    /// the error's title and body.
    /// </summary>
    public static void EncolarMensajeBasicoServer(ErrorRedBase err)
    {
        if (err == null)
        {
            err = Config.Localizacion.GetMensaje("error_desconocido");
        }

        switch (err.tipoespecial)
        {
            case EErroresEspeciales.Mensaje_Energia:
                EncolarMensajeRecargaEnergia();
                break;
            case EErroresEspeciales.Mensaje_Escudos:
                EncolarMensajeCompraEscudos();
                break;
            case EErroresEspeciales.Mensaje_Tickets:
                EncolarMensajeRecargaTickets();
                break;
            case EErroresEspeciales.Mensaje_Cash:
                EncolarMensajeCompraCreditos();
                break;
            default:
                EncolarMensajeBasico(err.titulo, err.mensaje, err.imagen);
                break;
        }
    }

    /// <summary>
    /// Routes the four special types the same way as EncolarMensajeBasicoServer. cb is used only in
    /// the default branch, so it is never called when the error opens a refill or purchase flow.
    /// This method does not replace a null err.
    /// </summary>
    public static void EncolarMensajeBasicoServerConfirmacion(ErrorRedBase err, MensajeGUI.CallBackMensajeConfirmacion cb)
    {
        switch (err.tipoespecial)
        {
            case EErroresEspeciales.Mensaje_Energia:
                EncolarMensajeRecargaEnergia();
                break;
            case EErroresEspeciales.Mensaje_Escudos:
                EncolarMensajeCompraEscudos();
                break;
            case EErroresEspeciales.Mensaje_Tickets:
                EncolarMensajeRecargaTickets();
                break;
            case EErroresEspeciales.Mensaje_Cash:
                EncolarMensajeCompraCreditos();
                break;
            default:
                EncolarMensajeConfirmacion(err.titulo, err.mensaje, err.imagen, cb);
                break;
        }
    }
    /// <summary>
    /// Four overloads differ only in the icon: none, a Texture2D, an ImagenCacheable or a string.
    /// Each builds the message through the matching MensajeGUI.CrearMensajeConfirmacion overload.
    /// </summary>
    public static void EncolarMensajeConfirmacion(string titulo, string mensaje, MensajeGUI.CallBackMensajeConfirmacion cb)
    {
        MensajesPendientes.Enqueue(MensajeGUI.CrearMensajeConfirmacion(titulo, mensaje, cb));
    }
    public static void EncolarMensajeConfirmacion(string titulo, string mensaje, Texture2D icono, MensajeGUI.CallBackMensajeConfirmacion cb)
    {
        MensajesPendientes.Enqueue(MensajeGUI.CrearMensajeConfirmacion(titulo, mensaje, icono, cb));
    }
    public static void EncolarMensajeConfirmacion(string titulo, string mensaje, ImagenCacheable icono, MensajeGUI.CallBackMensajeConfirmacion cb)
    {
        MensajesPendientes.Enqueue(MensajeGUI.CrearMensajeConfirmacion(titulo, mensaje, icono, cb));
    }
    public static void EncolarMensajeConfirmacion(string titulo, string mensaje, string icono, MensajeGUI.CallBackMensajeConfirmacion cb)
    {
        MensajesPendientes.Enqueue(MensajeGUI.CrearMensajeConfirmacion(titulo, mensaje, icono, cb));
    }

    /// <summary>
    /// The received-item wrappers below each build through the matching MensajeGUIObtencion factory
    /// and enqueue to MensajesPendientes.
    /// </summary>
    public static void EncolarMensajeObtencionesTienda(Item objetoObtenido, MensajeGUI.CallBackMensajeConfirmacion cb)
    {
        MensajesPendientes.Enqueue(MensajeGUIObtencion.CrearMensajeObtencionesTienda(objetoObtenido, cb));
    }
    public static void EncolarMensajeObtencionesMejora(Item objetoMejorado, MensajeGUI.CallBackMensajeConfirmacion cb)
    {
        MensajesPendientes.Enqueue(MensajeGUIObtencion.CrearMensajeObtencionesMejora(objetoMejorado, cb));
    }

    public static void EncolarMensajeObtenciones(Item objetoObtenido, MensajeGUI.CallBackMensajeConfirmacion cb)
    {
        MensajesPendientes.Enqueue(MensajeGUIObtencion.CrearMensajeObtenciones(objetoObtenido, cb));
    }

    public static void EncolarMensajeObtencionesMaterial(RecetaObjeto objetoObtenido)
    {
        MensajesPendientes.Enqueue(MensajeGUIObtencion.CrearMensajeObtencionesMaterial(objetoObtenido));
    }

    public static void EncolarMensajeObtencionesRotura(Item objetoUtilizado)
    {
        MensajesPendientes.Enqueue(MensajeGUIObtencion.CrearMensajeObtencionesRotura(objetoUtilizado));
    }

    public static void EncolarMensajeObtencionesPremioFans(PremioFans elemento, Item premio)
    {
        MensajesPendientes.Enqueue(MensajeGUIObtencion.CrearMensajeObtencionesFans(elemento, premio));
    }

    /// <summary>
    /// The mission, tip, offer and generic materials wrappers enqueue to
    /// MensajesPendientesMisiones. A consumer that polls only the general queue never sees them.
    /// </summary>
    public static void EncolarMensajeObtencionesMisiones(Mision miss, MensajeGUI.CallBackMensajeConfirmacion cb, bool recibida)
    {
        MensajesPendientesMisiones.Enqueue(MensajeGUIObtencion.CrearMensajeObtencionesMisiones(miss, cb, recibida));
    }

    public static void EncolarMensajeObtencionesConsejos(Tip consejo)
    {
        MensajesPendientesMisiones.Enqueue(MensajeGUIObtencion.CrearMensajeObtencionesConsejo(consejo));
    }

    /// <summary>
    /// The GA.API.Design.NewEvent call in CrearMensajeOfertaEspecial runs here at enqueue time,
    /// even if the message is later removed by Vaciar.
    /// </summary>
    public static void EncolarOfertaEspecial(OfertaEspecial oferta)
    {
        MensajesPendientesMisiones.Enqueue(MensajeGUIObtencion.CrearMensajeOfertaEspecial(oferta));
    }

    public static void EncolarMensajeObtencionesMaterialesGenerico(List<MaterialInventario> elementos, string _titulo, string _mensaje, MensajeGUI.CallBackMensajeConfirmacion cb, ImagenCacheable img)
    {
        MensajesPendientesMisiones.Enqueue(MensajeGUIObtencion.CrearMensajeObtencionesMaterialesGenerico(elementos, _titulo, _mensaje, cb, img));
    }

    /// <summary>
    /// This overload passes colaMisiones true, so the reward goes to the missions queue.
    /// </summary>
    public static void EncolarMensajeObtencionesRecompensasGenerico(RecompensaMision elementos, string _titulo, string _mensaje, MensajeGUI.CallBackMensajeConfirmacion cb, ImagenCacheable img)
    {
        EncolarMensajeObtencionesRecompensasGenerico(elementos, _titulo, _mensaje, cb, img, true);
    }

    /// <summary>
    /// The flag picks the queue, and the message built is the same either way.
    /// </summary>
    public static void EncolarMensajeObtencionesRecompensasGenerico(RecompensaMision elementos, string _titulo, string _mensaje, MensajeGUI.CallBackMensajeConfirmacion cb, ImagenCacheable img, bool colaMisiones)
    {
        if (colaMisiones)
        {
            MensajesPendientesMisiones.Enqueue(MensajeGUIObtencion.CrearMensajeObtencionesRecompensaGenerico(elementos, _titulo, _mensaje, cb, img));
        }
        else
        {
            MensajesPendientes.Enqueue(MensajeGUIObtencion.CrearMensajeObtencionesRecompensaGenerico(elementos, _titulo, _mensaje, cb, img));
        }
    }

    /// <summary>
    /// Passes a null title to CrearMensajeRecompensasAnimadas.
    /// </summary>
    public static void EncolarMensajeRecompensasAnimadas(RecompensaMision elementos, MensajeGUI.CallBackMensajeConfirmacion cb)
    {
        MensajesPendientes.Enqueue(MensajeGUIObtencion.CrearMensajeRecompensasAnimadas(null, elementos, cb));
    }

    public static void EncolarMensajeRecompensasAnimadas(string titulo, RecompensaMision elementos, MensajeGUI.CallBackMensajeConfirmacion cb)
    {
        MensajesPendientes.Enqueue(MensajeGUIObtencion.CrearMensajeRecompensasAnimadas(titulo, elementos, cb));
    }

    /// <summary>
    /// At most one shield purchase confirmation is pending at a time. The counter goes from 0 to 1
    /// when the confirmation is enqueued and back to 0 when the player answers. For example, if
    /// this is called twice before the player answers, the second call sees 1 and enqueues nothing.
    /// </summary>
    public static void EncolarMensajeCompraEscudos()
    {
        if (cantMensCompraEscudos == 0)
        {
            cantMensCompraEscudos++;
            EncolarMensajeConfirmacion(I18N.GetString("mensaje_escudos_insuf_titulo").ToUpper(),
                                        I18N.GetString("mensaje_escudos_insuf_cuerpo"),
                                        "aviso_escudos",(acept)=>
            {
                // Accepting enqueues the shield shop message before the counter is lowered. Both
                // branches lower the counter, so a later shortage can ask again.
                if (acept)
                {
                    EncolarMensajeTiendaEscudos();

                    cantMensCompraEscudos--;
                }
                else
                    cantMensCompraEscudos--;
            }
            );
        }
    }
    /// <summary>
    /// Uses the refill overload without a callback, so the result of this refill is not reported
    /// back.
    /// </summary>
    public static void EncolarMensajeRecargaEnergia()
    {
        MensajesPendientes.Enqueue(MensajeGUIRecarga.CrearMensajeRecarga(GUIMensajeRecarga.eRecargables.ENERGIA));
    }
    public static void EncolarMensajeRecargaTickets()
    {
        MensajesPendientes.Enqueue(MensajeGUIRecarga.CrearMensajeRecarga(GUIMensajeRecarga.eRecargables.TICKETS));
    }
    public static void EncolarMensajeRecargaTickets(MensajeGUIRecarga.CallbackMensajeRecarga callback)
    {
        MensajesPendientes.Enqueue(MensajeGUIRecarga.CrearMensajeRecarga(GUIMensajeRecarga.eRecargables.TICKETS,callback));
    }
    public static void EncolarMensajeRecargaDia(MensajeGUIRecarga.CallbackMensajeRecarga callback)
    {
        MensajesPendientes.Enqueue(MensajeGUIRecarga.CrearMensajeRecarga(GUIMensajeRecarga.eRecargables.DIA, callback));
    }
    /// <summary>
    /// Unlike the shield prompt, this has no counter, so each call enqueues another confirmation.
    /// Declining only closes the dialog, and accepting enqueues the money shop message.
    /// </summary>
    public static void EncolarMensajeCompraCreditos()
    {
        EncolarMensajeConfirmacion(I18N.GetString("mensaje_creditos_insuf_titulo").ToUpper(),
                                    I18N.GetString("mensaje_creditos_insuf_cuerpo"),
                                    "aviso_cash", (acept) =>
        {
            if (acept)
            {
                EncolarMensajeTiendaDinero();
            }
        }
        );
    }
    public static void EncolarMensajeTiendaEscudos()
    {
        MensajesPendientes.Enqueue(MensajeGUI.CrearMensajeTiendaEscudos());
    }
    public static void EncolarMensajeTiendaDinero()
    {
        MensajesPendientes.Enqueue(MensajeGUI.CrearMensajeTiendaDinero());
    }
    public static void EncolarMensajeEscudosGratis()
    {
        MensajesPendientes.Enqueue(MensajeGUI.CrearMensajeEscudosGratis());
    }
    public static void EncolarMensajeTienda()
    {
        MensajesPendientes.Enqueue(MensajeGUI.CrearMensajeTienda());
    }

    /// <summary>
    /// Wraps CrearMensajeSelector. The options list is stored as given, and it goes to the general
    /// queue.
    /// </summary>
    public static void EncolarMensajeSelector(List<object> op, object df, MensajeGUISelector.CallBackMensajeSelector cb)
    {
        MensajesPendientes.Enqueue(MensajeGUISelector.CrearMensajeSelector(op,df,cb));
    }
    
    public static void EncolarMensajeTutorial(string titulo, string mensaje, string imagen)
    {
        MensajesPendientes.Enqueue(MensajeGUI.CrearMensajeTutorial(titulo, mensaje, imagen));
    }

    public static void EncolarMensajeHabilidades()
    {
        MensajesPendientes.Enqueue(MensajeGUI.CrearMensajeHabilidades());
    }

    /// <summary>
    /// Takes the shields gained and the shop unlocks from the level-up and enqueues the level-up
    /// message to the general queue.
    /// </summary>
    public static void EncolarMensajeSubidaNvl(int _escudosGan, Jugador_Recursos.NewObjects _desblTienda)
    {
        MensajesPendientes.Enqueue(MensajeGUI.CrearMensajeSubidaNvl(_escudosGan,_desblTienda));
    }

    /// <summary>
    /// Queue.Dequeue throws InvalidOperationException on an empty queue, so call
    /// TieneMensajesPendientes first. Messages come out in the order they were enqueued.
    /// </summary>
    public static MensajeGUI GetSiguienteError()
    {
        return MensajesPendientes.Dequeue();
    }

    public static bool TieneMensajesPendientes()
    {
        return MensajesPendientes.Count > 0;
    }

    /// <summary>
    /// Same contract as GetSiguienteError, but for the missions queue. Check
    /// TieneMensajesPendientesMisiones before calling.
    /// </summary>
    public static MensajeGUI GetSiguienteErrorMisiones()
    {
        return MensajesPendientesMisiones.Dequeue();
    }

    public static bool TieneMensajesPendientesMisiones()
    {
        return MensajesPendientesMisiones.Count > 0;
    }

    /// <summary>
    /// Drops every pending message from both queues without calling any of their callbacks.
    /// </summary>
    public static void Vaciar()
    {
        MensajesPendientes.Clear();
        MensajesPendientesMisiones.Clear();
    }


    /// <summary>
    /// Counts shield purchase confirmations that are enqueued but not yet answered. It is 0 or 1
    /// under EncolarMensajeCompraEscudos, which only increments it when it is 0.
    /// </summary>
    static int cantMensCompraEscudos = 0;
}
