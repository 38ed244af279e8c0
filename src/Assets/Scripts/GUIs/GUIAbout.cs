/*
 * About screen state that shows the version string and, after confirmation, opens a web page for
 * the current language.
 */
using UnityEngine;

public class GUIAbout : GUIEstadoBase
{
	//acceder a todas las labels para ponerle el texto adecuado

	public UILabel LabelVersion;
	
	public override void BeginState()
	{
		// Llamamos al método de la clase base
		base.BeginState();

		if(LabelVersion != null)
		{
			string version = BALF_Settings.Instance.GetVersionString(true);	
			LabelVersion.text = version;
		}
	}
		 
	public void OnVolver()
	{
		StateManager.Instance.currentState = "GUIOpciones";
	}
	
	public void OnIrAWeb()
	{
		// The confirmation is offered only when politicaurl is set, and the answer arrives in
		// OnRealmenteIrAWeb.
		if(!string.IsNullOrEmpty(Config.Configuracion.enlacesayuda.politicaurl))
		{
			ColaMensajes.EncolarMensajeBasicoServerConfirmacion(Config.Localizacion.GetMensaje("confirmacion_iraftbhome"), OnRealmenteIrAWeb);
		}
	}
	
	public void OnRealmenteIrAWeb(bool aceptar)
	{
		if(aceptar)
		{
			string loc = Config.Localizacion.idioma;
			// ftbhome is a format string whose {0} takes Config.Localizacion.idioma.
			string url = string.Format(Config.Configuracion.enlacesayuda.ftbhome, loc);
			Application.OpenURL(url);
		}
	}
}
