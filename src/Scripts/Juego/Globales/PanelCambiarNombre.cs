/*
 * Rename panel. On enable it fills the input with the current name in upper case and shows the
 * cost. OnCambiarNombre trims and upper-cases the input, then rejects an unchanged name and sends
 * the player to buy shields if they cannot afford it. Otherwise it asks for confirmation. On
 * confirmation, a server coroutine sets the name. On success, the account name, the outside label
 * and the local shield count are updated and analytics events are logged. On failure, the server
 * error is shown.
 */
using UnityEngine;

public class PanelCambiarNombre : MonoBehaviour
{
    public UILabel LabelTitulo;

    public UIInput InputNombre;
    public UILabel LabelCantidadNombre;

    public UILabel LabelNombreExterno;

    private PanelesFullscreen _fullScreen;
    private string _nuevoNombre = string.Empty;

    private void OnEnable()
    {
        InputNombre.text = Config.Cuenta.nombreusuario.ToUpper();
        LabelCantidadNombre.text = Config.ConfigActual.config.costecambionombre.ToString();
    }

    private void OnCambiarNombre()
    {
        int escudos = DatosJugador.Jugador.recursos.escudos;
        // The normalized text is written back into the input, so the player sees the exact name
        // that will be sent.
        InputNombre.text = InputNombre.text.Trim().ToUpper();
        _nuevoNombre = InputNombre.text;

        if(_nuevoNombre == Config.Cuenta.nombreusuario)
        {
            ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("cambio_nombre_igual"));
        }
        else if (escudos < Config.ConfigActual.config.costecambionombre)
        {
            ColaMensajes.EncolarMensajeCompraEscudos();
        }
        else if (_nuevoNombre != string.Empty)
        {
            ColaMensajes.EncolarMensajeBasicoServerConfirmacion(Config.Localizacion.GetMensaje("confirmar_cambio_nombre"), OnCambiarRealmenteNombre);
        }
    }

    private void OnCambiarRealmenteNombre(bool acept)
    {
        if (acept)
        {
            // The loading indicator is shown and hidden only when a fullscreen panel is set.
            if(_fullScreen != null)
            {
                _fullScreen.ShowLoading(true);
            }
			StartCoroutine(UtilidadesRedJugador.SetNombre(_nuevoNombre, (error, respuesta) => {
                if (_fullScreen != null) {
                    _fullScreen.ShowLoading(false);
                }

                if (error.isOK) {
                    Config.Cuenta.nombreusuario = _nuevoNombre;
                    LabelNombreExterno.text = _nuevoNombre;
                    // The cost is subtracted locally instead of reloading resources from the
                    // server.
                    DatosJugador.Jugador.recursos.escudos -= Config.ConfigActual.config.costecambionombre;

                    ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("cambio_nombre_ok"));

					GA.API.Design.NewEvent("Personalizacion:Nombre");
					GA.API.Design.NewEvent("EscudosGastados:CambioNombre", Config.ConfigActual.config.costecambionombre);
				}
                else {
                    ColaMensajes.EncolarMensajeBasicoServer(error);
				}
			}));
		}
	}
}
