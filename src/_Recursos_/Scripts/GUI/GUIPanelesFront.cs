using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Clase padre de los paneles que muestran las pantallas FRONTEND en su panel
/// </summary>
public abstract class GUIPanelesFront : MonoBehaviour
{
    protected PanelesFullscreen Padre;
    public UIPanel pMain;
    

    //Mensaje actual que esta mostrando la ventana.
    protected MensajeGUI mensajeActual;

    /// <summary>
    /// A null message hides the panel. Otherwise it plays the open tweens, finds the parent once by
    /// tag, clears the closing flag and configures the widgets.
    /// </summary>
    public void OnActivar(MensajeGUI mensaje)
    {
        //Si mensaje es null, es que la idea es cerrar el panel
        mensajeActual = mensaje;
        bool invocarActualizacionPanelActual = mensaje != null;

        pMain.gameObject.SetActive(invocarActualizacionPanelActual);
        if (invocarActualizacionPanelActual)
        {
            UtilidadesNGUI.PlayAllTweens(pMain.gameObject, true, true, 2);
            if (Padre == null)
            {
                GameObject rootFS = GameObject.FindGameObjectWithTag("Root FullScreen");
                if(rootFS != null)
                {
                    Padre = rootFS.GetComponent<PanelesFullscreen>();
                }
                
            }
            // Cleared so a close started for an earlier message cannot block OnCerrar for this
            // one.
            _cerrando = false;
            ConfigurarWidgets(mensaje);
            SetBanners(false);
        }
    }
    bool _cerrando = false;
    IEnumerator RutinaCerrar()
    {
        MensajeGUI mensajeCerrando = mensajeActual;
        float secs = UtilidadesNGUI.PlayAllTweens(pMain.gameObject, false, true, 2);

        yield return new WaitForSeconds(secs);
        // A new message opened during the close tween; leave the panel shown for it.
        if (mensajeActual != mensajeCerrando) yield break;
        Padre.ClearMensaje();

        NGUITools.SetActive(pMain.gameObject, false);
        SetBanners(true);
        _cerrando = false;
    }
    /// <summary>
    /// Repeated calls while a close is running are ignored.
    /// </summary>
    public virtual void OnCerrar()
    {
        if(!_cerrando)
        {
            _cerrando = true;
            StartCoroutine(RutinaCerrar());
        }



        
    }

    protected virtual void ConfigurarWidgets(MensajeGUI mensaje)
    {
        //Vacio por defecto, cada implementación tendrá la suya.
    }

    private void SetBanners(bool banners_enabled)
    {
    }

}
