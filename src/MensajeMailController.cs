/*
 * Drives one row of the mail grid. The two list Asignar overloads set the row up for a regular or
 * a recharge message and record which in isRecoger. OnClick then either opens the message through
 * GUIMail or toggles the checkbox and reports the new state. The overload that takes
 * WidgetsCartaMail fills the popup card from the stored message, and Controlador is set by GUIMail
 * right after the row is assigned.
 */
using FastBuilder;
using JsonFx.Json;
using UnityEngine;
public class MensajeMailController : MonoBehaviour
{
    #region Miembros
    
    public UILabel lbTitulo;
    public UILabel lbCuerpoResumido;
    public UILabel lbFecha;
    public UISprite spFondo;
    public UISprite spIconoCategoria;
    public GameObject goPiezasNormales;
    public GameObject goPiezasRecarga;
    public UIRemoteTexture spFoto;
    public UISprite spIconoLeido;
    public UICheckbox cbAceptarSolicitud;
    public GUIMail Controlador;
    public MensajeMailBasico msg;
    /// <summary>
    /// True for recharge rows; it decides which branch OnClick takes.
    /// </summary>
    private bool isRecoger;
    
    #endregion

    #region Inits 
    public void Asignar(MensajeMail mail)
    {
        msg = mail;
        isRecoger = false;
        NGUITools.SetActive(goPiezasRecarga, false);
        NGUITools.SetActive(goPiezasNormales,true);
        lbTitulo.text = mail.titulo;
        lbCuerpoResumido.text = mail.resumen;
        lbFecha.text = mail.Fecha;
        spFondo.spriteName = mail.leido ? "bg-celda-leido-loop" : "bg-celda-sin-leer-loop";
        NGUITools.SetActive(spIconoCategoria.gameObject, true);
        NGUITools.SetActive(spFoto.gameObject, true);
        // Any category other than Notificacion gets the challenge icon.
        spIconoCategoria.spriteName = (mail.categoria == (int)CategoriasMensajesMail.Notificacion ? "icon-peq-msgs-manager" : "icon-peq-msgs-reto");
        spIconoLeido.spriteName = mail.leido ? "ico-leido" : "ico-sin-leer";
    }


    public void Asignar(MensajeMailRecarga mail)
    {
        msg = mail;
        isRecoger = true;
        NGUITools.SetActive(goPiezasRecarga, true);
        NGUITools.SetActive(goPiezasNormales, false);
        // Text is blanked until the sender's name arrives; NameGet fills it, immediately when the
        // name is already cached.
        lbTitulo.text = string.Empty;
        lbCuerpoResumido.text = string.Empty;
        lbFecha.text = string.Empty;
        mail.GetFirstName(NameGet);

        spFondo.spriteName = "bg-celda-sin-leer-loop";
        NGUITools.SetActive(spIconoCategoria.gameObject, false);
        NGUITools.SetActive(spFoto.gameObject, true);
        
        spFoto.LoadTextureSinVersionSinCache(mail.GetProfileURL(), mail.GetImageURL());
    }

    /// <summary>
    /// Chooses localized keys by stage and by type, where ENERGIA gets energy texts and any other
    /// type gets ticket texts, then inserts the name into the {0} placeholder of the title and
    /// body.
    /// </summary>
    public void NameGet(string nombre)
    {
        MensajeMailRecarga recarga= msg   as MensajeMailRecarga;
        string titulo= string.Empty ;
        string cuerpo = string.Empty;

        if (recarga.etapa == MensajeMailRecarga.EEtapasMailRecarga.Solicitud)
        {
            titulo = I18N.GetString(recarga.tipo == GUIMensajeRecarga.eRecargables.ENERGIA ? "mailrecarga_solicitud_energia_titulo" : "mailrecarga_solicitud_tickets_titulo");
            cuerpo = I18N.GetString(recarga.tipo == GUIMensajeRecarga.eRecargables.ENERGIA ? "mailrecarga_solicitud_energia_cuerpo" : "mailrecarga_solicitud_tickets_cuerpo");
        }
        else if (recarga.etapa == MensajeMailRecarga.EEtapasMailRecarga.Entrega)
        {
            titulo = I18N.GetString(recarga.tipo == GUIMensajeRecarga.eRecargables.ENERGIA ? "mailrecarga_entrega_energia_titulo" : "mailrecarga_entrega_tickets_titulo");
            cuerpo = I18N.GetString(recarga.tipo == GUIMensajeRecarga.eRecargables.ENERGIA ? "mailrecarga_entrega_energia_cuerpo" : "mailrecarga_entrega_tickets_cuerpo");
        } 

        lbTitulo.text = string.Format(titulo, nombre);
        lbCuerpoResumido.text = string.Format(cuerpo, nombre);
        lbFecha.text = recarga.Fecha;
    }

    #endregion
    public void OnClick()
    {
        if (!isRecoger)
        {
            // Se muestra el mensaje de forma completa.
            Controlador.OnAbrirMail(this);
        }
        else
        {
            // Se añade a la lista de las cosas a gestionar.
            cbAceptarSolicitud.isChecked = !cbAceptarSolicitud.isChecked;
            // The checkbox is flipped first, so the state reported to GUIMail is the new one.
            Controlador.OnCheckMail(this, cbAceptarSolicitud.isChecked);
        }
    }

    public void Asignar(WidgetsCartaMail cartaEmergente)
    {
        MensajeMail mail = msg as MensajeMail;
        cartaEmergente.lbTitulo.text = mail.titulo;
        cartaEmergente.lbCuerpo.text = mail.cuerpo;
        cartaEmergente.lbFecha.text = mail.Fecha;
        cartaEmergente.spIconoCategoria.spriteName = (mail.categoria == (int)CategoriasMensajesMail.Notificacion ? "icon-peq-msgs-manager" : "icon-peq-msgs-reto");
        // Falls back to the default mail image when the message has none.
        cartaEmergente.spImagenMail.LoadTexture(Config.CDN, mail.imagen == null ? Config.Imagenes.defaultmail : mail.imagen);

        // The go-to button appears only when OnCambiarSeccion has a section or a url to act on.
        bool mostarIrA = !string.IsNullOrEmpty(mail.seccion) || !string.IsNullOrEmpty(mail.url);
        NGUITools.SetActive(cartaEmergente.btnIrA, mostarIrA);
    }

}
