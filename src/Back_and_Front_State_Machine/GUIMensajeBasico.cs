/*
 * Shows a generic popup with a title and text, optionally with a Cancel button and an icon. It
 * reports the player's choice through the message's callback.
 */
using UnityEngine;

public class GUIMensajeBasico : GUIPanelesFront
{
    #region Completado

    public WidgetsMensajes widgetsMensajes;

    public Texture2D IconoPorDefecto;

    #endregion

    protected override void ConfigurarWidgets(MensajeGUI mensaje)
    {
        base.ConfigurarWidgets(mensaje);
        if (mensaje != null)
        {
            // Cancel is visible only for confirmation messages.
            NGUITools.SetActive(widgetsMensajes.btnCancelar.gameObject, mensaje.EsMensajeConfirmacion());

            // A null title or text clears its label, so nothing carries over from a previous
            // message.
            if (mensaje.titulo != null)
            {
                widgetsMensajes.lbTitulo.text = mensaje.titulo.ToUpper();
            }
            else
            {
                widgetsMensajes.lbTitulo.text = string.Empty;
            }

            if (mensaje.mensaje != null)
            {
                widgetsMensajes.lbMensaje.text = mensaje.mensaje;
            }
            else
            {
                widgetsMensajes.lbMensaje.text = string.Empty;
            }
            
            // Icon priority: the default icon goes first and IconoDirecto replaces it if set.
            // Otherwise a remote icon is loaded by dictionary key, or else by path from the CDN;
            // both remote loads need the remote texture widget to exist.
            if (widgetsMensajes.TexturaIcono != null)
            {
                if (IconoPorDefecto != null)
                    widgetsMensajes.TexturaIcono.mainTexture = IconoPorDefecto;

                if (mensaje.IconoDirecto != null)
                {
                    widgetsMensajes.TexturaIcono.mainTexture = mensaje.IconoDirecto;
                }
                else if (!string.IsNullOrEmpty(mensaje.DictIconoRemoto) && widgetsMensajes.TexturaRemotaIcono!=null)
                {
                    widgetsMensajes.TexturaRemotaIcono.LoadFromDictionary(mensaje.DictIconoRemoto);
                }
                else if (mensaje.IconoRemoto != null && widgetsMensajes.TexturaRemotaIcono != null)
                {
                    widgetsMensajes.TexturaRemotaIcono.LoadTexture(Config.CDN, mensaje.IconoRemoto);
                }
            }
        }
        else
        {
            PRINOTRADebug.LogWarning("GUIMensajeBasico:ConfigurarWidgets: Mensaje es null!");
        }
    }

    /// <summary>
    /// Closes the popup before invoking the callback, passing true for accept and false for cancel;
    /// with no callback it only closes.
    /// </summary>
    public void OnAceptar()
    {
        OnCerrar();

        if (mensajeActual.callback != null)
        {
            mensajeActual.callback(true);
        }                
    }

    public void OnCancelar()
    {
        OnCerrar();

        if (mensajeActual.callback != null)
        {
            mensajeActual.callback(false);
        }
    }
}

/// <summary>
/// Serializable so the widget references can be assigned in the Unity inspector.
/// </summary>
[System.Serializable]
public class WidgetsMensajes
{
    public UILabel lbMensaje;
    public UILabel lbTitulo;
    public UIButton btnCancelar;
    public UIButton btnAceptar;
    public UITexture TexturaIcono;
    public UIRemoteTexture TexturaRemotaIcono;
}
