/*
 * Fills the minigame intro panel with the current job's type title, icon, tutorial image and text.
 * Its start and back buttons are forwarded by SendMessage to the object of the active StateManager
 * state.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialMinijuego : MonoBehaviour
{
	public UILabel lbTitulo;
	public UISprite spIconoTrabajo;
	public UILabel lbCosteEnergia;

	public UILabel lbTutorial;
	public UITexture txTutorial;

	public void SetCabeceraActual()
	{
		TrabajoCarreraAsignado trabajo = DatosJugador.Jugador.carrera.getTrabajoActual();
		string tipo = Carrera.GetTipoString(trabajo.tipo);

		lbTitulo.text = I18N.GetString("carrera_tipo_" + tipo).ToUpper();
		spIconoTrabajo.spriteName = "ico-" + tipo;
	}

	public void SetTutorial(Texture2D textura, string descripcion)
	{
		txTutorial.mainTexture = textura;
		lbTutorial.text = descripcion;
	}

	public void OnEmpezar()
	{
		// RequireReceiver makes Unity log an error if the active state object has no OnEmpezar
		// method.
		StateManager.Instance.GetStateObject(StateManager.Instance.currentState).SendMessage("OnEmpezar", SendMessageOptions.RequireReceiver);
	}

	public void OnVolverSinJugar()
	{
		StateManager.Instance.GetStateObject(StateManager.Instance.currentState).SendMessage("OnVolverSinJugar", SendMessageOptions.RequireReceiver);
	}
}
