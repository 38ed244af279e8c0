/*
 * Fills a tutorial popup with the message's uppercased title, its body and a background from the
 * "imagenes" bundle. Accepting closes it and reports true to the message callback.
 */
using UnityEngine;
using System;

[Serializable]
public class WidgetsMensajeTutorial
{
    public UILabel lbMensaje;
    public UILabel lbTitulo;
    public UIAssetBundleTexture Fondo;

}

public class GUIMensajeTutorial : GUIPanelesFront
{
    public WidgetsMensajeTutorial widgetsMensajes;
    protected override void ConfigurarWidgets(MensajeGUI mensaje)
    {
        base.ConfigurarWidgets(mensaje);

        widgetsMensajes.lbTitulo.text = mensaje.titulo.ToUpper();
        widgetsMensajes.lbMensaje.text = mensaje.mensaje;
        widgetsMensajes.Fondo.Load("imagenes", mensaje.DictIconoRemoto);
    }

    public void OnAceptar()
    {
        OnCerrar();

        if (mensajeActual.callback != null)
        {
            mensajeActual.callback(true);
        }
    }


}
