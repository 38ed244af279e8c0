using UnityEngine;

/// <summary>
/// Clase padre de las pantallas (estados) del juego hechas con NGUI.
/// Da acceso a los paneles de pantalla completa (loading, fondo, mensajes) y al panel propio del estado.
/// </summary>
public class GUIEstadoBase : GameState
{
    /// <summary>
    /// Panel NGUI propio del estado.
    /// </summary>
    public GameObject PanelGUI;

    PanelesFullscreen _pnFullScreen;

    /// <summary>
    /// Paneles de pantalla completa de la escena (objeto con tag "Root FullScreen").
    /// </summary>
    public PanelesFullscreen pnFullScreen
    {
        get
        {
            // Looked up lazily as well, because a Unity object that has been destroyed compares
            // equal to null and the lookup must then be repeated.
            if (_pnFullScreen == null)
            {
                _pnFullScreen = StateManager.BuscarPanelesFullscreen();
            }
            return _pnFullScreen;
        }
    }

    public override void Awake()
    {
        base.Awake();
        // Cached on Awake so the first use does not pay for a tag search.
        _pnFullScreen = StateManager.BuscarPanelesFullscreen();
    }

    public override void EndState()
    {
        base.EndState();
        // La subida de nivel que ha traído el servidor (se lee una sola vez) se celebra en la pantalla siguiente
        Jugador_Recursos recursos = DatosJugador.Jugador.recursos;
        // Checked on every exit, so the level-up is queued before the next state begins.
        if (recursos.LevelUpFlag)
        {
            ColaMensajes.EncolarMensajeSubidaNvl(recursos.coinsearned, recursos.newobjects);
        }
    }

    /// <summary>
    /// Cierra este estado y pasa al indicado.
    /// </summary>
    public void CloseAndGotoState(string estado)
    {
        StateManager.Instance.currentState = estado;
    }

    /// <summary>
    /// Si se ha pedido entrar en una subsección concreta de este estado (PlayerPrefs "redireccion_extra",
    /// puesto por noticias, correos o enlaces), se le manda ese mensaje al estado y se borra la petición.
    /// </summary>
    public void CheckForRedirection()
    {
        if (PlayerPrefs.HasKey("redireccion_extra"))
        {
            string redireccion = PlayerPrefs.GetString("redireccion_extra");
            // The key is deleted before the message is sent, so the redirect runs only once even
            // if the handler changes state.
            PlayerPrefs.DeleteKey("redireccion_extra");
            if (!string.IsNullOrEmpty(redireccion))
            {
                // Both "Tienda" and "OnTienda" become the method name "OnTienda". With
                // DontRequireReceiver, a missing method is ignored silently.
                string mensaje = redireccion.StartsWith("On") ? redireccion : "On" + redireccion;
                gameObject.SendMessage(mensaje, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
