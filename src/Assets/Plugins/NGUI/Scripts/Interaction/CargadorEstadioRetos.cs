/*
 * Loads a stadium scene additively when the object starts, then reveals it. The coroutine waits
 * frame by frame until Config.Configuracion exists and picks a scene from Tipo, with Automatico
 * taking the name from Config.GetNombreEstadio. It loads that scene at low background priority.
 * Only after the load is done does it run Fader, restart the camera path from its start and send
 * the notification message.
 */
using UnityEngine;
using System.Collections;

// Carga Estadio segun tipo liga y lanza la animacion de camara
public class CargadorEstadioRetos : MonoBehaviour
{
	public enum TipoEstadio
	{
		Automatico,
		Tercera,
		Segunda,
		Primera
	}
	
	public TipoEstadio Tipo;
	public PathAnimation AnimCamara;
	public UIAlphaFader Fader;
	public GameObject NotificarObjeto;
	public string NotificarMensaje;
	public float TiempoFade = 0.5f;
	
	public IEnumerator RutinaEstadio()
	{
		while (Config.Configuracion == null)
			yield return new WaitForEndOfFrame();
		
		string estadio = string.Empty;
		switch (Tipo)
		{
			case TipoEstadio.Primera: estadio = "Estadio_nivel3"; break;
			case TipoEstadio.Segunda: estadio = "Estadio_nivel2"; break;
			case TipoEstadio.Tercera: estadio = "Estadio_nivel1"; break;
			default: estadio = Config.GetNombreEstadio(); break;
		}
		
		Application.backgroundLoadingPriority = ThreadPriority.Low;
		
		AsyncOperation _loadOp = Application.LoadLevelAdditiveAsync(estadio);
				
		while (!_loadOp.isDone) 
			yield return new WaitForEndOfFrame();
		
		Fader.Fade(true, 1, 0, this.TiempoFade, true);		
		
		if (this.AnimCamara != null)
		{
			this.AnimCamara.ResetPath();
			this.AnimCamara.Play(true, true);		
		}
		
		// The message is sent only when both an object and a name are set; with
		// DontRequireReceiver, a missing handler raises no error.
		if (this.NotificarObjeto != null && !string.IsNullOrEmpty(NotificarMensaje))
			this.NotificarObjeto.SendMessage(this.NotificarMensaje, SendMessageOptions.DontRequireReceiver);						
	}
	
	// Use this for initialization
	void Start ()
	{
		StartCoroutine(RutinaEstadio());
	}
}
