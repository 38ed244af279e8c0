/*
 * Player screen state. BeginState finds the character model, snaps the player camera to the
 * general anchor and requests equipment if it is missing. It then starts coroutines that wait for
 * pending requests or team data before showing the ball and refreshing the skill summary. It turns
 * on the popup camera and the arrow, and EndState turns them off and hides the ball part. It also
 * shows the "vestuario" tutorial once and, if the player confirms, opens the shop in its locker
 * state.
 */
using System.Collections;
using UnityEngine;

public class GUIJugador : GUIEstadoBase {
    public Camera CamaraJugadorPopup;
    public UITexture TexturaJugadorPopup;
    public GameObject Jugador;
    public GameObject SpinnerEquipando;
    public GameObject TexturaJugador;
    public UILabel lbNombre;
    public UILabel lbPosicionDorsal;
    public UITweener AnimacionVentana;
    public ResumenHabilidades resumenHabilidades;

    private Character _persoJugador;
    public GameObject Flecha;

    private IEnumerator MostrarBalon() {
        NGUITools.SetActive(SpinnerEquipando, true);
        NGUITools.SetActive(TexturaJugador, false);

        // While requests are resolving, the spinner is shown in place of the player texture.
        while (DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones) {
            yield return new WaitForEndOfFrame();
        }

        Equipo equipo_jugador = DatosJugador.Jugador.equipo;
        _persoJugador.ShowItem(equipo_jugador.balon, "balon");
        NGUITools.SetActive(SpinnerEquipando, false);
        NGUITools.SetActive(TexturaJugador, true);
    }

    public override void BeginState() {
        base.BeginState();
        // This must be set before MostrarBalon runs, and that coroutine is started later in this
        // method.
        _persoJugador = Jugador.GetComponentInChildren<Character>();
        NGUITools.SetActive(SpinnerEquipando, false);
        NGUITools.SetActive(TexturaJugador, true);
        ControlesJugador jugador = (ControlesJugador)Jugador.GetComponent(typeof(ControlesJugador));
        // Passing true snaps the camera to the anchor instead of easing toward it.
        jugador.CambiarZoom(EPosicionesCamaraJugador.General, true);
        if (DatosJugador.Jugador.equipamiento == null) {
            DatosJugador.ActualizarEquipamiento();
        }
        StartCoroutine(MostrarBalon());
        CamaraJugadorPopup.enabled = true;

        if (PlayerPrefs.HasKey("ultimo_item_manipulado")) {
            // The default-tab key exists only during the broadcast below, so tab controls that
            // react to Reactivar open on the equipment tab only when an item was handled last.
            PlayerPrefs.SetString("NGUITabControl_Defaulttab", "tab_equipo");
        }
        PanelGUI.BroadcastMessage("Reactivar", SendMessageOptions.DontRequireReceiver);
        PlayerPrefs.DeleteKey("NGUITabControl_Defaulttab");
        StartCoroutine(InicializarResumenHabilidades());

        lbNombre.text = Config.ConfigActual.cuenta.nombreusuario;

        Flecha.SetActive(true);

        Tutorial.ShowEventOnceConfirm("vestuario", (ok) => {
            if (ok) {
                // The key is written before LoadLevel so it is already present when the Tienda
                // scene loads.
                PlayerPrefs.SetString("StateManager_InitialState", "GUILocker");
                StateManager.Instance.LoadLevel("Tienda");
            }
        });
    }

    public override void EndState() {
        base.EndState();
        CamaraJugadorPopup.enabled = false;
        Character personaje_jugador;
        // Guards against the player object being gone when the state ends.
        if (Jugador != null) {
            personaje_jugador = Jugador.GetComponentInChildren<Character>();
            if (personaje_jugador) {
                personaje_jugador.HidePartType("balon", true);
            }
        }

        Flecha.SetActive(false);
    }

    private IEnumerator InicializarResumenHabilidades() {
        // Waits one frame at a time until the team data exists before refreshing the summary.
        while (DatosJugador.Jugador.equipo == null) {
            yield return new WaitForEndOfFrame();
        }
        resumenHabilidades.Actualizar();
    }
    
    public void OnCerrar() {
        StateManager.Instance.currentState = "GUIPrincipal";
        AnimacionVentana.Toggle();
        AnimacionVentana.eventReceiver = null;
    }
}
