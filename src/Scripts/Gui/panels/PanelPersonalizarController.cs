/*
 * Top-level customisation menu that opens one of three pages: look, skill-point redistribution, or
 * player name. The look and redistribution pages receive a Reactivar message when opened;
 * PanelHabilidadesController uses it to wait for pending player data before allowing edits. The
 * name change runs here: the input is normalised, then the name and shield cost are checked, then
 * the player confirms, then a server call updates the account name and deducts the cost locally on
 * success.
 */
using System;
using UnityEngine;

public class PanelPersonalizarController : MonoBehaviour
{
    public UILabel LabelTitulo;

    public UIInput InputNombre;
    public UILabel LabelCantidadNombre;
    public UILabel LabelNombreExterno;

    public GameObject PaginaPersonaje;
    public GameObject PaginaRedist;
    public GameObject PaginaNombre;

    private PanelesFullscreen _fullScreen;

    private string _nuevoNombre = string.Empty;

    void Start()
    {
        GameObject raiz = GameObject.FindGameObjectWithTag("Root FullScreen");
        if (raiz != null)
        {
            _fullScreen = raiz.GetComponent<PanelesFullscreen>();
        }

        if (_fullScreen == null)
        {
            Debug.LogWarning("PanelPersonalizar: No fullscreen widget");
        }

        // The main state is the title alone with all three pages hidden; OnEnable restores it as
        // well.
        MostrarPaginaPrincipal();
    }

    private void MostrarPaginaPrincipal()
    {
        LabelTitulo.text = I18N.GetString("jugador_personalizar").ToUpper();
        NGUITools.SetActive(PaginaNombre, false);
        NGUITools.SetActive(PaginaPersonaje, false);
        NGUITools.SetActive(PaginaRedist, false);
    }

    private void MostrarPaginaPersonaje()
    {
        NGUITools.SetActive(PaginaPersonaje, true);
        // SendMessage reaches any component on the page that defines Reactivar.
        PaginaPersonaje.SendMessage("Reactivar");
        GA.API.Design.NewEvent("MostrarPersonalizar:CambioAspecto");
    }

    private void MostrarPaginaNombre()
    {
        // El nombre por defecto es el nombre en cuenta.
        _nuevoNombre = Config.Cuenta.nombreusuario.ToUpper();
        // The input starts with the account name in upper case, both as its text and as its
        // placeholder.
        InputNombre.text = _nuevoNombre;
        InputNombre.defaultText = _nuevoNombre;

        LabelCantidadNombre.text = Config.ConfigActual.config.costecambionombre.ToString();

        LabelTitulo.text = I18N.GetString("jugador_personalizar_nombre").ToUpper();
        NGUITools.SetActive(PaginaNombre, true);
        GA.API.Design.NewEvent("MostrarPersonalizar:CambioNombre");
    }

    private void MostrarPaginaReasignar()
    {
        NGUITools.SetActive(PaginaRedist, true);
        PaginaRedist.SendMessage("Reactivar");
        GA.API.Design.NewEvent("MostrarPersonalizar:RedistPuntos");
    }

    void OnEnable()
    {
        MostrarPaginaPrincipal();
    }

    private void OnValidarNombre(string nombre)
    {

        // Input is stored trimmed and upper-cased and written back into the field, so "  abc "
        // becomes "ABC".
        _nuevoNombre = nombre.Trim().ToUpper();
        InputNombre.text = _nuevoNombre;

    }

    private void OnCambiarNombre()
    {
        int escudos_temporada = DatosJugador.Jugador.recursos.escudos;

        // This check uses the stored account name exactly as stored. It runs before the cost
        // check, so an unchanged name never reaches the shield prompt.
        if (_nuevoNombre == Config.Cuenta.nombreusuario)
        {
            ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("cambio_nombre_igual"));
        }
        else if (escudos_temporada < Config.ConfigActual.config.costecambionombre)
        {
            ColaMensajes.EncolarMensajeCompraEscudos();
        }
        else
        {
            ColaMensajes.EncolarMensajeBasicoServerConfirmacion(Config.Localizacion.GetMensaje("confirmar_cambio_nombre"), OnCambiarRealmenteNombre);

        }
    }

    private void OnCambiarRealmenteNombre(bool acept)
    {
        if (acept)
        {
            if (_fullScreen != null)
            {
                _fullScreen.ShowLoading(true);
            }
            // On success, the account name, the external label and the local shield balance are
            // updated. Any error is queued as a message, and the loading overlay is hidden in both
            // cases.
            StartCoroutine(UtilidadesRedJugador.SetNombre(
                _nuevoNombre,
                (error, respuesta) =>
                {
                    if (_fullScreen != null)
                    {
                        _fullScreen.ShowLoading(false);
                    }

                    if (error.isOK)
                    {
                        Config.Cuenta.nombreusuario = _nuevoNombre;
                        LabelNombreExterno.text = _nuevoNombre;
                        DatosJugador.Jugador.recursos.escudos -= Config.ConfigActual.config.costecambionombre;
                        ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("cambio_nombre_ok"));
                        GA.API.Design.NewEvent("Personalizacion:Nombre");
                        GA.API.Design.NewEvent("EscudosGastados:CambioNombre", Config.ConfigActual.config.costecambionombre);
                    }
                    else
                    {
                        ColaMensajes.EncolarMensajeBasicoServer(error);
                    }
                }
            ));

        }
    }
}
