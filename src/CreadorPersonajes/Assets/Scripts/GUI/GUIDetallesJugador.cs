/*
 * When its GUI state begins, it sets up a details window for either the local player or the
 * selected rival. It builds the skill set to show from the current rival's base skills plus
 * equipment increments. It points the rotation control and the render texture at the player
 * camera, titles the window with the account or rival name, and tells the skills and bonus panels
 * which side they show. OnCerrar sends the state manager back to GUIFinalReto and hides the render
 * texture.
 */
using System;
using UnityEngine;

public class GUIDetallesJugador : GUIEstadoBase
{
	public static float _anchoAreaJugador = 0.35f;
	public static float _anchoAreaBotonesTab = 0.1f;
	public static float _anchoAreaContenidoTab = 0.55f;

	public Camera CamaraJugador;
	public GameObject Jugador;
	public UITweener AnimacionVentana;
	
	private ControlesJugador _controlesJugador;
	public UILabel LabelTituloVentana;
	
	public PanelHabilidadesController _panelHabilidades;
	public PanelMejorasEquipoController _panelBonus;
	private Retos.DetalleRival DetallesRivalActual;
	private Jugador_Habilidades _habilidadesEquipadas;

	public bool EsJugador = true;
	
	public UIRenderTexture TexturaRender;

    public override void BeginState()
    {
        base.BeginState();
		
		// With a rival set, its base skills are copied and the equipment increments are applied
		// through ref; with no rival, an empty skill set is used.
		DetallesRivalActual = Retos.DetallesRival;
		if (DetallesRivalActual != null)
		{
			_habilidadesEquipadas = new Jugador_Habilidades(DetallesRivalActual.habilidades);
			
			if (DetallesRivalActual.equipacion != null) {
				DetallesRivalActual.equipacion.AplicarIncrementos(ref _habilidadesEquipadas, DetallesRivalActual.bonusequipo);
			}
		}
		else
		{
			_habilidadesEquipadas = new Jugador_Habilidades();
		}
		
		_controlesJugador = (ControlesJugador)Jugador.GetComponent(typeof(ControlesJugador));
		_controlesJugador.CambiarZoom(EPosicionesCamaraJugador.General, true);
		
		RotacionPersonaje rotacion = PanelGUI.GetComponentInChildren<RotacionPersonaje>();
        if (rotacion != null)
        {
            rotacion.CamaraJugador = _controlesJugador.CamaraJugador;
            rotacion.Jugador = Jugador;
            rotacion.ActualizarComponentes();
        }

        // "noname" is kept when there is no current config (player side) or no selected rival
        // (rival side).
        string nombre = "noname";

        if ( EsJugador )
        {
            if (Config.ConfigActual != null)
            {
                nombre = Config.ConfigActual.cuenta.nombreusuario;
            }
        }
        else
        {
            if ( Retos.RivalSeleccionado != null )
            {
                nombre = Retos.RivalSeleccionado.nombre;
            }
        }
		
		LabelTituloVentana.text = nombre.ToUpper();
		
		// A panel assigned in the inspector is kept; otherwise the first one found under PanelGUI
		// is used.
		if (_panelHabilidades == null)
		{
			_panelHabilidades = PanelGUI.GetComponentInChildren<PanelHabilidadesController>();
		}
		
		_panelHabilidades.EsJugador = EsJugador;
        
		if (_panelBonus == null) {
			_panelBonus = PanelGUI.GetComponentInChildren<PanelMejorasEquipoController>();
		}
		_panelBonus.EsJugador = EsJugador;
		
		if (CamaraJugador != null)
		{
			TexturaRender.Cam = CamaraJugador;
			NGUITools.SetActive(TexturaRender.gameObject, true);
		}
		// Sent last, after both panels know EsJugador, so every child component with a Reactivar
		// method refreshes for the right side.
		PanelGUI.BroadcastMessage("Reactivar");
    }

    void OnCerrar()
    {
        StateManager sm = StateManager.Instance;

        sm.currentState = "GUIFinalReto";
		
		NGUITools.SetActive(TexturaRender.gameObject, false);
		
		// Toggle plays the window tween in the other direction; the receiver is cleared right
		// after so its finish message goes nowhere.
		AnimacionVentana.Toggle();
		AnimacionVentana.eventReceiver = null;
    }
}
